// A small working replacement of the Interact server's voicemail service, for machines without that server.
// It is not the server: it keeps a mailbox per user in memory and answers the SRPC voicemail commands that
// the InteractDB voicemail client sends (POST /srpc/<command>?user=<extension>, a JSON body, a JSON reply
// whose "status" is "success" or the reason of the refusal).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace VoicemailStub
{
    public class VoicemailStubServer : IDisposable
    {
        public const long RecordedBlobId = 0xFFFFFFFFL;
        public const int MaxEncodedChunkSize = 16384;
        public const int MailboxCapacity = 100;

        class Message
        {
            public long Id;
            public byte[] Audio;
            public string SenderText;
            public string SenderExtension;
            public long ReceiveTime;
            public bool IsNew = true;
        }

        class Session
        {
            public long Id;
            public string User;
            public string Client;
            public MemoryStream Recording;
            public long RecordingSize;
            public bool RecordingComplete;
        }

        class Refusal : Exception
        {
            public Refusal(string status) : base(status) { }
        }

        readonly object sync = new object();
        readonly Dictionary<string, List<Message>> mailboxes = new Dictionary<string, List<Message>>();
        readonly Dictionary<long, Session> sessions = new Dictionary<long, Session>();
        readonly HttpListener listener = new HttpListener();
        readonly Thread thread;
        long nextMessageId = 1;
        long nextSessionId = 1;

        /// <summary>
        /// Starts answering on http://host:port/ of a loopback address.
        /// </summary>
        public VoicemailStubServer(string host, int port)
        {
            if (!IPAddress.IsLoopback(IPAddress.Parse(host)))
                throw new ArgumentException("The stub listens on a loopback address only, not " + host);
            listener.Prefixes.Add("http://" + host + ":" + port + "/");
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true, Name = "VoicemailStubServer" };
            thread.Start();
        }

        /// <summary>
        /// Puts the audio of a WAV file (its samples) into a user's mailbox as a new message.
        /// </summary>
        public void AddVoicemail(string user, string wavPath)
        {
            lock (sync)
                Deliver(user, ReadWavSamples(File.ReadAllBytes(wavPath)), Path.GetFileName(wavPath), "");
        }

        public void Dispose()
        {
            listener.Close();
            thread.Join();
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                using (context.Response)
                {
                    JsonObject reply;
                    try
                    {
                        string command = context.Request.Url.AbsolutePath.Substring("/srpc/".Length);
                        string user = context.Request.QueryString["user"];
                        JsonObject body;
                        using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                            body = (JsonObject)JsonNode.Parse(reader.ReadToEnd());
                        lock (sync)
                            reply = Answer(Uri.UnescapeDataString(command), user, body);
                        reply["status"] = "success";
                    }
                    catch (Refusal refusal)
                    {
                        reply = new JsonObject { ["status"] = refusal.Message };
                    }
                    catch (Exception e)
                    {
                        reply = new JsonObject { ["status"] = "invalid_request", ["reason"] = e.Message };
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString());
                    context.Response.KeepAlive = false;
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
            }
        }

        JsonObject Answer(string command, string user, JsonObject body)
        {
            switch (command)
            {
                case "voicemail.startsession": return StartSession(user, (string)body["clientUniqueIdentifier"]);
                case "end_session7": return EndSession(body);
                case "get_vm_list": return GetList(SessionOf(body));
                case "get_partial_voicemail_audio": return GetPartialAudio(SessionOf(body), body);
                case "CHANGE_VOICEMAIL_MESSAGE_STATE": return ChangeState(SessionOf(body), body);
                case "start_recorded_blob_send": return StartBlob(SessionOf(body), (long)body["totalRawBlobSize"]);
                case "APPEND_TO_RECORDED_BLOB": return AppendToBlob(SessionOf(body), body);
                case "send_vm_blob": return SendBlob(SessionOf(body), body);
                default: throw new Refusal("unknown_command");
            }
        }

        JsonObject StartSession(string user, string client)
        {
            if (string.IsNullOrEmpty(user))
                throw new Refusal("unknown_user");
            foreach (var other in sessions.Values.Where(s => s.User == user).ToList())
            {
                if (other.Client != client)
                    throw new Refusal("inuse_by_other_device");
                sessions.Remove(other.Id);
            }
            var session = new Session { Id = nextSessionId++, User = user, Client = client };
            sessions[session.Id] = session;
            return new JsonObject { ["result"] = "ok", ["sessionID"] = session.Id };
        }

        JsonObject EndSession(JsonObject body)
        {
            var session = SessionOf(body);
            if (session.Client != (string)body["clientUniqueIdentifier"])
                throw new Refusal("invalid_session");
            sessions.Remove(session.Id);
            return new JsonObject();
        }

        JsonObject GetList(Session session)
        {
            var mailbox = MailboxOf(session.User);
            var list = new JsonArray();
            foreach (var message in mailbox)
                list.Add(new JsonObject
                {
                    ["emailBlobID"] = message.Id,
                    ["audioBlobSizeBytes"] = message.Audio.Length,
                    ["senderText"] = message.SenderText,
                    ["senderExtension"] = message.SenderExtension,
                    ["receiveTime"] = message.ReceiveTime,
                    ["isMessageNew"] = message.IsNew
                });
            return new JsonObject { ["voicemailList"] = list, ["voicemailFull"] = Math.Min(100, mailbox.Count * 100 / MailboxCapacity) };
        }

        JsonObject GetPartialAudio(Session session, JsonObject body)
        {
            var message = MessageOf(session, (long)body["emailBlobID"]);
            long offset = (long)body["rawChunkStartOffset"];
            long maxRaw = (long)body["maxEncodedChunkSize"] / 4 * 3;
            if (offset < 0 || offset > message.Audio.Length || maxRaw <= 0)
                throw new Refusal("invalid_request");
            int length = (int)Math.Min(maxRaw, message.Audio.Length - offset);
            return new JsonObject
            {
                ["retryDelayMS"] = 0,
                ["isEndOfBlob"] = offset + length >= message.Audio.Length,
                ["rawChunkSize"] = length,
                ["encodedChunkBase64"] = Convert.ToBase64String(message.Audio, (int)offset, length)
            };
        }

        JsonObject ChangeState(Session session, JsonObject body)
        {
            var message = MessageOf(session, (long)body["emailBlobID"]);
            switch ((string)body["newMessageState"])
            {
                case "MARK_NEW_VMAIL": message.IsNew = true; break;
                case "MARK_READ_VMAIL": message.IsNew = false; break;
                case "DELETE_VMAIL": MailboxOf(session.User).Remove(message); break;
                default: throw new Refusal("invalid_request");
            }
            return new JsonObject { ["result"] = "ok" };
        }

        JsonObject StartBlob(Session session, long totalRawBlobSize)
        {
            if (totalRawBlobSize <= 0)
                throw new Refusal("empty_blob");
            session.Recording = new MemoryStream();
            session.RecordingSize = totalRawBlobSize;
            session.RecordingComplete = false;
            return new JsonObject { ["retryDelayMS"] = 0, ["maxEncodedChunkSize"] = MaxEncodedChunkSize };
        }

        JsonObject AppendToBlob(Session session, JsonObject body)
        {
            if (session.Recording == null || session.RecordingComplete)
                throw new Refusal("no_blob");
            string encoded = (string)body["encodedChunkBase64"];
            if (encoded.Length > MaxEncodedChunkSize)
                throw new Refusal("chunk_too_large");
            if ((long)body["rawChunkStartOffset"] != session.Recording.Length)
                throw new Refusal("bad_offset");
            byte[] chunk = Convert.FromBase64String(encoded);
            if (session.Recording.Length + chunk.Length > session.RecordingSize)
                throw new Refusal("blob_too_large");
            session.Recording.Write(chunk, 0, chunk.Length);
            if ((bool)body["isEndOfBlob"])
            {
                if (session.Recording.Length != session.RecordingSize)
                    throw new Refusal("blob_incomplete");
                session.RecordingComplete = true;
            }
            return new JsonObject { ["bytesAppended"] = chunk.Length };
        }

        JsonObject SendBlob(Session session, JsonObject body)
        {
            long blobId = (long)body["forwardedEmailBlobID"];
            byte[] audio;
            if (blobId == RecordedBlobId)
            {
                if (session.Recording == null || !session.RecordingComplete)
                    throw new Refusal("no_blob");
                audio = session.Recording.ToArray();
                session.Recording = null;
            }
            else
            {
                audio = MessageOf(session, blobId).Audio;
            }
            var recipients = body["recipients"].AsArray().Select(r => (string)r).ToList();
            if (recipients.Count == 0)
                throw new Refusal("no_recipients");
            foreach (var recipient in recipients)
                Deliver(recipient, audio, session.User, session.User);
            return new JsonObject();
        }

        void Deliver(string user, byte[] audio, string senderText, string senderExtension)
        {
            MailboxOf(user).Add(new Message
            {
                Id = nextMessageId++,
                Audio = audio,
                SenderText = senderText,
                SenderExtension = senderExtension,
                ReceiveTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
            });
        }

        Session SessionOf(JsonObject body)
        {
            Session session;
            if (!sessions.TryGetValue((long)body["sessionID"], out session))
                throw new Refusal("invalid_session");
            return session;
        }

        List<Message> MailboxOf(string user)
        {
            List<Message> mailbox;
            if (!mailboxes.TryGetValue(user, out mailbox))
                mailboxes[user] = mailbox = new List<Message>();
            return mailbox;
        }

        Message MessageOf(Session session, long id)
        {
            var message = MailboxOf(session.User).FirstOrDefault(m => m.Id == id);
            if (message == null)
                throw new Refusal("unknown_message");
            return message;
        }

        /// <summary>
        /// The samples of a WAV file's data chunk; a file that is not RIFF is taken as raw samples.
        /// </summary>
        static byte[] ReadWavSamples(byte[] file)
        {
            if (file.Length < 12 || Encoding.ASCII.GetString(file, 0, 4) != "RIFF")
                return file;
            for (int offset = 12; offset + 8 <= file.Length;)
            {
                int size = BitConverter.ToInt32(file, offset + 4);
                if (Encoding.ASCII.GetString(file, offset, 4) == "data")
                    return file.Skip(offset + 8).Take(size).ToArray();
                offset += 8 + size + (size & 1);
            }
            return new byte[0];
        }
    }
}
