/*
 * Awards stars for grid items flagged as stars: the grid's remove and convert events both route
 * into TakeStar, which after a short delay adds a star, logs the reward and, outside the timed
 * modes, advances the coins mission. A separate handler can flag newly created items as stars.
 */
using DG.Tweening;
using UnityEngine;
using Assets.Scripts.Synonia.Grid;
using Assets.Scripts.Synonia;

namespace PririRix.TwoForTwo
{
    public class StarsManager : MonoBehaviour
    {
        private const int CHANCE_GENERATION_STAR = 5;

        [SerializeField]
        private Grid grid;

        private void OnEnable()
        {
            // Paired with the unsubscriptions in OnDisable, so re-enabling never adds duplicate
            // handlers.
            grid.RemoveItemEvent += Grid_RemoveItemEvent;
            grid.ConvertItemEvent += Grid_ConvertItemEvent;
        }

        private void OnDisable()
        {
            // Unity's null check also catches a grid already destroyed during scene teardown.
            if (grid != null)
            {
                grid.RemoveItemEvent -= Grid_RemoveItemEvent;
                grid.ConvertItemEvent -= Grid_ConvertItemEvent;
            }
        }

        private void TakeStar(GridItem gridItem)
        {
            if (gridItem.Star == true)
            {
                // The final true makes the 0.8-second delay ignore time scale, so it still fires
                // while timeScale is zero.
                DOVirtual.DelayedCall(0.8f, delegate ()
                {
                    ResourceManager.Instance.Stars++;
                    DeltaDNAAnalytics.Instance.TrackReceiveCoins(ResourceManager.Instance, 1, "Collect coins in gameplay", "reward");
                    if (ResourceManager.Instance.CurrentGameMode != GameMode.sec60 && ResourceManager.Instance.CurrentGameMode != GameMode.sec120)
                    {
                        ResourceManager.Instance.Mission.VerificationFinishOfMission(MissionTypeVerification.Coins, 1);
                    }
                }, true);
            }
        }

        private void Grid_ConvertItemEvent(GridItem convertedGridItem)
        {
            TakeStar(convertedGridItem);
        }

        private void Grid_RemoveItemEvent(GridItem gridItem, GridItem removeToGameObject)
        {
            TakeStar(gridItem);
        }

        private void Grid_CreateItemEvent(GridItem gridItem, bool generatedOnStart)
        {
            if (generatedOnStart == false)
            {
                // Range(0, 100) yields 0 to 99 and the check passes for 0 through 5, so six values
                // in a hundred, about a 6% chance.
                int chanceStar = UnityEngine.Random.Range(0, 100);
                if (chanceStar <= CHANCE_GENERATION_STAR)
                {
                    gridItem.Star = true;
                }
            }
        }

    }
}
