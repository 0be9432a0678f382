/*
 * Downloads one voicemail's audio in chunks. Each GetPartialVoicemailAudioRequest asks for bytes
 * starting at the count already buffered, and each returned chunk is appended to the SliceBuffer
 * before the next request is issued, until the server flags end of blob. The whole buffer then
 * goes to the listener. Request errors and cancel both reach the listener's onOperationError,
 * cancel with null. A busy-server retry delay is handed to the base operation.
 */
namespace Fensatix.Interact.Server
{
    
    /// <summary>
    /// Operation for getting voicemail audio.
    /// </summary>
    public class GetVoicemailMessageAudioOperation : VoicemailOperation, GetPartialVoicemailAudioRequest.AudioRequestListener
    {
        /// <summary>
        /// Call back when audio is fetched or exception occurs.
        /// </summary>
        private VoicemailOperationDispatcher.VoicemailAudioListener listener;

        /// <summary>
        /// The unique mail item Id.
        /// </summary>
        private long emailBlobId;

        /// <summary>
        /// Holds downloaded audio slices.
        /// </summary>
        private SliceBuffer sliceBuffer;

        public GetVoicemailMessageAudioOperation( long emailBlobId, VoicemailOperationDispatcher.VoicemailAudioListener listener )
        {
            this.emailBlobId = emailBlobId;
            this.listener = listener;
            this.sliceBuffer = new SliceBuffer();
        }

        protected override void start()
        {
            this.getPartialAudio();
        }

        /// <summary>
        /// Makes a call back to get the next portion of audio.
        /// </summary>
        private void getPartialAudio()
        {
            // The buffer's size doubles as the next start offset, which keeps chunks contiguous;
            // e.g. after chunks totalling 200000 bytes the next request starts at offset 200000.
            // 175000 is passed as the maximum encoded chunk size.
            var request = new GetPartialVoicemailAudioRequest(this.getSessionId(), this.emailBlobId, this.sliceBuffer.size(), 175000L, this);
            request.start();
        }

        public override string ToString()
        {
            return "" + this.GetType().Name + " @[" + this.emailBlobId + "]";
        }

        public void onAudioSamplesRetrieved(byte[] audioSamples, bool isEndOfBlob)
        {
            // Appending before the end check makes sure the last chunk, which may be empty, is
            // part of the reported buffer.
            this.sliceBuffer.append(audioSamples);

            if (isEndOfBlob)
            {
                //
                // done
                //
                this.reportAudioFetched();
                return;
            }

            this.getPartialAudio();
        }

        private void reportAudioFetched()
        {
            if (this.listener != null)
            {
                this.listener.onVoicemailAudioFetch(this.emailBlobId, this.sliceBuffer);
            }
        }

        public void onException(System.Exception exception)
        {
            if (this.listener != null)
            {
                this.listener.onOperationError(exception);
            }
        }

        /// <summary>
        /// Only passes the delay on; no new request is issued here.
        /// </summary>
        public void onRequestRetryNeeded(long retryDelayMs)
        {
            this.onOperationRetryNeeded(retryDelayMs);
        }

        public override OperationCategory getCategory()
        {
            return OperationCategory.SLOW_GET;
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
