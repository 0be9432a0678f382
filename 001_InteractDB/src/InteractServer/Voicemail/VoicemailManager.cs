using System;
using System.IO;

namespace Fensatix.Interact.Server {
    public static class VoicemailManager {
        /// <summary>
        /// The app's voicemail folder under the user's local application data, created when missing.
        /// </summary>
        public static DirectoryInfo GetOrCreateVoicemailDirectory() {
            // DoNotVerify returns the path even when the folder does not exist yet, and
            // CreateDirectory then makes it.
            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);
            return Directory.CreateDirectory(Path.Combine(localAppData, "Fensatix", "Interact", "Voicemail"));
        }
    }
}
