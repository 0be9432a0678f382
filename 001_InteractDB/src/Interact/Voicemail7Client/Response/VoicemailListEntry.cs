/*
 * Describes one voicemail list item for data-contract JSON: each DataMember name sets the key its
 * property maps to, and the properties are internal, so only code in this assembly reads them.
 */
using System.Runtime.Serialization;

namespace Fensatix.Interact.Server {
    [DataContract]
    public class VoicemailListEntry {
        [DataMember(Name = "emailBlobID")]
        internal long emailBlobID { get; set; }

        [DataMember(Name = "audioBlobSizeBytes")]
        internal int audioBlobSizeBytes { get; set; }

        [DataMember(Name = "senderText")]
        internal string senderText { get; set; }

        [DataMember(Name = "senderExtension")]
        internal string senderExtension { get; set; }

        /// <summary>
        /// Kept as a raw long; nothing here turns it into a date or time.
        /// </summary>
        [DataMember(Name = "receiveTime")]
        internal long receiveTime { get; set; }

        [DataMember(Name = "isMessageNew")]
        internal bool isMessageNew { get; set; }
    }
}
