using UnityEngine;
using Xunit;

namespace Game.Tests.Slips
{
    public class GameConfigTests
    {
        // The draw starts from MinPeriodicRewardValue, so after the step-up the reward is never the bare minimum.
        [Fact]
        public void PeriodicRewardDrawStartsAtTheMinimumReward()
        {
            Host.Reset();
            GameConfig config = new GameConfig
            {
                MinPeriodicRewardValue = 20,
                MaxPeriodicRewardValue = 40,
                StepPeriodicRewardValue = 5,
                MinRatingForReview = 0
            };

            for (int i = 0; i < 200; i++)
            {
                Assert.InRange(config.PeriodicRewardValue, 25, 40);
            }
        }
    }
}
