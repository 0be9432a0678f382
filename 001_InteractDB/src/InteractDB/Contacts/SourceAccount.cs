namespace InteractDB.Data.Contacts {
  using System.ComponentModel.DataAnnotations;
  using System.ComponentModel.DataAnnotations.Schema;

  public class SourceAccount {
    public int SourceAccountId { get; set; }
    public string Group { get; set; }

    /// <summary>
    /// A non-nullable key plus Required means every source account must belong to a ServerSession.
    /// </summary>
    public int ServerSessionServerSessionId { get; set; }
    [Required]
    [ForeignKey("ServerSessionServerSessionId")]
    public ServerSession ServerSession { get; set; }

    /// <summary>
    /// Server will set. Client shall echo back to server as client create/delete/modify Contact requests.
    /// </summary>
    public int ServerAccountId { get; set; }
    public string SourceName { get; set; }

    public bool SharingDecisionMade { get; set; }
    /// <summary>
    /// Stored in the column named Shared; the property name can change without altering the schema.
    /// </summary>
    [Column("Shared")]
    public bool SharedGlobally { get; set; }
    public bool VisibleLocally { get; set; }


    /// <summary>
    /// Stored in the column named ThumbnailsStored, not under the property name.
    /// </summary>
    [Column("ThumbnailsStored")]
    public bool ImagesShared { get; set; }
    /// <summary>
    /// SQLite will not let me remove a column.
    /// </summary>
    [Column("FullSizeImagesStored")]
    public bool VestigialCantRemoveFromSqlLite { get; set; }

    public string DeviceName { get; set; }
    public string DeviceNameDescription { get; set; }
  }
}
