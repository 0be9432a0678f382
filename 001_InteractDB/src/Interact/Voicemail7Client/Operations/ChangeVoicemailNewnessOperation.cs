using System;
namespace Fensatix.Interact.Server
{

public class ChangeVoicemailNewnessOperation : VoicemailOperation, ChangeVoicemailMessageStateRequest.VoicemailStateChangeListener
{
	private Int64 emailBlobId;
	private bool markNew;
	private VoicemailOperationDispatcher.VoicemailNewnessChangeListener listener;

	public ChangeVoicemailNewnessOperation(Int64 emailBlobId, bool markNew, VoicemailOperationDispatcher.VoicemailNewnessChangeListener listener)
	{
		this.emailBlobId = emailBlobId;
		this.markNew = markNew;
		this.listener = listener;
	}

	protected override void start()
	{
		var newState = markNew ? ChangeVoicemailMessageStateRequest.VoicemailMessageState.MARK_NEW_VMAIL : ChangeVoicemailMessageStateRequest.VoicemailMessageState.MARK_READ_VMAIL;
		new ChangeVoicemailMessageStateRequest(getSessionId(), emailBlobId, newState, this).start();
	}

	override public String ToString()
	{
		return this.GetType().Name + ".ToString():" + "emailBlobId: " + this.emailBlobId + " markNew: " + (this.markNew ? "true" : "false");
	}
	public void onVoicemailStateChange(Int64 emailBlobId, bool isNew)
	{
		if (listener != null)
		{
			listener.onVoicemailNewnessChange(this.emailBlobId, this.markNew);
		}
	}
	public void onVoicemailDeleted(Int64 emailBlobId)
	{
		// do nothing
	}
	public void onException(Exception e)
	{
		if (listener != null)
		{
			listener.onOperationError(e);
		}
	}

	public override VoicemailOperation.OperationCategory getCategory()
	{
		return OperationCategory.STATE_CHANGE;
	}

	public override void cancel()
	{
		if (listener != null)
		{
			listener.onOperationError(null);
		}
	}
}


}
