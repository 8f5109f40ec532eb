using System;
using Assets.Base;

namespace Assets.Scripts.Synonia.Grid
{
    /// <summary>
    /// A lesson's forbidden result: if after move Move the cell Position holds Number, the player
    /// merged the wrong tiles and the lesson starts again. Move 0 never matches, so it means none.
    /// </summary>
    [Serializable]
    public class CantBe
    {
        public int Move;
        public IntVector2 Position;
        public int Number;
    }
}
