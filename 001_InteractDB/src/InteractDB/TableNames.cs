namespace Strings {
    internal static class TableNames {
        /// <summary>
        /// The journal mode of the voicemail database: write-ahead logging.
        /// </summary>
        internal static string GetJournalMode() {
            return "WAL";
        }
    }
}
