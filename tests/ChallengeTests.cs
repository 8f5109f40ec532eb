/*
 * Each test starts a challenge level from a written board and then checks how it ends.
 * ContinueLevel saves the level's id and open-challenge count together with the board. The test
 * then plays moves by cell through Run and checks the state, the screen text, the open-challenge
 * count or the analytics log. Boards are written top row first, with rows split by " / ". Cells
 * are named x,y with 0,0 at the bottom left, so the last written row is row 0.
 */
using System.Linq;
using Assets.Scripts.Synonia;
using PririRix.TwoForTwo;
using TabTale.Plugins.PSDK;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// How each kind of challenge is won or lost (the host's levels: 0 reach 16, 3 jam the board,
    /// 6 connect three 4s, 7 bring 64 down), played from a saved board of the level.
    /// </summary>
    public class ChallengeTests : GameTest
    {
        /// <summary>
        /// The open count defaults to id + 1, so the level being played already counts as open, and
        /// a win shows as that count going one higher: level 3 starts at 4 and the jam test expects
        /// 5. The assert checks that play has begun on the saved board before any move is sent.
        /// </summary>
        private void ContinueLevel(int id, string board, int open = 0)
        {
            ContinueBoard(board, GameMode.challenges, id.ToString(),
                more: new (string, object)[] { ("CHALLENGES_CURRENT_LEVEL_ID", id), ("CHALLENGES_COUNT_OPEN_CHALLENGES", open > 0 ? open : id + 1) });
            Assert.Equal(State.Play, Now);
        }

        /// <summary>
        /// Counts every missionCompleted event logged so far; the test compares the count before
        /// and after a move rather than expecting a fixed number.
        /// </summary>
        private int Finishes() => PSDKMgr.Instance.GetAnalyticsService().Events.Count(e => e.Name == "missionCompleted");

        /// <summary>
        /// Open is set to 3 for level 0, so this is a replay. The 2s at 0,0 and 1,0 merge into a 4,
        /// short of 16, so play goes on; the 8s at 2,0 and 3,0 then make 16 and win. The count
        /// staying at 3 shows that the replay opens nothing.
        /// </summary>
        [Fact]
        public void AReachChallengeIsWonByTheTargetAndAReplayOpensNoLevel()
        {
            ContinueLevel(0, "64 128 64 128 64 / 8 16 4 16 8 / 128 64 128 64 128 / 4 2 16 32 16 / 2 2 8 8 4", open: 3);

            Run("touch 0,0 1,0");
            Assert.Equal(State.Play, Now);
            Run("touch 2,0 3,0");
            Run("wait 1");

            Assert.Contains("popup UIFinishChallenge: EASY LEVEL 1", Screen());
            Assert.Equal(3, Rm.Challenges.CountOpenChallenges);
        }

        /// <summary>
        /// Level 3 is won by a jammed board, and this saved board is already jammed, so a single
        /// tap is enough. Open starts at id + 1 = 4 and the win raises it to 5.
        /// </summary>
        [Fact]
        public void AJammedBoardWinsAJamChallenge()
        {
            ContinueLevel(3, Jammed);

            Run("tap 0,0");
            Run("wait 1");

            Assert.Contains("popup UIFinishChallenge", Screen());
            Assert.Equal(5, Rm.Challenges.CountOpenChallenges);
        }

        /// <summary>
        /// On a reach level the same jam is a loss, but only after the revive offer is closed. The
        /// open count stays at id + 1 = 1. After the restart, the bottom left holds 8 and 8, a pair
        /// whose merge makes the level's 16.
        /// </summary>
        [Fact]
        public void AJammedBoardLosesAReachChallengeAfterTheRevive()
        {
            ContinueLevel(0, Jammed);

            Run("tap 0,0");
            Run("wait 3");
            Assert.Equal(State.Revive, Now);
            Press("UIRevive.OnCloseButtonClicked");

            Assert.Contains("popup UIFailedChallenge", Screen());
            Assert.Equal(1, Rm.Challenges.CountOpenChallenges);

            Press("UIFailedChallenge.ClickRestartGame");
            Settle();
            Assert.Equal(State.Play, Now);
            Assert.Equal(new[] { 8, 8 }, new[] { Cell(0, 0), Cell(1, 0) });
        }

        /// <summary>
        /// Level 6 wants three 4s joined in one move. The 4s at 3,0 and 4,0 are only two, so play
        /// goes on. The column of 4s at 0,0, 0,1 and 0,2 makes three and finishes the challenge.
        /// </summary>
        [Fact]
        public void AConnectChallengeNeedsEnoughTilesOfItsNumberInOneMove()
        {
            ContinueLevel(6, "64 128 64 128 64 / 8 16 8 16 8 / 4 64 128 64 128 / 4 2 16 32 16 / 4 8 2 4 4");

            Run("touch 3,0 4,0");
            Assert.Equal(State.Play, Now);
            Run("touch 0,0 0,1 0,2");
            Run("wait 1");

            Assert.Equal(State.FinishChallenge, Now);
        }

        /// <summary>
        /// The 64 starts one row up, at 0,1. Joining the 4s at 1,1 and 2,1 leaves column 0 as it
        /// was, so the game goes on. Joining the 2s at 0,0 and 1,0 puts their sum on 1,0 and
        /// empties 0,0; the 64 falls into it and the challenge is won.
        /// </summary>
        [Fact]
        public void AMoveDownChallengeIsWonWhenItsTileLandsOnTheBottomRow()
        {
            ContinueLevel(7, "8 16 8 16 / 16 8 16 8 / 64 4 4 32 / 2 2 8 16");

            Run("touch 1,1 2,1");
            Run("wait 1");
            Assert.Equal(State.Play, Now);
            Run("touch 0,0 1,0");
            Run("wait 1");

            Assert.Equal(64, Cell(0, 0));
            Assert.Equal(State.FinishChallenge, Now);
        }

        // Two tiles X on the bottom row finish the challenge once, not once for each.
        [Fact]
        public void AMoveDownChallengeIsFinishedOnceWhenTwoOfItsTilesAreDown()
        {
            // One 64 already sits on the bottom row at 3,0. Merging the 2s at 0,0 and 1,0 drops
            // the other 64 from 0,1 to 0,0, so both are down after the same move.
            ContinueLevel(7, "8 16 8 16 / 16 8 16 8 / 64 4 16 32 / 2 2 8 64");
            int before = Finishes();

            Run("touch 0,0 1,0");
            Run("wait 1");

            Assert.Equal(State.FinishChallenge, Now);
            Assert.Equal(before + 1, Finishes());
        }
    }
}
