/*
 * Resolves a finished chain of equal cells into one upgraded cell. It notifies matchItem listeners
 * and reports the match to missions or challenges depending on the game mode. It removes every
 * taken cell except the chosen survivor and then upgrades that survivor. The IGridEvents component
 * on the same GameObject is asked to settle the affected columns and finish the match. The hammer
 * path reuses the same column list. In the square-grid modes, a new highest value triggers a
 * pooled particle, a sound and OnMatchNewMaxElem.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Synonia.Data;
using Assets.Scripts.Synonia.Grid;
using PririRix.TwoForTwo;
using UnityEngine;

namespace Assets.Scripts.Synonia.Grid
{
    public class GridMatch : MonoBehaviour
    {
        [SerializeField]
        private float _itemsToMatch;

        private float _matchCheckCurrentTime;

        [SerializeField]
        private float _matchCheckDeltaTime = 1.0f;

        /// <summary>
        /// Columns that lost a cell in the latest removal. It is shared by CheckMatch and the
        /// power-up methods and cleared at the start of each removal.
        /// </summary>
        private List<int> _needToChelColumns = new List<int>();

        [SerializeField]
        private GameObject[] boomParticles;

        [SerializeField]
        SoundManager soundManager;

        /// <summary>
        /// Highest value reached in the 3x3, 4x4 and 5x5 modes; only a strictly larger merge result
        /// replaces it.
        /// </summary>
        public int CurrMaxElement;

        public event OnMatchItemEvent matchItem;
        public event OnMatchCompleteDelegate OnMatchComplete;
        public event Action<int> OnMatchNewMaxElem;

        /// <summary>
        /// Needs at least two taken tiles. stayItemId picks the tile that survives and becomes
        /// nextNumber; all others are removed.
        /// </summary>
        public void CheckMatch(List<GridItem> takenGridItems, int nextNumber, int stayItemId)
        {
            // A chain of fewer than two cells does nothing.
            if (takenGridItems.Count == 0 || takenGridItems.Count < 2)
                return;
            _needToChelColumns.Clear();

            int i;
            // stayItemId must be a valid index, or the lookup throws before any event fires.
            GridItem stayWhereItem = takenGridItems[stayItemId];

            // Listeners run before any cell changes, so they still see the taken cells' old
            // numbers.
            OnMatchItem(takenGridItems, nextNumber);

            // Missions are checked only outside the timed modes and challenges; challenges mode
            // reports to its own tracker below.
            if (ResourceManager.Instance.CurrentGameMode != GameMode.sec60 && ResourceManager.Instance.CurrentGameMode != GameMode.sec120 && ResourceManager.Instance.CurrentGameMode != GameMode.challenges)
            {
                ResourceManager.Instance.Mission.VerificationFinishOfMission(MissionTypeVerification.MatchDot, nextNumber, takenGridItems);
                ResourceManager.Instance.Mission.VerificationFinishOfMission(MissionTypeVerification.PlayGameMode, (int)ResourceManager.Instance.CurrentGameMode);
            }

            if (ResourceManager.Instance.CurrentGameMode == GameMode.challenges)
            {
                ResourceManager.Instance.Challenges.VerificationFinish(ChallengesTypeVerification.MatchDot, nextNumber, takenGridItems, GetComponent<Grid>());
            }

            // Id -1 means no current mission. In 5x5, a merge reaching 128 or more generates
            // a new mission.
            if (ResourceManager.Instance.CurrentGameMode == GameMode.m5x5 && ResourceManager.Instance.Mission.CurrentMission.Id == -1 && nextNumber >= 128)
            {
                ResourceManager.Instance.Mission.GenerateNewMission(MissionsManager.UnlockType.Linear);
            }

            // Walks the chain backwards. Letters are cleared on every taken cell, the survivor
            // included, and each cleared letter is counted once toward the daily quest.
            for (i = takenGridItems.Count - 1; i >= 0; i--)
            {
                GridItem item = takenGridItems[i];

                if (!item.Letter.Equals('-'))
                {
                    item.Letter = '-';
                    ResourceManager.Instance.DailyQuest.OpenLetter();
                    if (soundManager != null)
                    {
                        soundManager.PlaySound("MatchNewNumber");
                    }
                }

                //  to not delete last item
                if (stayWhereItem == takenGridItems[i])
                {
                    continue;
                }

                else
                {
                    // Each column is recorded once. For removed cells (1,2) and (1,3) with the
                    // survivor at (2,3), the list is just {1}.
                    if (!_needToChelColumns.Contains(item.GridPositionIntVector2.x))
                    {
                        _needToChelColumns.Add(item.GridPositionIntVector2.x);
                    }

                    GetComponent<IGridEvents>().RemoveItem(takenGridItems[i], stayWhereItem);
                }
            }

            // The survivor is upgraded only after the others are removed.
            stayWhereItem.ConvertToNext(nextNumber);

            // The affected columns are settled before the match is reported complete.
            GetComponent<IGridEvents>().CheckAllItemsInColumnsHaveGround(_needToChelColumns);
            GetComponent<IGridEvents>().ItemMatchComplete(_needToChelColumns);

            if (ResourceManager.Instance.CurrentGameMode == GameMode.m5x5 || ResourceManager.Instance.CurrentGameMode == GameMode.m4x4 || ResourceManager.Instance.CurrentGameMode == GameMode.m3x3)
            {
                if (CurrMaxElement < nextNumber)
                {
                    // Colour comes from the survivor's skin template, which already reflects
                    // nextNumber after ConvertToNext.
                    ShowBoomParticle(stayWhereItem.transform.position, ResourceManager.Instance.Skins.CurrentSkin.GetTemplateItem(stayWhereItem.Number).MainColor);
                    CurrMaxElement = nextNumber;
                    if (soundManager != null)
                    {
                        soundManager.PlaySound("MatchNewNumber");
                    }

                    OnMatchNewMaxElem?.Invoke(CurrMaxElement);
                }
            }
        }

        public void PowerUpRemoveItem(GridItem item)
        {
            // The hammer path clears one cell and settles only that cell's column.
            _needToChelColumns.Clear();
            _needToChelColumns.Add(item.GridPositionIntVector2.x);
            GetComponent<IGridEvents>().RemoveItem(item);

            GetComponent<IGridEvents>().CheckAllItemsInColumnsHaveGround(_needToChelColumns);
            GetComponent<IGridEvents>().ItemMatchComplete(_needToChelColumns);
        }

        public void PowerUpConvertToNext(GridItem item)
        {
            // Passes the column list unchanged, whatever the last removal left in it.
            GetComponent<IGridEvents>().CheckAllItemsInColumnsHaveGround(_needToChelColumns);
            GetComponent<IGridEvents>().ItemMatchComplete(_needToChelColumns);
        }

        public void ShowBoomParticle(Vector2 position, Color32 color)
        {
            ParticleSystem particleEffect = null;
            // Uses the first inactive pooled effect and stops there. If all are active, no effect
            // is shown. Effects are not deactivated here.
            for (int i = 0; i < boomParticles.Length; i++)
            {
                if (!boomParticles[i].activeSelf)
                {
                    boomParticles[i].SetActive(true);
                    boomParticles[i].transform.position = position;
                    particleEffect = boomParticles[i].GetComponent<ParticleSystem>();
                    particleEffect.startColor = color;
                    particleEffect.Play();
                    break;
                }
            }
        }

        public delegate void OnMatchItemEvent(List<GridItem> takenGridItems, int nextNumber);

        public delegate void OnMatchCompleteDelegate();

        protected virtual void OnMatchItem(List<GridItem> takenGridItems, int nextnumber)
        {
            // Copies the delegate to a local before the null check, so the handler cannot become
            // null between the check and the call.
            OnMatchItemEvent handler = matchItem;
            if (handler != null) handler(takenGridItems, nextnumber);
        }
    }
}
