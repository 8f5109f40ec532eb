namespace Assets.Scripts.Synonia.Data
{
    /// <summary>
    /// Names of the interface sounds, for callers that do not spell them out.
    /// </summary>
    public static class SoundName
    {
        public const string UIClick = "UIClick";
        public const string UINegativeClick = "UINegativeClick";
    }
}
