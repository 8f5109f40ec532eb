using UnityEngine;

namespace Assets.Scripts.Synonia.Grid
{
    /// <summary>
    /// Picks the number of each new tile.
    /// </summary>
    public class GridSpawner : MonoBehaviour, IGridSpawnerEvents
    {
        public int GenerateNextNumber()
        {
            // A lesson board deals from its own list, so every run of the lesson is the same.
            // The list answers 0 once it is used up, and a tile needs a power of two.
            GridTutorial tutorial = GetComponent<GridTutorial>();
            if (tutorial != null)
            {
                int number = tutorial.GetNextNumber();
                if (number > 0)
                {
                    return number;
                }
            }

            // 2, 4 or 8 in the ratio 3:2:1: small numbers keep chains easy to start, the larger
            // ones keep the board from filling with twos. The engine's Random follows the host's
            // seed, so a run can be repeated.
            int roll = UnityEngine.Random.Range(0, 6);
            if (roll < 3)
            {
                return 2;
            }
            return roll < 5 ? 4 : 8;
        }
    }
}
