namespace Fensatix.Interact.Server
{
    using Fensatix.Interact.Server;

    using System.Runtime.Serialization;

    /// <summary>
    /// Requests a Recorded Blob session (as opposed to streaming audio).  The response
    /// indicates how big the request 'chunks' are to shovel up the server.
    /// </summary>
    public class StartRecordedBlobSendRequest : VoicemailSrpcRequest
    {
        /// <summary>
        /// A valid session id with the server.
        /// </summary>
        private long sessionId;

        /// <summary>
        /// The overall size in raw audio bytes of the data blob.
        /// </summary>
        private long totalRawBlobSize;

        /// <summary>
        /// Callback on sucess or exception.
        /// </summary>
        private StartBlobSendRequestListener listener;

        public StartRecordedBlobSendRequest( long sessionId, long totalRawBlobSize, StartBlobSendRequestListener listener ) : base()
        {
            this.sessionId = sessionId;
            this.totalRawBlobSize = totalRawBlobSize;
            this.listener = listener;
        }

        protected override string GetCommand()
        {
            return "start_recorded_blob_send";
        }

        /// <summary>
        /// Getter for the json to send.
        /// </summary>
        /// <returns>request object to convert to json</returns>
        protected override object getRequestJson()
        {
            var jsonRequest = new JSONRequest();
            jsonRequest.sessionID = this.sessionId;
            jsonRequest.totalRawBlobSize = this.totalRawBlobSize;
            return jsonRequest;
        }

        /// <summary>
        /// Getter for json data type.
        /// </summary>
        /// <returns>type of JSON result object</returns>
        protected override System.Type getJsonResultType()
        {
            return typeof(JSONResult);
        }

        /// <summary>
        /// Called with the response json: a retry delay while the server is busy, else the chunk size.
        /// </summary>
        /// <param name="obj">response json</param>
        protected override void processResponseJson( object obj )
        {
            if (!(obj is JSONResult) || this.listener == null)
            {
                return;
            }

            var jsonResult = (JSONResult) obj;
            if (jsonResult.retryDelayMS != 0)
            {
                this.listener.onRequestRetryNeeded(jsonResult.retryDelayMS);
                return;
            }

            this.listener.onBlobSendReady(jsonResult.maxEncodedChunkSize);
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

            [DataMember(Name = "totalRawBlobSize") ]
            internal long totalRawBlobSize;
        }

        /// <summary>
        /// Object to deserialize the response into.
        /// </summary>
        [DataContract ]
        public class JSONResult
        {
            [DataMember(Name = "retryDelayMS") ]
            internal long retryDelayMS { get; set; }

            [DataMember(Name = "maxEncodedChunkSize") ]
            internal long maxEncodedChunkSize { get; set; }
        }

        /// <summary>
        /// Callback interface to monitor the result of the request.
        /// </summary>
        public interface StartBlobSendRequestListener
        {
            /// <summary>
            /// Called if this request took longer than tolerable to process.  A delay should be
            /// respected by the recipient before trying again.
            /// </summary>
            /// <param name="retryDelayMs">delay before retrying</param>
            void onRequestRetryNeeded(long retryDelayMs);

            /// <summary>
            /// Called when the server is ready to receive an append to blob request.
            /// </summary>
            /// <param name="maxEncodedChunkSize">Maximum request size to send back to this request's AppendToRecordedBlobRequest.</param>
            void onBlobSendReady(long maxEncodedChunkSize);

            /// <summary>
            /// Called when the request did not get response json data as expected, or if that was invalid.
            /// </summary>
            /// <param name="exception">error</param>
            void onException(System.Exception exception);
        }
    }
}
