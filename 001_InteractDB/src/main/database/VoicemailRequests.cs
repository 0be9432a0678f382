using System;
namespace Fensatix.Interact.Server
{

public class AppendToRecordedBlobRequest : VoicemailSrpcRequest
{
	private long sessionId;
	private byte[] chunkData;
	private long rawChunkStartOffset;
	private bool isEndOfBlob;
	private AppendToBlobRequestListener listener;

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

	public override void onException(Exception exception)
	{
		if (this.listener != null)
		{
			listener.onException(exception);
		}
	}
}


}
