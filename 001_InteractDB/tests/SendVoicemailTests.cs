/*
 * Tests sending voicemail through VoicemailOperationDispatcher against the stub server of the
 * shared fixture. The VoicemailServer collection keeps xUnit from running these tests in parallel
 * with the other class that uses the stub. Each test sends from one extension, then reads the
 * newest message in a recipient's mailbox and compares its audio with the sent samples as bytes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Fensatix.Interact.Server;
using VoicemailStub;
using Xunit;

namespace InteractDB.Tests
{
    [Collection("VoicemailServer")]
    public class SendVoicemailTests
    {
        readonly VoicemailServerFixture stub;

        public SendVoicemailTests(VoicemailServerFixture stub)
        {
            this.stub = stub;
        }

        /// <summary>
        /// Each short becomes the two bytes that BitConverter gives for it, so N samples make 2N
        /// bytes, which is the form in which fetched audio is compared.
        /// </summary>
        static byte[] Bytes(short[] samples) => samples.SelectMany(BitConverter.GetBytes).ToArray();

        /// <summary>
        /// The audio of the newest message in the user's mailbox, with its list entry.
        /// </summary>
        (VoicemailListEntry, byte[]) Newest(string user)
        {
            // Uses a separate dispatcher for the recipient and shuts it down afterwards, so that
            // recipient's session is not left open for a later dispatcher of the same user.
            var dispatcher = stub.Dispatcher(user);
            var listener = new RecordingListener();
            dispatcher.requestVoicemailList(listener);
            var entry = listener.Next<RecordingListener.List>().Entries.Last();
            dispatcher.requestVoicemailAudio(entry.emailBlobID, listener);
            var audio = listener.Next<RecordingListener.Audio>().Samples;
            dispatcher.shutdown();
            return (entry, audio);
        }

        [Fact]
        public void ASentRecordingReachesEveryRecipientFromTheSender()
        {
            var recording = VoicemailServerFixture.Samples(20000);
            var attachment = VoicemailServerFixture.Samples(3001);
            var sender = stub.Dispatcher("401");
            var listener = new RecordingListener();

            sender.requestSendVoicemail(stub.Wav("recording.wav", 16000, recording), null, new[] { "402", "403" }, listener);
            listener.Next<RecordingListener.Sent>();
            foreach (var recipient in new[] { "402", "403" })
            {
                var (entry, audio) = Newest(recipient);
                Assert.Equal(("401", "401", true), (entry.senderText, entry.senderExtension, entry.isMessageNew));
                Assert.Equal(Bytes(recording), audio);
            }

            // With an attachment, the recipient's message holds the recording followed by the
            // attachment, so the expected bytes are the two sample arrays joined in that order.
            sender = stub.Dispatcher("401");
            sender.requestSendVoicemail(stub.Wav("recording.wav", 16000, recording), stub.Wav("attachment.wav", 16000, attachment), new[] { "402" }, listener);
            listener.Next<RecordingListener.Sent>();
            sender.shutdown();
            Assert.Equal(Bytes(recording.Concat(attachment).ToArray()), Newest("402").Item2);
        }

        [Fact]
        public void ARecordingSentWithoutAListenerIsSentWithoutAnError()
        {
            var log = new StringWriter();
            var trace = new TextWriterTraceListener(log);
            Trace.Listeners.Add(trace);
            try
            {
                var sender = stub.Dispatcher("410");
                // The listener is null here. The test watches the trace for a
                // NullReferenceException and then checks that the message still arrived. The list
                // request gives it a reply to wait for on the same dispatcher before shutting
                // down.
                sender.requestSendVoicemail(stub.Wav("unheard.wav", 16000, VoicemailServerFixture.Samples(100)), null, new[] { "411" }, null);
                var listener = new RecordingListener();
                sender.requestVoicemailList(listener);
                listener.Next<RecordingListener.List>();
                sender.shutdown();
            }
            finally
            {
                Trace.Listeners.Remove(trace);
            }

            Assert.DoesNotContain("NullReferenceException", log.ToString());
            Assert.Equal("410", Newest("411").Item1.senderExtension);
        }

        [Fact]
        public void ARecordingAtAnotherRateIsSentAt16kHz()
        {
            var sender = stub.Dispatcher("404");
            var listener = new RecordingListener();
            sender.requestSendVoicemail(stub.Wav("8k.wav", 8000, new short[] { 0, 1000, -1000, 3000 }), null, new[] { "405" }, listener);
            listener.Next<RecordingListener.Sent>();
            sender.shutdown();

            // Going from 8000 to 16000 Hz doubles the samples: each input sample is kept and
            // followed by the midpoint to the next one, and the last sample is repeated. So 0 and
            // 1000 give 0, 500; 1000 and -1000 give 1000, 0; -1000 and 3000 give -1000, 1000; and
            // 3000 ends as 3000, 3000.
            Assert.Equal(Bytes(new short[] { 0, 500, 1000, 0, -1000, 1000, 3000, 3000 }), Newest("405").Item2);
        }

        [Fact]
        public void AnUploadOfWholePartsFlagsTheLastOne()
        {
            // The stub takes parts of at most 3/4 of its encoded chunk size, each where the blob ends, and sends
            // only a blob whose end was flagged: a recording of exactly two parts needs both.
            var recording = VoicemailServerFixture.Samples(VoicemailStubServer.MaxEncodedChunkSize / 4 * 3);
            var sender = stub.Dispatcher("406");
            var listener = new RecordingListener();
            sender.requestSendVoicemail(stub.Wav("two-parts.wav", 16000, recording), null, new[] { "407" }, listener);
            listener.Next<RecordingListener.Sent>();
            sender.shutdown();

            Assert.Equal(Bytes(recording), Newest("407").Item2);
        }

        [Fact]
        public void AnEmptyRecordingIsRefused()
        {
            var sender = stub.Dispatcher("408");
            var listener = new RecordingListener();
            sender.requestSendVoicemail(stub.Wav("empty.wav", 16000, new short[0]), null, new[] { "409" }, listener);
            var error = Assert.IsType<VoicemailSrpcException>(listener.Next<RecordingListener.Error>().Exception);
            // The stub refuses a blob of zero bytes with status empty_blob, which reaches the
            // listener as a VoicemailSrpcException carrying that status.
            Assert.Equal("empty_blob", error.getRpcStatusString());
            sender.shutdown();
        }
    }
}
