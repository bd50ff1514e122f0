using UnityEngine;
using Xunit;

namespace Game.Tests.Slips
{
    public class NativeFeaturesManagerTests
    {
        // Only the old Indonesian code "in" becomes "id"; a region-tagged code keeps its language.
        [Fact]
        public void OnlyTheIndonesianCodeBecomesId()
        {
            SlipScene.Begin();
            new GameObject("HyperCuberGO").AddComponent<AndroidNativeProxy>();

            Host.DeviceLanguageCode = "en-IN";
            Assert.Equal("en", NativeFeaturesManager.Instance.GetDeviceLanguageCode());
            Host.DeviceLanguageCode = "in";
            Assert.Equal("id", NativeFeaturesManager.Instance.GetDeviceLanguageCode());
        }
    }
}
