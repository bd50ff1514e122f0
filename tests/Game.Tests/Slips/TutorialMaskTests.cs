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

        // The next step shown while the last one's mask still fades out stays shown.
        [Fact]
        public void StepShownDuringTheFadeOutStaysShown()
        {
            TutorialHandler tutorial = Tutorial();
            tutorial.DisplayTutorialStep(0);
            Host.Run(0.5f);
            tutorial.HideTutorialHandOfStopSteps();
            Host.Run(0.1f);

            tutorial.DisplayTutorialStep(1);
            Host.Run(0.5f);

            Assert.True(tutorial.Mask.gameObject.activeSelf);
            Assert.True(tutorial.Mask.IsActive);
        }

        // A mask hidden before its delay ends is not shown at the delay's end.
        [Fact]
        public void MaskHiddenDuringItsDelayStaysHidden()
        {
            TutorialHandler tutorial = Tutorial();
            tutorial.Mask.ShowTutoMaskWithClick(tutorial.TapZone, "tuto_jump_hole", delay: 0.5f);

            tutorial.Mask.HideMask();
            Host.Run(1f);

            Assert.Null(tutorial.Mask.GetClickHand(0));
            Assert.False(tutorial.Mask.IsActive);
        }
    }
}
