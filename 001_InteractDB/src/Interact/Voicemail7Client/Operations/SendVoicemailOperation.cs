namespace Fensatix.Interact.Server
{
    using Fensatix.Interact.Server;

    using System;
    using System.IO;
    using System.Linq;
    using System.Text;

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

        /// <summary>
        /// The sample rate that the server takes, 16 kHz.
        /// </summary>
        private const int SAMPLE_RATE = 16000;

        public SendVoicemailOperation( FileInfo recordedAudioFile, FileInfo attachmentAudioFile, string[] recipientExtensions, VoicemailOperationDispatcher.VoicemailSendListener listener )
        {
            this.recordedAudioFile = recordedAudioFile;
            this.attachmentAudioFile = attachmentAudioFile;
            this.recipientExtensions = recipientExtensions;
            this.listener = listener;
            this.fileToSend = new SliceBuffer();
            // Reading and resampling happen in the constructor, so file errors surface here,
            // before start is ever called.
            this.convertSampleRate16kHz();
        }

        protected override void start()
        {
            // The announced total is the combined size after resampling, not the size of the files
            // on disk.
            var request = new StartRecordedBlobSendRequest(this.getSessionId(), this.fileToSend.size(), this);
            request.start();
        }

        private void convertSampleRate16kHz()
        {
            // The recorded audio goes first and any attachment after it, so their order in the
            // upload is fixed here.
            this.fileToSend.appendByCopy(readSamples16kHz(this.recordedAudioFile));
            if (this.attachmentAudioFile != null)
            {
                this.fileToSend.appendByCopy(readSamples16kHz(this.attachmentAudioFile));
            }
        }

        /// <summary>
        /// Reads the samples of a 16-bit mono PCM WAV file, converted to 16 kHz when it was recorded at another rate.
        /// </summary>
        /// <param name="wavFile">the WAV file</param>
        /// <returns>raw 16 kHz samples</returns>
        private static byte[] readSamples16kHz(FileInfo wavFile)
        {
            byte[] wav = File.ReadAllBytes(wavFile.FullName);
            // Stays 16000 when no "fmt " chunk is found, and then the samples are returned without
            // resampling.
            int sampleRate = SAMPLE_RATE;
            // Stays empty when the file has no "data" chunk.
            byte[] samples = new byte[0];

            // chunks follow "RIFF", the size and "WAVE"
            int offset = 12;
            while (offset + 8 <= wav.Length)
            {
                string chunkId = Encoding.ASCII.GetString(wav, offset, 4);
                // BitConverter reads in machine byte order, which matches the little-endian WAV
                // fields only on little-endian hosts.
                int chunkSize = BitConverter.ToInt32(wav, offset + 4);
                int body = offset + 8;
                if (chunkId == "fmt ")
                {
                    // The rate sits 4 bytes into the fmt body, after the format tag and channel
                    // count. Only the rate is read; the samples are taken as 16-bit mono.
                    sampleRate = BitConverter.ToInt32(wav, body + 4);
                }
                else if (chunkId == "data")
                {
                    // Clamped to the bytes actually present, so a truncated file yields what it
                    // holds instead of reading past the end.
                    samples = new byte[Math.Min(chunkSize, wav.Length - body)];
                    Array.Copy(wav, body, samples, 0, samples.Length);
                }
                // Chunk bodies are padded to an even length: a size of 5 puts the next header at
                // body + 6. The loop ends when fewer than 8 header bytes remain.
                offset = body + chunkSize + (chunkSize & 1);
            }

            return sampleRate == SAMPLE_RATE ? samples : resample(samples, sampleRate);
        }

        /// <summary>
        /// Converts 16-bit samples to 16 kHz by linear interpolation.
        /// </summary>
        /// <param name="samples">16-bit little endian samples</param>
        /// <param name="sampleRate">their sample rate</param>
        /// <returns>16 kHz samples</returns>
        private static byte[] resample(byte[] samples, int sampleRate)
        {
            // A trailing odd byte is dropped.
            int count = samples.Length / 2;
            // Done in long so count * 16000 cannot overflow. For example, 4000 samples at 8000 Hz
            // give 8000 samples. A zero rate throws DivideByZeroException.
            int resampledCount = (int)((long)count * SAMPLE_RATE / sampleRate);
            byte[] resampled = new byte[resampledCount * 2];
            for (int i = 0; i < resampledCount; i++)
            {
                // This is the source position for output sample i. At 8000 Hz, i = 3 maps to 1.5,
                // halfway between source samples 1 and 2.
                double position = (double)i * sampleRate / SAMPLE_RATE;
                int index = (int)position;
                short first = BitConverter.ToInt16(samples, index * 2);
                // The last source sample is repeated instead of reading past the end.
                short second = index + 1 < count ? BitConverter.ToInt16(samples, (index + 1) * 2) : first;
                // The interpolated value lies between two shorts, so the cast cannot overflow.
                short value = (short)Math.Round(first + (second - first) * (position - index));
                // Written low byte first, matching the little-endian input.
                resampled[i * 2] = (byte)value;
                resampled[i * 2 + 1] = (byte)(value >> 8);
            }

            return resampled;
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
            // Every 4 base64 characters carry 3 raw bytes; the division floors first. For example,
            // 175000 gives 131250 raw bytes per request.
            this.recordedBlobMaxRawSegmentSize = (int)((maxEncodedChunkSize / 4) * 3);
            Fensatix.Utility.Trace.Instance.TraceVerbose("Recorded blob send is maximum " + this.recordedBlobMaxRawSegmentSize + " raw bytes per transaction.");
            this.writeNext();
        }

        /// <summary>
        /// Writes the next audio portion to the server.
        /// </summary>
        private void writeNext()
        {
            int length = Math.Min(this.recordedBlobMaxRawSegmentSize, this.fileToSend.size() - this.bytesWrittenSoFar);
            // For 300000 bytes with 131250-byte segments, the sends are 131250, 131250 and 37500,
            // and only the last is flagged as the end.
            bool isEndOfBlob = this.bytesWrittenSoFar + length == this.fileToSend.size();
            // The start offset is sent with each segment so the server can place it in the blob.
            var request = new AppendToRecordedBlobRequest(this.getSessionId(), this.fileToSend.getRange(this.bytesWrittenSoFar, length), this.bytesWrittenSoFar, isEndOfBlob, this);
            request.start();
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
            // Advances by the count the server reports, so a short append makes the next request
            // resend the remainder from the new offset.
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
