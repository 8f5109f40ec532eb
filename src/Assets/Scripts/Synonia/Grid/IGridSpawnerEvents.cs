namespace Assets.Scripts.Synonia.Grid
{
    /// <summary>
    /// Marks the board part that picks new tile numbers; tiles keep a link to it but call nothing
    /// on it.
    /// </summary>
    public interface IGridSpawnerEvents
    {
    }
}
