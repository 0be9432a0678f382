/*
 * Tests the local voicemail store. Saved voicemails and their audio are found again by a new
 * VoicemailDbContext, and deleting a voicemail removes its row, its audio row and the audio file.
 * A marker file switches contexts to a debug database. A missing audio file makes a download
 * needed, replacing or clearing audio deletes the old audio, and a pending read state decides
 * whether a voicemail shows as new. A module initializer points XDG_DATA_HOME at a temporary
 * folder, so the voicemail directory is created there.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Fensatix.Interact.Server;
using Strings;
using Xunit;

namespace InteractDB.Tests
{
    public class VoicemailStoreTests
    {
        /// <summary>
        /// The voicemail directory lies under the local application data: point it at a folder of the tests' own.
        /// </summary>
        [ModuleInitializer]
        internal static void UseTemporaryLocalApplicationData()
        {
            // A module initializer runs when the assembly loads, before the class's static
            // Directory_ is read, so the voicemail directory resolves under this folder. The
            // folder is deleted when the process exits.
            string folder = Directory.CreateTempSubdirectory("xdg-data").FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(folder, true);
        }

        /// <summary>
        /// Resolved once for the class, and the directory is created if it is absent.
        /// </summary>
        static readonly string Directory_ = VoicemailManager.GetOrCreateVoicemailDirectory().FullName;

        /// <summary>
        /// Writes a zero-filled file of the given size in the voicemail directory and records an
        /// AudioData with bytes / 32. For example, 32000 bytes give 1000, which the first test
        /// reads back as a 1000 ms duration.
        /// </summary>
        static AudioData CreateAudio(string name, int bytes)
        {
            File.WriteAllBytes(Path.Combine(Directory_, name), new byte[bytes]);
            return AudioDataGen.Create(name, bytes / 32);
        }

        [Fact]
        public void AVoicemailAndItsAudioAreStoredAndFoundByTheNextContext()
        {
            var voicemail = InboundVoicemailGen.Create(4711);
            // A new voicemail starts with sender id -1, sent date 0, raw audio size 0 and not new.
            Assert.Equal((-1L, 0L, 0, false), (voicemail.getSenderContactId(), voicemail.getSentDateUnixSeconds(), voicemail.getRawAudioSize(), voicemail.getIsNew()));
            voicemail.setSenderDisplay("Ada Lovelace");
            voicemail.setSenderNumber("201");
            voicemail.setSentDateUnixSeconds(1600000000);
            voicemail.setNew(true);
            var audio = CreateAudio("4711.raw", 32000);
            voicemail.setAttachedAudioId(audio.getId());
            voicemail.Save();

            // The audio is found by the id set above, and it is the same instance that CreateAudio
            // returned.
            Assert.Same(audio, voicemail.getAudioData());
            Assert.Equal(Path.Combine(Directory_, "4711.raw"), voicemail.getAudioFile().FullName);
            // hasAudioData reflects the file only after refreshHasAudioData is called.
            voicemail.refreshHasAudioData();
            Assert.True(voicemail.hasAudioData());
            Assert.False(voicemail.isAttachmentDownloadNeeded());
            Assert.Equal(1000, voicemail.getDurationMillis());
            // The stored seconds are multiplied by 1000, so 1600000000 becomes 1600000000000 ms.
            Assert.Equal(1600000000000, voicemail.getSentDate());
            // The voicemail id is the negated local id.
            Assert.Equal(-(int)voicemail.getId(), voicemail.getVoicemailId());
            Assert.Equal(("VM", "Voicemail"), (voicemail.getPrimaryLabel(), voicemail.getSecondaryLabel(default, 0)));

            // A new context reads back what Save wrote.
            using (var next = new VoicemailDbContext())
            {
                var stored = next.GetInboundVoicemailsForServer().Single(v => v.getBlobId() == 4711);
                Assert.Equal(("Ada Lovelace", "201", true, audio.getId()), (stored.getSenderDisplay(), stored.getSenderNumber(), stored.getIsNew(), stored.getAttachedAudioId()));
                Assert.Equal("4711.raw", next.GetAudioDatasForServer().Single(a => a._Id == audio.getId()).getFilename());
            }

            // Delete removes the voicemail, its audio row and the audio file, as the checks that
            // follow show.
            voicemail.Delete();
            using (var next = new VoicemailDbContext())
            {
                Assert.DoesNotContain(next.GetInboundVoicemailsForServer(), v => v.getBlobId() == 4711);
                Assert.DoesNotContain(next.GetAudioDatasForServer(), a => a._Id == audio.getId());
            }
            Assert.False(File.Exists(Path.Combine(Directory_, "4711.raw")));
        }

        [Fact]
        public void ADebugMarkerSwitchesToTheDebugDatabase()
        {
            Assert.NotNull(VoicemailDbContext.Instance);
            string marker = Path.Combine(Directory_, "VoicemailDebugDB.txt");
            // A marker file in the voicemail directory makes contexts created afterwards use
            // DebugVoicemails.db.
            File.WriteAllText(marker, "");
            try
            {
                using (var debug = new VoicemailDbContext())
                    debug.AddInboundVoicemail(new InboundVoicemail { _BlobId = 4715 });
                Assert.True(File.Exists(Path.Combine(Directory_, "DebugVoicemails.db")));
                using (var debug = new VoicemailDbContext())
                    Assert.Contains(debug.GetInboundVoicemailsForServer(), v => v.getBlobId() == 4715);
            }
            finally
            {
                // Removed in finally so that later contexts use the normal database even if an
                // assertion failed.
                File.Delete(marker);
            }
            // A voicemail added to the debug database is absent from the normal one.
            using (var normal = new VoicemailDbContext())
                Assert.DoesNotContain(normal.GetInboundVoicemailsForServer(), v => v.getBlobId() == 4715);
        }

        [Fact]
        public void TheAudioIsDownloadedAgainWhenItIsMissingOrItsFileIsGone()
        {
            var voicemail = InboundVoicemailGen.Create(4712);
            // With no audio attached, a download is needed.
            Assert.True(voicemail.isAttachmentDownloadNeeded());

            var audio = CreateAudio("4712.raw", 320);
            voicemail.setAttachedAudioId(audio.getId());
            Assert.False(voicemail.isAttachmentDownloadNeeded());

            // Deleting the file makes a download needed again with no other call, while
            // hasAudioData changes only after the refresh.
            File.Delete(audio.getFile().FullName);
            Assert.True(voicemail.isAttachmentDownloadNeeded());
            voicemail.refreshHasAudioData();
            Assert.False(voicemail.hasAudioData());
            voicemail.Delete();
        }

        [Fact]
        public void ReplacedAudioDataIsDeleted()
        {
            var voicemail = InboundVoicemailGen.Create(4713);
            var first = CreateAudio("4713-1.raw", 320);
            var second = CreateAudio("4713-2.raw", 640);
            voicemail.setAttachedAudioId(first.getId());
            Assert.Same(first, voicemail.getAudioData());

            // Attaching other audio deletes the previous AudioData and its file.
            voicemail.setAttachedAudioId(second.getId());
            Assert.Same(second, voicemail.getAudioData());
            Assert.Null(AudioDataGen.GetById(first.getId()));
            Assert.False(File.Exists(Path.Combine(Directory_, "4713-1.raw")));

            // Clearing the id deletes the attached AudioData as well.
            voicemail.setAttachedAudioIdNull();
            Assert.Null(AudioDataGen.GetById(second.getId()));
            Assert.Null(voicemail.getAudioData());
            voicemail.Delete();
        }

        [Fact]
        public void APendingStateDecidesWhetherTheVoicemailShowsAsNew()
        {
            var voicemail = InboundVoicemailGen.Create(4714);
            voicemail.setNew(false);
            // A pending UNREAD makes the voicemail show as new even though setNew(false) was
            // called.
            voicemail.setPendingUnread(InboundVoicemail.PendingUnread.UNREAD);
            Assert.True(voicemail.getDisplayedAsNew());

            // setNew clears the pending state to NONE.
            voicemail.setNew(true);
            Assert.Equal(InboundVoicemail.PendingUnread.NONE, voicemail.getPendingUnread());
            Assert.True(voicemail.getDisplayedAsNew());
            // A pending READ hides the newness even while the voicemail is new.
            voicemail.setPendingUnread(InboundVoicemail.PendingUnread.READ);
            Assert.False(voicemail.getDisplayedAsNew());
            voicemail.Delete();
        }
    }
}
