using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Slips
{
    public class OptimizedTextureLoaderTests
    {
        // A sprite cut from a texture loaded at half size keeps its pivot at the centre of its new rect.
        [Fact]
        public void ReloadedSpriteKeepsItsPivot()
        {
            string dir = SlipScene.Begin();
            SlipScene.PngResource(dir, "slip_half", 400, 800);
            GameObject screen = new GameObject("Screen");
            Image image = new GameObject("Picture", typeof(Image)).GetComponent<Image>();
            image.transform.SetParent(screen.transform, false);
            Texture2D original = new Texture2D(800, 1600) { name = "slip_half" };
            image.sprite = Sprite.Create(original, new Rect(0f, 0f, 400f, 800f), new Vector2(0.5f, 0.5f));

            screen.AddComponent<OptimizedTextureLoader>();

            Assert.Equal(new Vector2(100f, 200f), image.sprite.pivot);
        }
    }
}
