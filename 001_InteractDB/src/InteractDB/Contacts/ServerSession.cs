namespace InteractDB.Data.Contacts {

  using System.ComponentModel.DataAnnotations;
  using System.ComponentModel.DataAnnotations.Schema;

  public class ServerSession {
    public int ServerSessionId { get; set; }
    /// <summary>
    /// MacAddress and UserName are both required, so a session cannot be saved without either.
    /// </summary>
    [Required]
    public string MacAddress { get; set; }
    [Required]
    public string UserName { get; set; }
    /// <summary>
    /// The ServerChangesetId that all client data is currently sync'd to.
    /// </summary>
    public string ServerChangesetId { get; set; }
    /// <summary>
    /// The changeset id that this ServerSession's SourceAccounts are currently sync'd to.
    /// </summary>
    public string SourceAccountsChangesetId { get; set; }
    /// <summary>
    /// The property is renamed, but the Column attribute keeps the stored column name
    /// SyncFromOutlook. It is nullable, so rows may leave it unset.
    /// </summary>
    [Column("SyncFromOutlook")]
    public bool? DeprecatedSyncFromOutlook { get; set; }
    public bool SupportsVoiceMailEnabled { get; set; }
    public bool SupportsDeviceNameDescription { get; set; }
    public bool SwitchFromExtensionToUserName { get; set; }

    public bool SupportsParkableFlag { get; set; }

    public bool SupportsNotifyOnParkFlag { get; set; }
  }
}
