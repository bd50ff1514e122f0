using UnityEngine;
using Xunit;

namespace Game.Tests.Slips
{
    public class AdsMediationManagerTests
    {
        // P1: a rewarded video asked for while an interstitial is up still shows, with its placement, after the
        // interstitial closes.
        [Fact]
        public void PendingVideoKeepsItsPlacementWhenAnInterstitialCloses()
        {
            SlipScene.Begin();
            SlipScene.Canvas();
            new GameObject("CallbackInvoker").AddComponent<CallbackInvoker>();
            new GameObject("AndroidNativeProxy").AddComponent<AndroidNativeProxy>();
            GameObject adsObject = new GameObject("AdsMediationManager");
            AdsMediationManager ads = adsObject.AddComponent<AdsMediationManager>();
            bool? rewarded = null;
            System.Action askForVideo = () => ads.DisplayRewardedVideo("video", (shown, watched) => rewarded = watched);
            SupersonicEvents.onInterstitialOpenEvent += askForVideo;
            try
            {
                ads.Initialize();
                Host.Run(0.5f);
                ads.DisplayInterstitial("interstitial", shown => { });
                Host.Run(3f);
            }
            finally
            {
                SupersonicEvents.onInterstitialOpenEvent -= askForVideo;
                Object.Destroy(adsObject);
                Host.Step(1f / 30f);
            }

            Assert.True(rewarded);
        }
    }
}
