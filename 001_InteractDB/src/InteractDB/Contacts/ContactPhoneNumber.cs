/*
 * Entity Framework row for one phone number of a contact, with its type, label and dialing fields,
 * tied by key to one Contact.
 */
namespace InteractDB.Data.Contacts {
  using System;
  using System.ComponentModel.DataAnnotations.Schema;

  using Fensatix.Interact.Data.Contacts;

  public class ContactPhoneNumber {
    public int ContactPhoneNumberId { get; set; }
    public PhoneNumberType Type { get; set; }
    public String Label { get; set; }
    public String PhoneNumber { get; set; }
    public Boolean DialUnmodified { get; set; }
    public string OriginalNumber { get; set; }
    public String SpeedDialDestination { get; set; }
    public String TextType { get; set; }
    /// <summary>
    /// Named as the ForeignKey attribute below expects, this holds the owning Contact's key.
    /// </summary>
    public int ContactContactId { get; set; }
    [ForeignKey("ContactContactId")]
    public Contact Contact { get; set; }
  }
}
