namespace Fensatix.Interact.Server
{
    using Fensatix.Interact.Server;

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

        public override void onException( System.Exception exception )
        {
            if (this.listener != null)
            {
                this.listener.onException(exception);
            }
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
