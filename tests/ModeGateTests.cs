/*
 * Tests the limits of the move-counted and timed modes and of the challenge mode. It checks that
 * each merge uses one move and that the timer only runs in Play. It also checks that a chain
 * released with nothing left is not merged but ends the game, and what a revive restores. Each
 * test saves the remaining moves or seconds under the mode's own key, such as moves30_countMoves,
 * before loading the board. PackSeen is passed alongside so that the end of a game is not
 * interrupted by the starter pack.
 */
using Assets.Scripts.Synonia;
using PririRix.TwoForTwo;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The gates of the limited modes: merges while moves or seconds remain, the end when they run
    /// out, and what a revive gives back.
    /// </summary>
    public class ModeGateTests : GameTest
    {
        /// <summary>
        /// The bottom row is "2 2 8 32 4", so touching 0,0 and 1,0 always merges two 2s.
        /// </summary>
        private const string Board = "64 128 64 128 64 / 8 16 8 16 8 / 128 64 128 64 128 / 4 4 16 32 16 / 2 2 8 32 4";

        // The starter pack was seen already, so a game over leads to the game-over popup alone.
        private static readonly (string, object) PackSeen = ("SP_IS_FINISHED", 1);

        [Fact]
        public void EachMergeTakesAMoveAndTheLastMoveEndsTheGameWithoutARevive()
        {
            // With 2 moves saved, the first merge leaves 1 move and the second leaves 0.
            ContinueBoard(Board, GameMode.moves30, more: new[] { ("moves30_countMoves", 2), PackSeen });

            Run("touch 0,0 1,0");
            Assert.Contains("moves: 1", Screen());
            Run("touch 0,0 1,0");
            Assert.Equal(8, Cell(1, 0));
            Assert.Equal(0, Rm.CountMoves);
            // The four-second wait lets the game end run its course into GameOver; IsAlreadyRevive
            // stays false.
            Run("wait 4");

            Assert.Equal(State.GameOver, Now);
            Assert.False(Rm.IsAlreadyRevive);
        }

        [Fact]
        public void AChainReleasedWithNoMoveLeftIsNotMergedAndEndsTheGame()
        {
            ContinueBoard(Board, GameMode.moves60, more: new[] { ("moves60_countMoves", 0), PackSeen });

            Run("touch 0,0 1,0");

            // With zero moves the touch is ignored: the board string is identical to the one
            // loaded, yet the game is over.
            Assert.Equal(Board, Numbers());
            Assert.True(Manager.IsGameOver);
        }

        [Fact]
        public void TheClockStartsAtTheFirstMergeRunsOnlyInPlayAndEndsTheGameAtZero()
        {
            ContinueBoard(Board, GameMode.sec60, more: new[] { ("sec60_countdownModeTimer", 5), PackSeen });
            // No merge has happened yet, so two seconds pass without the timer leaving 5.
            Run("wait 2");
            Assert.Equal(5, Rm.CountdownModeTimer);

            Run("touch 0,0 1,0");
            Press("UIController.ChangeStateToPauseInGame");
            int paused = Rm.CountdownModeTimer;
            // The range allows one or two seconds to tick between the merge and the pause.
            Assert.InRange(paused, 3, 4);
            Run("wait 3");
            Assert.Equal(paused, Rm.CountdownModeTimer);

            Run("back");
            // Nine seconds is more than the remaining 3 or 4, so the timer stops at 0 and the game
            // ends.
            Run("wait 9");

            Assert.Equal(0, Rm.CountdownModeTimer);
            Assert.Equal(State.GameOver, Now);
            Assert.False(Rm.IsAlreadyRevive);
        }

        [Fact]
        public void TheStarShopStopsTheClockUntilItCloses()
        {
            ContinueBoard(Board, GameMode.sec60, more: new[] { ("sec60_countdownModeTimer", 30), PackSeen });
            Run("touch 0,0 1,0");

            Press("UITopStarsPanel.ClickStars");
            int shown = Rm.CountdownModeTimer;
            Run("wait 3");
            Assert.Equal(shown, Rm.CountdownModeTimer);

            Run("back");
            Run("wait 3");
            // Three seconds after closing, the timer has fallen by 3 or 4 from the value shown
            // when the shop opened.
            Assert.InRange(Rm.CountdownModeTimer, shown - 4, shown - 3);
        }

        [Fact]
        public void AChainReleasedWithNoSecondLeftIsNotMergedAndEndsTheGame()
        {
            ContinueBoard(Board, GameMode.sec120, more: new[] { ("sec120_countdownModeTimer", 0), PackSeen });

            Run("touch 0,0 1,0");

            Assert.Equal(Board, Numbers());
            Assert.True(Manager.IsGameOver);
        }

        [Fact]
        public void AThreeByThreeGameOverShowsTheHighestTileReached()
        {
            // The two 32s make a 64, after which no equal neighbours are left, whatever falls in.
            ContinueBoard("16 16 8 / 8 32 4 / 32 32 2", GameMode.m3x3, more: PackSeen);
            // This touch merges the two 32s in the bottom row into a 64.
            Run("touch 0,0 1,0");
            Run("tap 0,0");
            Run("wait 3");
            Press("UIRevive.OnCloseButtonClicked");
            Press("UINoMoreMovesPopup.ClickNewGame");
            // Closing the revive popup and then choosing a new game brings up the game-over popup.
            Run("wait 1");

            // The score, the last tile, the best tile.
            Assert.Contains("popup UIGameOver: 64 | 64 | 64", Screen());
        }

        [Fact]
        public void AMoveChallengeThatRunsOutOffersAReviveWorthFiveMoves()
        {
            // The challenge at level 1 is saved with one move left, so a single merge uses it up.
            ContinueBoard("64 128 64 128 / 8 16 8 16 / 128 64 128 64 / 2 2 8 32", GameMode.challenges, "1",
                more: new (string, object)[] { ("CHALLENGES_CURRENT_LEVEL_ID", 1), ("CHALLENGES_COUNT_OPEN_CHALLENGES", 2), ("challenges1_countMoves", 1) });

            Run("touch 0,0 1,0");
            Run("wait 3");
            Assert.Contains("Revive? / +5 moves", Screen());

            // After the revive the game returns to Play with 5 moves.
            Press("UIRevive.OnReviveClicked");

            Assert.Equal(State.Play, Now);
            Assert.Contains("moves: 5", Screen());
        }
    }
}
