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

        // An object given a lifetime and released before its end goes whole to its next user: the lifetime's end
        // releases it no more.
        [Fact]
        public void ReleaseBeforeTheLifetimeEndsCancelsIt()
        {
            SlipScene.Begin();
            Host.RegisterPrefab("Slips/Spark", new GameObject("Spark"));
            GameObject spark = PoolManager.Instance.Instantiate("Slips/Spark", Vector3.zero, Quaternion.identity, 1f);
            PoolManager.Instance.Release(spark);
            GameObject next = PoolManager.Instance.Instantiate("Slips/Spark");

            Host.Run(1.5f);

            Assert.Same(spark, next);
            Assert.True(next.activeSelf);
        }
    }
}
