using Xunit;

namespace Game.Tests.Slips
{
    public class HCBaseConfigDataTests
    {
        // The installed 1.0.0 is above a minimum of 0.9.5, so no update is forced, whether or not it is behind the
        // latest version.
        [Fact]
        public void VersionAboveTheMinimumIsNotForcedToUpdate()
        {
            SlipScene.Begin();
            bool forced;

            GameConfig current = new GameConfig { MinGameVersion = "0.9.5", LastestGameVersion = "1.0.0" };
            Assert.False(current.IsVersionDepricated(out forced));
            Assert.False(forced);

            GameConfig behind = new GameConfig { MinGameVersion = "0.9.5", LastestGameVersion = "2.0.0", promptUpdatePopup = true };
            Assert.True(behind.IsVersionDepricated(out forced));
            Assert.False(forced);
        }
    }
}
