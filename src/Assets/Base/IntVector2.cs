using System;

namespace Assets.Base
{
    /// <summary>
    /// A grid size or a cell position. Fields, not properties, so the engine serializes them.
    /// </summary>
    [Serializable]
    public struct IntVector2
    {
        public int x;
        public int y;

        public IntVector2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
