using System;
using System.IO;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using Fensatix.Interact.Data;

namespace Fensatix.Interact.Server {
    /// <summary>
    /// A request to the Interact server: a command with its JSON payload, answered with a JSON reply.
    /// </summary>
    public abstract class RPCServerRequest {
        /// <summary>
        /// What every reply holds: the status of the command.
        /// </summary>
        [DataContract]
        public class JSONResult {
            [DataMember(Name = "status")]
            public string status { get; set; }
        }
    }

    /// <summary>
    /// A request to the server's voicemail service (SRPC), sent over HTTP to the server that <see cref="Login"/> names.
    /// </summary>
    public abstract class VoicemailSrpcRequest : RPCServerRequest {
        /// <summary>
        /// The status of a command that succeeded.
        /// </summary>
        public const string SUCCESS = "success";

        /// <summary>
        /// One HttpClient is shared by every request so that connections are reused instead of
        /// opened per call.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient();

        /// <summary>
        /// The server and user that the requests go to.
        /// </summary>
        public static ServerLoginInfo Login { get; set; }

        [DataContract]
        public class JSONResultBase : JSONResult {
        }

        protected abstract string GetCommand();

        protected abstract object getRequestJson();

        protected abstract Type getJsonResultType();

        protected abstract void processResponseJson(object obj);

        public abstract void onException(Exception exception);

        /// <summary>
        /// Whether a failure of this request is written to the trace.
        /// </summary>
        public virtual bool logException(Exception e) {
            return true;
        }

        /// <summary>
        /// Sends the request and hands the reply to processResponseJson; every failure goes to onException.
        /// </summary>
        public void start() {
            try {
                // Every step runs on the calling thread, and post blocks until the whole reply has
                // been read.
                string reply = post(toJson(getRequestJson()));
                // The reply is parsed twice: first as the base type to read status, then as the
                // command's own result type. Any status other than success, including a missing
                // one, throws before processResponseJson runs.
                var result = (JSONResult)fromJson(reply, typeof(JSONResult));
                if (result.status != SUCCESS) {
                    throw new VoicemailSrpcException(this, result.status);
                }
                processResponseJson(fromJson(reply, getJsonResultType()));
            }
            catch (Exception e) {
                // A subclass can use logException to keep expected failures out of the trace.
                // onException runs either way.
                if (logException(e)) {
                    Fensatix.Utility.Trace.Instance.TraceError(GetCommand() + " failed:", e);
                }
                onException(e);
            }
        }

        private string post(string json) {
            var uri = "http://" + Login.ServerAddress + "/srpc/" + Uri.EscapeDataString(GetCommand())
                + "?user=" + Uri.EscapeDataString(Login.UserName);
            using (var request = new HttpRequestMessage(HttpMethod.Post, uri)) {
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                using (var response = httpClient.Send(request)) {
                    // A non-2xx HTTP status throws here, before the body is read.
                    response.EnsureSuccessStatusCode();
                    using (var reader = new StreamReader(response.Content.ReadAsStream(), Encoding.UTF8)) {
                        return reader.ReadToEnd();
                    }
                }
            }
        }

        private static string toJson(object obj) {
            using (var stream = new MemoryStream()) {
                // The object is serialised by its runtime type, so the subclass's JSONRequest and
                // its DataMember names decide the wire format.
                new DataContractJsonSerializer(obj.GetType()).WriteObject(stream, obj);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static object fromJson(string json, Type type) {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json))) {
                return new DataContractJsonSerializer(type).ReadObject(stream);
            }
        }
    }

    /// <summary>
    /// A voicemail request that the server answered with a status other than success.
    /// </summary>
    public class VoicemailSrpcException : Exception {
        private readonly string rpcStatus;

        public VoicemailSrpcException(RPCServerRequest request, string message)
            : base(request.GetType().Name + ": " + message) {
            this.rpcStatus = message;
        }

        /// <summary>
        /// The server's status word, such as StartVoicemailSessionRequest.INUSE_BY_OTHER_DEVICE.
        /// </summary>
        public string getRpcStatusString() {
            return rpcStatus;
        }
    }
}
