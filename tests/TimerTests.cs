/*
 * Seeds the stored timestamps, launches, and checks each timer's state and printed countdown, then
 * moves the timestamp past its limit and restarts to see the state change. Timestamps are stored
 * as strings of Unix seconds.
 */
using System.Linq;
using Assets.Scripts.Synonia;
using Assets.Scripts.Synonia.Grid;
using PririRix.TwoForTwo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The clock rules kept across launches: the daily gift (12 h), the quest word (2 h after its
    /// reward) and the starter pack offer (two days less a minute).
    /// </summary>
    public class TimerTests : GameTest
    {
        /// <summary>
        /// Now less the given hours, as Unix seconds in string form; 1.5 gives now minus 5400.
        /// </summary>
        private static string HoursAgo(double hours) => (Helpers.GetCurrentUnixTimestamp() - hours * 3600).ToString();

        [Fact]
        public void TheGiftComesBackTwelveHoursAfterItWasTaken()
        {
            Launch(Returning(("GIFT_USE_TIME", HoursAgo(1))));
            Assert.False(Rm.Gift.IsAvailable);
            // Taken an hour ago, 11 hours remain, a few seconds less by the time it prints, so it
            // reads 10:59.
            Assert.StartsWith("10:59:", Rm.Gift.PrintTime);
            Assert.False(PartOf<UITopLeftAreaInMenu>("dailyGiftPanel").activeInHierarchy);

            // 12.01 hours is just past the wait, so after the restart the gift and its menu panel
            // are back.
            PlayerPrefs.SetString("GIFT_USE_TIME", HoursAgo(12.01));
            Run("restart");

            Assert.True(Rm.Gift.IsAvailable);
            Assert.True(PartOf<UITopLeftAreaInMenu>("dailyGiftPanel").activeInHierarchy);
        }

        [Fact]
        public void AVideoMakesTheGiftFiftyStars()
        {
            Launch(Returning(("GIFT_USE_TIME", HoursAgo(13))));
            Press("UITopLeftAreaInMenu.Click");
            Press("UIGift.ClickGetGift");
            Run("wait 3");

            Press("UIGift.ClickRwd");
            Assert.Equal("50", PartOf<UIGift>("rewardedStars").GetComponent<Text>().text);
            Press("UIGift.ClickOk");

            Assert.Equal(50, Rm.Stars);
        }

        [Fact]
        public void AClaimedWordWaitsTwoHoursThenANewWordStarts()
        {
            Launch(Returning(("DQ_CURRENT_WORD_INDEX", 1), ("DQ_WORD_STATUS", "11111"), ("DQ_OPENED_WORD_TIME", HoursAgo(1))));
            Assert.Equal(DailyQuestState.Timeout, Rm.DailyQuest.State);
            // Claimed an hour ago with a two hour wait, so just under an hour is left.
            Assert.StartsWith("00:59:", Rm.DailyQuest.PrintTime);

            PlayerPrefs.SetString("DQ_OPENED_WORD_TIME", HoursAgo(2.01));
            Run("restart");

            // The claimed word is not offered again after a relaunch; a new word starts.
            Assert.Equal(DailyQuestState.InProgress, Rm.DailyQuest.State);
            Assert.Equal(0, Rm.DailyQuest.GetOpenLettersCount());
        }

        [Fact]
        public void QuestLettersComeOnlyWithNewTilesOfClassicGamesOneAtATime()
        {
            NewClassicGame();
            // The developer switch raises letter spawning; after five touches exactly one tile
            // must carry a letter, the current quest letter, with '-' marking tiles without one.
            Press("UIDeveloperPanel.ClickRaiseSpawnLetters");

            Run("touch 0,0 1,0 2,0 3,0 4,0");
            Assert.Equal(new[] { Rm.DailyQuest.CurrentLetter }, Tiles.Cast<GridItem>().Select(t => t.Letter).Where(l => l != '-'));

            Press("UIController.ChangeStateToPauseInGame");
            Press("UIPause.ClickHomeButton");
            Press("UIMenu.ClickGameModes");
            Press("UIGameModeCell[sec60].Select");
            Settle();
            Run("touch " + Pair());
            // In the 60 second mode no new tile may carry a letter.
            Assert.DoesNotContain(Tiles.Cast<GridItem>(), t => t.Letter != '-');
        }

        [Fact]
        public void TheStarterPackOfferEndsAMinuteBeforeTwoDays()
        {
            Launch(Returning(("SP_CREATED_TIME", HoursAgo(47.9))));
            Assert.False(Rm.StarterPack.IsFinished);
            Assert.True(PartOf<UIMenu>("startedPackRectTransform").activeSelf);

            // 48 hours less half a minute passes the limit of two days less a minute, while 47.9
            // hours fell about six minutes short.
            PlayerPrefs.SetString("SP_CREATED_TIME", HoursAgo(48 - 0.5 / 60));
            Run("restart");

            Assert.True(Rm.StarterPack.IsFinished);
            Assert.False(PartOf<UIMenu>("startedPackRectTransform").activeSelf);
            Press("UIMenu.ClickPlayGame");
            Assert.Equal(State.Play, Now);
        }
    }
}
