/*
 * Gives each slip test a fresh host scene with its own temp folders, and writes small valid PNG
 * files for tests to load. Begin resets the host and returns the new folder. PngResource writes
 * into that folder and reuses it for the save and streaming paths, so it must be passed the folder
 * Begin returned. Png builds the file from signature, IHDR, IDAT and IEND chunks, each framed by
 * Chunk. Canvas gives tests a HyperCubeCanvas with its referenced objects filled in.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests.Slips
{
    // Shared set-up for the slip tests: a fresh scene with its own folders, PNG files, a minimal HyperCubeCanvas.
    internal static class SlipScene
    {
        // Resets the scene: the game's own Resources, persistent data and streaming assets in a new temp folder.
        public static string Begin()
        {
            Host.Reset();
            DirectoryInfo root = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the test binaries to the folder holding Game.sln; if no parent holds
            // it, root becomes null and the loop test throws.
            while (!File.Exists(Path.Combine(root.FullName, "Game.sln")))
            {
                root = root.Parent;
            }
            // The "N" format gives 32 hex digits with no hyphens, so each call gets its own folder
            // and no test sees another's saves.
            string dir = Path.Combine(Path.GetTempPath(), "slips-" + Guid.NewGuid().ToString("N"));
            Host.SetPaths(Path.Combine(root.FullName, "src", "Resources"), Path.Combine(dir, "save"), Path.Combine(dir, "StreamingAssets"));
            return dir;
        }

        public static void Write(string path, byte[] bytes)
        {
            // Creates missing folders such as save/Content first, since WriteAllBytes does not.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
        }

        // Points the scene's Resources at the test's folder, holding one PNG as the text asset `name`.
        public static void PngResource(string dir, string name, int width, int height)
        {
            Write(Path.Combine(dir, "Resources", name + ".bytes"), Png(width, height));
            // Only Resources moves to the test folder; save and streaming assets stay where Begin
            // put them.
            Host.SetPaths(Path.Combine(dir, "Resources"), Path.Combine(dir, "save"), Path.Combine(dir, "StreamingAssets"));
        }

        // A valid 8-bit grey PNG of the given size, all black.
        public static byte[] Png(int width, int height)
        {
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            byte[] header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            // Byte 8 is bit depth 8; bytes 9 to 12 stay zero: colour type 0 (grey), default
            // compression and filter, no interlace.
            header[8] = 8;
            Chunk(png, "IHDR", header);
            MemoryStream pixels = new MemoryStream();
            // leaveOpen keeps pixels readable after disposal, which writes the zlib end.
            using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Fastest, true))
            {
                // Each row is a filter byte 0 plus one byte per pixel, so 4x4 gives 20 zero bytes.
                z.Write(new byte[(width + 1) * height]);
            }
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            byte[] typed = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, typed, 0);
            data.CopyTo(typed, 4);
            // CRC-32 as PNG defines it, over type and data but not length, starting at all ones
            // and inverted at the end.
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typed)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            byte[] length = new byte[4];
            byte[] tail = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(length, data.Length);
            BinaryPrimitives.WriteUInt32BigEndian(tail, ~crc);
            png.Write(length);
            png.Write(typed);
            png.Write(tail);
        }

        // The canvas parts the tested paths touch, wired as the scene would.
        public static HyperCubeCanvas Canvas()
        {
            HyperCubeCanvas canvas = new GameObject("HyperCubeCanvas").AddComponent<HyperCubeCanvas>();
            canvas.CanvasBG = new GameObject("CanvasBG", typeof(Image));
            canvas.BlackScreen = new GameObject("BlackScreen", typeof(Image));
            canvas.LoadingAnim = new GameObject("LoadingAnim");
            canvas.CrossPromoPopup = new GameObject("CrossPromoPopup", typeof(RectTransform));
            canvas.RatingPopup = new GameObject("RatingPopup");
            canvas.CrossPromoImage = new GameObject("CrossPromoImage", typeof(Image)).GetComponent<Image>();
            return canvas;
        }
    }
}
