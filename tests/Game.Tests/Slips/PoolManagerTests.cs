using UnityEngine;
using Xunit;

namespace Game.Tests.Slips
{
    public class PoolManagerTests
    {
        // Destroy of a path destroys the objects pooled for it and drops its pool, so the next one is made anew.
        [Fact]
        public void DestroyOfAPathDestroysItsPool()
        {
            SlipScene.Begin();
            Host.RegisterPrefab("Slips/Coin", new GameObject("Coin"));
            GameObject coin = PoolManager.Instance.Instantiate("Slips/Coin");
            PoolManager.Instance.Release(coin);

            PoolManager.Instance.Destroy("Slips/Coin");
            Host.Step(1f / 30f);

            Assert.True(coin == null);
            Assert.True(PoolManager.Instance.Instantiate("Slips/Coin") != null);
        }
    }
}
