/*
 * Each test loads a saved board through ContinueBoard, runs touch, tap and wait commands on it,
 * and then checks the numbers on the tiles, the score, the stars or the game state. Boards are
 * written with the top row first, but a cell given as "column,row" counts rows from the bottom.
 * The tests treat the cells of one touch as a single drag, taken in the order they are listed.
 */
using System.Linq;
using Assets.Scripts.Synonia;
using PririRix.TwoForTwo;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The board's rules: which tiles a drag takes, what they merge into, how the columns fall and
    /// refill, and when a board is jammed.
    /// </summary>
    public class BoardTests : GameTest
    {
        // Rows top first: five 8s in a row, and 2s in a square at the bottom left with a third
        // beside it.
        private const string Runs = "64 128 64 128 64 / 8 8 8 8 8 / 128 64 128 64 128 / 2 2 16 32 16 / 2 2 2 32 4";

        [Fact]
        public void AChainMergesIntoTheLargestPowerOfTwoMultipleOfItsFirstTileWithinTheSum()
        {
            ContinueBoard("64 128 64 128 64 / 8 8 8 8 8 / 128 64 128 64 128 / 4 4 4 4 16 / 2 2 2 32 16");

            // Five 8s (40) make 32, four 4s (16) make 16, three 2s (6) make 4; the last tile keeps it.
            Run("touch 0,3 1,3 2,3 3,3 4,3");
            Assert.Equal(32, Cell(4, 3));
            Assert.Equal(64, Rm.CurrentScore);
            Run("touch 0,1 1,1 2,1 3,1");
            Assert.Equal(16, Cell(3, 1));
            Run("touch 0,0 1,0 2,0");
            Assert.Equal(4, Cell(2, 0));
            Assert.Equal(64 + 32 + 4, Rm.CurrentScore);
            // Returning saves no best score, so the best score is the 100 reached in this game.
            Assert.Equal(100, Rm.BestScore);
        }

        [Fact]
        public void ADragTakesOnlyOrthogonalNeighboursEqualToTheFirstTileAndFillsASkippedRun()
        {
            ContinueBoard(Runs);

            // 0,0 and 1,1 touch only at a corner, and 2,0 (a 2) and 3,0 (a 32) hold different
            // numbers, so neither drag changes the board.
            Run("touch 0,0 1,1");
            Run("touch 2,0 3,0");
            Assert.Equal(Runs, Numbers());
            Assert.Equal(0, Rm.CurrentScore);

            // From the first 8 straight to the last: the three between are taken too.
            Run("touch 0,3 4,3");
            Assert.Equal(32, Cell(4, 3));
        }

        [Fact]
        public void GoingBackOverATakenTileCutsTheChain()
        {
            ContinueBoard(Runs);

            Run("touch 0,3 1,3 2,3 1,3");

            // Going back to 1,3 leaves only the first two 8s in the chain, and they merge into 16
            // at 1,3.
            Assert.Equal(16, Cell(1, 3));
            Assert.Equal(new[] { 8, 8, 8 }, new[] { Cell(2, 3), Cell(3, 3), Cell(4, 3) });
        }

        [Fact]
        public void ALoopBackToTheFirstTileMergesIntoTheFirstTileInsteadOfCuttingTheChain()
        {
            ContinueBoard(Runs);

            Run("touch 1,1 1,0 0,0 0,1 1,1");

            // The four 2s make 8 at 1,1, and it falls into the empty 1,0. Column 0 loses both of
            // its 2s, so its 128 drops to the bottom row.
            Assert.Equal(new[] { 128, 8 }, new[] { Cell(0, 0), Cell(1, 0) });
            Assert.Equal(16, Rm.CurrentScore);
        }

        [Fact]
        public void TheTilesAboveAMergeFallAndNewSmallTilesComeInAtTheTop()
        {
            ContinueBoard(Runs);

            Run("touch 0,0 0,1");

            // The two 2s make 4 at 0,1, and it falls to the bottom with the column's 128, 8 and 64
            // above it. The one empty cell left at row 4 gets a new small tile.
            Assert.Equal(new[] { 4, 128, 8, 64 }, Enumerable.Range(0, 4).Select(r => Cell(0, r)));
            Assert.Contains(Cell(0, 4), new[] { 2, 4, 8 });
            Assert.Equal(OtherColumns(Runs), OtherColumns(Numbers()));
        }

        private static string[] OtherColumns(string board)
        {
            // Each row loses its first number, so only columns 1 to 4 are compared.
            return board.Split(" / ").Select(row => string.Join(" ", row.Split(' ').Skip(1))).ToArray();
        }

        [Fact]
        public void EachStarTakenInAMergeGivesAStar()
        {
            ContinueBoard("64 128 64 128 64 / 8 8 8 8 8 / 128 64 128 64 128 / 4 8 16 32 16 / 2* 2 2* 32 4");

            // The chain takes both starred 2s, at 0,0 and 2,0.
            Run("touch 0,0 1,0 2,0");
            Run("wait 1");

            Assert.Equal(2, Rm.Stars);
            Assert.Contains("stars: 2", Screen());
        }

        [Fact]
        public void AFullBoardWithoutEqualNeighboursEndsAtTheNextTapThenOffersAReviveForFiveSeconds()
        {
            ContinueBoard(Jammed);

            Run("tap 4,4");
            Assert.True(Manager.IsGameOver);
            // The revive offer is open after 3 s. After 6 s more it is past its five seconds, and
            // the game moves on to the no-more-moves popup.
            Run("wait 3");
            Assert.Equal(State.Revive, Now);
            Run("wait 6");
            Assert.Equal(State.NoMoreMoves, Now);
            Assert.Contains("popup UINoMoreMovesPopup", Screen());
        }

        [Fact]
        public void OneEqualPairAnywhereKeepsTheGameGoing()
        {
            // Only the 2 at 0,0 has equal neighbours, at 0,1 and 1,0. Every other cell differs
            // from each cell beside it.
            ContinueBoard("4 2 4 2 4 / 2 4 2 4 2 / 4 2 4 2 4 / 2 4 2 4 2 / 2 2 4 2 4");

            Run("tap 4,4");
            Run("wait 4");

            Assert.False(Manager.IsGameOver);
            Assert.Equal(State.Play, Now);
        }
    }
}
