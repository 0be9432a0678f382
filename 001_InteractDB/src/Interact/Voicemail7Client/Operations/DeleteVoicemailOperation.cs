using System;

namespace Fensatix.Interact.Server
{
    
    using Fensatix.Interact.Server;

    /// <summary>
    /// Operation for deleting voicemail message.
    /// </summary>
    public class DeleteVoicemailOperation : VoicemailOperation, ChangeVoicemailMessageStateRequest.VoicemailStateChangeListener
    {
        /// <summary>
        /// Data blob id of email being deleted.
        /// </summary>
        private long emailBlobId;

        /// <summary>
        /// Listeners of the delete.
        /// </summary>
        private VoicemailOperationDispatcher.VoicemailDeletionListener listener;

        /// <summary>
        /// Constructs a new instance that will delete an email with the given blob Id.
        /// </summary>
        /// <param name="emailBlobId">some data blob Id</param>
        /// <param name="listener">operation will call back this when done</param>
        public DeleteVoicemailOperation( long emailBlobId, VoicemailOperationDispatcher.VoicemailDeletionListener listener ) : base()
        {
            this.emailBlobId = emailBlobId;
            this.listener = listener;
        }

        protected override void start()
        {
            var request = new ChangeVoicemailMessageStateRequest(this.getSessionId(), this.emailBlobId, ChangeVoicemailMessageStateRequest.VoicemailMessageState.DELETE_VMAIL, this);
            request.start();
        }

        public void onVoicemailStateChange( long emailBlobId, bool isNew )
        {
            // ignore
        }

        public void onVoicemailDeleted( long emailBlobId )
        {
            if (this.listener != null)
            {
                this.listener.onVoicemailDeleted(emailBlobId);
            }
        }

        /// <summary>
        /// Called when the request has an exception.
        /// </summary>
        /// <param name="e">error</param>
        public void onException( System.Exception e )
        {
            if (this.listener != null)
            {
                this.listener.onOperationError(e);
            }
        }

        public override string ToString()
        {
            return "" + this.GetType().Name + " @[" + this.emailBlobId + "]";
        }

        /// <summary>
        /// The category of this instance.
        /// </summary>
        /// <returns>OperationCategory.STATE_CHANGE</returns>
        public override OperationCategory getCategory()
        {
            return OperationCategory.STATE_CHANGE;
        }

        public override void cancel()
        {
            if (this.listener != null)
            {
                //// send a null error on cancel
                this.listener.onOperationError(null);
            }
        }
    }


}
