namespace Assets.Scripts.Synonia.Grid
{
    /// <summary>
    /// What a tile asks of the board's input handler while the player drags a chain.
    /// </summary>
    public interface IGridInputEvents
    {
        bool IsBlockInput();

        GridItem LastTakenItemOrNull();

        GridItem FirstTakenGameObject();

        int TakenItemsSize();

        void TakeItem(GridItem gridItem);

        void PlaceAllItemsTo(GridItem gridItem);

        void X2PowerUp(GridItem item);

        void HammerPowerUp(GridItem item);
    }
}
