namespace Fensatix.Interact.Server
{
    using Fensatix.Interact.Server;

    using System.Runtime.Serialization;

    /// <summary>
    /// SRPC type operation that is used to send the end session command for a given session.
    /// </summary>
    public class EndVoicemailSessionRequest : VoicemailSrpcRequest
    {
        /// <summary>
        /// Sent as the RPC JSON payload.
        /// </summary>
        private JSONRequest jsonRequest;

        /// <summary>
        /// Call back for this request.
        /// </summary>
        private EndSessionListener endSessionListener;

        /// <summary>
        /// Constructs a new instance.
        /// </summary>
        /// <param name="clientUniqueIdentifier">U Id from the user's client</param>
        /// <param name="sessionId">Session id to end</param>
        /// <param name="listener">object to callback for completion or exception</param>
        public EndVoicemailSessionRequest( string clientUniqueIdentifier, long sessionId, EndSessionListener listener ) : base()
        {
            this.jsonRequest = new JSONRequest();
            this.jsonRequest.sessionID = sessionId;
            this.jsonRequest.clientUniqueIdentifier = clientUniqueIdentifier;
            this.endSessionListener = listener;
        }

        protected override string GetCommand()
        {
            return "end_session7";
        }


        /// <summary>
        /// Getter for json data type.
        /// </summary>
        /// <returns>type of JSON result object</returns>
        protected override System.Type getJsonResultType()
        {
            return typeof( RPCServerRequest.JSONResult );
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
            if (this.endSessionListener != null)
            {
                this.endSessionListener.onSessionEnd(this);
            }
        }

        /// <summary>
        /// Overridable action to be taken when there is an exception.
        /// </summary>
        /// <param name="exception">exception that occurred during the request</param>
        public override void onException( System.Exception exception )
        {
            if (this.endSessionListener != null)
            {
                this.endSessionListener.onException(this, exception);
            }
        }

        /// <summary>
        /// Represents the session ID request parameter.
        /// </summary>
        [DataContract ]
        protected class JSONRequest
        {
            [DataMember(Name = "sessionID") ]
            internal long sessionID;

            [DataMember(Name = "clientUniqueIdentifier") ]
            internal string clientUniqueIdentifier;
        }


        /// <summary>
        /// Life cycle interface for callers of the end session request.
        /// </summary>
        public interface EndSessionListener
        {
            /// <summary>
            /// Called when the request for session end as a voicemail return code of
            /// 0, which indicates transaction success.
            /// </summary>
            /// <param name="request">reporting request</param>
            void onSessionEnd( EndVoicemailSessionRequest request );

            /// <summary>
            /// Called when the request catches an exception, which can be an error from
            /// the server or other network failure etc.
            /// </summary>
            /// <param name="request">reporting request</param>
            /// <param name="exception">exception caught</param>
            void onException( RPCServerRequest request, System.Exception exception );
        }
    }
}
