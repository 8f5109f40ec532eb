/*
 * Keeps one current mission, updates its progress from gameplay events and stores it as JSON in
 * PlayerPrefs under one key. Awake creates the mission and, once missions are unlocked, either
 * loads the saved one or generates the first. Game code then reports events through
 * VerificationFinishOfMission, which changes progress only when the event matches the mission's
 * type, and rewrites the saved JSON after every change. ResetProgressAfterRestartGame clears
 * single-run missions, and GetReward pays out and replaces the mission with the next one in place.
 * The other methods rely on Awake having created CurrentMission first.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Synonia.Grid;
using UnityEngine;

namespace PririRix.TwoForTwo
{
    public class MissionsManager : MonoBehaviour
    {
        /// <summary>
        /// PlayerPrefs key for the current mission's JSON. Each change to progress rewrites it and
        /// calls Save, so progress survives an app restart.
        /// </summary>
        private const string KeyCurrentMission = "M_CURR_MISSION";

        /// <summary>
        /// Only forwarded to analytics when a mission starts. Every call inside this class passes
        /// Linear.
        /// </summary>
        public enum UnlockType
        {
            Linear,
            Skipped
        }

        
        /// <summary>
        /// Created once in Awake and never replaced. Later missions are generated into this same
        /// instance, so the completion handler attached in Awake stays attached.
        /// </summary>
        public Mission CurrentMission { get; private set; }

        /// <summary>
        /// Missions unlock once the best cell number recorded for 5x5 mode reaches 128. For
        /// example, a best of 64 keeps them locked.
        /// </summary>
        public bool IsAvailable
        {
            get { return ResourceManager.Instance.BestCellNums[Assets.Scripts.Synonia.GameMode.m5x5.ToString()] >= 128; }
        }

        private void Awake()
        {
            // Created even while missions are locked, so other methods can still read its Type and
            // Current. In that case nothing is loaded or generated.
            CurrentMission = new Mission();
            
            if (IsAvailable)
            {
                // The "null" default string marks a first unlock with no saved mission. That case
                // generates mission 0 instead of parsing the JSON.
                var savedMissionJson = PlayerPrefs.GetString(KeyCurrentMission, "null");
                
                if (savedMissionJson.Equals("null"))
                {
                    GenerateNewMission(UnlockType.Linear);
                }
                else
                {
                    CurrentMission.FromJson(savedMissionJson);
                }
            }

            CurrentMission.OnCompleted += CurrentMission_OnCompleted;
        }

        public event Action OnUpdateTime;

        /// <summary>
        /// Derives the next Id from the current one, so Ids run 0, 1, 2 and so on. It reports the
        /// start to both analytics services and then saves the new mission.
        /// </summary>
        public void GenerateNewMission(UnlockType unlockType)
        {
            if (CurrentMission == null)
            {
                CurrentMission.Generate(0);
            }
            else
            {
                CurrentMission.Generate(CurrentMission.Id + 1);
            }
            
            GameAnalytics.Instance.TrackMissionStart(CurrentMission.Id);

            // This analytics call receives Id + 1, a count starting at 1, while GameAnalytics
            // above receives the raw Id.
            DeltaDNAAnalytics.Instance.TrackMissionStart(ResourceManager.Instance, CurrentMission.Id + 1, CurrentMission.EngDescription, unlockType);
            
            PlayerPrefs.SetString(KeyCurrentMission, CurrentMission.ToJson());
            PlayerPrefs.Save();
        }

        /// <summary>
        /// The meaning of variable depends on the event: a coin amount, a dot number, a booster
        /// value or a game mode. The list holds the grid items of a matched line and is only read
        /// by the two line-based mission types.
        /// </summary>
        public void VerificationFinishOfMission(MissionTypeVerification missionType, int variable, List<GridItem> list = null)
        {
            switch (missionType)
            {
                case MissionTypeVerification.Coins:
                    if (CurrentMission.Type == MissionType.CollectCoinsInTotal || CurrentMission.Type == MissionType.CollectCoinsIn1Run)
                    {
                        // Coins add the reported amount rather than 1. For example, Current 40
                        // plus variable 15 gives 55.
                        CurrentMission.UpdateData(CurrentMission.Current + variable);
                        
                        PlayerPrefs.SetString(KeyCurrentMission, CurrentMission.ToJson());
                        PlayerPrefs.Save();
                    }

                    break;
                case MissionTypeVerification.MatchDot:
                    if (CurrentMission.Type == MissionType.MatchDotsInTotal || CurrentMission.Type == MissionType.MatchDotsIn1Run)
                    {
                        // A match counts only when the matched dot's number equals Var1.
                        if (CurrentMission.Var1 == variable)
                        {
                            CurrentMission.UpdateData(CurrentMission.Current + 1);
                        
                            PlayerPrefs.SetString(KeyCurrentMission, CurrentMission.ToJson());
                            PlayerPrefs.Save();
                        }
                    }

                    else if (CurrentMission.Type == MissionType.ConnectPointsInOneLine)
                    {
                        // The line length must equal Var1 exactly. A longer line does not count.
                        if (CurrentMission.Var1 == list.Count)
                        {
                            CurrentMission.UpdateData(CurrentMission.Current + 1);
                        
                            PlayerPrefs.SetString(KeyCurrentMission, CurrentMission.ToJson());
                            PlayerPrefs.Save();
                        }
                    }

                    else if (CurrentMission.Type == MissionType.MatchDotsInOneLine)
                    {
                        // Counts the items in the line whose Number equals Var1. If that count
                        // equals Var2 exactly, progress jumps straight to Target. For example,
                        // with Var1 8 and Var2 3, a line of 8, 8, 4, 8 gives 3 and completes the
                        // mission.
                        int tempCountNumbers = 0;

                        for (int i = 0; i < list.Count; i++)
                        {
                            if (list[i].Number == CurrentMission.Var1)
                            {
                                tempCountNumbers += 1;
                            }
                        }

                        if (CurrentMission.Var2 == tempCountNumbers)
                        {
                            CurrentMission.UpdateData(CurrentMission.Target);
                        
                            PlayerPrefs.SetString(KeyCurrentMission, CurrentMission.ToJson());
                            PlayerPrefs.Save();
                        }
                    }
                    
                    break;
                case MissionTypeVerification.Booster:
                    if (CurrentMission.Type == MissionType.UseBoostersInTotal || CurrentMission.Type == MissionType.UseBoostersIn1Run)
                    {
                        CurrentMission.UpdateData(CurrentMission.Current + 1);
                        
                        PlayerPrefs.SetString(KeyCurrentMission, CurrentMission.ToJson());
                        PlayerPrefs.Save();
                    }

                    else if (CurrentMission.Type == MissionType.UseHammerPowerUp)
                    {
                        // Generic booster missions count any booster, but this one counts only the
                        // hammer value.
                        if (variable == (int)MissionsTypeBoosters.HammerPowerUp)
                        {
                            CurrentMission.UpdateData(CurrentMission.Current + 1);
                        
                            PlayerPrefs.SetString(KeyCurrentMission, CurrentMission.ToJson());
                            PlayerPrefs.Save();
                        }
                    }
                    
                    break;
                case MissionTypeVerification.Skin:
                    if (CurrentMission.Type == MissionType.UseNewSkin)
                    {
                        CurrentMission.UpdateData(CurrentMission.Current + 1);
                        
                        PlayerPrefs.SetString(KeyCurrentMission, CurrentMission.ToJson());
                        PlayerPrefs.Save();
                    }
                    
                    break;
                case MissionTypeVerification.PlayGameMode:
                    if (CurrentMission.Type == MissionType.Play3x3Mode)
                    {
                        // The game mode arrives as its integer value, so it is compared against
                        // the m3x3 enum cast to int.
                        if (variable == (int)Assets.Scripts.Synonia.GameMode.m3x3)
                        {
                            CurrentMission.UpdateData(CurrentMission.Current + 1);
                        
                            PlayerPrefs.SetString(KeyCurrentMission, CurrentMission.ToJson());
                            PlayerPrefs.Save();
                        }
                    }
                    
                    break;
            }
        }

        /// <summary>
        /// Only the three single-run mission types lose progress when a game restarts, and only
        /// while unfinished. A completed mission keeps Current equal to Target, so its reward can
        /// still be claimed.
        /// </summary>
        public void ResetProgressAfterRestartGame()
        {
            if (CurrentMission.Type == MissionType.CollectCoinsIn1Run || CurrentMission.Type == MissionType.MatchDotsIn1Run || CurrentMission.Type == MissionType.UseBoostersIn1Run)
            {
                if (CurrentMission.Current != CurrentMission.Target)
                {
                    CurrentMission.ResetCurrentData();
                    
                    PlayerPrefs.SetString(KeyCurrentMission, CurrentMission.ToJson());
                    PlayerPrefs.Save();
                }
            }
        }
        
        /// <summary>
        /// Adds the reward to Stars and logs it as received coins. It then generates the next
        /// mission, which overwrites the completed one in both memory and PlayerPrefs.
        /// </summary>
        public void GetReward()
        {
            ResourceManager.Instance.Stars += CurrentMission.Reward;
            
            DeltaDNAAnalytics.Instance.TrackReceiveCoins(ResourceManager.Instance, CurrentMission.Reward, "Reward for completed mission", "reward");
            
            GenerateNewMission(UnlockType.Linear);
        }
        
        /// <summary>
        /// Raised by the Mission when it completes. As at mission start, GameAnalytics gets the raw
        /// Id and DeltaDNA gets Id + 1, with the description and reward read through
        /// ResourceManager's mission manager.
        /// </summary>
        private void CurrentMission_OnCompleted(Mission mission)
        {
            GameAnalytics.Instance.TrackMissionComplete(mission.Id);

            var currentMission = ResourceManager.Instance.Mission.CurrentMission;
            
            DeltaDNAAnalytics.Instance.TrackMissionComplete(ResourceManager.Instance, mission.Id + 1, currentMission.EngDescription, currentMission.Reward);
        }
    }
}
