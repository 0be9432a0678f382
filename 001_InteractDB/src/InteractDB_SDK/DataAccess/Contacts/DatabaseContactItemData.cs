using Fensatix.Interact.Data.Contacts;
using InteractDB.Data.Contacts;

namespace InteractDB.DataAccess.Contacts {
    /// <summary>
    /// A stored phone number of a contact.
    /// </summary>
    public class DatabaseContactPhoneNumberData : ReadonlyContactPhoneNumberData {
        readonly DatabaseContactDatasourceImpl impl;

        internal DatabaseContactPhoneNumberData(DatabaseContactDatasourceImpl impl, ContactPhoneNumber phoneNumber) {
            this.impl = impl;
            ContactPhoneNumber = phoneNumber;
        }

        /// <summary>
        /// This is the wrapped entity, reachable within the assembly.
        /// </summary>
        internal ContactPhoneNumber ContactPhoneNumber { get; }

        public PhoneNumberType Type { get { lock (impl.DBLock) return ContactPhoneNumber.Type; } }
        public string Label { get { lock (impl.DBLock) return ContactPhoneNumber.Label; } }
        public string PhoneNumber { get { lock (impl.DBLock) return ContactPhoneNumber.PhoneNumber; } }

        /// <summary>
        /// Numbers are compared by value and not by entity. Example: a Number(Work, "work",
        /// "5550100") matches the stored number made from it. Null never matches.
        /// </summary>
        internal bool SameNumber(ReadonlyContactPhoneNumberData other) {
            return other != null && Type == other.Type && Label == other.Label && PhoneNumber == other.PhoneNumber;
        }
    }

    /// <summary>
    /// A stored contact image.
    /// </summary>
    public class DatabaseContactImageData : ReadonlyContactImageData {
        readonly DatabaseContactDatasourceImpl impl;
        readonly ContactImage image;

        internal DatabaseContactImageData(DatabaseContactDatasourceImpl impl, ContactImage image) {
            this.impl = impl;
            this.image = image;
        }

        /// <summary>
        /// HasImage is always true because this wrapper exists only for an image row; a missing
        /// image is represented by NullContactImageData.
        /// </summary>
        public bool HasImage => true;
        public string UniqueId { get { lock (impl.DBLock) return image.UniqueId; } }
        public string ServerImageId { get { lock (impl.DBLock) return image.ServerImageId; } }
        /// <summary>
        /// The result is null when the image has no loaded bytes row.
        /// </summary>
        public byte[] Bytes { get { lock (impl.DBLock) return image.ImageBytes?.Bytes; } }
    }

    /// <summary>
    /// The image of a contact that has none.
    /// </summary>
    public class NullContactImageData : ReadonlyContactImageData {
        /// <summary>
        /// The constructor is private, so this is the only instance.
        /// </summary>
        public static readonly NullContactImageData Instance = new NullContactImageData();

        NullContactImageData() {
        }

        public bool HasImage => false;
        public string UniqueId => null;
        public string ServerImageId => null;
        public byte[] Bytes => null;
    }

    /// <summary>
    /// The stored account that a contact comes from.
    /// </summary>
    public class DatabaseSourceAccountData : SourceAccountData {
        readonly DatabaseContactDatasourceImpl impl;
        readonly SourceAccount account;

        internal DatabaseSourceAccountData(DatabaseContactDatasourceImpl impl, SourceAccount account) {
            this.impl = impl;
            this.account = account;
        }

        public ContactGroup Group {
            get {
                // Each read builds a new ContactGroup, and ContactGroup does not override Equals,
                // so groups should be compared by Name. The result is null when the account has no
                // group.
                lock (impl.DBLock) return account.Group == null ? null : new ContactGroup(account.Group);
            }
        }
    }
}
