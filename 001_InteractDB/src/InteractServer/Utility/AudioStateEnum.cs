namespace Fensatix.Utility.Media
{
    public static class AudioStateEnum
    {
        /// <summary>
        /// The state of a voicemail's audio in the player.
        /// </summary>
        public enum AudioState
        {
            NONE,
            DOWNLOADING,
            READY,
            PLAYING
        }
    }
}
