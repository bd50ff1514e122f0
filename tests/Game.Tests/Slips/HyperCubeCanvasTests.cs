/*
 * Checks that calling InitCrossPromo again with the same file and link does not drop a promo that
 * is already shown. The promo png is written under save/Content, the file manager, native proxy
 * and canvas are set up, and ImageManager is reset. After a 0.5 s load the promo is displayed,
 * initialised again and closed, and the close callback must report true.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests.Slips
{
    public class HyperCubeCanvasTests
    {
        // A second InitCrossPromo with the same URLs keeps the loaded promo and the close callback of the one shown.
        [Fact]
        public void SecondInitWithTheSameUrlsKeepsThePromo()
        {
            string dir = SlipScene.Begin();
            SlipScene.Write(Path.Combine(dir, "save", "Content", "promo.png"), SlipScene.Png(690, 460));
            new GameObject("FileManager").AddComponent<FileManager>();
            new GameObject("AndroidNativeProxy").AddComponent<AndroidNativeProxy>();
            HyperCubeCanvas canvas = SlipScene.Canvas();
            ImageManager.Instance.Reset();
            canvas.InitCrossPromo("promo.png", "https://example.com/game");
            Host.Run(0.5f);
            bool? closed = null;
            Assert.True(canvas.DisplayCrossPromo(shown => closed = shown));

            canvas.InitCrossPromo("promo.png", "https://example.com/game");
            canvas.OnCrossPromoClosedClicked();

            Assert.True(closed);
        }
    }
}
