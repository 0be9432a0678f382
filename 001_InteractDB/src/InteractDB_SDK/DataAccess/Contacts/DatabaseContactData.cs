/*
 * Wraps a stored Contact entity behind the contact data interfaces, taking the datasource's DBLock
 * around nearly every read and write of the entity. Phone numbers are loaded lazily into a cached
 * list of wrappers that is kept in step with the entity's own collection as numbers are added or
 * removed. A default number chosen through the setter waits in a pending field until
 * FlushDefaultNumber copies it onto the entity. Public members check their input, take the lock
 * and then call an underscore-suffixed worker that expects the lock to be held already.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fensatix.Interact.Data.Contacts;
using InteractDB.Data.Contacts;

namespace InteractDB.DataAccess.Contacts {
    public class DatabaseContactData : ContactData {
        /// <summary>
        /// Provides the shared DBLock and creates and deletes the phone-number and image entities.
        /// </summary>
        readonly DatabaseContactDatasourceImpl impl;
        internal readonly Contact contact;

        #region PhoneNumbers
        /// <summary>
        /// Stays null until Phones_ is first read, so loading happens only on demand.
        /// </summary>
        List<DatabaseContactPhoneNumberData> phoneNumbers;
        /// <summary>
        /// Pending default number that the setter records and FlushDefaultNumber writes onto the
        /// entity.
        /// </summary>
        ContactPhoneNumber default_number;
        /// <summary>
        /// Workers that already hold DBLock reach this and lock again inside LoadPhoneNumbers; C#
        /// monitors are re-entrant, so that nested lock does not deadlock.
        /// </summary>
        List<DatabaseContactPhoneNumberData> Phones_ => phoneNumbers ?? (phoneNumbers = LoadPhoneNumbers());
        List<DatabaseContactPhoneNumberData> LoadPhoneNumbers() { lock (impl.DBLock) return LoadPhoneNumbers_(); }
        List<DatabaseContactPhoneNumberData> LoadPhoneNumbers_() {
            if (contact.PhoneNumbers == null)
                return new List<DatabaseContactPhoneNumberData>();
            // Copies the collection with ToList before wrapping, so the cache is a separate list
            // from the entity's collection.
            return contact.PhoneNumbers.ToList()
                .Select(phoneNumber => new DatabaseContactPhoneNumberData(impl, phoneNumber)).ToList();
        }
        #endregion

        #region Image
        /// <summary>
        /// Starts as the null-object instance, so Image never returns null even when the contact
        /// has no picture.
        /// </summary>
        ReadonlyContactImageData image = NullContactImageData.Instance;
        #endregion
        internal DatabaseContactData(DatabaseContactDatasourceImpl impl, Contact entity) {
            this.impl = impl;
            this.contact = entity;
            if (contact.Image != null) {
                Image = new DatabaseContactImageData(impl, contact.Image);
            }
        }

        /// <summary>
        /// Each accessor locks on its own, so setting several properties in a row is not a single
        /// atomic change.
        /// </summary>
        public string ServerUid { get { lock (impl.DBLock) return contact.ServerContactId; } set { lock (impl.DBLock) contact.ServerContactId = value; } }
        public string ChangesetId { get { lock (impl.DBLock) return contact.ChangesetId; } set { lock (impl.DBLock) contact.ChangesetId = value; } }
        public string SourceGuid { get { lock (impl.DBLock) return contact.SourceGuid; } }
        public string OriginalSourceGuid { get { lock (impl.DBLock) return contact.OriginalSourceGuid; } set { lock(impl.DBLock)  contact.OriginalSourceGuid = value; } }
        public string FirstName { get { lock (impl.DBLock) return contact.FirstName; } set { lock (impl.DBLock) contact.FirstName = value; } }
        public string LastName { get { lock (impl.DBLock) return contact.LastName; } set { lock (impl.DBLock) contact.LastName = value; } }
        public string MiddleName { get { lock (impl.DBLock) return contact.MiddleName; } set { lock (impl.DBLock) contact.MiddleName = value; } }
        public string Prefix { get { lock (impl.DBLock) return contact.Prefix; } set { lock (impl.DBLock) contact.Prefix = value; } }
        public string Suffix { get { lock (impl.DBLock) return contact.Suffix; } set { lock (impl.DBLock) contact.Suffix = value; } }
        public string Nickname { get { lock (impl.DBLock) return contact.Nickname; } set { lock (impl.DBLock) contact.Nickname = value; } }
        public string Organization { get { lock (impl.DBLock) return contact.Organization; } set { lock (impl.DBLock) contact.Organization = value; } }
        public bool IsFavorite { get { lock (impl.DBLock) return contact.Favorite; } set { lock (impl.DBLock) contact.Favorite = value; } }
        public bool CanEdit { get { lock (impl.DBLock) return contact.CanEdit; } }
        public bool VoiceMailEnabled { get { lock (impl.DBLock) return contact.VoiceMailEnabled; } set { lock (impl.DBLock) contact.VoiceMailEnabled = value; } }
        public bool CanSetImage { get { lock (impl.DBLock) return contact.CanSetImage; } set { lock (impl.DBLock) contact.CanSetImage = value; } }
        public bool Parkable { get { lock (impl.DBLock) return contact.Parkable; } set { lock (impl.DBLock) contact.Parkable = value; } }
        public bool NotifyOnPark { get { lock (impl.DBLock) return contact.NotifyOnPark; } set { lock (impl.DBLock) contact.NotifyOnPark = value; } }

        #region CommonContactFormat

        IEnumerable<CommonPhoneNumberFormat> CommonContactFormat.PhoneNumbers => PhoneNumbers;
        public IEnumerable<ReadonlyContactPhoneNumberData> PhoneNumbers => Phones_;
        IEnumerable<ReadonlyContactPhoneNumberData> ReadonlyContactData.PhoneNumbers => PhoneNumbers;
        /// <summary>
        /// Each read builds a new wrapper, so two reads give two distinct objects over the same
        /// source.
        /// </summary>
        public SourceAccountData Source { get { lock (impl.DBLock) return new DatabaseSourceAccountData(impl, contact.Source); } }
        ReadonlySourceAccountData ReadonlyContactData.Source => Source;

        CommonPhoneNumberFormat CommonContactFormat.DefaultNumber => DefaultNumber;
        public ReadonlyContactPhoneNumberData DefaultNumber {
            get {
                lock (impl.DBLock) {
                    // Prefers the pending value, so a number just set appears here before it is
                    // flushed; each read returns a new wrapper.
                    var number = default_number ?? contact.DefaultNumber;
                    return number == null ? null : new DatabaseContactPhoneNumberData(impl, number);
                }
            }
            set {
                lock (impl.DBLock) {
                    // Clearing writes to the entity at once, while a non-null choice waits for
                    // FlushDefaultNumber.
                    if (value == null) { default_number = null; contact.DefaultNumber = null; return; }
                    // The value must match a number already on the contact by SameNumber; for
                    // example, choosing a number the contact does not hold throws
                    // ArgumentException.
                    var num = Phones_.FirstOrDefault(x => x.SameNumber(value));
                    if (num == null) throw new ArgumentException();
                    default_number = num.ContactPhoneNumber;
                }
            }
        }
        public ReadonlyContactImageData Image { get { return image; } private set { image = value; } }
        CommonContactImageFormat CommonContactFormat.Image => Image;

        public ContactGroup Group {
            get {
                lock (impl.DBLock)
                {
                    // Reads through Source, so it also builds a new source wrapper each time.
                    return Source.Group;
                }
            }
        }
        #endregion

        #region Actions
        public ReadonlyContactPhoneNumberData AddPhoneNumber(CommonPhoneNumberFormat parameters) {
            // The check runs before the lock is taken; a null or empty number is rejected before
            // any entity is created.
            if(string.IsNullOrEmpty(parameters.PhoneNumber))
                throw new MissingPhoneNumberNumberException(parameters);
            lock (impl.DBLock) { return AddPhoneNumber_(parameters); }
        }
        ReadonlyContactPhoneNumberData AddPhoneNumber_(CommonPhoneNumberFormat parameters) {
            // The new entity joins the contact's collection and, through the wrapper, the cache.
            var ent = impl.AddContactPhoneNumber(parameters);
            if (contact.PhoneNumbers == null) contact.PhoneNumbers = new List<ContactPhoneNumber>();
            contact.PhoneNumbers.Add(ent.Entity);
            var data = new DatabaseContactPhoneNumberData(impl, ent.Entity);
            // The cache gains the wrapper only when no cached entry matches it by SameNumber; the
            // new wrapper is returned in either case.
            if (!Phones_.Any(x => x.SameNumber(data))) Phones_.Add(data);
            return data;
        }
        public override string ToString() {
            lock(impl.DBLock)
                return $"Contact #{contact.ContactId}: '{LastName}, {FirstName} {MiddleName} [{Prefix}, {Suffix}] ({Nickname}) / {Organization}' fav:{IsFavorite}";
        }
        public void RemovePhoneNumber(ReadonlyContactPhoneNumberData phoneNumber) {
            lock (impl.DBLock) {RemovePhoneNumber_(phoneNumber); }
        }
        /// <summary>
        /// All cached wrappers that match by SameNumber are dropped, but only the first entity that
        /// equals the number on type, label and number is removed and deleted; if none matches,
        /// only the cache changes.
        /// </summary>
        void RemovePhoneNumber_(ReadonlyContactPhoneNumberData phoneNumber) {
            Phones_.RemoveAll(x => x.SameNumber(phoneNumber));
            var remove = contact.PhoneNumbers.FirstOrDefault(x => MatchingNumbers(x, phoneNumber));
            if (remove == null) return;
            contact.PhoneNumbers.Remove(remove);
            impl.DeletePhoneNumber(remove);
        }
        public void ClearImage() { lock (impl.DBLock) ClearImage_(); }
        void ClearImage_() {
            // Does nothing when there is no image, so calling it twice is harmless.
            if (!Image.HasImage) return;
            impl.DeleteContactImage(contact.Image);
            Image = NullContactImageData.Instance;
            contact.Image = null;
        }
        public void CommitChanges() {
            // Runs without taking DBLock here.
            impl.CommitChanges();
        }

        public ReadonlyContactImageData AddOrReplaceImage(ContactImageParameters parameters)
        {
            // At least one identifier is needed: an empty UniqueId passes when ServerImageId is
            // set, for example "" with "abc".
            if (string.IsNullOrEmpty(parameters.UniqueId))
                if (string.IsNullOrEmpty(parameters.ServerImageId))
                    throw new MissingImageUniqueIdException(parameters);
            if (parameters.Bytes == null || parameters.Bytes.Length == 0)
                throw new MissingImageBytesException(parameters);
            lock (impl.DBLock) return AddOrReplaceImage_(parameters);
        }
        ReadonlyContactImageData AddOrReplaceImage_(ContactImageParameters parameters) {
            // The datasource receives the contact and sets its image; the wrapper then replaces
            // the cached Image.
            var data = impl.SetContactImage(parameters, contact);
            var ret = new DatabaseContactImageData(impl, data.Entity);
            Image = ret;
            return ret;
        }
        #endregion

        /// <summary>
        /// Copies the pending default onto the entity and then clears it; it does nothing when no
        /// default is pending.
        /// </summary>
        internal void FlushDefaultNumber()
        {
            lock (impl.DBLock) FlushDefaultNumber_();
        }
        void FlushDefaultNumber_() {
            if (default_number == null) return;
            contact.DefaultNumber = default_number;
            default_number = null;
        }

        /// <summary>
        /// Compares type, label and number with plain equality, so strings must match exactly, case
        /// included; null on either side counts as no match.
        /// </summary>
        bool MatchingNumbers(ContactPhoneNumber num, ReadonlyContactPhoneNumberData data) {
            if (num == null || data == null) return false;
            if (num.Type != data.Type) return false;
            if (num.Label != data.Label) return false;
            if (num.PhoneNumber != data.PhoneNumber) return false;
            return true;
        }
    }
}
