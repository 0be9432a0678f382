namespace Fensatix.Interact.Server
{
    using Fensatix.Interact.Server;

    using System.Runtime.Serialization;

    /// <summary>
    /// Send voicemail by data blob.
    /// </summary>
    public class SendVoicemailByBlobRequest : VoicemailSrpcRequest
    {
        private long sessionId;

        private long forwardedEmailBlobId;

        private string[] recipients;

        private SendVoicemailByBlobListener listener;

        public SendVoicemailByBlobRequest( long sessionId, long forwardedEmailBlobId,  string[] recipients, SendVoicemailByBlobListener listener ) : base()
        {
            this.sessionId = sessionId;
            this.forwardedEmailBlobId = forwardedEmailBlobId;
            this.recipients = recipients;
            this.listener = listener;
        }

        protected override string GetCommand()
        {
            return "send_vm_blob";
        }

        /// <summary>
        /// Getter for the json to send.
        /// </summary>
        /// <returns>request object to convert to json</returns>
        protected override object getRequestJson()
        {
            var jsonRequest = new JSONRequest();
            jsonRequest.sessionID = this.sessionId;
            jsonRequest.forwardedEmailBlobID = this.forwardedEmailBlobId;
            jsonRequest.recipients = this.recipients;
            return jsonRequest;
        }

        /// <summary>
        /// Getter for json data type.
        /// </summary>
        /// <returns>type of JSON result object</returns>
        protected override System.Type getJsonResultType()
        {
            return typeof(JSONResultBase);
        }

        /// <summary>
        /// Called with the response json once the server has sent the voicemail.
        /// </summary>
        /// <param name="obj">response json</param>
        protected override void processResponseJson( object obj )
        {
            if (this.listener != null)
            {
                this.listener.onSend();
            }
        }

        public override void onException( System.Exception exception )
        {
            if (this.listener != null)
            {
                this.listener.onException(exception);
            }
        }

        /// <summary>
        /// Object to serialize for request.
        /// </summary>
        [DataContract ]
        protected class JSONRequest
        {
            [DataMember(Name = "sessionID") ]
            internal long sessionID;

            [DataMember(Name = "forwardedEmailBlobID") ]
            internal long forwardedEmailBlobID;

            [DataMember(Name = "recipients") ]
            internal string[] recipients;
        }

        /// <summary>
        /// Callbacks for life cycle of request.
        /// </summary>
        public interface SendVoicemailByBlobListener
        {
            /// <summary>
            /// Message has been sent.
            /// </summary>
            void onSend();

            /// <summary>
            /// Exception occurred.
            /// </summary>
            /// <param name="exception">exception that occurred</param>
            void onException( System.Exception exception );
        }
    }
}
