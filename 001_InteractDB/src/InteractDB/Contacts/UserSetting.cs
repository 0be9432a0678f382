/*
 * Holds one required key and value string for a user name; the class declares no Id property.
 */
namespace InteractDB.Data.Contacts {
  using System.ComponentModel.DataAnnotations;
  public class UserSetting {

    [Required]
    public string UserName { get; set; }
    [Required]
    public string Key { get; set; }
    [Required]
    public string Value { get; set; }
  }
}
