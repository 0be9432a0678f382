namespace Fensatix.Interact.Server
{
    using Fensatix.Interact.Server;

    using System;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// operation for sending up voicemail audio
    /// </summary>
    public class SendVoicemailOperation : VoicemailOperation, StartRecordedBlobSendRequest.StartBlobSendRequestListener, AppendToRecordedBlobRequest.AppendToBlobRequestListener, SendVoicemailByBlobRequest.SendVoicemailByBlobListener
    {
        /// <summary>
        /// The user recorded audio file.
        /// </summary>
        private FileInfo recordedAudioFile;

        /// <summary>
        /// Optional attachment file (may be null).
        /// </summary>
        private FileInfo attachmentAudioFile;

        /// <summary>
        /// Desired recipients.
        /// </summary>
        private string[] recipientExtensions;

        /// <summary>
        /// Listener for completion and exceptions.
        /// </summary>
        private VoicemailOperationDispatcher.VoicemailSendListener listener;

        /// <summary>
        /// The total bytes written to server so far.
        /// </summary>
        private int bytesWrittenSoFar = 0;

        /// <summary>
        /// The total bytes that may be sent in each request to the server.
        /// </summary>
        private int recordedBlobMaxRawSegmentSize;

        /// <summary>
        /// Combined complete file to send from multiple files (recorded file and possible attachment file).
        /// </summary>
        private SliceBuffer fileToSend;

        public SendVoicemailOperation( FileInfo recordedAudioFile, FileInfo attachmentAudioFile, string[] recipientExtensions, VoicemailOperationDispatcher.VoicemailSendListener listener )
        {
            this.recordedAudioFile = recordedAudioFile;
            this.attachmentAudioFile = attachmentAudioFile;
            this.recipientExtensions = recipientExtensions;
            this.listener = listener;
            this.fileToSend = new SliceBuffer();
            this.convertSampleRate16kz();
        }

        protected override void start()
        {
            var request = new StartRecordedBlobSendRequest(this.getSessionId(), this.fileToSend.size(), this);
            request.start();
        }

        private void convertSampleRate16kz()
        {
        }

        /// <summary>
        /// Getter for the category.
        /// </summary>
        /// <returns>OperationCategory.SEND</returns>
        public override OperationCategory getCategory()
        {
            return OperationCategory.SEND;
        }

        public void onRequestRetryNeeded(long retryDelayMs)
        {
            this.onOperationRetryNeeded(retryDelayMs);
        }

        public void onBlobSendReady(long maxEncodedChunkSize)
        {
            this.recordedBlobMaxRawSegmentSize = (int)((maxEncodedChunkSize / 4) * 3);
            Fensatix.Utility.Trace.Instance.TraceVerbose("Recorded blob send is maximum " + this.recordedBlobMaxRawSegmentSize + " raw bytes per transaction.");
            this.writeNext();
        }

        /// <summary>
        /// Writes the next audio portion to the server.
        /// </summary>
        private void writeNext()
        {
        }

        public void onException(Exception exception)
        {
            Fensatix.Utility.Trace.Instance.TraceError(exception);
            if (this.listener != null)
            {
                this.listener.onOperationError(exception);
            }
        }

        public void onBlobAppend(int bytesAppended)
        {
            this.bytesWrittenSoFar += bytesAppended;

            //
            // If we have sent all of our bytes to the server, then it is time
            // to send the command to send this voicemail to the specified extensions
            // in the recipients array.
            //
            if (this.bytesWrittenSoFar == this.fileToSend.size())
            {
                this.sendToRecipients();
            }
            else
            {
                this.writeNext();
            }
        }

        /// <summary>
        /// Sends the uploaded voicemail to the recipient extensions.
        /// </summary>
        private void sendToRecipients()
        {
            var request = new SendVoicemailByBlobRequest(this.getSessionId(), 0xFFffFFffL, this.recipientExtensions, this);
            request.start();
            Fensatix.Utility.Trace.Instance.TraceVerbose("Sending voicemail to : " + string.Join(",", this.recipientExtensions));
        }

        public void onSend()
        {
            if (this.listener != null)
            {
                this.listener.onVoicemailSent();
            }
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
