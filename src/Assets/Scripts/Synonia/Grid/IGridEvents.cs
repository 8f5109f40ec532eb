using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Synonia.Grid
{
    /// <summary>
    /// What the match, animation and tutorial parts of a board ask of its Grid.
    /// </summary>
    public interface IGridEvents
    {
        void RemoveItem(GridItem takenGridItem, GridItem removeGridItem);

        void RemoveItem(GridItem removeGridItem);

        void CheckAllItemsInColumnsHaveGround(List<int> needToCheckColumns);

        void ItemMatchComplete(List<int> needToCheckColumns);

        Vector2[,] GetGridItemPositions();

        void ClearField();
    }
}
