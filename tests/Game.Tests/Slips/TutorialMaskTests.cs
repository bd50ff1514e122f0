using UnityEngine;
using Xunit;

namespace Game.Tests.Slips
{
    public class TutorialMaskTests
    {
        // The player's scene, with the tutorial not shown yet, so its mask has not started.
        static TutorialHandler Tutorial()
        {
            GameManagerTests.StartProgram("slips-tutorial");
            return GameManager.Instance.GameView.TutorialHandler;
        }

        // A widget added before the mask's Start is placed as a hand is.
        [Fact]
        public void WidgetAddedBeforeStartIsPlaced()
        {
            TutorialMask mask = Tutorial().Mask;

            mask.AddTutoWidget("Tutorial/SwipeTuto", new Vector2(0f, 50f));

            Assert.NotNull(mask.GetClickHand(0));
        }
    }
}
