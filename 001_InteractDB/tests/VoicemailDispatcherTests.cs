/*
 * Tests VoicemailOperationDispatcher and VoicemailOperationProcessor against the stub server of
 * the shared VoicemailServer collection. The dispatcher tests cover listing a mailbox, fetching
 * audio, changing newness, deleting, the one-session rule across two clients of a user, an
 * unreachable server and an error status. The last two tests drive a processor directly with
 * ProbeOperation, whose start can be held on an event. They check retry delays, the order of
 * queued operations, session ids, and the cancelling of queued work when the processor is
 * disabled. Each test uses its own extension, so mailboxes and sessions do not mix.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Fensatix.Interact.Data;
using Fensatix.Interact.Server;
using Xunit;

namespace InteractDB.Tests
{
    [Collection("VoicemailServer")]
    public class VoicemailDispatcherTests
    {
        readonly VoicemailServerFixture stub;

        public VoicemailDispatcherTests(VoicemailServerFixture stub)
        {
            this.stub = stub;
        }

        /// <summary>
        /// Puts a message of the given number of samples into the user's mailbox and returns it as listed.
        /// </summary>
        VoicemailListEntry Deliver(string user, int samples, VoicemailOperationDispatcher dispatcher, RecordingListener listener)
        {
            // The message is placed straight into the stub's mailbox rather than sent, and the
            // fresh list shows it as the last entry.
            stub.Server.AddVoicemail(user, stub.Wav(user + ".wav", 16000, VoicemailServerFixture.Samples(samples)).FullName);
            dispatcher.requestVoicemailList(listener);
            return listener.Next<RecordingListener.List>().Entries.Last();
        }

        [Fact]
        public void TheListShowsTheMailbox()
        {
            var dispatcher = stub.Dispatcher("301");
            var listener = new RecordingListener();
            // The time is taken before the messages are added, so their receive times, in Unix
            // seconds, can be checked as not earlier.
            long before = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            stub.Server.AddVoicemail("301", stub.Wav("greeting.wav", 16000, VoicemailServerFixture.Samples(1000)).FullName);
            stub.Server.AddVoicemail("301", stub.Wav("second.wav", 16000, VoicemailServerFixture.Samples(10)).FullName);

            dispatcher.requestVoicemailList(listener);
            var list = listener.Next<RecordingListener.List>();
            // The 1000 and 10 samples become 2000 and 20 bytes, so audioBlobSizeBytes counts
            // bytes. VoicemailFull equals the message count here, and the stub reports the file
            // name as the sender text.
            Assert.Equal(2, list.VoicemailFull);
            Assert.Equal(new[] { 2000, 20 }, list.Entries.Select(e => e.audioBlobSizeBytes));
            Assert.Equal("greeting.wav", list.Entries[0].senderText);
            Assert.True(list.Entries.All(e => e.isMessageNew && e.receiveTime >= before));
            Assert.NotEqual(list.Entries[0].emailBlobID, list.Entries[1].emailBlobID);
            dispatcher.shutdown();
        }

        [Fact]
        public void FetchedAudioIsTheStoredAudioPutTogetherFromSeveralChunks()
        {
            var dispatcher = stub.Dispatcher("302");
            var listener = new RecordingListener();
            // 150000 samples make 300000 bytes, which is enough to be fetched from the stub in
            // several chunks.
            var samples = VoicemailServerFixture.Samples(150000);
            var entry = Deliver("302", samples.Length, dispatcher, listener);

            dispatcher.requestVoicemailAudio(entry.emailBlobID, listener);
            var audio = listener.Next<RecordingListener.Audio>();
            Assert.Equal(entry.emailBlobID, audio.EmailBlobId);
            Assert.Equal(samples.SelectMany(BitConverter.GetBytes).ToArray(), audio.Samples);
            dispatcher.shutdown();
        }

        [Fact]
        public void MarkingReadAndNewShowsInTheNextList()
        {
            var dispatcher = stub.Dispatcher("303");
            var listener = new RecordingListener();
            var entry = Deliver("303", 100, dispatcher, listener);

            dispatcher.requestChangeVoicemailNewness(entry.emailBlobID, false, listener);
            // The listener reports the blob id and the state it was asked for, and the next list
            // shows that state as stored.
            Assert.Equal(new RecordingListener.Newness(entry.emailBlobID, false), listener.Next<RecordingListener.Newness>());
            dispatcher.requestVoicemailList(listener);
            Assert.False(listener.Next<RecordingListener.List>().Entries.Single().isMessageNew);

            dispatcher.requestChangeVoicemailNewness(entry.emailBlobID, true, listener);
            Assert.True(listener.Next<RecordingListener.Newness>().IsNew);
            dispatcher.requestVoicemailList(listener);
            Assert.True(listener.Next<RecordingListener.List>().Entries.Single().isMessageNew);
            dispatcher.shutdown();
        }

        [Fact]
        public void ADeletedVoicemailLeavesTheList()
        {
            var dispatcher = stub.Dispatcher("304");
            var listener = new RecordingListener();
            var entry = Deliver("304", 100, dispatcher, listener);

            dispatcher.requestDeleteVoicemail(entry.emailBlobID, listener);
            Assert.Equal(entry.emailBlobID, listener.Next<RecordingListener.Deleted>().EmailBlobId);
            dispatcher.requestVoicemailList(listener);
            Assert.Empty(listener.Next<RecordingListener.List>().Entries);
            dispatcher.shutdown();
        }

        [Fact]
        public void AnotherClientOfTheUserIsRefusedWhileTheSessionIsHeldAndServedAfterShutdown()
        {
            // The second argument is the client identifier, so both dispatchers log in as
            // extension 305 from different devices. While the first holds the session, the second
            // is refused with an in-use error. After first.shutdown, the same second dispatcher is
            // served, which shows that a refusal leaves it usable.
            var first = stub.Dispatcher("305", "desk-phone");
            var listener = new RecordingListener();
            first.requestVoicemailList(listener);
            listener.Next<RecordingListener.List>();

            var second = stub.Dispatcher("305", "laptop");
            second.requestVoicemailList(listener);
            var error = listener.Next<RecordingListener.Error>().Exception;
            Assert.True(StartVoicemailSessionRequest.isInUseException(error));

            first.shutdown();
            second.requestVoicemailList(listener);
            listener.Next<RecordingListener.List>();
            second.shutdown();
        }

        [Fact]
        public void WithNoServerTheListenerGetsAnError()
        {
            // Binding port 0 gets a free port from the operating system, and the probe releases it
            // at once, so the dispatcher aims at a port where nothing listens. The clock checks
            // that the resulting error arrives within 10 seconds.
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var dispatcher = new VoicemailOperationDispatcher(new ServerLoginInfo("127.0.0.1:" + port, "306", "test-client"));
            var listener = new RecordingListener();
            var clock = Stopwatch.StartNew();

            dispatcher.requestVoicemailList(listener);
            Assert.IsAssignableFrom<System.Net.Http.HttpRequestException>(listener.Next<RecordingListener.Error>().Exception);
            Assert.True(clock.Elapsed < TimeSpan.FromSeconds(10));
            dispatcher.shutdown();
        }

        [Fact]
        public void AnErrorStatusBecomesAVoicemailSrpcException()
        {
            var dispatcher = stub.Dispatcher("307");
            var listener = new RecordingListener();

            // No message has this id, so the stub answers unknown_message, a status that
            // isInUseException does not treat as the in-use case.
            dispatcher.requestDeleteVoicemail(987654321, listener);
            var error = Assert.IsType<VoicemailSrpcException>(listener.Next<RecordingListener.Error>().Exception);
            Assert.Equal("unknown_message", error.getRpcStatusString());
            Assert.False(StartVoicemailSessionRequest.isInUseException(error));
            dispatcher.shutdown();
        }

        /// <summary>
        /// An operation that asks for one retry, or that waits until the test lets it end.
        /// </summary>
        class ProbeOperation : VoicemailOperation
        {
            /// <summary>
            /// The test supplies the processor, because the base class keeps its own reference
            /// private.
            /// </summary>
            public VoicemailOperationProcessor Processor;
            public long RetryDelayMs;
            /// <summary>
            /// Started signals entry into start. Release begins set, so start runs straight through
            /// unless a test resets it; while it is reset, the operation and the processor running
            /// it stay blocked inside start.
            /// </summary>
            public readonly ManualResetEventSlim Started = new ManualResetEventSlim();
            public readonly ManualResetEventSlim Release = new ManualResetEventSlim(true);
            public readonly System.Collections.Generic.List<DateTime> Starts = new System.Collections.Generic.List<DateTime>();

            protected override void start()
            {
                Starts.Add(DateTime.UtcNow);
                Started.Set();
                Release.Wait();
                // Only the first run asks for a retry, and only when a delay was given; every
                // other run reports completion to the processor.
                if (Starts.Count == 1 && RetryDelayMs > 0)
                    onOperationRetryNeeded(RetryDelayMs);
                else
                    Processor.onOperationComplete(this, true);
            }

            public override OperationCategory getCategory() => OperationCategory.FAST_GET;

            public override void cancel() => Processor.onOperationError(this);
        }

        VoicemailOperationProcessor Processor(string user)
        {
            // Requests read the server and user from the static VoicemailSrpcRequest.Login, so it
            // is set before the processor is made. Being static, it is shared with anything else
            // that runs in the process.
            VoicemailSrpcRequest.Login = new ServerLoginInfo(stub.Address, user, "test-client");
            return new VoicemailOperationProcessor();
        }

        [Fact]
        public void AnOperationRunsAgainAfterTheDelayItAsksFor()
        {
            var processor = Processor("308");
            var operation = new ProbeOperation { Processor = processor, RetryDelayMs = 300 };
            var next = new ProbeOperation { Processor = processor };
            Assert.True(processor.enqueueOperation(operation));
            Assert.True(processor.enqueueOperation(next));

            // The second operation starts only after the retried run, so the processor holds later
            // operations while a retry waits. Both operations ran in the same nonzero session.
            Assert.True(next.Started.Wait(TimeSpan.FromSeconds(20)));
            Assert.Equal(2, operation.Starts.Count);
            Assert.True(operation.Starts[1] - operation.Starts[0] >= TimeSpan.FromMilliseconds(300));
            Assert.True(next.Starts[0] >= operation.Starts[1]);
            Assert.NotEqual(0, operation.getSessionId());
            Assert.Equal(operation.getSessionId(), next.getSessionId());
            // Disabling the processor stops it, so it does not outlive the test.
            processor.setEnabled(false);
        }

        [Fact]
        public void ShutdownCancelsWhatIsQueued()
        {
            var processor = Processor("309");
            var running = new ProbeOperation { Processor = processor };
            // Resetting Release keeps the first operation blocked inside start, so the list
            // operation is still queued when the processor is disabled.
            running.Release.Reset();
            var listener = new RecordingListener();
            processor.enqueueOperation(running);
            processor.enqueueOperation(new GetVoicemailListOperation(listener));
            Assert.True(running.Started.Wait(TimeSpan.FromSeconds(20)));

            processor.setEnabled(false);
            // The queued list operation is cancelled, which reaches its listener as an error with
            // a null exception. A disabled processor refuses new work by returning false, and
            // Release is set last so the held start can finish.
            Assert.Null(listener.Next<RecordingListener.Error>().Exception);
            Assert.False(processor.enqueueOperation(new GetVoicemailListOperation(listener)));
            running.Release.Set();
        }
    }
}
