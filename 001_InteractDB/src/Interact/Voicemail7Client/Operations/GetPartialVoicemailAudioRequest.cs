namespace Fensatix.Interact.Server
{
    using Fensatix.Interact.Server;

    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// It gets one chunk of voicemail audio.
    /// </summary>
    public class GetPartialVoicemailAudioRequest : VoicemailSrpcRequest
    {
        /// <summary>
        /// Immediate listener object.
        /// </summary>
        private AudioRequestListener listener;

        /// <summary>
        /// JSON object that will be sent up as the payload.
        /// </summary>
        private JSONRequest jsonRequest;

        /// <summary>
        /// Nominal ctor.
        /// </summary>
        /// <param name="sessionId">a session Id</param>
        /// <param name="emailBlobId">the data blob Id</param>
        /// <param name="rawChunkStartOffset">raw start to start at for this request</param>
        /// <param name="maxEncodedChunkSize">max size to receive where rawChunkStartOffset + maxEncodedChunkSize = end of chunk</param>
        /// <param name="listener">object to callback when done or exception</param>
        public GetPartialVoicemailAudioRequest( long sessionId, long emailBlobId, long rawChunkStartOffset, long maxEncodedChunkSize, AudioRequestListener listener ) : base()
        {
            this.listener = listener;
            this.jsonRequest = new JSONRequest();
            this.jsonRequest.sessionID = sessionId;
            this.jsonRequest.emailBlobID = emailBlobId;
            this.jsonRequest.rawChunkStartOffset = rawChunkStartOffset;
            this.jsonRequest.maxEncodedChunkSize = maxEncodedChunkSize;
        }

        /// <summary>
        /// The command name sent with the request; it must match the name the server expects for a
        /// partial audio read.
        /// </summary>
        protected override string GetCommand()
        {
            return "get_partial_voicemail_audio";
        }

        /// <summary>
        /// Getter for json data type.
        /// </summary>
        /// <returns>type of JSON result object</returns>
        protected override Type getJsonResultType()
        {
            // The base class deserializes the response into this type, and it must agree with the
            // type check in processResponseJson.
            return typeof(JSONResult);
        }

        /// <summary>
        /// Getter for the json to send.
        /// </summary>
        /// <returns>request object to convert to json</returns>
        protected override object getRequestJson()
        {
            return this.jsonRequest;
        }

        /// <summary>
        /// Called with the response json.
        /// </summary>
        /// <param name="obj">response json</param>
        protected override void processResponseJson( object obj )
        {
            // A response of any other type is dropped without calling the listener, so the caller
            // gets neither samples nor an error for it.
            if (!(obj is JSONResult))
            {
                return;
            }

            var jsonResult = (JSONResult) obj;

            // server is busy
            long retryDelay = jsonResult.retryDelayMS;
            // Any nonzero delay takes precedence over the chunk fields. No samples are delivered,
            // and the listener decides when to ask again.
            if (retryDelay != 0)
            {
                this.listener.onRequestRetryNeeded(retryDelay);
                return;
            }

            byte[] samples = null;
            bool endOfBlob = jsonResult.isEndOfBlob;

            // payload only present when the chunk size is > 0
            long chunkSize = jsonResult.rawChunkSize;
            // A size of zero or less yields an empty array that is still delivered, so a final
            // empty chunk can carry the end-of-blob flag on its own.
            if (chunkSize > 0)
            {
                // FromBase64String throws FormatException on malformed text and
                // ArgumentNullException on a null string.
                samples = Convert.FromBase64String(jsonResult.encodedChunkBase64);
                // The decoded byte count must equal the raw size the server reported. A mismatch
                // throws here, so short or padded audio is never passed on.
                if (samples.Length != chunkSize)
                {
                    throw new System.Exception("Failed to base 64 decode data.  Expeced " + chunkSize + " bytes, got " + samples.Length);
                }
            }
            else
            {
                samples = new byte[0];
            }

            // Called exactly once per successful response, after the retry check.
            this.listener.onAudioSamplesRetrieved(samples, endOfBlob);
        }

        /// <summary>
        /// Overridable action to be taken when there is an exception.
        /// </summary>
        /// <param name="exception">exception that occurred during the request</param>
        public override void onException( System.Exception exception )
        {
            if (this.listener != null)
            {
                this.listener.onException(exception);
            }
        }

        /// <summary>
        /// JSON data object in to request up.
        /// </summary>
        [DataContract ]
        protected class JSONRequest
        {
            /// <summary>
            /// The Name values are the JSON keys on the wire. Renaming a field leaves the payload
            /// unchanged, but changing a Name does not.
            /// </summary>
            [DataMember(Name = "sessionID") ]
            internal long sessionID;

            [DataMember(Name = "emailBlobID") ]
            internal long emailBlobID;

            [DataMember(Name = "rawChunkStartOffset") ]
            internal long rawChunkStartOffset;

            [DataMember(Name = "maxEncodedChunkSize") ]
            internal long maxEncodedChunkSize;
        }


        /// <summary>
        /// JSON data resonse object.
        /// </summary>
        [DataContract ]
        public class JSONResult
        {
            /// <summary>
            /// A key absent from the response leaves the default 0, which is read as no retry
            /// needed.
            /// </summary>
            [DataMember(Name = "retryDelayMS") ]
            internal long retryDelayMS { get; set; }

            [DataMember(Name = "isEndOfBlob") ]
            internal bool isEndOfBlob { get; set; }

            [DataMember(Name = "rawChunkSize") ]
            internal long rawChunkSize { get; set; }

            [DataMember(Name = "encodedChunkBase64") ]
            internal string encodedChunkBase64 { get; set; }
        }


        /// <summary>
        /// Calback for requests done and exceptions thrown.
        /// </summary>
        public interface AudioRequestListener
        {
            /// <summary>
            /// Called when the server is busy.  The delay is supplied to the caller to wait some amount of time
            /// before retrying the request.
            /// </summary>
            /// <param name="retryDelayMs">a processing delay caused by load on the server</param>
            void onRequestRetryNeeded( long retryDelayMs );

            /// <summary>
            /// Called with the data of one retrieved chunk of audio samples.
            /// </summary>
            /// <param name="audioSamples">raw, unencoded audio samples from passed email blob</param>
            /// <param name="isEndOfBlob">flag indicating end of blob read</param>
            void onAudioSamplesRetrieved( byte[] audioSamples, bool isEndOfBlob );

            /// <summary>
            /// Called when there is an error in the request.
            /// The callback of onAudioSamplesRetrieved will not be called.
            /// </summary>
            /// <param name="exception">error received</param>
            void onException( System.Exception exception );
        }
    }


}
