using System;
using System.Runtime.Serialization;

namespace Fensatix.Interact.Server {
    /// <summary>
    ///   Request to begin an Audio Playback session with the Y Server
    /// </summary>
    public class StartVoicemailSessionRequest : VoicemailSrpcRequest {
        public JSONResult Results { get; private set; }
        private string clientUniqueIdentifier_;
        private StartSessionListener listener_;

        public static string INUSE_BY_OTHER_DEVICE = "inuse_by_other_device";

        public StartVoicemailSessionRequest(string clientUniqueIdentifier,
                                            StartSessionListener listener) {
            this.clientUniqueIdentifier_ = clientUniqueIdentifier;
            this.listener_ = listener;
        }

        protected override string GetCommand() {
            return "voicemail.startsession";
        }

        /// <summary>
        /// This must stay the type checked in processResponseJson, or every response is dropped and
        /// the listener never hears of success.
        /// </summary>
        protected override Type getJsonResultType() {
            return typeof(JSONResult);
        }

        protected override object getRequestJson() {
            return new JSONRequest(clientUniqueIdentifier_);
        }

        protected override void processResponseJson(object obj) {
            // Any other response type is silently ignored, so the listener gets neither a session
            // nor an exception.
            if (obj is JSONResult) {
                JSONResult result = obj as JSONResult;

                if (listener_ != null) {
                    listener_.onSessionStart(this, result.sessionId);
                }
            }
        }

        public override void onException(Exception exception) {
            if (listener_ != null) {
                listener_.onException(this, exception);
            }
        }

        public override bool logException(Exception e) {
            // Returning false keeps the expected "in use by another device" failure out of the
            // log; the listener still receives it through onException.
            return !isInUseException(e);
        }

        /// <summary>
        /// Check if the passed exception indicates that the voicemail session
        /// failed to start because a session is already running
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static bool isInUseException(Exception e) {
            if (e is VoicemailSrpcException) {
                // Only a VoicemailSrpcException whose status string matches INUSE_BY_OTHER_DEVICE
                // exactly, case included, counts as in use.
                if (((VoicemailSrpcException)e).getRpcStatusString().Equals(INUSE_BY_OTHER_DEVICE)) {
                    return true;
                }
            }

            return false;
        }

        [DataContract]
        private class JSONRequest {
            [DataMember(Name = "clientUniqueIdentifier")]
            internal string clientUniqueIdentifier;

            internal JSONRequest(string clientUniqueIdentifier) {
                this.clientUniqueIdentifier = clientUniqueIdentifier;
            }
        }

        [DataContract]
        public class JSONResult : JSONResultBase {
            [DataMember(Name = "result")]
            internal string Result { get; set; }

            [DataMember(Name = "reasonCode")]
            public string ReasonCode { get; set; }

            [DataMember(Name = "reason")]
            public string Reason { get; set; }

            /// <summary>
            /// If "sessionID" is missing from the response, this stays 0 and onSessionStart is
            /// called with 0.
            /// </summary>
            [DataMember(Name = "sessionID")]
            public long sessionId { get; set; }
        }

        public interface StartSessionListener {
            /// <summary>
            /// Called on successful start of a new voicemail session
            /// </summary>
            /// <param name="request"></param>
            /// <param name="sessionId"></param>
            void onSessionStart(StartVoicemailSessionRequest request,
                                long sessionId);

            /// <summary>
            /// Called on a failure to start a new voicemail session
            /// </summary>
            /// <param name="request"></param>
            /// <param name="e"></param>
            void onException(RPCServerRequest request, Exception e);
        }
    }
}
