/*
 * Plays whole runs of the booted game and checks them through the live objects. StartRun boots the
 * program, seeds UnityEngine.Random so the track is repeatable, turns tutorial mode off and starts
 * a game. The tests then advance Host time and inspect the character and the block under it.
 * Blocks are matched to a track index by rounding their local x, and Unsafe decides which blocks
 * count as dangers. The tests cover a run with no taps that ends on the continue offer and the
 * score card, a run kept alive by taps, the banner in a second session, and pause with resume.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Runs through the whole program: the player's scene, booted, a run started as the Play
    /// button's game start does.
    /// </summary>
    public class GamePlayTests
    {
        /// <summary>
        /// One frame at 30 fps, so the tap loop can look at the track before every frame.
        /// </summary>
        const float Frame = 1f / 30f;

        /// <summary>
        /// The order matters: the program runs 3 s first, then Random is seeded just before
        /// StartaNewGame, so the track laid out for the run comes from the seed. One more frame
        /// passes before GamePlay is read.
        /// </summary>
        static GamePlayScript StartRun(int seed)
        {
            GameManagerTests.StartProgram("gameplay-tests");
            Host.Run(3f);
            UnityEngine.Random.InitState(seed);
            GameManager.Instance.TutorialModeIsOn = false;
            GameManager.Instance.StartaNewGame();
            Host.Step(Frame);
            return GameManager.Instance.GameView.GamePlay;
        }

        static Transform Character(GamePlayScript play)
        {
            return play.GetComponentInChildren<CharacterScript>().transform;
        }

        /// <summary>
        /// The block object laid at that track index.
        /// </summary>
        static BlockScript BlockAt(GamePlayScript play, int index)
        {
            // Index 4 matches a block whose local x rounds to 4, for example 3.6 or 4.2. First
            // throws if no block has that index.
            return play.GetComponentsInChildren<BlockScript>().First(b => Mathf.RoundToInt(b.transform.localPosition.x) == index);
        }

        static bool Unsafe(BlockScript block)
        {
            // A block is a danger when its type is neither block nor stairs, or when it has a
            // child named Cactus, even on a plain block.
            return (block.Block.Type != BlockType.block && block.Block.Type != BlockType.stairs)
                || block.transform.Find("Cactus") != null;
        }

        [Fact]
        public void RunWithoutTapEndsInADangerWithTheContinueOfferThenTheScoreCard()
        {
            GamePlayScript play = StartRun(1);

            // 40 s with no tap at all, long enough to run into a danger.
            Host.Run(40f);

            Assert.False(play.CanAutoPauseGame());
            Transform character = Character(play);
            // The block under the character, at its rounded x, must be a danger.
            Assert.True(Unsafe(BlockAt(play, Mathf.RoundToInt(character.localPosition.x))));
            GameViewScript view = GameManager.Instance.GameView;
            Assert.True(view.Continuepopup.gameObject.activeInHierarchy);

            // Declining the continue must bring up the score card within one second, showing the
            // same score as the run.
            view.Continuepopup.CancelContinue();
            Host.Run(1f);

            ScoreCardScript card = view._scoreCardScript;
            Assert.True(card.gameObject.activeInHierarchy);
            Assert.Equal(play.Score.ToString(), card.ScoreText.text);
        }

        [Fact]
        public void TapsOverTheDangersKeepTheRunGoingTheScoreRisesAndCoinsCome()
        {
            GamePlayScript play = StartRun(2);
            Transform character = Character(play);
            long coins = GameManager.Instance.GetCurrentSave().CurrencyAmount.Value;

            // The loop taps only when the character is on the ground (y exactly 0) and the next
            // block is a danger. For example, standing on block 7 with a cactus on block 8 queues
            // one tap before the frame is stepped. Checking for the ground keeps it to one tap per
            // jump.
            for (float t = 0f; t < 30f; t += Frame)
            {
                int x = Mathf.RoundToInt(character.localPosition.x);
                if (character.localPosition.y == 0f && Unsafe(BlockAt(play, x + 1)))
                {
                    Host.QueueTap();
                }
                Host.Step(Frame);
            }

            Assert.True(play.CanAutoPauseGame());
            // After 30 s of correct taps the score must be at least 12, and the label must show
            // the same value.
            Assert.True(play.Score >= 12, "score " + play.Score);
            Assert.Equal(play.Score.ToString(), play.ScoreText.text);
            // A coin lies on the last block of every CoinsSegmentRate-th segment (10 by default).
            Assert.True(GameManager.Instance.GetCurrentSave().CurrencyAmount.Value - coins >= 1);
        }

        [Fact]
        public void ARunOfTheSecondSessionShowsTheInGameBannerUntilItEnds()
        {
            // Erasing the registry makes the first boot a first session and Reboot a second one.
            // Output captures what each session printed.
            LocalRegistryManager.EraseRegistry();
            GameManager game = GameManagerTests.Boot();
            string first = GameManagerTests.Output(() =>
            {
                game.StartaNewGame();
                Host.Run(1f);
            });
            game = GameManagerTests.Reboot();
            string second = GameManagerTests.Output(() =>
            {
                game.StartaNewGame();
                Host.Run(1f);
                game.InitiateGameEnd();
            });

            Assert.DoesNotContain("banner shown", first);
            int shown = second.IndexOf("AdMob: banner shown");
            Assert.True(shown >= 0, second);
            // The search for "hidden" starts at the "shown" position, so the banner must be hidden
            // after it was shown, with InitiateGameEnd in between.
            Assert.True(second.IndexOf("AdMob: banner hidden", shown) > shown, second);
        }

        [Fact]
        public void PauseStopsTheCharacterAndResumeMovesItOn()
        {
            GamePlayScript play = StartRun(3);
            Transform character = Character(play);
            // Half a second lets the character move off its start before the pause. Its x must
            // then stay fixed for 3 s and grow after Resume.
            Host.Run(0.5f);

            GameManager.Instance.GameView.Pause();
            float paused = character.localPosition.x;
            Host.Run(3f);
            Assert.Equal(paused, character.localPosition.x);

            GameManager.Instance.GameView._pausePopup.GetComponent<PausePopup>().OnResumeClicked();
            Host.Run(3.5f);
            Assert.True(character.localPosition.x > paused);
        }
    }
}
