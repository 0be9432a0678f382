// The InteractDB example: the contacts database and DatabaseContactData, the local voicemail store, and,
// given the address of a voicemail server (the stub in stubs/ will do), the voicemail server operations.
//   dotnet run --project 001_InteractDB/example -- FOLDER [127.0.0.1:PORT]
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Fensatix.Interact.Data;
using Fensatix.Interact.Data.Contacts;
using Fensatix.Interact.Server;
using InteractDB.Data.Contacts;
using InteractDB.DataAccess.Contacts;
using Microsoft.EntityFrameworkCore;
using Strings;

// Without a folder argument the program prints its usage and exits with code 2; the server address
// is optional.
if (args.Length < 1)
{
    Console.Error.WriteLine("usage: InteractDBExample FOLDER [VOICEMAIL_SERVER_HOST:PORT]");
    return 2;
}
Directory.CreateDirectory(args[0]);

// Contacts: a new database, one contact, changed through DatabaseContactData.
string database = Path.Combine(args[0], "Interact.db");
// Removing the file before opening the context makes every run start from an empty database, which
// Migrate then builds from the migrations.
File.Delete(database);
using (var db = new InteractDbContext(database))
{
    // The schema has to exist before the first Add and SaveChanges, which is why Migrate runs
    // first.
    db.Database.Migrate();
    var session = new ServerSession { MacAddress = "00:11:22:33:44:55", UserName = "201" };
    // Only the contact is added, but its source account and that account's server session are
    // reachable from it, so SaveChanges inserts all three rows.
    db.Add(new Contact { Source = new SourceAccount { ServerSession = session, SourceName = "Outlook", Group = "Sales" }, FirstName = "Ada", LastName = "Lovelace" });
    db.SaveChanges();
}
// A separate DatabaseContactDatasourceImpl opens its own context on the file; Single throws unless
// exactly one contact is stored, which holds for the fresh database.
var contact = new DatabaseContactDatasourceImpl(database).Contacts.Single();
contact.Organization = "Analytical Engines";
contact.IsFavorite = true;
contact.AddPhoneNumber(new Number(PhoneNumberType.Work, "work", "5550100"));
// The value that AddPhoneNumber returns is the stored number, so it can be assigned as
// DefaultNumber before anything is committed.
contact.DefaultNumber = contact.AddPhoneNumber(new Number(PhoneNumberType.Mobile, "mobile", "5550199"));
contact.AddOrReplaceImage(new ContactImageParameters { UniqueId = "portrait", Bytes = new byte[] { 0x89, 0x50, 0x4E, 0x47 } });
contact.CommitChanges();
// A second, fresh datasource reads the file again, so what is printed is what CommitChanges stored
// and not the first datasource's objects in memory.
var stored = new DatabaseContactDatasourceImpl(database).Contacts.Single();
Console.WriteLine(stored);
// DefaultNumber is dereferenced here, so this line throws if no default number was stored.
Console.WriteLine("  numbers: " + string.Join(", ", stored.PhoneNumbers.Select(n => n.Label + " " + n.PhoneNumber)) + "; default: " + stored.DefaultNumber.PhoneNumber);
// The group prints through ContactGroup.ToString, which returns its Name; a null group adds
// nothing to the text.
Console.WriteLine("  image: " + stored.Image.UniqueId + " (" + stored.Image.Bytes.Length + " bytes); group: " + stored.Group);

// Local voicemail store: a voicemail with a small audio file, read back.
var directory = VoicemailManager.GetOrCreateVoicemailDirectory();
// The audio file is written into the voicemail directory because AudioData resolves its file name
// against that directory.
File.WriteAllBytes(Path.Combine(directory.FullName, "example.raw"), new byte[16000]);
var voicemail = InboundVoicemailGen.Create(1001);
voicemail.setSenderDisplay("Ada Lovelace");
voicemail.setNew(true);
voicemail.setAttachedAudioId(AudioDataGen.Create("example.raw", 500).getId());
voicemail.Save();
using (var store = new VoicemailDbContext())
{
    // A new VoicemailDbContext reads the record back, matching it by the blob id 1001 given to
    // InboundVoicemailGen.Create.
    var read = store.GetInboundVoicemailsForServer().Single(v => v.getBlobId() == 1001);
    Console.WriteLine("Voicemail " + read.getVoicemailId() + " from " + read.getSenderDisplay() + " in " + directory.FullName
        + ": new " + read.getDisplayedAsNew() + ", audio " + read.getAudioFile().Name + " (" + read.getDurationMillis() + " ms), download needed " + read.isAttachmentDownloadNeeded());
}
voicemail.Delete();

// Without a server address the program stops after the local parts and exits with 0.
if (args.Length < 2)
    return 0;

// The voicemail server: 201 sends a recording to 202, then 202 lists, fetches, marks and deletes it.
string wav = Path.Combine(args[0], "recording.wav");
// A 16-bit mono PCM WAV file at 8000 samples per second, built by hand.
using (var writer = new BinaryWriter(File.Create(wav)))
{
    // There are 8000 samples, which is one second of audio. The sine has amplitude 8000 and a
    // period of 2π·10 ≈ 62.8 samples, which is about 127 Hz.
    var samples = Enumerable.Range(0, 8000).Select(i => (short)(Math.Sin(i / 10.0) * 8000)).ToArray();
    // The RIFF size counts the bytes after this field: 36 header bytes plus 8000 × 2 = 16000 data
    // bytes gives 16036.
    writer.Write("RIFF"u8.ToArray()); writer.Write(36 + samples.Length * 2); writer.Write("WAVEfmt "u8.ToArray());
    // The fmt fields are: chunk size 16, format 1 (PCM), 1 channel, 8000 Hz, a byte rate of 16000
    // (8000 × 1 channel × 2 bytes), block align 2 and 16 bits per sample.
    writer.Write(16); writer.Write((short)1); writer.Write((short)1); writer.Write(8000); writer.Write(16000); writer.Write((short)2); writer.Write((short)16);
    writer.Write("data"u8.ToArray()); writer.Write(samples.Length * 2);
    foreach (var sample in samples) writer.Write(sample);
}
// One listener serves every request. Each request is followed by exactly one Next, which blocks
// until that request reports, so reports pair with requests in order.
var listener = new Listener();
var sender = new VoicemailOperationDispatcher(new ServerLoginInfo(args[1], "201", "example-201"));
sender.requestSendVoicemail(new FileInfo(wav), null, new[] { "202" }, listener);
Console.WriteLine("201 sent a voicemail to 202: " + listener.Next());
sender.shutdown();

var recipient = new VoicemailOperationDispatcher(new ServerLoginInfo(args[1], "202", "example-202"));
recipient.requestVoicemailList(listener);
// The report is cast back to the array that onVoicemailListFetch added. The last entry is taken as
// the newest.
var entry = ((VoicemailListEntry[])listener.Next()).Last();
Console.WriteLine("202's newest voicemail: #" + entry.emailBlobID + " from " + entry.senderText + ", " + entry.audioBlobSizeBytes + " bytes, new " + entry.isMessageNew);
recipient.requestVoicemailAudio(entry.emailBlobID, listener);
Console.WriteLine("  fetched audio: " + listener.Next());
recipient.requestChangeVoicemailNewness(entry.emailBlobID, false, listener);
Console.WriteLine("  marked read: " + listener.Next());
recipient.requestChangeVoicemailNewness(entry.emailBlobID, true, listener);
Console.WriteLine("  marked new: " + listener.Next());
recipient.requestDeleteVoicemail(entry.emailBlobID, listener);
Console.WriteLine("  deleted: " + listener.Next());
recipient.shutdown();
return 0;

/// <summary>
/// The positional properties of the record implement CommonPhoneNumberFormat, so an instance can be
/// passed to AddPhoneNumber.
/// </summary>
record Number(PhoneNumberType Type, string Label, string PhoneNumber) : CommonPhoneNumberFormat;

class Listener : VoicemailOperationDispatcher.VoicemailListListener, VoicemailOperationDispatcher.VoicemailAudioListener,
    VoicemailOperationDispatcher.VoicemailNewnessChangeListener, VoicemailOperationDispatcher.VoicemailDeletionListener,
    VoicemailOperationDispatcher.VoicemailSendListener
{
    /// <summary>
    /// Take blocks until a report is added; the reports arrive from the dispatcher's threads.
    /// </summary>
    readonly BlockingCollection<object> reports = new BlockingCollection<object>();

    public object Next()
    {
        var report = reports.Take();
        // A failure reported as an exception is rethrown here, which stops the program at the Next
        // that was waiting for it.
        if (report is Exception e)
            throw new Exception("the voicemail server operation failed", e);
        return report;
    }

    /// <summary>
    /// A cancelled operation reports a null error, which becomes an OperationCanceledException so
    /// that Next still wakes and throws.
    /// </summary>
    public void onOperationError(Exception exception) => reports.Add(exception ?? new OperationCanceledException());
    public void onVoicemailListFetch(VoicemailListEntry[] voicemailList, int voicemailFull) => reports.Add(voicemailList);
    public void onVoicemailAudioFetch(long emailBlobId, SliceBuffer audioSamples) => reports.Add(audioSamples.size() + " bytes");
    public void onVoicemailNewnessChange(long emailBlobId, bool isNew) => reports.Add("new " + isNew);
    public void onVoicemailDeleted(long emailBlobId) => reports.Add("#" + emailBlobId);
    public void onVoicemailSent() => reports.Add("sent");
}
