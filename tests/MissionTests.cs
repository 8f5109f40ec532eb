/*
 * Tests how missions start, which moves advance them, what ending a game resets, and what claiming
 * does. Each test loads a saved 5x5 or 3x3 board from a string and then drives the game by
 * touches, button presses and waits. The Current property reads the active mission back after each
 * step. The PlayWithMission helper seeds the mission state in the save and closes the popup that
 * loading opens. After that, each test starts in Play with the chosen mission active.
 */
using System.Linq;
using Assets.Scripts.Synonia;
using PririRix.TwoForTwo;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Missions: when they start, which deed moves which mission on, what a game's end resets, and
    /// the claim.
    /// </summary>
    public class MissionTests : GameTest
    {
        /// <summary>
        /// Rows are written from top to bottom, and y=0 is the bottom row "4 4 2 2 32". Touching
        /// 2,0 and 3,0 merges two 2s, and touching 0,0 and 1,0 merges two 4s into an 8.
        /// </summary>
        private const string Board = "2* 4 8 16 32 / 4 8 16 32 64 / 2 4 8 16 32 / 4 8 16 32 64 / 4 4 2 2 32";

        private static Mission Current => Rm.Mission.CurrentMission;

        /// <summary>
        /// The saved board with mission id at progress current; the popup the loader opens for it
        /// is closed.
        /// </summary>
        private void PlayWithMission(int id, int current = 0, string board = Board, GameMode mode = GameMode.m5x5, params (string, object)[] more)
        {
            (string, object)[] mission = { ("BEST_CELL_NUM_m5x5", 128), ("M_CURR_MISSION", Mission(id, current)) };
            // BEST_CELL_NUM_m5x5 at 128 leaves missions unlocked, since the first test shows they
            // start with the first 128. Any extra save entries are appended after the mission
            // ones.
            ContinueBoard(board, mode, more: mission.Concat(more).ToArray());
            Assert.Equal(State.Missions, Now);
            Press("UIMissions.ClickClose");
            Assert.Equal(State.Play, Now);
        }

        [Fact]
        public void MissionsStartWithTheFirst128OnTheClassicBoard()
        {
            // The bottom row holds two 64s but no 128 has been made yet, so no mission exists and
            // the Id is -1.
            ContinueBoard("2 4 8 16 32 / 4 8 16 32 64 / 2 4 8 16 32 / 4 8 16 32 8 / 64 64 2 16 32");
            Assert.Equal(-1, Current.Id);
            Assert.Equal(State.Play, Now);

            // Merging the two 64s makes the first 128, which starts mission 0 and opens its popup.
            Run("touch 0,0 1,0");

            Assert.Equal(0, Current.Id);
            Assert.Contains("popup UIMissions: Mission 1 | Make 8 20 times | 0/20", Screen());
        }

        [Fact]
        public void AMatchMissionCountsOnlyMergesIntoItsNumber()
        {
            PlayWithMission(0);

            // The two 2s merge into a 4, which does not count towards "Make 8", so progress stays
            // 0.
            Run("touch 2,0 3,0");
            Assert.Equal(0, Current.Current);
            Run("touch 0,0 1,0");

            Assert.Equal(1, Current.Current);
            // The new progress is also written to the save straight away.
            Assert.Contains("\"current\":1", PlayerPrefs.GetString("M_CURR_MISSION"));
        }

        /// <summary>
        /// Mission 0 keeps its 3 after the game ends. Mission 5 loses a progress of 3 but keeps 10,
        /// which by the test's name counts as done.
        /// </summary>
        [Theory]
        [InlineData(0, 3, 3)]
        [InlineData(5, 3, 0)]
        [InlineData(5, 10, 10)]
        public void TheEndOfAGameResetsOneGameMissionsThatAreNotDone(int id, int current, int after)
        {
            PlayWithMission(id, current);

            Press("UIController.ChangeStateToPauseInGame");
            Press("UIPause.ClickHomeButton");

            Assert.Equal(State.Menu, Now);
            Assert.Equal(after, Current.Current);
        }

        [Fact]
        public void CollectedStarsCountForACoinMission()
        {
            PlayWithMission(1, board: "2 4 8 16 32 / 4 8 16 32 64 / 2 4 8 16 32 / 4 8 16 32 64 / 4 4 2* 2 32");

            // The starred 2 at 2,0 is merged; after a second's wait the star is collected, the
            // stars go to 1 and the coin mission goes to 1.
            Run("touch 2,0 3,0");
            Run("wait 1");

            Assert.Equal(1, Rm.Stars);
            Assert.Equal(1, Current.Current);
        }

        [Fact]
        public void OnlyTheHammerCountsForAHammerMission()
        {
            // The 100 stars pay for both power-ups. The X2 tap on 1,1 must leave the mission at 0
            // before the hammer tap counts.
            PlayWithMission(6, more: ("STARS", 100));

            Press("UIPowerUpPanel.ClickX2PowerUp");
            Run("tap 1,1");
            Assert.Equal(0, Current.Current);
            Press("UIPowerUpPanel.ClickHammerPowerUp");
            Run("tap 1,1");

            Assert.Equal(1, Current.Current);
        }

        [Fact]
        public void MergesOnTheSmallBoardCountForThe3x3Mission()
        {
            PlayWithMission(4, board: "8 16 32 / 16 32 64 / 2 2 4", mode: GameMode.m3x3);

            Run("touch 0,0 1,0");

            Assert.Equal(1, Current.Current);
        }

        [Fact]
        public void WearingAnotherSkinCompletesTheSkinMission()
        {
            Launch(Returning(("BEST_CELL_NUM_m5x5", 128), ("M_CURR_MISSION", Mission(10)), ("SKIN_BOUGHT_8", 1)));
            Press("UIMenu.ClickShopButton");

            // SKIN_BOUGHT_8 in the save lets this cell be selected without a purchase; leaving the
            // shop returns to the menu with the mission completed.
            Press("UISkinCell[1].SelectSkin");
            Press("UIController.ChangeToPrevState");

            Assert.Equal(State.Menu, Now);
            Assert.True(Current.IsCompleted);
        }

        [Fact]
        public void AClaimBeforeTheMissionIsDoneIsRefused()
        {
            Launch(Returning(("BEST_CELL_NUM_m5x5", 128), ("M_CURR_MISSION", Mission(0, 5))));
            Press("UITopLeftAreaInMenu.Click");
            Assert.Contains("popup UIMissions", Screen());

            // Mission 0 is at 5 of its 20. Claiming it adds no stars and keeps the same mission
            // active.
            Press("UIMissions.ClickClaim");

            Assert.Equal(0, Rm.Stars);
            Assert.Equal(0, Current.Id);
        }
    }
}
