/*
 * Holds one contact record as a plain data entity, where each public property reads and writes its
 * own private backing field with no checks or side effects. Mapping attributes tie the record to
 * its owning source account and to its phone number rows, so its shape matters to any persistence
 * layer that reads those attributes.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace InteractDB.Data.Contacts

{
    public class Contact
    {
        int _ContactId;
        string _ChangesetId;
        int _SourceSourceAccountId;
        SourceAccount _Source;
        string _ServerContactId;
        string _SourceGuid;
        string _OriginalSourceGuid;
        string _FirstName;
        string _MiddleName;
        string _LastName;
        string _Prefix;
        string _Suffix;
        string _Nickname;
        string _Organization;
        List<ContactPhoneNumber> _PhoneNumbers;
        ContactImage _Image;
        bool _Favorite;
        /// <summary>
        /// DefaultNumber is a separate reference, and nothing here keeps it among PhoneNumbers, so
        /// code that edits the list must keep the two consistent itself.
        /// </summary>
        ContactPhoneNumber _DefaultNumber;
        bool _CanEdit;
        bool _VoiceMailEnabled;
        bool _CanSetImage;
        bool _Parkable;
        bool _NotifyOnPark;

        public int ContactId { get => _ContactId; set => _ContactId = value; }
        public string ChangesetId { get => _ChangesetId; set => _ChangesetId = value; }
        public int SourceSourceAccountId { get => _SourceSourceAccountId; set => _SourceSourceAccountId = value; }
        /// <summary>
        /// ForeignKey names SourceSourceAccountId as the key for this navigation, so the int and
        /// Source should refer to the same account; Required is only applied by validation that
        /// reads it, not by the setter.
        /// </summary>
        [Required]
        [ForeignKey("SourceSourceAccountId")]
        public SourceAccount Source { get => _Source; set => _Source = value; }
        public string ServerContactId { get => _ServerContactId; set => _ServerContactId = value; }
        public string SourceGuid { get => _SourceGuid; set => _SourceGuid = value; }
        public string OriginalSourceGuid { get => _OriginalSourceGuid; set => _OriginalSourceGuid = value; }
        public string FirstName { get => _FirstName; set => _FirstName = value; }
        public string MiddleName { get => _MiddleName; set => _MiddleName = value; }
        public string LastName { get => _LastName; set => _LastName = value; }
        public string Prefix { get => _Prefix; set => _Prefix = value; }
        public string Suffix { get => _Suffix; set => _Suffix = value; }
        public string Nickname { get => _Nickname; set => _Nickname = value; }
        public string Organization { get => _Organization; set => _Organization = value; }
        /// <summary>
        /// InverseProperty pairs this list with the Contact property on ContactPhoneNumber, so each
        /// number row points back to its contact; the list stays null until assigned because no
        /// initializer creates it.
        /// </summary>
        [InverseProperty("Contact")]
        public List<ContactPhoneNumber> PhoneNumbers { get => _PhoneNumbers; set => _PhoneNumbers = value; }
        public ContactImage Image { get => _Image; set => _Image = value; }
        public bool Favorite { get => _Favorite; set => _Favorite = value; }
        public ContactPhoneNumber DefaultNumber { get => _DefaultNumber; set => _DefaultNumber = value; }
        public bool CanEdit { get => _CanEdit; set => _CanEdit = value; }
        public bool VoiceMailEnabled { get => _VoiceMailEnabled; set => _VoiceMailEnabled = value; }
        public bool CanSetImage { get => _CanSetImage; set => _CanSetImage = value; }
        public bool Parkable { get => _Parkable; set => _Parkable = value; }
        public bool NotifyOnPark { get => _NotifyOnPark; set => _NotifyOnPark = value; }
    }
}
