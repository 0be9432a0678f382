/*
 * Builds one APPEND_TO_RECORDED_BLOB request on top of VoicemailSrpcRequest. The constructor
 * stores a session id, a byte chunk, the chunk's start offset and an end flag. getRequestJson
 * turns these into a JSONRequest with the chunk Base64-encoded. The bytesAppended count from a
 * JSONResult, or any exception, is passed on to an optional listener.
 */
using System;
using System.Runtime.Serialization;
namespace Fensatix.Interact.Server
{

public class AppendToRecordedBlobRequest : VoicemailSrpcRequest
{
	private long sessionId;
	private byte[] chunkData;
	/// <summary>
	/// Position of this chunk within the raw blob, sent unchanged; the caller supplies it, so after
	/// a first 4096-byte chunk at 0 the next starts at 4096.
	/// </summary>
	private long rawChunkStartOffset;
	private bool isEndOfBlob;
	private AppendToBlobRequestListener listener;

	[DataContract]
	private class JSONRequest
	{
		[DataMember(Name = "sessionID")]
		internal long sessionID;
		[DataMember(Name = "rawChunkStartOffset")]
		internal long rawChunkStartOffset;
		[DataMember(Name = "isEndOfBlob")]
		internal bool isEndOfBlob;
		[DataMember(Name = "encodedChunkBase64")]
		internal String encodedChunkBase64;
	}

	[DataContract]
	public class JSONResult : VoicemailSrpcRequest.JSONResultBase
	{
		[DataMember(Name = "bytesAppended")]
		internal int bytesAppended { get; set; }
	}

	public interface AppendToBlobRequestListener
	{
		void onBlobAppend(int bytesAppended);

		void onException(Exception exception);
	}

	public AppendToRecordedBlobRequest(long sessionId, byte[] chunkData, long rawChunkStartOffset, bool isEndOfBlob, AppendToBlobRequestListener listener)
	{
		this.sessionId = sessionId;
		this.chunkData = chunkData;
		this.rawChunkStartOffset = rawChunkStartOffset;
		this.isEndOfBlob = isEndOfBlob;
		this.listener = listener;
	}

	protected override String GetCommand()
	{
		return "APPEND_TO_RECORDED_BLOB";
	}

	protected override Type getJsonResultType()
	{
		return typeof(JSONResult);
	}

	protected override object getRequestJson()
	{
		JSONRequest jsonRequest = new JSONRequest();
		jsonRequest.sessionID = sessionId;
		jsonRequest.rawChunkStartOffset = rawChunkStartOffset;
		jsonRequest.isEndOfBlob = isEndOfBlob;
		// Base64 turns n bytes into 4*ceil(n/3) characters, so a 4096-byte chunk becomes 5464
		// characters and an empty array an empty string; a null array makes Convert.ToBase64String
		// throw ArgumentNullException.
		jsonRequest.encodedChunkBase64 = Convert.ToBase64String(chunkData);
		return jsonRequest;
	}

	protected override void processResponseJson(object obj)
	{
		// A result of any other type, or a missing listener, is dropped without notice.
		if (obj is JSONResult && this.listener != null)
		{
			listener.onBlobAppend(((JSONResult) obj).bytesAppended);
		}
	}

	public override void onException(Exception exception)
	{
		if (this.listener != null)
		{
			listener.onException(exception);
		}
	}
}


}
