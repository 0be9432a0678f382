/*
 * AudioData ties a stored audio record to a file. getFile resolves the stored file name against
 * VoicemailManager's voicemail directory, or returns null when there is no name.
 * isRepeatDownloadNeeded is true when there is no name or the file is missing. Delete removes the
 * file, if present, before the record is deleted through the base class.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;

namespace Fensatix.Interact.Server
{
    /// <summary>
    /// The downloaded audio of a voicemail: a file in the voicemail directory.
    /// </summary>
    [Table(TABLE_NAME)]
    public class AudioData : AudioDataGen
    {
        public AudioData()
        {
        }

        public FileInfo getFile()
        {
            if (_Filename == null)
            {
                return null;
            }
            return new FileInfo(Path.Combine(VoicemailManager.GetOrCreateVoicemailDirectory().FullName, _Filename));
        }

        public bool isRepeatDownloadNeeded()
        {
            FileInfo f = getFile();
            return f == null || !f.Exists;
        }

        public override bool Delete()
        {
            FileInfo f = getFile();
            if (f != null && f.Exists)
            {
                f.Delete();
            }
            return base.Delete();
        }
    }
}
