namespace Assets.Scripts.Synonia.Grid
{
    /// <summary>
    /// Kinds of idle hint. Grid raises them as plain ints (0 to 2 for the power-ups), so each
    /// value must stay as Grid sends it.
    /// </summary>
    public enum CustomHint
    {
        Undo = 4
    }
}
