/*
 * Runs a voicemail stub server on a free loopback port and gives tests dispatchers that log in to
 * it. The port comes from briefly binding a listener to port 0. xUnit shares one instance among
 * the tests of the "VoicemailServer" collection. Dispose stops the server and removes the
 * temporary folder that Wav writes to. RecordingListener queues each dispatcher callback, and
 * Next<T> makes a test wait for the next report and check its type.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Fensatix.Interact.Data;
using Fensatix.Interact.Server;
using VoicemailStub;
using Xunit;

namespace InteractDB.Tests
{
    /// <summary>
    /// The voicemail server replacement on a free loopback port, shared by the tests of one collection:
    /// the dispatcher keeps its login in a static, so these tests do not run in parallel.
    /// </summary>
    public sealed class VoicemailServerFixture : IDisposable
    {
        public readonly string Address;
        public readonly VoicemailStubServer Server;
        readonly string folder = Directory.CreateTempSubdirectory("voicemail-audio").FullName;

        public VoicemailServerFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            // Port 0 lets the operating system pick a free port. The probe is stopped after
            // reading it so that the stub server can bind the same port.
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new VoicemailStubServer("127.0.0.1", port);
            // The "host:port" form that ServerLoginInfo is given in Dispatcher.
            Address = "127.0.0.1:" + port;
        }

        /// <summary>
        /// Each call builds a new dispatcher with its own login for the given user, and the client
        /// name defaults to "test-client".
        /// </summary>
        public VoicemailOperationDispatcher Dispatcher(string user, string client = "test-client") =>
            new VoicemailOperationDispatcher(new ServerLoginInfo(Address, user, client));

        /// <summary>
        /// Writes a 16-bit mono PCM WAV file of the given samples.
        /// </summary>
        public FileInfo Wav(string name, int sampleRate, short[] samples)
        {
            string path = Path.Combine(folder, name);
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                // The RIFF size is 36 plus the data bytes: "WAVE" (4), the fmt chunk (8 + 16) and
                // the data header (8). For example, 100 samples give 36 + 200 = 236.
                writer.Write("RIFF"u8.ToArray()); writer.Write(36 + samples.Length * 2); writer.Write("WAVE"u8.ToArray());
                // A 16-byte fmt chunk with format 1 (PCM) and one channel.
                writer.Write("fmt "u8.ToArray()); writer.Write(16); writer.Write((short)1); writer.Write((short)1);
                // Byte rate is sampleRate * 2 because each mono 16-bit frame is 2 bytes, so 8000
                // Hz gives 16000 bytes per second. Block align is 2 and there are 16 bits per
                // sample.
                writer.Write(sampleRate); writer.Write(sampleRate * 2); writer.Write((short)2); writer.Write((short)16);
                writer.Write("data"u8.ToArray()); writer.Write(samples.Length * 2);
                foreach (var sample in samples) writer.Write(sample);
            }
            return new FileInfo(path);
        }

        /// <summary>
        /// A sawtooth kept within -10000..9999 so that it fits in a short. For example, i = 3000
        /// gives 21000 % 20000 - 10000 = -9000.
        /// </summary>
        public static short[] Samples(int count) => Enumerable.Range(0, count).Select(i => (short)(i * 7 % 20000 - 10000)).ToArray();

        public void Dispose()
        {
            Server.Dispose();
            // The recursive delete also removes every WAV file that Wav wrote.
            Directory.Delete(folder, true);
        }
    }

    /// <summary>
    /// Test classes marked [Collection("VoicemailServer")] get this one fixture, and xUnit runs a
    /// collection's tests one after another.
    /// </summary>
    [CollectionDefinition("VoicemailServer")]
    public class VoicemailServerCollection : ICollectionFixture<VoicemailServerFixture>
    {
    }

    /// <summary>
    /// Records what the dispatcher reports to a caller's listener.
    /// </summary>
    public class RecordingListener : VoicemailOperationDispatcher.VoicemailListListener,
        VoicemailOperationDispatcher.VoicemailAudioListener, VoicemailOperationDispatcher.VoicemailNewnessChangeListener,
        VoicemailOperationDispatcher.VoicemailDeletionListener, VoicemailOperationDispatcher.VoicemailSendListener
    {
        public record Error(Exception Exception);
        public record List(VoicemailListEntry[] Entries, int VoicemailFull);
        public record Audio(long EmailBlobId, byte[] Samples);
        public record Newness(long EmailBlobId, bool IsNew);
        public record Deleted(long EmailBlobId);
        public record Sent;

        /// <summary>
        /// Dispatcher callbacks can add reports from other threads while the test thread blocks in
        /// Next.
        /// </summary>
        readonly BlockingCollection<object> reports = new BlockingCollection<object>();

        public T Next<T>()
        {
            // Waits up to 20 seconds for a report, and fails the test if none arrives.
            Assert.True(reports.TryTake(out var report, TimeSpan.FromSeconds(20)), "no report from the dispatcher");
            // An Error is returned only when the test asks for one. Otherwise the test fails
            // showing the exception, not with a type mismatch.
            if (report is Error error && typeof(T) != typeof(Error))
                Assert.Fail("the dispatcher reported an error: " + error.Exception);
            return Assert.IsType<T>(report);
        }

        public void onOperationError(Exception exception) => reports.Add(new Error(exception));
        public void onVoicemailListFetch(VoicemailListEntry[] voicemailList, int voicemailFull) => reports.Add(new List(voicemailList, voicemailFull));
        /// <summary>
        /// An empty buffer becomes an empty array without calling getRange.
        /// </summary>
        public void onVoicemailAudioFetch(long emailBlobId, SliceBuffer audioSamples) => reports.Add(new Audio(emailBlobId, audioSamples.size() == 0 ? new byte[0] : audioSamples.getRange(0, audioSamples.size())));
        public void onVoicemailNewnessChange(long emailBlobId, bool isNew) => reports.Add(new Newness(emailBlobId, isNew));
        public void onVoicemailDeleted(long emailBlobId) => reports.Add(new Deleted(emailBlobId));
        public void onVoicemailSent() => reports.Add(new Sent());
    }
}
