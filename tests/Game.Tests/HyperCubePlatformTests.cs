/*
 * Tests the ad layer of the booted game. Ad strategies are written straight into the local
 * registry, and the tests check which interstitial requests are shown and recorded. They also
 * check that the cross promo takes the play interstitial's place and that closing it starts the
 * run. Dispose erases the registry after each test, so edited config and play counts don't carry
 * over.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Game.Tests.Slips;
using Xunit;

namespace Game.Tests
{
    public class HyperCubePlatformTests : IDisposable
    {
        public void Dispose()
        {
            LocalRegistryManager.EraseRegistry();
        }

        [Fact]
        public void InterstitialShowsOnlyWhenItsSpaceStrategyAllowsAndIsRecorded()
        {
            GameManagerTests.Boot();
            // The ads plugin gets its interstitial ready in the frames after the boot.
            UnityEngine.Host.Run(1f);
            LocalRegistry registry = LocalRegistryManager.GetLocalRegistry();
            AdsStrategy strategy = new AdsStrategy { AdSpace = "TestSpace" };
            // The only condition needs at least 2 plays since the last interstitial. With
            // LastPlayIdx 10 and LastInterstitialAdIdx 0 the gap is 10, so the first request shows
            // and stores 10. The second request then has a gap of 0 and is refused. "OtherSpace"
            // has no strategy, so it is refused too.
            strategy.Conditions.Add(new AdsStrategyCondition { Type = AdsStrategyConditionType.MinimumPlaysSinceLastInterstital, Value = 2 });
            registry.Config.AdsStrategies = new List<AdsStrategy> { strategy };
            registry.LastPlayIdx = 10;
            registry.LastInterstitialAdIdx = 0;
            List<bool> shown = new List<bool>();

            HyperCubePlatform.Instance.DisplayInterstitialAd("TestSpace", b => shown.Add(b));
            UnityEngine.Host.Run(2f);
            HyperCubePlatform.Instance.DisplayInterstitialAd("TestSpace", b => shown.Add(b));
            HyperCubePlatform.Instance.DisplayInterstitialAd("OtherSpace", b => shown.Add(b));

            Assert.Equal(new[] { true, false, false }, shown);
            Assert.Equal(10, registry.LastInterstitialAdIdx);
            Assert.NotEqual(DateTime.MinValue, registry.GetLastAdDisplayDate("TestSpace"));
        }

        [Fact]
        public void TheCrossPromoTakesThePlayInterstitialsPlaceAndItsCloseStartsTheRun()
        {
            GameManager game = GameManagerTests.Boot();
            SlipScene.Write(Path.Combine(UnityEngine.Application.persistentDataPath, "Content", "promo.png"), SlipScene.Png(690, 460));
            HyperCubeCanvas.Instance.InitCrossPromo("promo.png", "https://example.com/game");
            // A "*" strategy with no conditions, set after InitCrossPromo. The promo file is
            // written first, so the image exists when InitCrossPromo is called.
            LocalRegistryManager.GetLocalRegistry().Config.AdsStrategies = new List<AdsStrategy> { new AdsStrategy { AdSpace = "*" } };
            UnityEngine.Host.Run(1f);

            game.MenuController.StartNewGame();
            Assert.True(HyperCubeCanvas.Instance.CrossPromoPopup.activeSelf);
            // While the promo is up the game view stays inactive. It becomes active only after the
            // close click.
            Assert.False(game.GameView.gameObject.activeSelf);
            HyperCubeCanvas.Instance.OnCrossPromoClosedClicked();

            Assert.True(game.GameView.gameObject.activeSelf);
        }
    }
}
