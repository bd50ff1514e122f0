using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests.Slips
{
    public class ImageManagerTests
    {
        private static Texture2D Load(string name)
        {
            Texture2D texture = null;
            ImageManager.Instance.GetTexture(name, (n, t) => texture = t);
            for (int i = 0; i < 90 && texture == null; i++)
            {
                Host.Step(1f / 30f);
            }
            Assert.NotNull(texture);
            return texture;
        }

        // A cached image is handed over at once; a missing one only after a load.
        private static bool IsCached(string name)
        {
            bool cached = false;
            ImageManager.Instance.GetTexture(name, (n, t) => cached = true);
            return cached;
        }

        // A request with no callback (it only takes a reference) does not keep the others' callbacks from running.
        [Fact]
        public void RequestWithoutCallbackLeavesTheOthersCalled()
        {
            string dir = SlipScene.Begin();
            SlipScene.Write(Path.Combine(dir, "save", "Content", "nocb.png"), SlipScene.Png(4, 4));
            new GameObject("FileManager").AddComponent<FileManager>();
            ImageManager.Instance.Reset();

            ImageManager.Instance.GetTexture("nocb.png", null);
            Load("nocb.png");
        }

        // After DumpContent the least recently used image is still the one evicted.
        [Fact]
        public void EvictionStaysLeastRecentlyUsedAfterDumpContent()
        {
            string dir = SlipScene.Begin();
            // Counted with mipmaps: a and b about 10.7 MB each, c 21.3 MB, so c goes over the 40 MB budget and one image
            // must go.
            string content = Path.Combine(dir, "save", "Content");
            SlipScene.Write(Path.Combine(content, "lru_a.png"), SlipScene.Png(2048, 1024));
            SlipScene.Write(Path.Combine(content, "lru_b.png"), SlipScene.Png(2048, 1024));
            SlipScene.Write(Path.Combine(content, "lru_c.png"), SlipScene.Png(2048, 2048));
            new GameObject("FileManager").AddComponent<FileManager>();
            ImageManager.Instance.Reset();

            Texture2D a = Load("lru_a.png");
            Texture2D b = Load("lru_b.png");
            ImageManager.Instance.ReleaseTexture(a);
            ImageManager.Instance.DumpContent();
            ImageManager.Instance.ReleaseTexture(b);
            Load("lru_c.png");

            Assert.True(IsCached("lru_b.png"));
            Assert.False(IsCached("lru_a.png"));
            Host.Run(1f);
        }
    }
}
