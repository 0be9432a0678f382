/*
 * Maps one row of the AudioData table to properties that the data context reads, with Java-style
 * getters and setters over the same fields. Creation, lookup, saving and deletion all go through
 * the shared VoicemailDbContext instance. Create builds the derived AudioData, marks it new and
 * adds it to the context, but nothing is written until Save asks the context to save its changes.
 */
using System;
using Fensatix.Interact.Server;
using Strings;

public abstract class AudioDataGen
{
public const string TABLE_NAME = "AudioData";
protected bool isNew = false;
private Int64 _id;
private string _serverGuid;
private string _filename;
private Int64 _durationMillis;

	protected AudioDataGen(){
		isNew=false;
	}
[System.ComponentModel.DataAnnotations.Key]
public Int64 _Id
{
	get {return  _id;}
	set { _id = value; }
}
public long getId(){
	return _Id;
}
public string _ServerGuid
{
	get {return  _serverGuid;}
	set { _serverGuid = value; }
}
public string _Filename
{
	get {return  _filename;}
	set { _filename = value; }
}
public string getFilename(){
	return _Filename;
}

public void setFilename(string p_Filename){
	_Filename = p_Filename;
}
public Int64 _DurationMillis
{
	get {return  _durationMillis;}
	set { _durationMillis = value; }
}
public long getDurationMillis(){
	return _DurationMillis;
}

public void setDurationMillis(long p_DurationMillis){
	_DurationMillis = p_DurationMillis;
}
public static AudioData Create (string p_Filename, long p_DurationMillis){
	AudioData d = new AudioData();
	d.isNew = true;
	d.setFilename(p_Filename);
	d.setDurationMillis(p_DurationMillis);
	VoicemailDbContext.Instance.AddAudioData(d);
	return d;
}

public static AudioData GetById (long p_Id){
	return VoicemailDbContext.Instance.FindAudioData(p_Id);
}

/// <summary>
/// Save returns true on every path that returns; if the context fails while saving, the exception
/// propagates to the caller instead.
/// </summary>
public bool Save () {
	VoicemailDbContext.Instance.SaveChangesLocked();
	return true;
}

public virtual bool Delete () {
	VoicemailDbContext.Instance.RemoveEntity(this);
	return true;
}
}
