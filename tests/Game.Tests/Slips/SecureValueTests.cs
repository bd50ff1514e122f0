using UnityEngine;
using Xunit;

namespace Game.Tests.Slips
{
    public class SecureValueTests
    {
        // A holder left null (a mission objective not set yet) compares with null without reading its value.
        [Fact]
        public void NullHolderComparesWithNull()
        {
            Host.Reset();
            SecureValue<long> objective = new GameProgressData().MissionObjective;

            Assert.True(objective == null);
        }
    }
}
