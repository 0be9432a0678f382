namespace Fensatix.Interact.Data.Contacts
{
    /// <summary>
    /// The kind of a phone number, stored as its number.
    /// </summary>
    public enum PhoneNumberType
    {
        Other = 0,
        Mobile = 1,
        Work = 2,
        Home = 3,
        Fax = 4,
        Extension = 5
    }

    /// <summary>
    /// The fields of a phone number that every source of contacts shares.
    /// </summary>
    public interface CommonPhoneNumberFormat
    {
        PhoneNumberType Type { get; }
        string Label { get; }
        string PhoneNumber { get; }
    }

    /// <summary>
    /// A stored phone number of a contact.
    /// </summary>
    public interface ReadonlyContactPhoneNumberData : CommonPhoneNumberFormat
    {
    }
}
