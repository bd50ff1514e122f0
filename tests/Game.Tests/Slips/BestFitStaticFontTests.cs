using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Slips
{
    public class BestFitStaticFontTests
    {
        // In a 100x40 box the search also tries the upper size of its last two, so 9 is picked where 9 fits and
        // 10 does not (21 letters are 94.5 wide at 9; 66 letters wrap to 3 lines at 9, 4 at 10). The fallback wraps
        // 66 letters, too wide on one line even at 8, and fits them by height from the maximum again.
        [Theory]
        [InlineData(FittingType.FitWidth, 21)]
        [InlineData(FittingType.FitHeight, 66)]
        [InlineData(FittingType.FitWidthThenHeight, 66)]
        public void PicksTheLargestSizeThatFits(FittingType fitType, int letters)
        {
            SlipScene.Begin();
            GameObject label = new GameObject("Label", typeof(RectTransform), typeof(Text));
            ((RectTransform)label.transform).sizeDelta = new Vector2(100f, 40f);
            Text text = label.GetComponent<Text>();
            text.text = new string('a', letters);
            BestFitStaticFont fit = label.AddComponent<BestFitStaticFont>();
            fit.FitType = fitType;
            fit.MinSize = 8;

            fit.UpdateSize();

            Assert.Equal(9, text.fontSize);
        }
    }
}
