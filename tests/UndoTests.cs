/*
 * Plays classic or seeded games, spends undos through the UI, and checks the count left, which
 * panel the undo button shows and the ads each press brings. Refill is checked by seeding the last
 * undo time and restarting.
 */
using System.Collections.Generic;
using Assets.Scripts.Synonia;
using PririRix.TwoForTwo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Undo: three a game, the last one for a video, the boards it can go back to, and the refill
    /// four hours after the last one.
    /// </summary>
    public class UndoTests : GameTest
    {
        [Fact]
        public void AGameHasThreeUndosTheLastForAVideoThenTheButtonWaitsUntilANewGame()
        {
            NewClassicGame();
            Assert.Equal("3 left", PartOf<UIUndo>("countUndoStepText").GetComponent<Text>().text);

            List<string> ads = new List<string>();
            // Each pass makes one move and undoes it, so every undo has a board to return to;
            // Press returns what the press logged, kept to check the ads.
            for (int i = 0; i < 3; i++)
            {
                Run("touch " + Pair());
                ads.Add(Press("UIUndo.ClickUndoStep"));
            }

            Assert.Equal(0, Rm.Undo.Count);
            Assert.Contains("ad interstitial inScene", ads[0]);
            Assert.Contains("ad rewarded", ads[2]);
            // With none left the step panel gives way to the timer panel until the game is
            // restarted.
            Assert.False(PartOf<UIUndo>("stepPanel").activeSelf);
            Assert.True(PartOf<UIUndo>("timePanel").activeSelf);

            Press("UIController.RestartGame");
            Assert.Equal(3, Rm.Undo.Count);
            Assert.True(PartOf<UIUndo>("stepPanel").activeSelf);
        }

        [Fact]
        public void UndoGoesBackAtMostTwoBoardsInARow()
        {
            NewClassicGame(3);
            Run("touch " + Pair());
            string first = Numbers();
            Run("touch " + Pair());
            Run("touch " + Pair());

            // After three moves two undos return to the board after the first move; the third undo
            // is kept but the step panel hides.
            Press("UIUndo.ClickUndoStep");
            Run("wait 1");
            Press("UIUndo.ClickUndoStep");

            Assert.Equal(first, Numbers());
            Assert.Equal(1, Rm.Undo.Count);
            Assert.False(PartOf<UIUndo>("stepPanel").activeSelf);
        }

        [Fact]
        public void SpentUndosComeBackFourHoursAfterTheLastOne()
        {
            Launch(Returning(("m5x5_countUndo", 0), ("TIME_USE_LAST_UNDO", Helpers.GetCurrentUnixTimestamp() - 3600)));
            Assert.Equal(0, Rm.Undo.Count);
            // Last undo an hour ago with a four hour refill leaves just under three hours.
            Assert.StartsWith("02:59:", Rm.Undo.PrintTime);

            // Four hours and a minute ago, past the refill, so three undos are back.
            PlayerPrefs.SetString("TIME_USE_LAST_UNDO", (Helpers.GetCurrentUnixTimestamp() - 4 * 3600 - 60).ToString());
            Run("restart");

            Assert.Equal(3, Rm.Undo.Count);
        }

        [Fact]
        public void TimedGamesAndChallengesHaveNoUndo()
        {
            ContinueBoard("2 4 2 4 2 / 4 2 4 2 4 / 2 4 2 4 2 / 4 2 4 2 4 / 2 2 4 2 4", GameMode.sec60, more: ("sec60_countdownModeTimer", 60));
            Assert.False(PartOf<UIGameplay>("undoPanel").activeSelf);

            Press("UIController.ChangeStateToPauseInGame");
            Press("UIPause.ClickHomeButton");
            Press("UIMenu.ClickChallenges");
            Press("UIChallengeLevel[Level0].Click");
            Assert.Equal(State.Play, Now);
            Assert.False(PartOf<UIGameplay>("undoPanel").activeSelf);
        }
    }
}
