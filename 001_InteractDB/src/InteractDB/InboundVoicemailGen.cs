/*
 * Holds the fields of one InboundVoicemail table row, with column-name constants plus a property,
 * getter and setter per column. Every setter method raises isDirty, and SenderDisplay and
 * SenderNumber each keep a separate is-null flag. Create fills defaults, marks the object new and
 * registers it with the shared VoicemailDbContext. Save and Delete also go through that context.
 */
using System;
using Fensatix.Interact.Server;
using Strings;

public abstract class InboundVoicemailGen
{
public const string TABLE_NAME = "InboundVoicemail";
/// <summary>
/// Set true only by Create; while it is true, toString leaves the id out.
/// </summary>
protected bool isNew = false;
/// <summary>
/// Raised by every setX and setXNull method; the underscore properties assign without touching it.
/// </summary>
protected bool isDirty = false;
public const string ColumnId = "Id";
public const string ColumnIdFQ = "InboundVoicemail.Id";
private Int64 _id;
private string _serverGuid;
public const string ColumnAttachedAudioId = "AttachedAudioId";
public const string ColumnAttachedAudioIdFQ = "InboundVoicemail.AttachedAudioId";
private Int64 _attachedAudioId;
public const string ColumnSenderContactId = "SenderContactId";
public const string ColumnSenderContactIdFQ = "InboundVoicemail.SenderContactId";
private Int64 _senderContactId;
public const string ColumnSenderDisplay = "SenderDisplay";
public const string ColumnSenderDisplayFQ = "InboundVoicemail.SenderDisplay";
private string _senderDisplay;
public const string ColumnSentDateUnixSeconds = "SentDateUnixSeconds";
public const string ColumnSentDateUnixSecondsFQ = "InboundVoicemail.SentDateUnixSeconds";
private Int64 _sentDateUnixSeconds;
public const string ColumnBlobId = "BlobId";
public const string ColumnBlobIdFQ = "InboundVoicemail.BlobId";
private Int64 _blobId;
public const string ColumnIsNewInt = "IsNewInt";
public const string ColumnIsNewIntFQ = "InboundVoicemail.IsNewInt";
private int _isNewInt;
public const string ColumnSenderNumber = "SenderNumber";
public const string ColumnSenderNumberFQ = "InboundVoicemail.SenderNumber";
private string _senderNumber;
public const string ColumnRawAudioSize = "RawAudioSize";
public const string ColumnRawAudioSizeFQ = "InboundVoicemail.RawAudioSize";
private int _rawAudioSize;
public const string ColumnDismissed = "Dismissed";
public const string ColumnDismissedFQ = "InboundVoicemail.Dismissed";
private int _dismissed;


	/// <summary>
	/// These flags start true and are cleared by the matching setter, so a fresh object reports
	/// SenderDisplay and SenderNumber as null until they are set.
	/// </summary>
	private bool attachedAudioIdIsNull=true;
	private bool senderDisplayIsNull=true;
	private bool senderNumberIsNull=true;
/// <summary>
/// Column names in declaration order; allColumnsFullyQualified holds the same names with the table
/// prefix at the same indexes.
/// </summary>
public string[] allColumns = new string[] {
"Id",
"AttachedAudioId",
"SenderContactId",
"SenderDisplay",
"SentDateUnixSeconds",
"BlobId",
"IsNewInt",
"SenderNumber",
"RawAudioSize",
"Dismissed"
	};
public string[] allColumnsFullyQualified = new string[] {
"InboundVoicemail.Id",
"InboundVoicemail.AttachedAudioId",
"InboundVoicemail.SenderContactId",
"InboundVoicemail.SenderDisplay",
"InboundVoicemail.SentDateUnixSeconds",
"InboundVoicemail.BlobId",
"InboundVoicemail.IsNewInt",
"InboundVoicemail.SenderNumber",
"InboundVoicemail.RawAudioSize",
"InboundVoicemail.Dismissed"
	};

	protected InboundVoicemailGen(){
		isDirty=false;
		isNew=false;
	}
/// <summary>
/// Marks _Id as the primary key for mappers that read DataAnnotations attributes.
/// </summary>
[System.ComponentModel.DataAnnotations.Key]
public Int64 _Id
{
	get {return  _id;}
	set { _id = value; }
}
public long getId(){
	return _Id;
}

public void setId(long p_Id){
_Id = p_Id;
isDirty = true;
}
public string _ServerGuid
{
	get {return  _serverGuid;}
	set { _serverGuid = value; }
}
public Int64 _AttachedAudioId
{
	get {return  _attachedAudioId;}
	set { _attachedAudioId = value; }
}
public long getAttachedAudioId(){
	return _AttachedAudioId;
}

public virtual void setAttachedAudioId(long p_AttachedAudioId){
	_AttachedAudioId = p_AttachedAudioId;
	attachedAudioIdIsNull=false;
isDirty = true;
}
/// <summary>
/// Judged by the value, not the flag: an id of 0 counts as null even after setAttachedAudioId(0).
/// </summary>
public bool isAttachedAudioIdNull()
{
 return _AttachedAudioId==0;
}

public virtual void setAttachedAudioIdNull()
{
// Storing 0 keeps the value in step with isAttachedAudioIdNull, which tests for 0.
_AttachedAudioId = 0;
attachedAudioIdIsNull=true;
isDirty = true;
}
public Int64 _SenderContactId
{
	get {return  _senderContactId;}
	set { _senderContactId = value; }
}
public long getSenderContactId(){
	return _SenderContactId;
}

public void setSenderContactId(long p_SenderContactId){
_SenderContactId = p_SenderContactId;
isDirty = true;
}
public string _SenderDisplay
{
	get {return  _senderDisplay;}
	set { _senderDisplay = value; }
}
public string getSenderDisplay(){
	return _SenderDisplay;
}

public void setSenderDisplay(string p_SenderDisplay){
	_SenderDisplay = p_SenderDisplay;
	senderDisplayIsNull=false;
isDirty = true;
}
public bool isSenderDisplayNull()
{
 return senderDisplayIsNull;
}

/// <summary>
/// Only the flag changes; the previous text stays in _SenderDisplay, and getSenderDisplay still
/// returns it.
/// </summary>
public void setSenderDisplayNull()
{
senderDisplayIsNull=true;
isDirty = true;
}
public Int64 _SentDateUnixSeconds
{
	get {return  _sentDateUnixSeconds;}
	set { _sentDateUnixSeconds = value; }
}
public long getSentDateUnixSeconds(){
	return _SentDateUnixSeconds;
}

public void setSentDateUnixSeconds(long p_SentDateUnixSeconds){
_SentDateUnixSeconds = p_SentDateUnixSeconds;
isDirty = true;
}
public Int64 _BlobId
{
	get {return  _blobId;}
	set { _blobId = value; }
}
public long getBlobId(){
	return _BlobId;
}

public void setBlobId(long p_BlobId){
_BlobId = p_BlobId;
isDirty = true;
}
/// <summary>
/// Holds the new/read state as an integer; Create starts it at 0.
/// </summary>
public int _IsNewInt
{
	get {return  _isNewInt;}
	set { _isNewInt = value; }
}
public int getIsNewInt(){
	return _IsNewInt;
}

public void setIsNewInt(int p_IsNewInt){
_IsNewInt = p_IsNewInt;
isDirty = true;
}
public string _SenderNumber
{
	get {return  _senderNumber;}
	set { _senderNumber = value; }
}
public string getSenderNumber(){
	return _SenderNumber;
}

public void setSenderNumber(string p_SenderNumber){
	_SenderNumber = p_SenderNumber;
	senderNumberIsNull=false;
isDirty = true;
}
public bool isSenderNumberNull()
{
 return senderNumberIsNull;
}

public void setSenderNumberNull()
{
senderNumberIsNull=true;
isDirty = true;
}
public int _RawAudioSize
{
	get {return  _rawAudioSize;}
	set { _rawAudioSize = value; }
}
public int getRawAudioSize(){
	return _RawAudioSize;
}

public void setRawAudioSize(int p_RawAudioSize){
_RawAudioSize = p_RawAudioSize;
isDirty = true;
}
public int _Dismissed
{
	get {return  _dismissed;}
	set { _dismissed = value; }
}
public int getDismissed(){
	return _Dismissed;
}

public void setDismissed(int p_Dismissed){
_Dismissed = p_Dismissed;
isDirty = true;
}
/// <summary>
/// Defaults are SenderContactId -1 and 0 for sent time, new flag, audio size and dismissed. Because
/// these go through setters, the object is dirty on return, and it is added to the shared context
/// before being returned.
/// </summary>
public static InboundVoicemail Create (long	p_BlobId){
	InboundVoicemail d = new InboundVoicemail();
	d.isNew = true;
	d.setSenderContactId(-1);
	d.setSentDateUnixSeconds(0);
	d.setIsNewInt(0);
	d.setRawAudioSize(0);
	d.setDismissed(0);
	d.setBlobId(p_BlobId);
	VoicemailDbContext.Instance.AddInboundVoicemail(d);
	return d;
}

/// <summary>
/// Calls the shared context's SaveChangesLocked rather than anything tied to this row, and returns
/// true unconditionally.
/// </summary>
public bool Save () {
	VoicemailDbContext.Instance.SaveChangesLocked();
	return true;
}

/// <summary>
/// Removes this object through the shared context; returns true without checking the outcome.
/// </summary>
public virtual bool Delete () {
	VoicemailDbContext.Instance.RemoveEntity(this);
	return true;
}

public static bool Delete (long _Id) {
	return true;
}

/// <summary>
/// For example, a saved row with Id 42 gives "InboundVoicemail.ToString():42", while an object from
/// Create gives "InboundVoicemail.ToString():" with nothing after the colon.
/// </summary>
public string toString () {
	string _result = "";
	if (!isNew)
		_result = getId().ToString();
	return this.GetType().Name  + ".ToString():" + _result;
}
}
