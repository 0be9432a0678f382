namespace Fensatix.Interact.Server
{
    using Fensatix.Interact.Server;

    using System.Runtime.Serialization;

    /// <summary>
    /// Gets the voicemail list.
    /// </summary>
    public class GetVoicemailListRequest : VoicemailSrpcRequest
    {
        /// <summary>
        /// Call back on list fetch or exception.
        /// </summary>
        private VoicemailListRequestListener listener;

        /// <summary>
        /// Required param for voicemail list command.
        /// </summary>
        private long sessionId;

        public GetVoicemailListRequest( long sessionId, VoicemailListRequestListener listener ) : base()
        {
            this.sessionId = sessionId;
            this.listener = listener;
        }

        protected override string GetCommand()
        {
            return "get_vm_list";
        }

        /// <summary>
        /// Getter for the json to send.
        /// </summary>
        /// <returns>request object to convert to json</returns>
        protected override object getRequestJson()
        {
            return new JSONRequest(this.sessionId);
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
        /// Called with the response json.
        /// </summary>
        /// <param name="obj">response json</param>
        protected override void processResponseJson( object obj )
        {
            if (!(obj is JSONResult))
            {
                return;
            }

            var jsonResult = (JSONResult) obj;
            if (this.listener != null)
            {
                this.listener.onVoicemailListFetch(jsonResult.voicemailList, jsonResult.voicemailFull);
            }
        }

        public override void onException( System.Exception exception )
        {
            if (this.listener != null)
            {
                this.listener.onException(this, exception);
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

            internal JSONRequest( long sessionID ) : base()
            {
                this.sessionID = sessionID;
            }
        }

        /// <summary>
        /// Object to deserialize the response into.
        /// </summary>
        [DataContract ]
        public class JSONResult
        {
            [DataMember(Name = "voicemailList") ]
            internal VoicemailListEntry[] voicemailList { get; set; }

            [DataMember(Name = "voicemailFull") ]
            internal int voicemailFull;
        }


        /// <summary>
        /// Interface for the caller to this request to receive call backs on completions.
        /// </summary>
        public interface VoicemailListRequestListener
        {
            /// <summary>
            /// Call back with the voicemail items fetched from the server.
            /// </summary>
            /// <param name="voicemailList">fetched voicemail list</param>
            /// <param name="voicemailFull">indicates how full the voicemail is</param>
            void onVoicemailListFetch(VoicemailListEntry[] voicemailList, int voicemailFull);

            /// <summary>
            /// Called if the request has an exception.
            /// </summary>
            /// <param name="request">this reporting request</param>
            /// <param name="exception">exception for the request</param>
            void onException(VoicemailSrpcRequest request, System.Exception exception);
        }

    }


}
