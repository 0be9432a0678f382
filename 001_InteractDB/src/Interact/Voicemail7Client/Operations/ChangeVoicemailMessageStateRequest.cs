/*
 * Sends a CHANGE_VOICEMAIL_MESSAGE_STATE command that deletes a voicemail or marks it new or read.
 * The constructor builds the JSON body once, sending the enum member's name as the state string.
 * It also keeps the state and blob id, so that a JSONResult can be routed to the matching listener
 * callback. Exceptions go to the listener's onException.
 */
using System;
using System.Runtime.Serialization;
namespace Fensatix.Interact.Server
{

public class ChangeVoicemailMessageStateRequest : VoicemailSrpcRequest
{
	public enum VoicemailMessageState
	{
		DELETE_VMAIL,
		MARK_NEW_VMAIL,
		MARK_READ_VMAIL
	}

	private VoicemailMessageState newMessageState;
	private Int64 emailBlobId;
	private VoicemailStateChangeListener listener;

	[DataContract]
	private class JSONRequest
	{
		[DataMember(Name = "sessionID")]
		internal Int64 sessionID;
		[DataMember(Name = "emailBlobID")]
		internal Int64 emailBlobID;
		[DataMember(Name = "newMessageState")]
		internal String newMessageState;
	}
	/// <summary>
	/// Built once in the constructor and returned by every getRequestJson call, so the body does
	/// not change after construction.
	/// </summary>
	private JSONRequest jsonRequest;

	public interface VoicemailStateChangeListener
	{
		void onVoicemailStateChange(Int64 emailBlobId, bool isNew);

		void onVoicemailDeleted(Int64 emailBlobId);

		void onException(Exception e);
	};

	[DataContract]
	public class JSONResult : VoicemailSrpcRequest.JSONResultBase
	{
		private String posResult;

		[DataMember(Name = "result")]
		internal String Result
		{
			get { return  posResult; }
			set { posResult = value; }
		}
	}

	public ChangeVoicemailMessageStateRequest(Int64 sessionId, Int64 emailBlobId, VoicemailMessageState newMessageState, VoicemailStateChangeListener listener)
	{
		this.newMessageState = newMessageState;
		this.emailBlobId = emailBlobId;
		this.listener = listener;

		jsonRequest = new JSONRequest();
		jsonRequest.sessionID = sessionId;
		jsonRequest.emailBlobID = emailBlobId;
		// ToString gives the member name, e.g. MARK_READ_VMAIL, so renaming an enum member changes
		// the string that is sent.
		jsonRequest.newMessageState = newMessageState.ToString();
	}

	protected override String GetCommand()
	{
		return "CHANGE_VOICEMAIL_MESSAGE_STATE";
	}

	protected override Type getJsonResultType()
	{
		return typeof(JSONResult);
	}
	protected override object getRequestJson()
	{
		return jsonRequest;
	}

	protected override void processResponseJson(object obj)
	{
		// The Result string is not inspected; any JSONResult is treated as success and routed by
		// the requested state.
		if (obj is JSONResult)
		{
			if (this.listener != null)
			{
				switch (this.newMessageState)
				{
					case VoicemailMessageState.MARK_NEW_VMAIL:
						this.listener.onVoicemailStateChange(this.emailBlobId, /* mark new */ true);
						break;
					case VoicemailMessageState.MARK_READ_VMAIL:
						this.listener.onVoicemailStateChange(this.emailBlobId, /* mark new */ false);
						break;
					case VoicemailMessageState.DELETE_VMAIL:
						this.listener.onVoicemailDeleted(this.emailBlobId);
						break;
					// Reached only for a value outside the three named members, such as an integer
					// cast to the enum.
					default:
						throw new VoicemailSrpcException(this, "Invalid mark new option");
				}
			}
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
