/*
 * Each test runs one job of the game the way a player reaches it. It either launches with chosen
 * saved prefs or continues a written board. It then presses UI handlers by "Type.Method" name
 * through Press and sends touches, taps, waits and app events through Run. Press and Run return a
 * text of what happened during the step, which is how ads, purchases, shares and analytics are
 * checked. The state, the screen text and the values on Rm are read after the steps. Boards are
 * written as in the challenge tests: top row first, with cells x,y counted from the bottom left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Synonia;
using Host;
using PririRix.TwoForTwo;
using TabTale.Plugins.PSDK;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// One short run of each job of the game, started where the player starts it.
    /// </summary>
    public class JobTests : GameTest
    {
        /// <summary>
        /// The prefs hold one earlier start and the jammed board saved for 5x5. This launch adds
        /// one more, so StartCount reads 2. seconds: 1 stops the launch early, which is why the
        /// logo is still up; wait 5 then brings the loader popup offering the saved board.
        /// </summary>
        [Fact]
        public void LaunchShowsTheLogoThenOffersTheSavedBoard()
        {
            string launch = Launch(new Dictionary<string, object>
            {
                { "START_COUNT", 1 }, { "GRID_STATES_ALREADY_UPGRADE", 1 }, { "m5x5_state0", BoardJson(Jammed) },
                { "GIFT_USE_TIME", Helpers.GetCurrentUnixTimestamp() }
            }, seconds: 1);
            Assert.Contains("ad interstitial sessionStart", launch);
            Assert.Contains("logo: Loading", Screen());
            Run("wait 5");

            Assert.Contains("popup UILoaderGridPopup", Screen());
            Assert.Equal(State.LoaderGrid, Now);
            Assert.Equal(Jammed, Numbers());
            Assert.Equal(2, Rm.StartCount);
        }

        /// <summary>
        /// With no prefs at all the game opens the 3x3 lesson. A wrong pair restarts it, and the
        /// screen then matches the first snapshot exactly. The two right pairs, 0,0 with 0,1 upward
        /// and then 0,0 with 1,0 sideways, end the lesson on a 5x5 game, and StartCount stays 1.
        /// </summary>
        [Fact]
        public void FirstLaunchTeachesOnTheLessonBoardThenStartsAGame()
        {
            Launch();
            string lesson = Screen();
            Assert.StartsWith("state: Tutorial", lesson);
            Assert.Contains("board 3x3", lesson);

            // The wrong pair first: the lesson starts again on its first board.
            Run("touch 2,1 2,2");
            Run("wait 1");
            Assert.Equal(lesson, Screen());

            Run("touch 0,0 0,1");
            Run("touch 0,0 1,0");
            Run("wait 2");

            Assert.Equal(State.Play, Now);
            Assert.Contains("board 5x5", Screen());
            Assert.Equal(1, Rm.StartCount);
        }

        /// <summary>
        /// The merged value lands on the second cell touched: the 2s at 0,0 and 1,0 give a 4 at
        /// 1,0, and the score equals that same 4.
        /// </summary>
        [Fact]
        public void TwoEqualNeighboursMergeIntoTheirSum()
        {
            NewClassicGame();
            Assert.Equal(2, Cell(0, 0));
            Assert.Equal(2, Cell(1, 0));

            Run("touch 0,0 1,0");

            Assert.Equal(4, Cell(1, 0));
            Assert.Equal(4, Rm.CurrentScore);
            Assert.Contains("score: 4", Screen());
        }

        /// <summary>
        /// The mode cell is named by its mode in brackets.
        /// </summary>
        [Fact]
        public void AGameModeIsPickedFromTheModesWindow()
        {
            Launch(Returning());
            Press("UIMenu.ClickGameModes");
            Assert.Contains("window UIGameModes", Screen());

            Press("UIGameModeCell[m4x4].Select");
            Settle();

            Assert.Equal(State.Play, Now);
            Assert.Equal(GameMode.m4x4, Rm.CurrentGameMode);
            Assert.Contains("board 4x4", Screen());
        }

        /// <summary>
        /// Pair() supplies two cells that can be joined, so one real move is made before the
        /// numbers and the score are noted. After the restart, the loader's Continue must bring
        /// both back unchanged.
        /// </summary>
        [Fact]
        public void ABoardSurvivesARestartAndIsOfferedByTheLoader()
        {
            NewClassicGame();
            Run("touch " + Pair());
            string before = Numbers();
            int score = Rm.CurrentScore;

            Run("restart");
            Assert.Contains("popup UILoaderGridPopup", Screen());
            Press("UILoaderGridPopup.Continue");

            Assert.Equal(State.Play, Now);
            Assert.Equal(before, Numbers());
            Assert.Equal(score, Rm.CurrentScore);
        }

        /// <summary>
        /// The end of a game passes three screens in order: the revive offer after wait 3, the
        /// no-more-moves popup once that offer is closed, and the game-over popup after New game.
        /// The 5x5 environment is then marked finished.
        /// </summary>
        [Fact]
        public void AJammedBoardEndsTheGame()
        {
            ContinueBoard(Jammed);
            Run("tap 2,2");
            Run("wait 3");
            Press("UIRevive.OnCloseButtonClicked");
            Press("UINoMoreMovesPopup.ClickNewGame");

            Assert.Contains("popup UIGameOver", Screen());
            Assert.True(Manager.IsGameOver);
            Assert.True(GameEnvironmentManager.IsFinishedEnviroment(GameMode.m5x5));
        }

        /// <summary>
        /// Row index 4 of Numbers is the last written row, the bottom one. After the rewarded video
        /// it must read 2 2 2 4 4, so this check fixes the result of the revive shuffle.
        /// </summary>
        [Fact]
        public void ARewardedVideoRevivesOnAShuffledBoard()
        {
            ContinueBoard(Jammed);
            Run("tap 2,2");
            Run("wait 3");
            Assert.Contains("Revive?", Screen());

            string output = Press("UIRevive.OnReviveClicked");

            Assert.Contains("ad rewarded", output);
            Assert.Equal(State.Play, Now);
            Assert.True(Rm.IsAlreadyRevive);
            Assert.Equal("2 2 2 4 4", Numbers().Split(" / ")[4]);
        }

        /// <summary>
        /// The shuffle costs 10 of the 50 stars. Pair() not being null shows that the shuffled
        /// board has a move again.
        /// </summary>
        [Fact]
        public void TheNoMoreMovesPopupContinuesAfterAShuffle()
        {
            ContinueBoard(Jammed, more: ("STARS", 50));
            Run("tap 2,2");
            Run("wait 3");
            Press("UIRevive.OnCloseButtonClicked");
            Assert.Contains("popup UINoMoreMovesPopup", Screen());

            Press("UINoMoreMovesPopup.ClickShufflePowerUp");

            Assert.Equal(State.Play, Now);
            Assert.Equal(40, Rm.Stars);
            Assert.NotNull(Pair());
        }

        /// <summary>
        /// One undo brings back the numbers from before the move and shows an in-scene
        /// interstitial; the undo count is read right after that single use.
        /// </summary>
        [Fact]
        public void UndoBringsBackTheBoardBeforeTheMove()
        {
            NewClassicGame();
            string before = Numbers();
            Run("touch " + Pair());

            string output = Press("UIUndo.ClickUndoStep");

            Assert.Contains("ad interstitial inScene", output);
            Assert.Equal(before, Numbers());
            Assert.Equal(2, Rm.Undo.Count);
        }

        /// <summary>
        /// x2 costs 30 of the 100 stars. Cell 1,1 is on the fourth written row, 4 8 16 32 64, at x
        /// = 1, so its 8 becomes 16. The armed mark goes once the power-up is used.
        /// </summary>
        [Fact]
        public void X2DoublesTheTappedTile()
        {
            ContinueBoard("2 4 8 16 32 / 4 8 16 32 64 / 2 4 8 16 32 / 4 8 16 32 64 / 2 4 8 16 32", more: ("STARS", 100));
            Press("UIPowerUpPanel.ClickX2PowerUp");
            Assert.Contains("x2 armed", Screen());

            Run("tap 1,1");

            Assert.Equal(16, Cell(1, 1));
            Assert.Equal(70, Rm.Stars);
            Assert.DoesNotContain("x2 armed", Screen());
        }

        /// <summary>
        /// The hammer costs 20 of the 100 stars. Column 1 reads 4, 8, 4, 8, 4 from the bottom.
        /// Removing the 4 at 1,0 leaves 8, 4, 8, 4 in rows 0 to 3; the new tile in row 4 is not
        /// checked.
        /// </summary>
        [Fact]
        public void TheHammerRemovesTheTappedTile()
        {
            ContinueBoard("2 4 8 16 32 / 4 8 16 32 64 / 2 4 8 16 32 / 4 8 16 32 64 / 2 4 8 16 32", more: ("STARS", 100));
            Press("UIPowerUpPanel.ClickHammerPowerUp");

            Run("tap 1,0");

            // The column falls by one and a new tile comes in at the top.
            Assert.Equal(new[] { 8, 4, 8, 4 }, Enumerable.Range(0, 4).Select(r => Cell(1, r)));
            Assert.Equal(80, Rm.Stars);
        }

        /// <summary>
        /// The shuffle costs 10 of the 100 stars. Only the first and fourth written rows change,
        /// and between them they keep the same ten numbers; for example, the 2 moves from the start
        /// of the top row to the start of the fourth. The whole result is fixed as one string.
        /// </summary>
        [Fact]
        public void ShuffleSortsTheSmallTiles()
        {
            ContinueBoard("2 4 8 16 32 / 4 8 16 32 64 / 2 4 8 16 32 / 4 8 16 32 64 / 2 4 8 16 32", more: ("STARS", 100));

            Press("UIPowerUpPanel.ClickShufflePowerUp");

            Assert.Equal("4 8 16 16 32 / 4 8 16 32 64 / 2 4 8 16 32 / 2 4 8 32 64 / 2 4 8 16 32", Numbers());
            Assert.Equal(90, Rm.Stars);
        }

        /// <summary>
        /// The only equal neighbours on this board are the 2s at 0,0 and 1,0, so it is one move
        /// from a jam. The board is left idle, and the test only checks that the largest scale
        /// LargestScaleOver reports for the undo panel is above 1.1.
        /// </summary>
        [Fact]
        public void AnIdleNearlyJammedBoardPulsesTheUndoButton()
        {
            ContinueBoard("2 2 8 16 32 / 4 8 16 32 64 / 2 4 8 16 32 / 4 8 16 32 64 / 2 4 8 16 32");
            Transform undoPanel = PartOf<UIUndo>("stepPanel").transform;

            Assert.True(LargestScaleOver(15, undoPanel) > 1.1f, "the undo button did not pulse");
        }

        /// <summary>
        /// Going home from pause keeps the board: the menu shows its saved message, and the 5x5
        /// environment is not marked finished as it is after a game over.
        /// </summary>
        [Fact]
        public void PauseLeadsHomeWithTheGameSaved()
        {
            NewClassicGame();
            Press("UIController.ChangeStateToPauseInGame");
            Assert.Contains("popup UIPause", Screen());

            Press("UIPause.ClickHomeButton");

            Assert.Equal(State.Menu, Now);
            Assert.True(PartOf<UIMenu>("gameSavedMessage").activeSelf);
            Assert.False(GameEnvironmentManager.IsFinishedEnviroment(GameMode.m5x5));
        }

        /// <summary>
        /// The returning player starts signed in, so the button reads Sign out; one click signs out
        /// and turns the button to Sign in.
        /// </summary>
        [Fact]
        public void SettingsSignOutOfGameServices()
        {
            Launch(Returning());
            Press("UIMenu.ClickSettingsButton");
            Assert.Contains("popup UISettings", Screen());
            Assert.Contains("Sign out", Screen());

            Press("UISettings.ClickGPGSign");

            Assert.Contains("Sign in", Screen());
            Assert.False(GameServicesIntegration.Instance.IsAuthenticated);
        }

        /// <summary>
        /// The 256 saved as the best 5x5 tile must appear on the menu. The blur check reads a
        /// radius of 7 from the material the backdrop image draws with.
        /// </summary>
        [Fact]
        public void TheMenuShowsTheBestTileAndTheLeaderboards()
        {
            Launch(Returning(("BEST_CELL_NUM_m5x5", 256)));
            Assert.Contains("256", Screen());
            // The menu's window blurs its own backdrop.
            Assert.Equal(7f, PartOf<PririRix.UI.UIAnimWindow>("bgBlur").GetComponent<Image>().materialForRendering.GetFloat("_Radius"));

            Assert.Contains("social show leaderboards", Press("UIMenu.ShowLeaderboard"));
        }

        /// <summary>
        /// PayNextPurchase lets the next store purchase go through; without it the store fails the
        /// purchase, as StarsAreBoughtOnlyWhenTheStorePays shows. The skin in cell 1 has id 8, and
        /// after the buy it is both worn and owned.
        /// </summary>
        [Fact]
        public void APaidSkinIsBoughtAndWorn()
        {
            Launch(Returning());
            Press("UIMenu.ClickShopButton");
            Assert.Contains("window UISkins", Screen());

            StoreController.PayNextPurchase();
            Assert.Contains("purchase com.norsano.twodots.winter paid", Press("UISkinCell[1].BuySkin"));

            Assert.Equal(8, Rm.Skins.CurrentSkinId);
            Assert.True(Rm.Skins.IsBuySkin(8));
        }

        /// <summary>
        /// The pack picked by the argument 1 is worth 100 stars. The unpaid first try fails and
        /// leaves 0 stars; the paid second try gives the 100.
        /// </summary>
        [Fact]
        public void StarsAreBoughtOnlyWhenTheStorePays()
        {
            Launch(Returning());
            Press("UIMenu.ClickCoinButton");
            Assert.Contains("popup UIShopStars", Screen());

            Assert.Contains("purchase com.norsano.twodots.small failed", Press("UIShopStars.ClickBuyStars 1"));
            Assert.Equal(0, Rm.Stars);

            StoreController.PayNextPurchase();
            Press("UIShopStars.ClickBuyStars 1");
            Assert.Equal(100, Rm.Stars);
        }

        /// <summary>
        /// A buy the store does not pay leaves ads on. Once the buy is paid, starting a game shows
        /// no interstitial.
        /// </summary>
        [Fact]
        public void RemovedAdsStopTheInterstitials()
        {
            Launch(Returning());
            Press("UIMenu.BuyRemoveAds");
            Assert.False(Rm.IsNoAds);

            StoreController.PayNextPurchase();
            Press("UIMenu.BuyRemoveAds");

            Assert.True(Rm.IsNoAds);
            Assert.DoesNotContain("ad interstitial", Press("UIMenu.ClickPlayGame"));
        }

        /// <summary>
        /// A restore that finds nothing still sets IS_ALREADY_RESTORE to 1.
        /// </summary>
        [Fact]
        public void ARestoreWithNothingToRestoreSaysSo()
        {
            Launch(Returning());
            Press("UIMenu.ClickSettingsButton");

            Assert.Contains("restore failed", Press("UISettings.RestorePurchases"));

            Assert.Contains("No previous purchases to restore", Screen());
            Assert.Equal(1, PlayerPrefs.GetInt("IS_ALREADY_RESTORE"));
        }

        /// <summary>
        /// The pack's creation time is set 3500 seconds back. The expected text fits a 48-hour
        /// offer: 172800 - 3500 = 169300 s, which is 1d 23h 01m 40s shown without its seconds.
        /// Buying the pack finishes it and the game carries on into play.
        /// </summary>
        [Fact]
        public void TheStarterPackIsOfferedAndBought()
        {
            Launch(Returning(("SP_CREATED_TIME", Helpers.GetCurrentUnixTimestamp() - 3500)));
            Press("UIMenu.ClickPlayGame");
            Assert.Contains("popup UIStarterPack: Time left: 1d 23h 01m", Screen());

            StoreController.PayNextPurchase();
            Press("UIStarterPack.ClickBuy");

            Assert.True(Rm.StarterPack.IsFinished);
            Assert.Equal(State.Play, Now);
        }

        /// <summary>
        /// A player who starts with no stars gets 25 from one menu video.
        /// </summary>
        [Fact]
        public void AMenuVideoGivesStars()
        {
            Launch(Returning());
            Assert.Contains("ad rewarded", Press("UIMenu.ClickRewardedAd"));
            Assert.Equal(25, Rm.Stars);
        }

        /// <summary>
        /// The gift was last used 13 hours ago. Getting it, running wait 3 and pressing OK gives 30
        /// stars, makes the gift unavailable and returns to the menu.
        /// </summary>
        [Fact]
        public void TheDailyGiftGivesThirtyStars()
        {
            Launch(Returning(("GIFT_USE_TIME", Helpers.GetCurrentUnixTimestamp() - 13 * 3600)));
            Press("UITopLeftAreaInMenu.Click");
            Assert.Contains("popup UIGift", Screen());

            Press("UIGift.ClickGetGift");
            Run("wait 3");
            Press("UIGift.ClickOk");

            Assert.Equal(30, Rm.Stars);
            Assert.False(Rm.Gift.IsAvailable);
            Assert.Equal(State.Menu, Now);
        }

        /// <summary>
        /// The word status has four of its five marks set to 1, and the bottom-left 2 is written
        /// 2'E. Merging it with the 2 at 1,0 brings up the quest popup. Its reward is 10 stars and
        /// leaves the quest in its timeout state.
        /// </summary>
        [Fact]
        public void TheLastQuestLetterOpensTheWordAndItsReward()
        {
            ContinueBoard("2 4 8 16 32 / 4 8 16 32 64 / 2 4 8 16 32 / 4 8 16 32 64 / 2'E 2 8 16 32",
                more: new (string, object)[] { ("DQ_CURRENT_WORD_INDEX", 0), ("DQ_WORD_STATUS", "11110"), ("DQ_OPENED_WORD_TIME", "0") });

            Run("touch 0,0 1,0");
            Assert.Contains("popup UIDailyQuest", Screen());

            Press("UIDailyQuest.GetReward");

            Assert.Equal(10, Rm.Stars);
            Assert.Equal(DailyQuestState.Timeout, Rm.DailyQuest.State);
        }

        /// <summary>
        /// Mission(0, 19) is the first mission with 19 of its 20 eights made, as the popup shown at
        /// the start confirms. Merging the 4s at 0,0 and 1,0 makes the 20th 8; claiming it pays 20
        /// stars and moves on to mission id 1.
        /// </summary>
        [Fact]
        public void ACompletedMissionIsClaimed()
        {
            ContinueBoard("2 4 8 16 32 / 4 8 16 32 64 / 2 4 8 16 32 / 4 8 16 32 64 / 4 4 8 16 32",
                more: new (string, object)[] { ("BEST_CELL_NUM_m5x5", 128), ("M_CURR_MISSION", Mission(0, 19)) });
            Assert.Contains("popup UIMissions: Mission 1 | Make 8 20 times | 19/20", Screen());
            Press("UIMissions.ClickClose");

            Run("touch 0,0 1,0");
            Run("wait 3");
            Assert.Contains("popup UIMissions", Screen());

            Press("UIMissions.ClickClaim");

            Assert.Equal(20, Rm.Stars);
            Assert.Equal(1, Rm.Mission.CurrentMission.Id);
        }

        /// <summary>
        /// Three groups of 15 levels make 45, and only the first level is open. FindField gives the
        /// private bg field, read from each level by reflection. The level-0 button starts Reach
        /// 16; joining 0,0 and 1,0 wins it, and the open count goes from 1 to 2.
        /// </summary>
        [Fact]
        public void TheFirstChallengeIsWonAndOpensTheNext()
        {
            Launch(Returning());
            Press("UIMenu.ClickChallenges");
            string fifteen = string.Join(" | ", Enumerable.Range(1, 15));
            Assert.Contains("window UIChallenges: " + fifteen + " | " + fifteen + " | " + fifteen + Environment.NewLine, Screen());
            Assert.Contains("levels open: 1/45", Screen());
            // Each group's buttons stand on the group's own shadow colour.
            Assert.Equal(3, Game.Scene.Roots.SelectMany(r => r.GetComponentsInChildren<UIChallengeLevel>(true))
                .Select(l => ((Image)Scene.FindField(typeof(UIChallengeLevel), "bg").GetValue(l)).color).Distinct().Count());

            Press("UIChallengeLevel[Level0].Click");
            Settle();
            Assert.Contains("challenge 1: Reach 16", Screen());
            Run("touch 0,0 1,0");
            Run("wait 1");

            Assert.Contains("popup UIFinishChallenge", Screen());
            Assert.Equal(2, Rm.Challenges.CountOpenChallenges);
        }

        /// <summary>
        /// The 256s at 0,0 and 1,0 merge into 512, which pays the 5 stars shown. The second
        /// Continue collects them and closes the popup.
        /// </summary>
        [Fact]
        public void ReachingA512PaysStars()
        {
            ContinueBoard("2 4 8 16 32 / 4 8 16 32 64 / 2 4 8 16 32 / 4 8 16 32 64 / 256 256 8 16 32");

            Run("touch 0,0 1,0");
            Assert.Contains("popup UIReachedStar: 512 reached! | 5", Screen());

            // Continue within the popup's first second leaves it up and pays nothing.
            Press("UIReachedStar.ClickContinue");
            Assert.Equal(0, Rm.Stars);
            Press("UIReachedStar.ClickContinue");

            Assert.Equal(5, Rm.Stars);
            Assert.DoesNotContain("UIReachedStar", Screen());
        }

        [Fact]
        public void AGameOverAt512AsksForARating()
        {
            ContinueBoard(Jammed.Replace("2 4 2 4 2 / 4", "512 4 2 4 2 / 4"));
            Run("tap 2,2");
            Run("wait 3");
            Press("UIRevive.OnCloseButtonClicked");
            Press("UINoMoreMovesPopup.ClickNewGame");
            Run("wait 1");
            Assert.Contains("popup UIRateUs", Screen());

            Assert.Contains("OpenURL market://", Press("UIRateUs.ClickYes"));
            Assert.Equal(2, Rm.RateUsValue);
        }

        /// <summary>
        /// A 4x4 board is saved as well, so a second game over can be reached by continuing it.
        /// </summary>
        [Fact]
        public void TheGameOverScreenshotIsShared()
        {
            ContinueBoard(Jammed, more: ("m4x4_state0", BoardJson("2 4 2 4 / 4 2 4 2 / 2 4 2 4 / 4 2 4 2")));
            Run("tap 2,2");
            Run("wait 3");

            Assert.Contains("share I am playing this number puzzle, join me!", Press("UIController.SocialShare"));

            // The next game over, on the saved 4x4 board, frees the first screenshot.
            Texture2D first = GameManager.CurrTextureScreenshot;
            Press("UIRevive.OnCloseButtonClicked");
            Press("UINoMoreMovesPopup.ClickNewGame");
            Press("UIGameOver.ClickHome");
            Press("UIMenu.ClickGameModes");
            Press("UIGameModeCell[m4x4].Select");
            Press("UILoaderGridPopup.Continue");
            Run("tap 2,2");
            Run("wait 3");
            // Texture2D converts to bool through Object's operator, which is false for a destroyed
            // object, so this passes only once the first screenshot has been destroyed.
            Assert.False(first);
            Assert.Contains("share I am playing this number puzzle, join me!", Press("UIController.SocialShare"));
        }

        [Fact]
        public void MoreAppsOpensTheAppShelf()
        {
            Launch(Returning());
            Assert.Contains("ad appshelf", Press("UIController.OnMoreAppsButtonClicked"));
        }

        /// <summary>
        /// Back works as a toggle: the first press pauses the game and the second resumes it.
        /// </summary>
        [Fact]
        public void BackPausesAndResumesAGame()
        {
            NewClassicGame();
            Run("back");
            Assert.Equal(State.Pause, Now);
            Run("back");
            Assert.Equal(State.Play, Now);
        }

        /// <summary>
        /// Leaving the app and coming back shows the session-start interstitial again, logs the
        /// shop impression and leaves time running at normal speed.
        /// </summary>
        [Fact]
        public void AReturnToTheAppShowsTheSessionAdAndRestartsTheClock()
        {
            Launch(Returning());
            Run("pause");
            string output = Run("resume");

            Assert.Contains("ad interstitial sessionStart", output);
            Assert.Contains("analytics iap_shop_impression", output);
            Assert.Equal(1f, Time.timeScale);
        }

        /// <summary>
        /// Ten clicks open the panel. The expected board doubles every number and keeps the /
        /// separators, so 2 4 / 8 16 would become 4 8 / 16 32.
        /// </summary>
        [Fact]
        public void TheDeveloperPanelOpensAfterTenTapsAndDoublesTheTiles()
        {
            NewClassicGame();
            string before = Numbers();
            for (int i = 0; i < 10; i++)
            {
                Press("UIDeveloperPanel.ClickForOpenDeveloperPanel");
            }
            Assert.True(PartOf<UIDeveloperPanel>("developerPanel").activeSelf);

            Press("UIDeveloperPanel.ClickDoublesDots");

            Assert.Equal(string.Join(" ", before.Split(' ').Select(n => n == "/" ? n : (int.Parse(n) * 2).ToString())), Numbers());
        }

        /// <summary>
        /// Two gameplay starts in a row log missionStarted events whose gameCount differs by
        /// exactly 1. The first value is read from the log, not assumed.
        /// </summary>
        [Fact]
        public void AnalyticsCountTheGamesOfAMode()
        {
            NewClassicGame();
            AnalyticsService analytics = PSDKMgr.Instance.GetAnalyticsService();

            DeltaDNAAnalytics.Instance.TrackGameplayStart(Rm, true);
            int first = Convert.ToInt32(analytics.Events.Last().Parameters["gameCount"]);
            DeltaDNAAnalytics.Instance.TrackGameplayStart(Rm, true);

            AnalyticsEvent second = analytics.Events.Last();
            Assert.Equal("missionStarted", second.Name);
            Assert.Equal(first + 1, Convert.ToInt32(second.Parameters["gameCount"]));
        }

        /// <summary>
        /// Four states are added with Desk0_0 = 2 &lt;&lt; i, that is 4, 8, 16 and 32. Only the
        /// three newest are kept, so the current state is 32 and the one two back is 8. A new
        /// manager for the same mode reads the same three, so the history is stored in prefs and
        /// not only held in memory.
        /// </summary>
        [Fact]
        public void TheSavedBoardHistoryKeepsTheThreeNewest()
        {
            Launch(Returning());
            GameEnvironmentManager environment = new GameEnvironmentManager(GameMode.m3x3);
            environment.New(GameMode.m3x3);
            for (int i = 1; i <= 4; i++)
            {
                environment.AddGridState(new Dictionary<string, string> { { "Desk0_0", (2 << i).ToString() } });
            }

            GameEnvironmentManager reloaded = new GameEnvironmentManager(GameMode.m3x3);
            Assert.Equal(3, environment.CountGridStates);
            Assert.Equal(3, reloaded.CountGridStates);
            Assert.Equal("32", reloaded.GetCurrentGridState()["Desk0_0"]);
            Assert.Equal("8", reloaded.GetPrevPrevGridState()["Desk0_0"]);
            Assert.True(reloaded.IssetEnviroment(GameMode.m3x3));
        }

        /// <summary>
        /// No closes the popup and play goes on; Yes ends in the menu.
        /// </summary>
        [Fact]
        public void AMessagePopupAsksBeforeARestartAndNoKeepsTheGame()
        {
            NewClassicGame();
            Press("UIController.ShowRestartGameConfirmPopup");
            Assert.Contains("popup UIMessagePopup: Do you want to restart?", Screen());

            Press("UIMessagePopup.noButton");
            Assert.Equal(State.Play, Now);
            Assert.DoesNotContain("UIMessagePopup", Screen());

            Press("UIController.ShowRestartGameConfirmPopup");
            Press("UIMessagePopup.yesButton");
            Assert.Equal(State.Menu, Now);
        }
    }
}
