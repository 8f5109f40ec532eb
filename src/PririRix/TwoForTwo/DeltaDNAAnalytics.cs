/*
 * Sends gameplay, mission, challenge, tutorial, rewarded-video, shop and purchase events to the
 * platform analytics service, with each event's parameters built from the current ResourceManager
 * state. One shared instance keeps per-game-mode play counters and two start timestamps, loaded
 * from PlayerPrefs when the instance is created. TrackGameplayStart is the only method that
 * changes that state: a new game bumps the current mode's counter, resets both timestamps and
 * saves all three to PlayerPrefs. Every other Track method only reads the counters and the total
 * timestamp. Every Track method passes its parameters to LogEvent, which drops the event when no
 * analytics service is available.
 */
using Assets.Scripts.Synonia;
using System;
using System.Collections.Generic;
using System.Text;
using TabTale.Plugins.PSDK;
using UnityEngine;

namespace PririRix.TwoForTwo
{
    public class DeltaDNAAnalytics
    {
        /// <summary>
        /// Created during type initialization, so the constructor's PlayerPrefs reads run when the
        /// class is first used.
        /// </summary>
        private static readonly DeltaDNAAnalytics instance = new DeltaDNAAnalytics();

        /// <summary>
        /// PlayerPrefs keys. All three values are stored as strings: the timestamps as
        /// double.ToString() text, the counters as JSON from Helpers.DictIntToJson.
        /// </summary>
        private const string KEY_START_RUN_TIMESTAMP = "DNA_KEY_START_RUN_TIMESTAMP";
        private const string KEY_START_TOTAL_TIMESTAMP = "DNA_KEY_START_TOTAL_TIMESTAMP";
        private const string KEY_GAME_COUNT = "DNA_KEY_GAME_COUNT";

        /// <summary>
        /// Reset on every TrackGameplayStart, but saved to PlayerPrefs only when a new game starts.
        /// </summary>
        private double startRunTimestamp;
        /// <summary>
        /// Reset only when a new game starts, so TotalTime keeps counting through resumed games and
        /// across launches, since the value is reloaded from PlayerPrefs.
        /// </summary>
        private double startTotalTimestamp;
        /// <summary>
        /// Keyed by GameMode.ToString(). Each reading method indexes it with the current mode, so
        /// that mode's key has to exist or the indexer throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string, int> gameCounts;
        private bool isNewGame;

        DeltaDNAAnalytics()
        {
            double time = Helpers.GetCurrentUnixTimestamp();
            startRunTimestamp = Convert.ToDouble(PlayerPrefs.GetString(KEY_START_RUN_TIMESTAMP, time.ToString()));
            startTotalTimestamp = Convert.ToDouble(PlayerPrefs.GetString(KEY_START_TOTAL_TIMESTAMP, time.ToString()));

            // The literal "null" marks that no counter dictionary has been saved yet.
            string countDictJson = PlayerPrefs.GetString(KEY_GAME_COUNT, "null");
            if (countDictJson.Equals("null"))
            {
                // On a first launch all eight modes are seeded with 0, so the ++ in
                // TrackGameplayStart and the lookups in the Track methods find their keys.
                gameCounts = new Dictionary<string, int>();
                gameCounts.Add(GameMode.m5x5.ToString(), 0);
                gameCounts.Add(GameMode.m4x4.ToString(), 0);
                gameCounts.Add(GameMode.m3x3.ToString(), 0);
                gameCounts.Add(GameMode.sec60.ToString(), 0);
                gameCounts.Add(GameMode.sec120.ToString(), 0);
                gameCounts.Add(GameMode.moves30.ToString(), 0);
                gameCounts.Add(GameMode.moves60.ToString(), 0);
                gameCounts.Add(GameMode.challenges.ToString(), 0);
            }
            else
            {
                gameCounts = Helpers.DictIntFromJson(countDictJson);
                // A loaded dictionary without the challenges key gets it added at 0, so lookups
                // made while in challenge mode do not throw. This addition is not written back
                // until the next new game saves the counters.
                if (!gameCounts.ContainsKey(GameMode.challenges.ToString()))
                {
                    gameCounts.Add(GameMode.challenges.ToString(), 0);
                }
            }
        }

        /// <summary>
        /// Seconds since the last TrackGameplayStart, or since the saved or first-launch value
        /// before any start in this session.
        /// </summary>
        double RunTime
        {
            get
            {
                return Helpers.GetCurrentUnixTimestamp() - startRunTimestamp;
            }
        }

        /// <summary>
        /// Seconds since the last new game started. The failed, abandoned and completed events
        /// round this for missionPlayTime.
        /// </summary>
        double TotalTime
        {
            get
            {
                return Helpers.GetCurrentUnixTimestamp() - startTotalTimestamp;
            }
        }

        /// <summary>
        /// Looks up the service on each call. When it is null the event is silently dropped, so
        /// none of the Track methods fail when analytics is unavailable.
        /// </summary>
        private void LogEvent(string eventName, IDictionary<string, object> parameters)
        {
            var analytics = PSDKMgr.Instance.GetAnalyticsService();
            if (analytics != null)
            {
                analytics.LogEvent(4L, eventName, parameters, false);
            }
        }

        /// <summary>
        /// Must run before the other events of a game, because it sets the counter and timestamps
        /// that they report. When isNewGame is false (a resumed game), only the run timestamp
        /// changes and nothing is saved.
        /// </summary>
        public void TrackGameplayStart(ResourceManager rm, bool isNewGame)
        {
            this.isNewGame = isNewGame;
            startRunTimestamp = Helpers.GetCurrentUnixTimestamp();
            if (isNewGame)
            {
                // The increment happens before the parameters are built, so a mode's first new
                // game reports gameCount 1 and missionID "1". For example, a saved m4x4 count of 4
                // becomes 5 and is reported as "5".
                gameCounts[rm.CurrentGameMode.ToString()]++;
                startTotalTimestamp = Helpers.GetCurrentUnixTimestamp();

                // The three values are saved only for new games. A resumed game's run timestamp
                // therefore stays in memory only.
                PlayerPrefs.SetString(KEY_START_RUN_TIMESTAMP, startRunTimestamp.ToString());
                PlayerPrefs.SetString(KEY_START_TOTAL_TIMESTAMP, startTotalTimestamp.ToString());
                PlayerPrefs.SetString(KEY_GAME_COUNT, Helpers.DictIntToJson(gameCounts));
            }
		

            // missionID and missionName both carry the current mode's counter as a string, so each
            // new game of a mode gets the next number. begin reports whether this start was a new
            // game.
            IDictionary<string, object> parameters = new Dictionary<string, object>{
		        {"missionType","classicGame"},
		        {"missionID",gameCounts[rm.CurrentGameMode.ToString()].ToString()},
		        {"missionName",gameCounts[rm.CurrentGameMode.ToString()].ToString()},
		        {"begin",isNewGame},      
                {"gameCount", gameCounts[rm.CurrentGameMode.ToString()]},
		        {"gameMode",GetAnalyticNameOfGameMode(rm.CurrentGameMode)},
                {"panelSize",GetAnalyticPanelSize(rm.CurrentGameMode)},
                {"skinName",rm.Skins.CurrentSkin.Name},
		        {"userXP",rm.BestScores[rm.CurrentGameMode.ToString()]},
		        {"userScore",rm.CurrentScore},
		        {"userLevel",rm.TotalBestScore},
		        {"softCurrencyBalance",rm.Stars},
		        {"isTutorial", false}
	        };

            LogEvent("missionStarted", parameters);
        }

        public void TrackGameplayFailed(ResourceManager rm, bool isUsedRevive)
        {
            // Math.Round uses banker's rounding by default, so 2.5 seconds gives 2 and 3.5 gives
            // 4.
            int totalTimePlayed = (int)Math.Round(TotalTime);
            // reviveCount is MAX_UNDO_COUNT - rm.Undo.Count. With one undo left it reports 2, and
            // with none left it reports 3.
            IDictionary<string, object> parameters = new Dictionary<string, object>{
		        {"missionType","classicGame"},
		        {"missionID",gameCounts[rm.CurrentGameMode.ToString()].ToString()},
		        {"missionName",gameCounts[rm.CurrentGameMode.ToString()].ToString()},
		        {"failType",(isUsedRevive ? "revive" : "without revive")},
		        {"reviveCount", (UndoManager.MAX_UNDO_COUNT - rm.Undo.Count)},
                {"gameCount", gameCounts[rm.CurrentGameMode.ToString()]},
		        {"gameMode",GetAnalyticNameOfGameMode(rm.CurrentGameMode)},
                {"panelSize",GetAnalyticPanelSize(rm.CurrentGameMode)},
                {"skinName",rm.Skins.CurrentSkin.Name},
		        {"userXP",rm.BestScores[rm.CurrentGameMode.ToString()]},
		        {"userScore",rm.CurrentScore},
		        {"userLevel",rm.TotalBestScore},
		        {"softCurrencyBalance",rm.Stars},
                {"powerUpHammerCount",rm.HammerPowerUp.CountUse},
		        {"powerUpx2Count",rm.X2PowerUp.CountUse},
		        {"powerUpShuffleCount",rm.ShufflePowerUp.CountUse},
	            {"missionPlayTime",totalTimePlayed},
		        {"isTutorial", false}
	        };
            LogEvent("missionFailed", parameters);
        }

        public void TrackGameplayAbandoned(ResourceManager rm)
        {
            // Reports the same counter-based missionID as the classic start event, with the fixed
            // terminationReason "restart game".
            int totalTimePlayed = (int)Math.Round(TotalTime);
            IDictionary<string, object> parameters = new Dictionary<string, object>{
		        {"missionType","classicGame"},
		        {"missionID",gameCounts[rm.CurrentGameMode.ToString()].ToString()},
		        {"missionName",gameCounts[rm.CurrentGameMode.ToString()].ToString()},
	            {"reviveCount", (UndoManager.MAX_UNDO_COUNT - rm.Undo.Count)},
                 {"gameCount", gameCounts[rm.CurrentGameMode.ToString()]},
		        {"gameMode",GetAnalyticNameOfGameMode(rm.CurrentGameMode)},
                {"panelSize",GetAnalyticPanelSize(rm.CurrentGameMode)},
                {"skinName",rm.Skins.CurrentSkin.Name},
		        {"userXP",rm.BestScores[rm.CurrentGameMode.ToString()]},
		        {"userScore",rm.CurrentScore},
		        {"userLevel",rm.TotalBestScore},
		        {"softCurrencyBalance",rm.Stars},
		        {"powerUpHammerCount",rm.HammerPowerUp.CountUse},
		        {"powerUpx2Count",rm.X2PowerUp.CountUse},
		        {"powerUpShuffleCount",rm.ShufflePowerUp.CountUse},
		        {"missionPlayTime",totalTimePlayed},
		        {"terminationReason","restart game"},
		        {"isTutorial", false}
	        };
            LogEvent("missionAbandoned", parameters);
        }

        /// <summary>
        /// Word challenges use the word itself as missionID and missionName. This event reports
        /// begin as false and does not touch the counters or timestamps.
        /// </summary>
        public void TrackStartWordChallenge(ResourceManager rm, int wordLevel, string wordName, DailyQuestManager.GenerateType unlockType)
        {
            // Any GenerateType other than Time or RV falls through and keeps "time".
            string unlockTypeStr = "time";
            switch (unlockType)
            {
                case DailyQuestManager.GenerateType.Time:
                    unlockTypeStr = "time";
                    break;
                case DailyQuestManager.GenerateType.RV:
                    unlockTypeStr = "rv";
                    break;
            }

            IDictionary<string, object> parameters = new Dictionary<string, object>{
		        {"missionType","wordChallenge"},
		        {"missionID",wordName},
		        {"missionName",wordName},
		        {"begin",false},
		        {"gameWordLevel", wordLevel},
		        {"unlockType",unlockTypeStr},
		        {"gameCount", gameCounts[rm.CurrentGameMode.ToString()]},
		        {"gameMode",GetAnalyticNameOfGameMode(rm.CurrentGameMode)},
                {"panelSize", GetAnalyticPanelSize(rm.CurrentGameMode)},
                {"skinName",rm.Skins.CurrentSkin.Name},
		        {"userXP",rm.BestScores[rm.CurrentGameMode.ToString()]},
		        {"userScore",rm.CurrentScore},
		        {"userLevel",rm.TotalBestScore},
		        {"softCurrencyBalance",rm.Stars},
		        {"isTutorial", false}
	        };
            LogEvent("missionStarted", parameters);
        }

        /// <summary>
        /// missionPlayTime here measures from the last new-game start, because TotalTime is reset
        /// only in TrackGameplayStart.
        /// </summary>
        public void TrackCompleteWordChallenge(ResourceManager rm, int wordLevel, string wordName, int reward)
        {
            int totalTimePlayed = (int)Math.Round(TotalTime);

            IDictionary<string, object> parameters = new Dictionary<string, object>{
		        {"missionType","wordChallenge"},
		        {"missionID",wordName},
		        {"missionName",wordName},
                {"gameWordLevel", wordLevel},
		        {"gameCount", gameCounts[rm.CurrentGameMode.ToString()]},
		        {"gameMode",GetAnalyticNameOfGameMode(rm.CurrentGameMode)},
                {"panelSize", GetAnalyticPanelSize(rm.CurrentGameMode)},
                {"reviveCount", (UndoManager.MAX_UNDO_COUNT - rm.Undo.Count)},
                {"skinName",rm.Skins.CurrentSkin.Name},
		        {"userXP",rm.BestScores[rm.CurrentGameMode.ToString()]},
		        {"userScore",rm.CurrentScore},
		        {"userLevel",rm.TotalBestScore},
		        {"softCurrencyBalance",rm.Stars},
                {"powerUpHammerCount",rm.HammerPowerUp.CountUse},
		        {"powerUpx2Count",rm.X2PowerUp.CountUse},
		        {"powerUpShuffleCount",rm.ShufflePowerUp.CountUse},
		        {"missionPlayTime", totalTimePlayed},
                {"isTutorial", false},

	        };

            // reward goes into both lists: as a coins item in the first CreateProduct slot and as
            // virtual currency in the third. The result is nested under "reward" together with the
            // reward name.
            Dictionary<string, object>[] productsReceived = new Dictionary<string, object>[]{ TransactionHelper.CreateItem(reward, "coins", "coins") };
            Dictionary<string, object>[] productsSpent = new Dictionary<string, object>[]{ TransactionHelper.CreateVirtualCurrency(reward) };
            Dictionary<string, object> reward_product_obj = TransactionHelper.CreateProduct(productsReceived, null, productsSpent);

            parameters.Add("reward", new Dictionary<string, object>
                {
                    { "rewardName", "coins" },
                    { "rewardProducts", reward_product_obj }
                });

            LogEvent("missionCompleted", parameters);
        }

        /// <summary>
        /// Story missions are identified by their number, zero-padded to three digits. The
        /// description is sent as missionName.
        /// </summary>
        public void TrackMissionStart(ResourceManager rm, int missionNum, string description, MissionsManager.UnlockType unlockType)
        {
            // Any UnlockType other than Linear or Skipped keeps "linear".
            string unlockTypeStr = "linear";
            switch (unlockType)
            {
                case MissionsManager.UnlockType.Linear:
                    unlockTypeStr = "linear";
                    break;
                case MissionsManager.UnlockType.Skipped:
                    unlockTypeStr = "skipped";
                    break;
            }

            // Pads to three digits: 7 becomes "007", 42 becomes "042", and 123 or 1234 are left as
            // they are.
            string missionIdStr = missionNum.ToString();
            if (missionIdStr.Length < 3)
            {
                if (missionIdStr.Length == 1)
                {
                    missionIdStr = "00" + missionIdStr;
                }
                else if (missionIdStr.Length == 2)
                {
                    missionIdStr = "0" +  missionIdStr;
                }
            }

            IDictionary<string, object> parameters = new Dictionary<string, object>{
		        {"missionType","missions"},
		        {"missionID",missionIdStr},
		        {"missionName",description},
		        {"begin",false},
		        {"unlockType",unlockTypeStr},
		        {"gameCount", gameCounts[rm.CurrentGameMode.ToString()]},
		        {"gameMode",GetAnalyticNameOfGameMode(rm.CurrentGameMode)},
                {"panelSize",GetAnalyticPanelSize(rm.CurrentGameMode)},
                {"skinName",rm.Skins.CurrentSkin.Name},
		        {"userXP",rm.BestScores[rm.CurrentGameMode.ToString()]},
		        {"userScore",rm.CurrentScore},
		        {"userLevel",rm.TotalBestScore},
		        {"softCurrencyBalance",rm.Stars},
		        {"isTutorial", false}
	        };
            LogEvent("missionStarted", parameters);
        }

        public void TrackMissionComplete(ResourceManager rm, int missionNum, string description, int reward)
        {
            int totalTimePlayed = (int)Math.Round(TotalTime);

            // Uses the same three-digit padding as TrackMissionStart, so a mission's start and
            // completion events carry matching IDs, for example "009".
            string missionIdStr = missionNum.ToString();
            if (missionIdStr.Length < 3)
            {
                if (missionIdStr.Length == 1)
                {
                    missionIdStr = "00" + missionIdStr;
                }
                else if (missionIdStr.Length == 2)
                {
                    missionIdStr = "0" + missionIdStr;
                }
            }

            IDictionary<string, object> parameters = new Dictionary<string, object>{
		        {"missionType","missions"},
		        {"missionID",missionIdStr},
		        {"missionName",description},
                {"gameMode",GetAnalyticNameOfGameMode(rm.CurrentGameMode)},
                {"gameCount", gameCounts[rm.CurrentGameMode.ToString()]},
                {"panelSize",GetAnalyticPanelSize(rm.CurrentGameMode)},
                {"reviveCount", (UndoManager.MAX_UNDO_COUNT - rm.Undo.Count)},
                {"skinName",rm.Skins.CurrentSkin.Name},
		        {"userXP",rm.BestScores[rm.CurrentGameMode.ToString()]},
		        {"userScore",rm.CurrentScore},
		        {"userLevel",rm.TotalBestScore},
		        {"softCurrencyBalance",rm.Stars},
		        {"powerUpHammerCount",rm.HammerPowerUp.CountUse},
		        {"powerUpx2Count",rm.X2PowerUp.CountUse},
		        {"powerUpShuffleCount",rm.ShufflePowerUp.CountUse},
		        {"missionPlayTime", totalTimePlayed},
                {"isTutorial", false},

	        };

            // Built the same way as the word-challenge reward: the amount appears as a coins item
            // received and as virtual currency, wrapped in a "reward" object.
            Dictionary<string, object>[] productsReceived = new Dictionary<string, object>[]{ TransactionHelper.CreateItem(reward, "coins", "coins") };
            Dictionary<string, object>[] productsSpent = new Dictionary<string, object>[]{ TransactionHelper.CreateVirtualCurrency(reward) };
            Dictionary<string, object> reward_product_obj = TransactionHelper.CreateProduct(productsReceived, null, productsSpent);

            parameters.Add("reward", new Dictionary<string, object>
                {
                    { "rewardName", "coins" },
                    { "rewardProducts", reward_product_obj }
                });

            LogEvent("missionCompleted", parameters);
        }

        /// <summary>
        /// challengeId is zero-based, so the reported level is one higher. For example, challengeId
        /// 0 is sent as "Level 1".
        /// </summary>
        public void TrackStartChallenge(ResourceManager rm, int challengeId)
        {
            int levelNumber = challengeId + 1;
            string difficulty = string.Empty;
            // Difficulty tiers by challengeId: 0 to 14 is easy, 15 to 29 is medium, 30 and above
            // is hard. So challengeId 14 ("Level 15") is easy and 15 ("Level 16") is medium.
            if (challengeId < 15)
            {
                difficulty = "easy";
            }
            else if (challengeId < 30)
            {
                difficulty = "medium";
            }
            else
            {
                difficulty = "hard";
            }

            IDictionary<string, object> parameters = new Dictionary<string, object>{
		        {"missionType","challenges"},
		        {"missionID","Level " + levelNumber},
		        {"missionName","Level " + levelNumber},
		        {"begin",true},
		        {"difficulty", difficulty},
		        {"gameChallengeLevel",levelNumber},
		        {"gameCount", gameCounts[rm.CurrentGameMode.ToString()]},
		        {"gameMode",GetAnalyticNameOfGameMode(rm.CurrentGameMode)},
                {"panelSize",GetAnalyticPanelSize(rm.CurrentGameMode)},
                {"skinName",rm.Skins.CurrentSkin.Name},
		        {"userXP",rm.BestScores[rm.CurrentGameMode.ToString()]},
		        {"userScore",rm.CurrentScore},
		        {"userLevel",rm.TotalBestScore},
		        {"softCurrencyBalance",rm.Stars},
                {"isTutorial", false},
	        };
            LogEvent("missionStarted", parameters);
        }

        public void TrackCompleteChallenge(ResourceManager rm, int challengeId)
        {
            // Uses the same level and difficulty mapping as TrackStartChallenge, so a challenge's
            // start and end events share missionID and difficulty.
            int totalTimePlayed = (int)Math.Round(TotalTime);

            int levelNumber = challengeId + 1;
            string difficulty = string.Empty;
            if (challengeId < 15)
            {
                difficulty = "easy";
            }
            else if (challengeId < 30)
            {
                difficulty = "medium";
            }
            else
            {
                difficulty = "hard";
            }

            IDictionary<string, object> parameters = new Dictionary<string, object>{
		        {"missionType","challenges"},
		        {"missionID","Level " + levelNumber},
		        {"missionName","Level " + levelNumber},
		        {"difficulty", difficulty},
                {"gameChallengeLevel",levelNumber},
                {"gameMode",GetAnalyticNameOfGameMode(rm.CurrentGameMode)},
                {"gameCount", gameCounts[rm.CurrentGameMode.ToString()]},
		        {"panelSize",GetAnalyticPanelSize(rm.CurrentGameMode)},
                {"reviveCount", (UndoManager.MAX_UNDO_COUNT - rm.Undo.Count)},
                {"skinName",rm.Skins.CurrentSkin.Name},
		        {"userXP",rm.BestScores[rm.CurrentGameMode.ToString()]},
		        {"userScore",rm.CurrentScore},
		        {"userLevel",rm.TotalBestScore},
		        {"softCurrencyBalance",rm.Stars},
		        {"powerUpHammerCount",rm.HammerPowerUp.CountUse},
		        {"powerUpx2Count",rm.X2PowerUp.CountUse},
		        {"powerUpShuffleCount",rm.ShufflePowerUp.CountUse},
		        {"missionPlayTime", totalTimePlayed},
                {"isTutorial", false},

	        };

            // Challenge completion always reports a reward of 0 coins, in the same shape as the
            // mission and word-challenge rewards.
            Dictionary<string, object>[] productsReceived = new Dictionary<string, object>[]{ TransactionHelper.CreateItem(0, "coins", "coins") };
            Dictionary<string, object>[] productsSpent = new Dictionary<string, object>[]{ TransactionHelper.CreateVirtualCurrency(0) };
            Dictionary<string, object> reward_product_obj = TransactionHelper.CreateProduct(productsReceived, null, productsSpent);

            parameters.Add("reward", new Dictionary<string, object>
                {
                    { "rewardName", "coins" },
                    { "rewardProducts", reward_product_obj }
                });

            LogEvent("missionCompleted", parameters);
        }

        public void TrackChallengeAbandoned(ResourceManager rm, int challengeId)
        {
            // Same level and difficulty mapping as the other challenge events, with
            // terminationReason fixed to "restart game" as in the classic abandon event.
            int totalTimePlayed = (int)Math.Round(TotalTime);

            int levelNumber = challengeId + 1;
            string difficulty = string.Empty;
            if (challengeId < 15)
            {
                difficulty = "easy";
            }
            else if (challengeId < 30)
            {
                difficulty = "medium";
            }
            else
            {
                difficulty = "hard";
            }

            IDictionary<string, object> parameters = new Dictionary<string, object>{
		        {"missionType","challenges"},
		        {"missionID","Level " + levelNumber},
		        {"missionName","Level " + levelNumber},
		        {"difficulty", difficulty},
                {"gameChallengeLevel",levelNumber},
                {"reviveCount",(UndoManager.MAX_UNDO_COUNT - rm.Undo.Count)},
                {"gameCount", gameCounts[rm.CurrentGameMode.ToString()]},
		        {"gameMode",GetAnalyticNameOfGameMode(rm.CurrentGameMode)},
		        {"panelSize",GetAnalyticPanelSize(rm.CurrentGameMode)},
                {"skinName",rm.Skins.CurrentSkin.Name},
		        {"userXP",rm.BestScores[rm.CurrentGameMode.ToString()]},
		        {"userScore",rm.CurrentScore},
		        {"userLevel",rm.TotalBestScore},
		        {"softCurrencyBalance",rm.Stars},
		        {"powerUpHammerCount",rm.HammerPowerUp.CountUse},
		        {"powerUpx2Count",rm.X2PowerUp.CountUse},
		        {"powerUpShuffleCount",rm.ShufflePowerUp.CountUse},
		        {"missionPlayTime", totalTimePlayed},
		        {"terminationReason","restart game"},
                {"isTutorial", false},
	        };
            LogEvent("missionAbandoned", parameters);
        }

        /// <summary>
        /// A lost challenge. failType follows isUsedRevive, and reviveCount is MAX_UNDO_COUNT -
        /// rm.Undo.Count as in the classic loss.
        /// </summary>
        public void TrackChallengeFailed(ResourceManager rm, int challengeId, bool isUsedRevive)
        {
            // Rounded play time since the last new-game start, as in the other end-of-mission
            // events.
            int totalTimePlayed = (int)Math.Round(TotalTime);

            // Level and difficulty follow the same tiers as TrackStartChallenge: under 15 easy,
            // under 30 medium, otherwise hard.
            int levelNumber = challengeId + 1;
            string difficulty = string.Empty;
            if (challengeId < 15)
            {
                difficulty = "easy";
            }
            else if (challengeId < 30)
            {
                difficulty = "medium";
            }
            else
            {
                difficulty = "hard";
            }

            IDictionary<string, object> parameters = new Dictionary<string, object>{
		        {"missionType","challenges"},
		        {"missionID","Level " + levelNumber},
		        {"missionName","Level " + levelNumber},
		        {"difficulty", difficulty},
                {"gameChallengeLevel",levelNumber},
		        {"failType",(isUsedRevive ? "revive" : "without revive")},
                {"reviveCount", (UndoManager.MAX_UNDO_COUNT - rm.Undo.Count)},
                {"gameCount", gameCounts[rm.CurrentGameMode.ToString()]},
		        {"gameMode",GetAnalyticNameOfGameMode(rm.CurrentGameMode)},
		        {"panelSize",GetAnalyticPanelSize(rm.CurrentGameMode)},
                {"skinName",rm.Skins.CurrentSkin.Name},
		        {"userXP",rm.BestScores[rm.CurrentGameMode.ToString()]},
		        {"userScore",rm.CurrentScore},
		        {"userLevel",rm.TotalBestScore},
		        {"softCurrencyBalance",rm.Stars},
		        {"powerUpHammerCount",rm.HammerPowerUp.CountUse},
		        {"powerUpx2Count",rm.X2PowerUp.CountUse},
		        {"powerUpShuffleCount",rm.ShufflePowerUp.CountUse},
		        {"missionPlayTime", totalTimePlayed},
                {"isTutorial", false},
	        };
            LogEvent("missionFailed", parameters);
        }

        /// <summary>
        /// Sends only the power-up name and the player's score fields. It does not include mode or
        /// counter data.
        /// </summary>
        public void TrackPowerUpUsed(ResourceManager rm, string powerUpName)
        {
            IDictionary<string, object> parameters = new Dictionary<string, object>{
		        {"powerUpName",powerUpName},
		        {"userXP",rm.BestScores[rm.CurrentGameMode.ToString()]},
		        {"userScore",rm.CurrentScore},
		        {"userLevel",rm.TotalBestScore},
		        {"softCurrencyBalance",rm.Stars},

	        };
            LogEvent("powerUpUsed", parameters);
        }
        
        /// <summary>
        /// isFirstLaunch selects stepType "intro", otherwise "mid game". Step id and name are
        /// passed through unchanged.
        /// </summary>
        public void TrackTutorialStepCompleted(ResourceManager rm, bool isFirstLaunch, int stepId, string stepName)
        {
            IDictionary<string, object> parameters = new Dictionary<string, object>{
		        {"stepType",(isFirstLaunch ? "intro" : "mid game")},
		        {"tutorialStepiD",stepId},
		        {"tutorialStepName",stepName},
		        {"userXP",rm.BestScores[rm.CurrentGameMode.ToString()]},
		        {"userScore",rm.CurrentScore},
		        {"userLevel",rm.TotalBestScore},
	        };
            LogEvent("tutorialStepCompleted", parameters);
        }

        /// <summary>
        /// The three rewarded-video events send identical parameters and differ only in event name,
        /// so origin and type should match across one video's impression, click and watch.
        /// </summary>
        public void TrackRVImpression(ResourceManager rm, string origin, string type)
        {
            IDictionary<string, object> parameters = new Dictionary<string, object>{
		        {"rvOrigin",origin},
		        {"rvType",type},
		        {"userXP",rm.BestScores[rm.CurrentGameMode.ToString()]},
		        {"userScore",rm.CurrentScore},
		        {"userLevel",rm.TotalBestScore},
		        {"softCurrencyBalance",rm.Stars},

	        };
            LogEvent("rvImpression", parameters);
        }

        public void TrackRVClicked(ResourceManager rm, string origin, string type)
        {
            IDictionary<string, object> parameters = new Dictionary<string, object>{
		        {"rvOrigin",origin},
		        {"rvType",type},
		        {"userXP",rm.BestScores[rm.CurrentGameMode.ToString()]},
		        {"userScore",rm.CurrentScore},
		        {"userLevel",rm.TotalBestScore},
		        {"softCurrencyBalance",rm.Stars},

	        };
            LogEvent("rvClicked", parameters);
        }

        public void TrackRVWatched(ResourceManager rm, string origin, string type)
        {
            IDictionary<string, object> parameters = new Dictionary<string, object>{
		        {"rvOrigin",origin},
		        {"rvType",type},
		        {"userXP",rm.BestScores[rm.CurrentGameMode.ToString()]},
		        {"userScore",rm.CurrentScore},
		        {"userLevel",rm.TotalBestScore},
		        {"softCurrencyBalance",rm.Stars},

	        };
            LogEvent("rvWatched", parameters);
        }

        /// <summary>
        /// name fills shopID, shopName and shopType, and source fills both shopSource fields. Price
        /// and currency code come from the store's localized metadata.
        /// </summary>
        public void TrackShopClicked(ResourceManager rm, string name, string source, string productId, UnityEngine.Purchasing.ProductMetadata metadata)
        {
            IDictionary<string, object> parameters = new Dictionary<string, object>{
		        {"shopID", name},
		        {"shopName", name},
		        {"shopSource", source},
		        {"shopSourceType", source},
		        {"shopType", name},
		        {"itemID",productId},
                {"itemPrice", metadata.localizedPrice},
		        {"localCurrency", metadata.isoCurrencyCode},
		        {"userXP",rm.BestScores[rm.CurrentGameMode.ToString()]},
		        {"userScore",rm.CurrentScore},
		        {"userLevel",rm.TotalBestScore},
	        };
            LogEvent("shopClicked", parameters);
        }

        /// <summary>
        /// Records a real-money purchase. The spent side is the localized price in real currency,
        /// placed in CreateProduct's second slot. The received side is chosen by matching the
        /// product id.
        /// </summary>
        public void TrackRealTransaction(ResourceManager rm, UnityEngine.Purchasing.Product product, string shopSource)
        {
            string skuName = product.definition.id;

            IDictionary<string, object> parameters = new Dictionary<string, object>{
		        {"productID",skuName},
		        {"userXP",rm.BestScores[rm.CurrentGameMode.ToString()]},
		        {"userScore",rm.CurrentScore},
		        {"userLevel",rm.TotalBestScore},
		        {"missionID",gameCounts[GameMode.m5x5.ToString()].ToString()},
            };

            Dictionary<string, object> local_currency_obj = TransactionHelper.CreateRealCurrency(product.metadata.localizedPrice, product.metadata.isoCurrencyCode);
            Dictionary<string, object> product_spent_obj = TransactionHelper.CreateProduct(null, local_currency_obj, null);

            Dictionary<string, object> product_received_obj = null;
            // Coin packs map to fixed amounts of 100, 300, 1000 and 3000 coins, and the no-ads
            // product to a quantity of 1. Any other id is treated as one skin.
            if (skuName.Equals("com.norsano.twodots.small"))
            {
                Dictionary<string, object>[] productsReceived = new Dictionary<string, object>[]{ TransactionHelper.CreateItem(100, skuName, "Coins") };
                product_received_obj = TransactionHelper.CreateProduct(productsReceived, null, null);
                parameters.Add("transactionName", "Purchasing coins");
            }
            else if (skuName.Equals("com.norsano.twodots.big"))
            {
                Dictionary<string, object>[]productsReceived = new Dictionary<string, object>[]{ TransactionHelper.CreateItem(300, skuName, "Coins") };
                product_received_obj = TransactionHelper.CreateProduct(productsReceived, null, null);
                parameters.Add("transactionName", "Purchasing coins");
            }
            else if (skuName.Equals("com.norsano.twodots.giantcoins"))
            {
                Dictionary<string, object>[] productsReceived = new Dictionary<string, object>[]{ TransactionHelper.CreateItem(1000, skuName, "Coins") };
                product_received_obj = TransactionHelper.CreateProduct(productsReceived, null, null);
                parameters.Add("transactionName", "Purchasing coins");
            }
            else if (skuName.Equals("com.norsano.twodots.large"))
            {
                Dictionary<string, object>[] productsReceived = new Dictionary<string, object>[]{ TransactionHelper.CreateItem(3000, skuName, "Coins") };
                product_received_obj = TransactionHelper.CreateProduct(productsReceived, null, null);
                parameters.Add("transactionName", "Purchasing coins");
            }
            else if (skuName.Equals("com.norsano.twodots.noads"))
            {
                Dictionary<string, object>[] productsReceived = new Dictionary<string, object>[]{ TransactionHelper.CreateItem(1, skuName, "No Ads") };
                product_received_obj = TransactionHelper.CreateProduct(productsReceived, null, null);
                parameters.Add("transactionName", "Purchasing no ads");
            }
            else // skins
            {
                Dictionary<string, object>[] productsReceived = new Dictionary<string, object>[]{ TransactionHelper.CreateItem(1, skuName, "Skins") };
                product_received_obj = TransactionHelper.CreateProduct(productsReceived, null, null);
                parameters.Add("transactionName", "Purchasing skins");
            }

            // These keys are added only after the branch, and each branch adds exactly one
            // transactionName, so no Add hits a duplicate key.
            parameters.Add("productsReceived", product_received_obj);
            parameters.Add("productsSpent", product_spent_obj);

            parameters.Add("transactionType", "PURCHASE");
            // The store receipt from the purchased product is passed through unchanged.
            parameters.Add("transactionReceipt", product.receipt);            

            LogEvent("transaction", parameters);
        }

        /// <summary>
        /// Logs an in-game trade where coins are spent for an item. The coins go in CreateProduct's
        /// virtual-currency slot, and the item, with receiveItemAmount defaulting to 1, goes in the
        /// item slot.
        /// </summary>
        public void TrackSpentCoins(ResourceManager rm, int amoutCoins, string receiveItemName, string receiveItemType, int receiveItemAmount = 1)
        {
            IDictionary<string, object> parameters = new Dictionary<string, object>{
		        {"userXP",rm.BestScores[rm.CurrentGameMode.ToString()]},
		        {"userScore",rm.CurrentScore},
		        {"userLevel",rm.TotalBestScore},
		        {"missionID",gameCounts[GameMode.m5x5.ToString()].ToString()},
            };

            Dictionary<string, object>[] productsSpent = new Dictionary<string, object>[] { TransactionHelper.CreateVirtualCurrency(amoutCoins) };
            Dictionary<string, object> product_spent_obj = TransactionHelper.CreateProduct(null, null, productsSpent);
            Dictionary<string, object>[] productsReceived = new Dictionary<string, object>[] { TransactionHelper.CreateItem(receiveItemAmount, receiveItemName, receiveItemType) };
            Dictionary<string, object> product_received_obj = TransactionHelper.CreateProduct(productsReceived, null, null);

            parameters.Add("productsReceived", product_received_obj);
            parameters.Add("productsSpent", product_spent_obj);

            // The transaction name is built from the item name, for example "Buying " followed by
            // the skin's name.
            parameters.Add("transactionName", "Buying " + receiveItemName);
            parameters.Add("transactionType", "TRADE");         

            LogEvent("transaction", parameters);
        }

        /// <summary>
        /// The reverse of TrackSpentCoins: coins are received as virtual currency and one item of
        /// the given name and type is recorded as spent. The quantity is fixed at 1.
        /// </summary>
        public void TrackReceiveCoins(ResourceManager rm, int receiveCoins, string spentItemName, string spentItemType)
        {
            IDictionary<string, object> parameters = new Dictionary<string, object>{
		        {"userXP",rm.BestScores[rm.CurrentGameMode.ToString()]},
		        {"userScore",rm.CurrentScore},
		        {"userLevel",rm.TotalBestScore},
		        {"missionID",gameCounts[GameMode.m5x5.ToString()].ToString()},
            };

            Dictionary<string, object>[] productsReceived = new Dictionary<string, object>[] { TransactionHelper.CreateVirtualCurrency(receiveCoins) };
            Dictionary<string, object> product_received_obj = TransactionHelper.CreateProduct(null, null, productsReceived);
            Dictionary<string, object>[] productsSpent = new Dictionary<string, object>[] { TransactionHelper.CreateItem(1, spentItemName, spentItemType) };
            Dictionary<string, object> product_spent_obj = TransactionHelper.CreateProduct(productsSpent, null, null);

            parameters.Add("productsReceived", product_received_obj);
            parameters.Add("productsSpent", product_spent_obj);

            parameters.Add("transactionName", "Receive coins");
            parameters.Add("transactionType", "TRADE");            

            LogEvent("transaction", parameters);
        }

        /// <summary>
        /// Maps ResourceManager.Instance.CurrentGameMode to the reported mode name. Modes without a
        /// case, such as challenges, keep "normal".
        /// </summary>
        string GetAnalyticNameOfGameMode(GameMode gameMode)
        {
            string result = "normal";

            switch (ResourceManager.Instance.CurrentGameMode)
            {
                case GameMode.m5x5:
                    result = "normal";
                    break;
                case GameMode.m4x4:
                    result = "hard";
                    break;
                case GameMode.m3x3:
                    result = "crazyhard";
                    break;
                case GameMode.sec60:
                    result = "60seconds";
                    break;
                case GameMode.sec120:
                    result = "120seconds";
                    break;
                case GameMode.moves30:
                    result = "30moves";
                    break;
                case GameMode.moves60:
                    result = "60moves";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Maps ResourceManager.Instance.CurrentGameMode to a board size. The timed and
        /// move-limited modes report 5x5, as does any mode without a case.
        /// </summary>
        string GetAnalyticPanelSize(GameMode gameMode)
        {
            string result = "5x5";

            switch (ResourceManager.Instance.CurrentGameMode)
            {
                case GameMode.m5x5:
                case GameMode.sec60:
                case GameMode.sec120:
                case GameMode.moves30:
                case GameMode.moves60:
                    result = "5x5";
                    break;
                case GameMode.m4x4:
                    result = "4x4";
                    break;
                case GameMode.m3x3:
                    result = "3x3";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Formats each pair as " key=value " inside braces. For example, a=1 and b=2 give "{ a=1
        /// b=2 }", and an empty dictionary gives "{}".
        /// </summary>
        string ToPrettyString<TKey, TValue>(IDictionary<TKey, TValue> dict)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("{");
            foreach (KeyValuePair<TKey, TValue> kvp in dict)
            {
                builder.Append(string.Format(" {0}={1} ", kvp.Key, kvp.Value));
            }
            builder.Append("}");

            return builder.ToString();
        }

        public static bool IsNull
        {
            get { return instance == null; }
        }

        /// <summary>
        /// The single shared instance. Callers go through it so they all see the same counters and
        /// timestamps.
        /// </summary>
        public static DeltaDNAAnalytics Instance
        {
            get { return instance; }
        }
    }
}
