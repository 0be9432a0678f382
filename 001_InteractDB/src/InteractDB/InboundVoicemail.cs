using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text;
using Fensatix.Utility;
using Fensatix.Utility.Media;
using Microsoft.EntityFrameworkCore;
using Fensatix.Interact.Phone;
using System.IO;

namespace Fensatix.Interact.Server
{
    [Table("Voicemail")]
    public class InboundVoicemail : InboundVoicemailGen, VoicemailListItem
    {
        public InboundVoicemail()
        {
        }

        [NotMapped]
        public MatchedContactInfo ContactInfo { get; set; }
        public void refreshHasAudioData()
        {
            HasValidAudioDataFlag = false;
            AudioData ad = getAudioData();
            if (ad == null)
            {
                return;
            }

            FileInfo f = ad.getFile();
            if (f == null)
            {
                return;
            }

            HasValidAudioDataFlag = f.Exists;
        }


        public bool hasAudioData()
        {
            return HasValidAudioDataFlag;
        }

        public bool isAttachmentDownloadNeeded()
        {
            bool need = false;
            AudioData ad = getAudioData();
            if (ad == null)
            {
                need = true;
            }
            else
            {
                if (ad.isRepeatDownloadNeeded())
                {
                    need = true;
                }
            }
            return need;
        }


        public long getDurationMillis()
        {
            long ret = 0;
            AudioData ad = getAudioData();
            if (ad != null)
            {
                ret = ad.getDurationMillis();
            }
            return ret;
        }

        bool HasValidAudioDataFlag = false;
        private AudioData cachedAudioData;
        private FileInfo cachedAudioFile;
        private bool DeletePending;
        private PendingUnread PendingUnreadFlag;

        public AudioData getAudioData()
        {
            if (cachedAudioData != null)
            {
                return cachedAudioData;
            }

            AudioData ad = null;
            if (!isAttachedAudioIdNull())
            {
                long adId = getAttachedAudioId();
                try
                {
                    ad = AudioDataGen.GetById(adId);
                }
                catch (Exception e)
                {
                    Trace.Instance.TraceError(Strings.StringTable.GetString(3913));
                    Trace.Instance.TraceError(e);
                }
            }
            cachedAudioData = ad;
            return ad;
        }

        internal static InboundVoicemail[] NoVoicemails()
        {
            return new InboundVoicemail[0];
        }

        public override bool Delete()
        {
            setAttachedAudioIdNull();
            return base.Delete();
        }

        public FileInfo getAudioFile()
        {
            if (cachedAudioFile != null)
            {
                return cachedAudioFile;
            }

            FileInfo file = null;
            AudioData ad = getAudioData();
            if (ad != null)
            {
                file = ad.getFile();
                cachedAudioFile = file;
            }

            return file;
        }

        internal void PendingAudioOperation()
        {
            throw new NotImplementedException();
        }

        public override void setAttachedAudioId(long p_AttachedAudioId)
        {
            AudioData ad = getAudioData();
            if (ad != null)
            {
                ad.Delete();
            }
            cachedAudioData = null;
            cachedAudioFile = null;
            base.setAttachedAudioId(p_AttachedAudioId);
        }

        public override void setAttachedAudioIdNull()
        {
            AudioData ad = getAudioData();
            if (ad != null)
            {
                ad.Delete();
            }
            cachedAudioData = null;
            cachedAudioFile = null;
            base.setAttachedAudioIdNull();
        }

        public bool isInbound()
        {
            return true;
        }

        public string getPrimaryLabel()
        {
            return Strings.StringTable.GetString(4038);
        }

        public string getSecondaryLabel(AudioStateEnum.AudioState audioState, int format)
        {
            return Strings.StringTable.GetString(4043);
        }

        public bool isHeader()
        {
            return false;
        }

        public bool hasAudio()
        {
            return true;
        }

        public bool getIsNew()
        {
            return getIsNewInt() != 0;
        }

        public void setNew(bool b)
        {
            setPendingUnread(InboundVoicemail.PendingUnread.NONE);
            setIsNewInt(b ? 1 : 0);
        }


        public long getSentDate()
        {
            return getSentDateUnixSeconds() * 1000;
        }

        public bool getWrongServer(long currentServerId)
        {
            return false;
        }

        public int getVoicemailId()
        {
            return -((int)getId());
        }

        public bool getDeletePending()
        {
            return DeletePending;
        }

        public void setDeletePending(bool deletePending)
        {
            DeletePending = deletePending;
        }

        public enum PendingUnread 
        {
            NONE,
            READ,
            UNREAD
        }

        public void setPendingUnread(PendingUnread markNew)
        {
            PendingUnreadFlag = markNew;
        }

        public PendingUnread getPendingUnread()
        {
            return PendingUnreadFlag;
        }

        public bool getDisplayedAsNew()
        {
            return (PendingUnreadFlag == PendingUnread.UNREAD)
                || ((PendingUnreadFlag == PendingUnread.NONE) && getIsNew());
        }

        public void getDisplayContact(bool force)
        {
            throw new NotImplementedException();
        }

        public bool isNumberMatch()
        {
            throw new NotImplementedException();
        }

        public string getCallbackNumber()
        {
            throw new NotImplementedException();
        }
    }



}
