/*
 * Fetches the voicemail list for the session: start sends a GetVoicemailListRequest with this
 * operation as its listener, and the callbacks relay results to the dispatcher's list listener. A
 * fetched list passes on unchanged, while a request exception or a cancel both reach
 * onOperationError.
 */
namespace Fensatix.Interact.Server
{
    
    /// <summary>
    /// Operation for getting the voicemail list.
    /// </summary>
    public class GetVoicemailListOperation : VoicemailOperation, GetVoicemailListRequest.VoicemailListRequestListener
    {
        /// <summary>
        /// May be null, in which case every callback here does nothing.
        /// </summary>
        private VoicemailOperationDispatcher.VoicemailListListener listener;

        public GetVoicemailListOperation( VoicemailOperationDispatcher.VoicemailListListener listener ) : base()
        {
            this.listener = listener;
        }

        protected override void start()
        {
            Fensatix.Utility.Trace.Instance.TraceVerbose("Getting voicemail list.");
            // Passing this makes onVoicemailListFetch and onException below the request's
            // callbacks.
            GetVoicemailListRequest request = new GetVoicemailListRequest(this.getSessionId(), this);
            request.start();
        }

        /// <summary>
        /// The category of this instance.
        /// </summary>
        /// <returns>OperationCategory.FAST_GET</returns>
        public override OperationCategory getCategory()
        {
            return OperationCategory.FAST_GET;
        }

        public override void cancel()
        {
            // On the listener's side, a null error marks a cancel rather than a failed request.
            if (this.listener != null)
            {
                //// send a null error on cancel
                this.listener.onOperationError(null);
            }
        }

        public void onVoicemailListFetch(VoicemailListEntry[] voicemailList, int voicemailFull)
        {
            if (this.listener != null)
            {
                this.listener.onVoicemailListFetch(voicemailList, voicemailFull);
            }
        }

        public void onException(VoicemailSrpcRequest request, System.Exception exception)
        {
            if (this.listener != null)
            {
                // The request argument is dropped; only the exception reaches the listener.
                this.listener.onOperationError(exception);
            }
        }
    }
}
