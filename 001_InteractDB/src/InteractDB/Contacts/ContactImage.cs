/*
 * Entity Framework entities that keep an image's identifiers apart from its raw bytes, joined
 * one-to-one, with each side required.
 */
namespace InteractDB.Data.Contacts {
  using System.ComponentModel.DataAnnotations;
  using System.ComponentModel.DataAnnotations.Schema;

  public class ContactImage {
    public int ContactImageId { get; set; }
    public string UniqueId { get; set; }
    public string ServerImageId { get; set; }

    [Required]
    public ContactImageBytes ImageBytes { get; set; }
  }

  public class ContactImageBytes {
    /// <summary>
    /// This key is also the foreign key to Metadata, so both rows share one key value.
    /// </summary>
    public int ContactImageBytesId { get; set; }

    [Required]
    [ForeignKey("ContactImageBytesId")]
    public ContactImage Metadata { get; set; }

    public byte[] Bytes { get; set; }
  }

}
