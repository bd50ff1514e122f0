using System.Collections.Generic;
using Xunit;

namespace Game.Tests.Slips
{
    public class AnalyticsManagerTests
    {
        // One dictionary passed for a start and then a completion tracks both, each with its own status.
        [Fact]
        public void ProgressionDictionaryCanBeReused()
        {
            SlipScene.Begin();
            Dictionary<string, object> level = new Dictionary<string, object> { { "world", "w1" } };
            AnalyticsManager.Instance.TrackProgression(ProgressionEventState.Started, level, null);

            string output = GameManagerTests.Output(() => AnalyticsManager.Instance.TrackProgression(ProgressionEventState.Completed, level, null));

            Assert.Contains("Unity Analytics: event Progress {world=w1, status=Completed}", output);
        }

        // A number among a design event's parameters is sent as text.
        [Fact]
        public void DesignEventWithANumberIsTracked()
        {
            SlipScene.Begin();

            string output = GameManagerTests.Output(() => AnalyticsManager.Instance.TrackDesign("Shop", null, new Dictionary<string, object> { { "count", 3 } }));

            Assert.Contains("GameAnalytics: design Shop:3", output);
        }
    }
}
