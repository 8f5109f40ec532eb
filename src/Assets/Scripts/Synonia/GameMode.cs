namespace Assets.Scripts.Synonia
{
    /// <summary>
    /// The names build PlayerPrefs and dictionary keys, and the values are stored in the scene, so
    /// neither may change.
    /// </summary>
    public enum GameMode
    {
        m5x5 = 0,
        m4x4 = 1,
        m3x3 = 2,
        sec60 = 3,
        sec120 = 4,
        moves30 = 5,
        moves60 = 6,
        challenges = 7
    }
}
