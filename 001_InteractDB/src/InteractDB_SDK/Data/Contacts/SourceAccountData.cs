namespace Fensatix.Interact.Data.Contacts
{
    /// <summary>
    /// The group that a source account's contacts belong to.
    /// </summary>
    public class ContactGroup
    {
        public ContactGroup(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }

    /// <summary>
    /// The account that a contact comes from, read only.
    /// </summary>
    public interface ReadonlySourceAccountData
    {
        ContactGroup Group { get; }
    }

    /// <summary>
    /// The account that a contact comes from.
    /// </summary>
    public interface SourceAccountData : ReadonlySourceAccountData
    {
    }
}
