using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The player as a person uses it: its scene booted, commands read as from standard input, the
    /// answers read from its output.
    /// </summary>
    public class PlayerTests
    {
        /// <summary>
        /// The lines printed by the nth `screen` command (from 0).
        /// </summary>
        static string[] ScreenAt(string output, int n)
        {
            string[] blocks = output.Split(new[] { "> screen" }, StringSplitOptions.None);
            return blocks[n + 1].Split('\n').TakeWhile(l => !l.StartsWith("> ")).Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
        }

        /// <summary>
        /// Runs the commands as from standard input and gives what they printed.
        /// </summary>
        static string Play(string commands)
        {
            return GameManagerTests.Output(() => Program.RunCommands(new StringReader(commands)));
        }

        [Fact]
        public void BootsToTheHomeMenuAndARunPlayedFromItEndsOnTheContinueOfferThenTheScoreCard()
        {
            GameManagerTests.StartProgram("player-tests");
            // Boot: the backend answers or times out (8 s), then the home menu.
            string text = Play("wait 10\nscreen\n");
            // The first launch's tutorial run stops at each danger until a tap.
            GameManager.Instance.TutorialModeIsOn = false;
            UnityEngine.Random.InitState(5);
            text += Play("click Play\nwait 1\nscreen\nwait 40\nscreen\nclick ContinueCancel\nwait 2\nscreen\nquit\nscreen\n");

            Assert.Contains(ScreenAt(text, 0), l => l.StartsWith("[HomeMenu]") && l.Contains("(Play "));
            Assert.Contains(ScreenAt(text, 1), l => l.StartsWith("[GameView] Score \"0\""));
            Match end = Regex.Match(text, @"Run ended on \w+, score (\d+)");
            Assert.True(end.Success, text);
            long score = long.Parse(end.Groups[1].Value);
            Assert.True(score >= 1);
            Assert.Contains(ScreenAt(text, 2), l => l.StartsWith("[ContinuePopup]") && l.Contains("(ContinueCancel "));
            Assert.Contains(ScreenAt(text, 3), l => l.StartsWith("[ScoreCard]") && l.Contains("| Score \"" + score + "\""));
            // Nothing after quit runs.
            Assert.Equal(4, Regex.Matches(text, "> screen").Count);
        }

        [Fact]
        public void EscapeOnTheHomeMenuOpensTheExitPopupEachTimeAndExitNoClosesIt()
        {
            GameManagerTests.Boot();

            string text = Play("key Escape\nscreen\nclick ExitNo\nscreen\nwait 2\nkey Escape\nscreen\nkey Escape\nwait 2\nkey Escape\nscreen\n");

            Assert.Contains(ScreenAt(text, 0), l => l.StartsWith("[ExitgamePopup]"));
            Assert.DoesNotContain(ScreenAt(text, 1), l => l.StartsWith("[ExitgamePopup]"));
            Assert.Contains(ScreenAt(text, 2), l => l.StartsWith("[ExitgamePopup]"));
            Assert.Contains(ScreenAt(text, 3), l => l.StartsWith("[ExitgamePopup]"));
        }

        [Fact]
        public void AppToTheBackgroundDuringARunPausesItAndResumeGoesOn()
        {
            GameManagerTests.Boot().TutorialModeIsOn = false;
            UnityEngine.Random.InitState(5);

            string text = Play("click Play\nwait 1\napp pause\nscreen\nwait 5\nscreen\napp resume\nclick Resume\nwait 20\n");

            // Unpaused, this run ends on its first danger within 3 s.
            int resumed = text.IndexOf("> app resume");
            Assert.Contains(ScreenAt(text, 0), l => l.StartsWith("[PausePopup]"));
            Assert.Contains(ScreenAt(text, 0).Single(l => l.StartsWith("[GameView] Score")), ScreenAt(text, 1));
            Assert.DoesNotContain("Run ended", text.Substring(0, resumed));
            Assert.Contains("Run ended", text.Substring(resumed));
        }

        [Fact]
        public void AContinueVideoClosedBeforeItsEndShowsTheCancelMessageThenTheScoreCard()
        {
            GameManagerTests.Boot().TutorialModeIsOn = false;
            UnityEngine.Random.InitState(5);

            string text = Play("click Play\nwait 5\nclick ContinueVideo\nwait 0.5\nkey Escape\nwait 1\nscreen\nclick MessageOk\nwait 3\nscreen\n");

            Assert.Contains(ScreenAt(text, 0), l => l.StartsWith("[MessagePopup]"));
            Assert.Contains(ScreenAt(text, 1), l => l.StartsWith("[ScoreCard]"));
        }
    }
}
