using System;
using Assets.Base;

namespace Assets.Scripts.Synonia.Grid
{
    /// <summary>
    /// One step of a lesson as set in the inspector: the cell where the pointing hand begins.
    /// </summary>
    [Serializable]
    public class TutorialEvent
    {
        public IntVector2 StartPositionIntVector2;
    }
}
