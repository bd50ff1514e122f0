using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests.Slips
{
    public class AdsMediationManagerTests
    {
        // A rewarded video asked for while an interstitial is up still shows, with its placement, after the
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

        // A banner asked for after the manager was switched off and on, once a banner had loaded, is built and shown.
        [Fact]
        public void BannerShowsAgainAfterTheManagerIsSwitchedOffAndOn()
        {
            SlipScene.Begin();
            AdsMediationManager ads = new GameObject("AdsMediationManager").AddComponent<AdsMediationManager>();
            ads.RequestBanner("banner");
            Host.Run(0.5f);
            ads.gameObject.SetActive(false);
            ads.gameObject.SetActive(true);

            bool? shown = null;
            ads.RequestBanner("banner", displayed => shown = displayed);
            Host.Run(0.5f);
            Object.Destroy(ads.gameObject);
            Host.Step(1f / 30f);

            Assert.True(shown);
        }

        // A banner asked for again while the first is loading replaces it: one banner loads.
        [Fact]
        public void SecondBannerRequestWhileLoadingReplacesTheFirstBanner()
        {
            SlipScene.Begin();
            AdsMediationManager ads = new GameObject("AdsMediationManager").AddComponent<AdsMediationManager>();

            string output = GameManagerTests.Output(() =>
            {
                ads.RequestBanner("banner");
                ads.RequestBanner("banner");
                Host.Run(0.5f);
            });
            Object.Destroy(ads.gameObject);
            Host.Step(1f / 30f);

            Assert.Single(Regex.Matches(output, "AdMob: banner loaded"));
        }
    }
}
