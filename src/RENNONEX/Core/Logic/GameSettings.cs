namespace RENNONEX.Core.Logic
{
    /// <summary>
    /// Sound and music switches (saved with the player account).
    /// </summary>
    public static class GameSettings
    {
        /// <summary>
        /// Both stay true until LoadFromIsolatedStorage reads saved values.
        /// </summary>
        public static bool SoundOn { get; set; } = true;
        public static bool MusicOn { get; set; } = true;
    }
}
