using UnityEngine;
using Xunit;

namespace Game.Tests.Slips
{
    public class RawTexture2DTests
    {
        // The texture is decoded from RawImageData on use, so its size is the PNG's.
        [Fact]
        public void SizeComesFromTheRawPngData()
        {
            string dir = SlipScene.Begin();
            SlipScene.PngResource(dir, "slip_raw_png", 3, 2);
            RawTexture2D texture = new RawTexture2D { RawImageData = Resources.Load<TextAsset>("slip_raw_png") };

            Assert.Equal(3, texture.width);
            Assert.Equal(2, texture.height);
        }
    }
}
