namespace Fensatix.Interact.Data.Contacts
{
    /// <summary>
    /// The fields of a contact image that every source of contacts shares.
    /// </summary>
    public interface CommonContactImageFormat
    {
        string UniqueId { get; }
        string ServerImageId { get; }
        byte[] Bytes { get; }
    }

    /// <summary>
    /// A stored contact image, or the lack of one.
    /// </summary>
    public interface ReadonlyContactImageData : CommonContactImageFormat
    {
        bool HasImage { get; }
    }

    /// <summary>
    /// What a caller gives to add or replace a contact's image.
    /// </summary>
    public class ContactImageParameters : CommonContactImageFormat
    {
        public string UniqueId { get; set; }
        public string ServerImageId { get; set; }
        public byte[] Bytes { get; set; }
    }
}
