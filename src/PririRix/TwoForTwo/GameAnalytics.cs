/*
 * Turns game events into calls on the PSDK analytics service. Each public Track method fixes an
 * event name and packs its arguments into a string-keyed parameter dictionary. One-value events go
 * through the three-argument LogEvent, which wraps the pair, and every call ends in the dictionary
 * overload, the only place that talks to PSDKMgr. Enum arguments are sent as their names and
 * counts and ids as boxed ints.
 */
using Assets.Scripts.Synonia;
using System.Collections.Generic;
using TabTale.Plugins.PSDK;

namespace PririRix.TwoForTwo
{
    /// <summary>
    /// The game's own events, next to DeltaDNAAnalytics. Names are snake case as the placements the
    /// callers pass (GAEvent, "skin_store"), so they never clash with DeltaDNAAnalytics' names.
    /// </summary>
    public class GameAnalytics : Singleton<GameAnalytics>
    {
        /// <summary>
        /// mode.ToString() sends the enum name, for example "m5x5", not its number.
        /// </summary>
        public void TrackNewPlayStart(GameMode mode) { LogEvent("new_play_start", "mode", mode.ToString()); }

        public void TrackNewPlayFinished(GameMode mode, int maxElement, int powerUpsUsed, int undoUsed)
        {
            // Four parameters in one event; the ints keep their type inside the object dictionary.
            LogEvent("new_play_finished", new Dictionary<string, object>
            {
                { "mode", mode.ToString() },
                { "max_element", maxElement },
                { "power_ups_used", powerUpsUsed },
                { "undo_used", undoUsed },
            });
        }

        public void TrackPlayProgress(GameMode mode, int bestCellNum)
        {
            LogEvent("play_progress", new Dictionary<string, object> { { "mode", mode.ToString() }, { "best_cell_num", bestCellNum } });
        }

        /// <summary>
        /// Events without arguments pass no dictionary and rely on the null default of the second
        /// overload.
        /// </summary>
        public void TrackInterstitial() { LogEvent("interstitial"); }
        public void TrackRV(string placement) { LogEvent("rv", "placement", placement); }
        public void TrackRVImpression(string placement) { LogEvent("rv_impression", "placement", placement); }
        public void TrackRVComplete(string placement) { LogEvent("rv_complete", "placement", placement); }
        public void TrackIAPShop() { LogEvent("iap_shop"); }
        public void TrackIAPShopImpression() { LogEvent("iap_shop_impression"); }
        public void TrackMainScreenClicks(string button) { LogEvent("main_screen_clicks", "button", button); }
        public void TrackPauseMenuClicks(string button) { LogEvent("pause_menu_clicks", "button", button); }
        public void TrackPowerUpUse(string powerUp) { LogEvent("power_up_use", "power_up", powerUp); }
        public void TrackPowerUpClick(string powerUp) { LogEvent("power_up_click", "power_up", powerUp); }
        public void TrackPowerUpClickActivate(string powerUp) { LogEvent("power_up_click_activate", "power_up", powerUp); }
        public void TrackPowerUpClickCancel(string powerUp) { LogEvent("power_up_click_cancel", "power_up", powerUp); }
        public void TrackMissionStart(int missionId) { LogEvent("mission_start", "mission_id", missionId); }
        public void TrackMissionComplete(int missionId) { LogEvent("mission_complete", "mission_id", missionId); }
        public void TrackMissionStartPopupClicks(string button) { LogEvent("mission_start_popup_clicks", "button", button); }
        public void TrackMissionCompletePopupClicks(string button) { LogEvent("mission_complete_popup_clicks", "button", button); }
        public void TrackDailyQuestStart(int totalCount) { LogEvent("daily_quest_start", "total_count", totalCount); }
        public void TrackDailyQuestCompleted(int totalCount) { LogEvent("daily_quest_completed", "total_count", totalCount); }
        public void TrackWordChallengeButtonClick(int openLetters) { LogEvent("word_challenge_button_click", "open_letters", openLetters); }
        public void TrackWordChallengeUnlockNowClick() { LogEvent("word_challenge_unlock_now_click"); }
        public void TrackGiftPopupOpened() { LogEvent("gift_popup_opened"); }
        public void TrackGiftOneMoreClick() { LogEvent("gift_one_more_click"); }
        public void TrackGiftCoinsCollected() { LogEvent("gift_coins_collected"); }
        public void TrackGameModesMenuUnlock() { LogEvent("game_modes_menu_unlock"); }
        public void TrackUnlockSkin(string skinName) { LogEvent("unlock_skin", "skin", skinName); }
        public void TrackUseSkin(string skinName) { LogEvent("use_skin", "skin", skinName); }

        private void LogEvent(string eventName, string key, object value)
        {
            // Wraps one key and value into a one-entry dictionary, so mission_start with id 3
            // sends {"mission_id": 3}.
            LogEvent(eventName, new Dictionary<string, object> { { key, value } });
        }

        /// <summary>
        /// Sent as DeltaDNAAnalytics sends its events: the PSDK analytics service, target 4.
        /// </summary>
        private void LogEvent(string eventName, IDictionary<string, object> parameters = null)
        {
            // A null dictionary is replaced by an empty one, so events without parameters never
            // hand null to the service; name and parameters pass through unchanged.
            PSDKMgr.Instance.GetAnalyticsService().LogEvent(4L, eventName, parameters ?? new Dictionary<string, object>(), false);
        }
    }
}
