using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The GameManager's jobs in the player's scene, booted to the home menu with a fresh save and no
    /// backend answering.
    /// </summary>
    public class GameManagerTests
    {
        /// <summary>
        /// One step of 1/30 second (about 0.0333) for the loops that wait on a UI state.
        /// </summary>
        const float Frame = 1f / 30f;

        /// <summary>
        /// A fresh scene as the player builds it, with its own save folder. An earlier test's backend
        /// command still in flight (its timeout went with the old scene) would make this boot's
        /// Initialize throw "already running", so it is aborted first; the pools (holding the old
        /// scene's prefabs) are emptied and the flag of a popup it left open is cleared.
        /// </summary>
        internal static void StartProgram(string saveName)
        {
            StartProgramOn(Path.Combine(Path.GetTempPath(), saveName + "-" + Guid.NewGuid().ToString("N")));
        }

        static void StartProgramOn(string dataDir)
        {
            if (ServerCommandManager.Instance.IsCommandRunning)
            {
                ServerCommandManager.Instance.AbortCurrentCommand();
            }
            PoolManager.Instance.DestroyAll();
            MonoBehaviourPopup.APopIsDisplayed = false;
            Host.Reset();
            Program.Start(new[] { "--data", dataDir });
        }

        internal static GameManager Boot()
        {
            StartProgram("gamemanager-tests");
            // The probe binds port 0 to get a free port and is stopped straight away, so the URL
            // names a port with no listener and backend calls get no answer.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            HyperCubeSettings.Instance.BackendURL = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            HyperCubeSaveManager.Instance.ResetSave();
            return WaitForHomeMenu();
        }

        /// <summary>
        /// The program started again on the save of the last boot: a new session.
        /// </summary>
        internal static GameManager Reboot()
        {
            // Application.persistentDataPath is expected to still name the folder the last boot
            // was given with --data, so this session loads that save.
            StartProgramOn(Application.persistentDataPath);
            return WaitForHomeMenu();
        }

        static GameManager WaitForHomeMenu()
        {
            // Stepping one frame at a time stops on the first frame the menu is active. After 20
            // seconds (about 600 frames) the assert below fails the test rather than waiting on.
            for (float t = 0f; t < 20f && !GameManager.Instance.MenuController.gameObject.activeSelf; t += Frame)
            {
                Host.Step(Frame);
            }
            Assert.True(GameManager.Instance.MenuController.gameObject.activeSelf);
            return GameManager.Instance;
        }

        /// <summary>
        /// What the program prints while the action runs.
        /// </summary>
        internal static string Output(Action action)
        {
            TextWriter console = Host.Output;
            StringWriter output = new StringWriter();
            Host.Output = output;
            try
            {
                action();
            }
            finally
            {
                Host.Output = console;
            }
            return output.ToString();
        }

        [Fact]
        public void SpendCurrencyWithEnoughCoinsTakesThemSavesAndShowsTheRest()
        {
            GameManager game = Boot();
            game.GetCurrentSave().CurrencyAmount = 100L;

            // Spending 30 of 100 coins leaves 70, which must match in memory, in GameSave.json on
            // disk and on the currency display.
            Assert.True(game.SpendCurrency(30, "Test", "Test"));

            Assert.Equal(70L, game.GetCurrentSave().CurrencyAmount.Value);
            Assert.Equal(70L, FileManager.Instance.GetJSONObject<HyperCubeGameSaveContainer>("GameSave.json", false, true).CurrencyAmount.Value);
            Assert.Equal(70L, game.CurrencyDisplay.Value);
            Assert.False(game.CoinShop.gameObject.activeSelf);
        }

        [Fact]
        public void SpendCurrencyWithTooFewCoinsTakesNothingAndOpensTheCoinShop()
        {
            GameManager game = Boot();
            game.GetCurrentSave().CurrencyAmount = 10L;
            bool opened = false;
            game.OnCoinShopOpened += () => opened = true;

            // With 10 coins against a price of 30 the spend is refused, the balance stays 10, and
            // the coin shop opens and raises its event.
            Assert.False(game.SpendCurrency(30, "Test", "Test"));

            Assert.Equal(10L, game.GetCurrentSave().CurrencyAmount.Value);
            Assert.True(game.CoinShop.gameObject.activeSelf);
            Assert.True(opened);
        }

        [Fact]
        public void ContinueWithEnoughCoinsTakesThemAndTheRunGoesOn()
        {
            GameManager game = Boot();
            // With the tutorial off and the random seed fixed at 1, the run plays out the same way
            // each time; the loop below steps up to 60 seconds until the continue popup shows.
            game.TutorialModeIsOn = false;
            UnityEngine.Random.InitState(1);
            game.StartaNewGame();
            ContinuePopup popup = game.GameView.Continuepopup;
            for (float t = 0f; t < 60f && !popup.gameObject.activeInHierarchy; t += Frame)
            {
                Host.Step(Frame);
            }
            long cost = LocalRegistryManager.GetLocalRegistry().Config.ContinueCost;
            // Giving the continue cost plus 5 coins means a paid continue leaves exactly 5.
            game.GetCurrentSave().CurrencyAmount = cost + 5;

            popup.ContinueWithCoins();
            bool runGoesOn = false;
            for (float t = 0f; t < 5f && !runGoesOn; t += Frame)
            {
                Host.Step(Frame);
                runGoesOn = game.GameView.GamePlay.CanAutoPauseGame();
            }

            Assert.Equal(5L, game.GetCurrentSave().CurrencyAmount.Value);
            Assert.False(popup.gameObject.activeInHierarchy);
            Assert.True(runGoesOn);
            Assert.False(game.GameView._scoreCardScript.gameObject.activeInHierarchy);
        }

        [Fact]
        public void AFinishedRunsScoreIsReportedToTheGamesLeaderboard()
        {
            GameManager game = Boot();
            game.StartaNewGame();
            Host.Run(2f);

            // Output captures only what InitiateGameEnd prints, so the line checked comes from the
            // end of this run.
            string end = Output(() => game.InitiateGameEnd());

            Assert.Contains("Social: score " + game.GameView.GamePlay.Score + " reported to leaderboard_best_score", end);
        }

        [Fact]
        public void AnAchievementCompletedInARunIsReportedAgainAfterANewBoot()
        {
            GameManager game = Boot();
            game.StartaNewGame();
            game.InitiateGameEnd();

            // Only the reboot's output is captured, so the report checked is made again by the new
            // session, not by the run's end.
            string reboot = Output(() => Reboot());

            Assert.Contains("Social: achievement achievement_first_run progress 100", reboot);
        }

        /// <summary>
        /// Ends a run with no engine time passing and presses Home on the score card, the trip home
        /// on which the two tests below expect their popup checks.
        /// </summary>
        static void PlayARunAndGoHome(GameManager game)
        {
            game.StartaNewGame();
            game.InitiateGameEnd();
            game.GameView._scoreCardScript.OnHomeClicked();
        }

        [Fact]
        public void TheRatingPopupShowsOnTheWayHomeFromARunOnlyOnceItsDelayHasPassed()
        {
            // Erasing the registry before Boot gives the registry the boot creates a new install
            // date, so the first trip home is expected to fall inside the rating delay.
            LocalRegistryManager.EraseRegistry();
            GameManager game = Boot();
            LocalRegistry registry = LocalRegistryManager.GetLocalRegistry();
            PlayARunAndGoHome(game);
            Assert.False(HyperCubeCanvas.Instance.RatingPopup.activeSelf);

            // Moving the install date back by exactly RatingDelayHours puts now at the delay's
            // end; for a 48-hour delay the date becomes two days ago, and a moment later the delay
            // has passed.
            registry.VersionInstallDate = DateTime.Now.AddHours(-registry.Config.RatingDelayHours);
            PlayARunAndGoHome(game);

            Assert.True(HyperCubeCanvas.Instance.RatingPopup.activeSelf);
        }

        [Fact]
        public void TheNotificationsRequestShowsOnTheWayHomeFromARunOnlyOnceItsDelayHasPassed()
        {
            LocalRegistryManager.EraseRegistry();
            GameManager game = Boot();
            LocalRegistry registry = LocalRegistryManager.GetLocalRegistry();
            registry.LastRatedVersion = registry.LastPlayedVersion;
            UserSettings.Instance.ResetSave();
            PlayARunAndGoHome(game);
            Assert.False(HyperCubeCanvas.Instance.ReqNotificationsPopup.activeSelf);

            // The second trip home is set up as a player who answered no and was last asked
            // exactly RequestNotifsDelayHours ago, so that delay has just passed.
            HyperCubePlatform.Instance.SetRequestForNotificationsStatus(RequestNotificationsStatus.AnsweredNo);
            UserSettings.Instance.CurrentSettings.LastTimeAskedForNotifs = DateTime.Now.AddHours(-registry.Config.RequestNotifsDelayHours);
            PlayARunAndGoHome(game);

            Assert.True(HyperCubeCanvas.Instance.ReqNotificationsPopup.activeSelf);
        }

        [Fact]
        public void LanguageChangeRelocalizesTheHomeMenuAndTheLanguageList()
        {
            GameManager game = Boot();
            Text tapToPlay = game.MenuController.TapToPlayText.GetComponent<Text>();
            // Switching to en first fixes the starting language, whatever language the boot chose.
            game.ChangeLanguageTo("en");
            string english = tapToPlay.text;

            game.ChangeLanguageTo("fr");
            string french = tapToPlay.text;
            game.ChangeLanguageTo("en");

            Assert.NotEqual(english, french);
            Assert.Equal(english, tapToPlay.text);
            List<string> names = LocalizationManager.Instance.LanguagesNamesList();
            // Buttons are indexed in LanguagesNamesList order, so a language's native name finds
            // its button; only the current language's button is expected to be non-interactable.
            int fr = names.IndexOf(LocalizationManager.Instance.GetLanguageNativeName("fr"));
            int en = names.IndexOf(LocalizationManager.Instance.GetLanguageNativeName("en"));
            Assert.True(game.LanguageButtons[fr].ThisButton.interactable);
            Assert.False(game.LanguageButtons[en].ThisButton.interactable);
        }
    }
}
