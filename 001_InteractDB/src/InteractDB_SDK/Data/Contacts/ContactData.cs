/*
 * These are three layered views of a contact. CommonContactFormat holds the fields that every
 * source shares. ReadonlyContactData adds ids, permission flags and the stored types for numbers,
 * image and source. ContactData re-declares many of those members with setters and adds edits of
 * numbers and image, which are kept until CommitChanges.
 */
using System.Collections.Generic;

namespace Fensatix.Interact.Data.Contacts
{
    /// <summary>
    /// The fields of a contact that every source of contacts shares.
    /// </summary>
    public interface CommonContactFormat
    {
        string FirstName { get; }
        string LastName { get; }
        string MiddleName { get; }
        string Prefix { get; }
        string Suffix { get; }
        string Nickname { get; }
        string Organization { get; }
        bool IsFavorite { get; }
        IEnumerable<CommonPhoneNumberFormat> PhoneNumbers { get; }
        CommonPhoneNumberFormat DefaultNumber { get; }
        CommonContactImageFormat Image { get; }
    }

    /// <summary>
    /// A stored contact, read only.
    /// </summary>
    public interface ReadonlyContactData : CommonContactFormat
    {
        string ServerUid { get; }
        string ChangesetId { get; }
        string SourceGuid { get; }
        string OriginalSourceGuid { get; }
        bool CanEdit { get; }
        bool VoiceMailEnabled { get; }
        bool CanSetImage { get; }
        bool Parkable { get; }
        bool NotifyOnPark { get; }
        /// <summary>
        /// The new declarations narrow the number, default and image types for readers of a stored
        /// contact. An implementation must supply both these members and the base ones reached
        /// through CommonContactFormat.
        /// </summary>
        new IEnumerable<ReadonlyContactPhoneNumberData> PhoneNumbers { get; }
        ReadonlySourceAccountData Source { get; }
        new ReadonlyContactPhoneNumberData DefaultNumber { get; }
        new ReadonlyContactImageData Image { get; }
        ContactGroup Group { get; }
    }

    /// <summary>
    /// A stored contact that can be changed; CommitChanges stores the changes.
    /// </summary>
    public interface ContactData : ReadonlyContactData
    {
        /// <summary>
        /// SourceGuid and CanEdit are not re-declared with setters, so they stay read only even
        /// through ContactData.
        /// </summary>
        new string ServerUid { get; set; }
        new string ChangesetId { get; set; }
        new string OriginalSourceGuid { get; set; }
        new string FirstName { get; set; }
        new string LastName { get; set; }
        new string MiddleName { get; set; }
        new string Prefix { get; set; }
        new string Suffix { get; set; }
        new string Nickname { get; set; }
        new string Organization { get; set; }
        new bool IsFavorite { get; set; }
        new bool VoiceMailEnabled { get; set; }
        new bool CanSetImage { get; set; }
        new bool Parkable { get; set; }
        new bool NotifyOnPark { get; set; }
        /// <summary>
        /// The source account stays get-only here; only its type changes, to SourceAccountData.
        /// </summary>
        new SourceAccountData Source { get; }
        /// <summary>
        /// The default is set from a stored number, such as the value that AddPhoneNumber returns.
        /// </summary>
        new ReadonlyContactPhoneNumberData DefaultNumber { get; set; }

        /// <summary>
        /// Any CommonPhoneNumberFormat can be given; the result is its stored form.
        /// </summary>
        ReadonlyContactPhoneNumberData AddPhoneNumber(CommonPhoneNumberFormat parameters);
        void RemovePhoneNumber(ReadonlyContactPhoneNumberData phoneNumber);
        ReadonlyContactImageData AddOrReplaceImage(ContactImageParameters parameters);
        void ClearImage();
        void CommitChanges();
    }
}
