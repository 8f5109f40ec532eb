/*
 * Plays or seeds saved games, restarts the program, and checks what the stored preferences bring
 * back. Cases either play through the UI or seed keys via Launch and Returning, then compare the
 * board printed by Numbers and the score with what was stored; a restart keeps the preferences, so
 * keys written between runs are read at the next launch.
 */
using System.Collections.Generic;
using Assets.Scripts.Synonia;
using PririRix.TwoForTwo;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The saves across restarts of the program: a board per mode, none once a game ended, the
    /// one move from the old single save, and the goods.
    /// </summary>
    public class SaveTests : GameTest
    {
        /// <summary>
        /// Fails at once if Home does not reach the menu, so later presses never land on the wrong
        /// screen.
        /// </summary>
        private void GoHome()
        {
            Press("UIController.ChangeStateToPauseInGame");
            Press("UIPause.ClickHomeButton");
            Assert.Equal(State.Menu, Now);
        }

        [Fact]
        public void EachModeKeepsItsOwnBoard()
        {
            NewClassicGame();
            Run("touch " + Pair());
            string classic = Numbers();
            GoHome();
            Press("UIMenu.ClickGameModes");
            Press("UIGameModeCell[m4x4].Select");
            Settle();
            Run("touch " + Pair());
            string small = Numbers();

            // The 4x4 board was played last, so the loader offers it first; the classic board
            // needs a trip home and Play.
            Run("restart");
            Assert.Equal(State.LoaderGrid, Now);
            Press("UILoaderGridPopup.Continue");
            Assert.Equal(small, Numbers());
            GoHome();
            Press("UIMenu.ClickPlayGame");
            Assert.Equal(State.LoaderGrid, Now);
            Press("UILoaderGridPopup.Continue");

            // Classic play is m5x5, and its board must be the one saved before switching.
            Assert.Equal(GameMode.m5x5, Rm.CurrentGameMode);
            Assert.Equal(classic, Numbers());
        }

        [Fact]
        public void AnEndedGameIsNotOfferedAgain()
        {
            ContinueBoard(Jammed, more: ("SP_IS_FINISHED", 1));
            Run("tap 0,0");
            Run("wait 3");
            Run("back");
            Run("back");
            Assert.Equal(State.GameOver, Now);

            // The ended game is not saved, so the restart opens the menu, not the loader, and Play
            // gives a fresh board.
            Run("restart");
            Assert.Equal(State.Menu, Now);
            Press("UIMenu.ClickPlayGame");
            Settle();

            Assert.Equal(State.Play, Now);
            Assert.NotEqual(Jammed, Numbers());
        }

        [Fact]
        public void ANewGameFromTheLoaderDropsTheSavedBoardAndScore()
        {
            const string board = "2 4 8 16 32 / 4 8 16 32 64 / 2 4 8 16 32 / 4 8 16 32 64 / 2 2 8 16 32";
            const string older = "4 8 16 32 64 / 2 4 8 16 32 / 4 8 16 32 64 / 2 4 8 16 32 / 4 4 16 32 64";
            // state0 is the board shown, state1 and state2 are older boards undo could restore,
            // stored with a score of 40.
            Launch(Returning(("m5x5_isFinishedGame", 0), ("m5x5_state0", BoardJson(board)), ("m5x5_state1", BoardJson(older)),
                ("m5x5_state2", BoardJson(older)), ("m5x5_score", 40)));
            Assert.Equal(State.LoaderGrid, Now);

            Press("UILoaderGridPopup.NewGame");
            Settle();

            Assert.Equal(State.Play, Now);
            Assert.NotEqual(board, Numbers());
            Assert.Equal(0, Rm.CurrentScore);

            // Nor does the old game come back at the next launch, however far undo goes.
            Run("restart");
            Press("UILoaderGridPopup.Continue");
            // Two undos with a pause between, the most allowed in a row, still must not reach the
            // older board.
            Press("UIUndo.ClickUndoStep");
            Run("wait 1");
            Press("UIUndo.ClickUndoStep");
            Assert.NotEqual(older, Numbers());
        }

        [Fact]
        public void ContinuingShowsOneFollowUpTheGiftBeforeTheMissions()
        {
            // The gift was taken 13 hours ago, past its 12 hour wait, so the gift screen comes
            // first and the missions stay hidden.
            ContinueBoard("2 4 8 16 32 / 4 8 16 32 64 / 2 4 8 16 32 / 4 8 16 32 64 / 2 2 8 16 32",
                more: new (string, object)[] { ("GIFT_USE_TIME", Helpers.GetCurrentUnixTimestamp() - 13 * 3600), ("BEST_CELL_NUM_m5x5", 128), ("M_CURR_MISSION", Mission(0)) });

            Assert.Equal(State.Gift, Now);
            Assert.DoesNotContain("UIMissions", Screen());
        }

        [Fact]
        public void AGoodsValueIsSavedWhenTheProgramEndsAndReadBackAtTheNextLaunch()
        {
            Launch(Returning());
            Press("Goods.OnSetGoodsActionEvent coins 7");

            // The first end saves the value set, the second the value read back at launch.
            Run("restart");
            Run("restart");

            // Reads the key itself, so 7 here proves the value survived a full read and rewrite.
            Assert.Equal(7, PlayerPrefs.GetInt("GOODS_coins"));
        }

        [Fact]
        public void TheOldSingleSaveIsMovedToTheClassicBoardOnce()
        {
            const string board = "2 4 8 16 32 / 4 8 16 32 64 / 2 4 8 16 32 / 4 8 16 32 64 / 2 2 8 16 32";
            Launch(new Dictionary<string, object>
            {
                { "START_COUNT", 1 }, { "GridJson_0", BoardJson(board) }, { "Score", 50 }, { "GIFT_USE_TIME", Helpers.GetCurrentUnixTimestamp() }
            });

            Assert.Equal(State.LoaderGrid, Now);
            Assert.Equal(board, Numbers());
            Assert.Equal(50, Rm.CurrentScore);

            // Overwrites the old key; if the move ran again at launch, this board would replace
            // the classic one.
            PlayerPrefs.SetString("GridJson_0", BoardJson("4 2 8 16 32 / 8 4 16 32 64 / 4 2 8 16 32 / 8 4 16 32 64 / 4 4 8 16 32"));
            Run("restart");
            Assert.Equal(board, Numbers());
        }
    }
}
