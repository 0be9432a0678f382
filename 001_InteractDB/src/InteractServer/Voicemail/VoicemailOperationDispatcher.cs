/*
 * Queues voicemail requests (list fetch, audio fetch, newness change, deletion, send) on a
 * VoicemailOperationProcessor and routes each result back to a caller-supplied listener. Each
 * public request method wraps the caller's listener in a private adapter, builds the matching
 * operation around that adapter, gives the adapter a reference back to the operation, and then
 * enqueues it. When an operation reports success or failure through its adapter, the adapter first
 * forwards the result to the caller's listener, if one was given, and then tells the processor
 * that this operation completed or failed.
 */
using System;
using System.IO;
using Fensatix.Interact.Data;
using Fensatix.Utility;

namespace Fensatix.Interact.Server
{
	public class VoicemailOperationDispatcher
	{
		public interface VoicemailOperationListener
		{
			void onOperationError(Exception exception);
		}

		public interface VoicemailListListener : VoicemailOperationListener
		{
			void onVoicemailListFetch(VoicemailListEntry[] voicemailList, int voicemailFull);
		}

		public interface VoicemailAudioListener : VoicemailOperationListener
		{
			void onVoicemailAudioFetch(long emailBlobId, SliceBuffer audioSamples);
		}

		public interface VoicemailNewnessChangeListener : VoicemailOperationListener
		{
			void onVoicemailNewnessChange(long emailBlobId, bool isNew);
		}

		public interface VoicemailDeletionListener : VoicemailOperationListener
		{
			void onVoicemailDeleted(long emailBlobId);
		}

		public interface VoicemailSendListener : VoicemailOperationListener
		{
			void onVoicemailSent();
		}

		private VoicemailOperationProcessor voicemailOperationProcessor;

		public VoicemailOperationDispatcher(ServerLoginInfo login)
		{
			// Login is assigned through the VoicemailSrpcRequest type rather than an instance, so
			// constructing another dispatcher replaces the login that every dispatcher's requests
			// see.
			VoicemailSrpcRequest.Login = login;
			voicemailOperationProcessor = new VoicemailOperationProcessor();
		}

		private bool enqueueOperation(VoicemailOperation operationToEnqueue)
		{
			return voicemailOperationProcessor.enqueueOperation(operationToEnqueue);
		}

		public void requestVoicemailList(VoicemailListListener listener)
		{
			VoicemailListListenerAdapter operationListener = new VoicemailListListenerAdapter(
				voicemailOperationProcessor,
				listener);
			// The adapter must exist before the operation because the operation is built around
			// it; the two then reference each other.
			VoicemailOperation operation = new GetVoicemailListOperation(operationListener);
			// This has to happen before enqueueing, because the adapter passes GetOperation() to
			// the processor on completion or error, and a callback arriving earlier would pass
			// null.
			operationListener.SetOperation(operation);

			// The enqueue result is only traced here and is not returned; the other request
			// methods discard it entirely.
			bool enq = enqueueOperation(operation);
			Trace.Instance.TraceVerbose("Enqueue success: " + enq);
		}

		public void requestVoicemailAudio(long emailBlobId, VoicemailAudioListener listener)
		{
			VoicemailAudioListenerAdapter operationListener = new VoicemailAudioListenerAdapter(
				voicemailOperationProcessor,
				listener);
			VoicemailOperation operation = new GetVoicemailMessageAudioOperation(
				emailBlobId,
				operationListener);
			operationListener.SetOperation(operation);

			enqueueOperation(operation);
		}

		public void requestChangeVoicemailNewness(long emailBlobId, bool makeNew, VoicemailNewnessChangeListener listener)
		{
			VoicemailNewnessListenerAdapter operationListener = new VoicemailNewnessListenerAdapter(
				voicemailOperationProcessor,
				listener);
			VoicemailOperation operation = new ChangeVoicemailNewnessOperation(
				emailBlobId,
				makeNew,
				operationListener);
			operationListener.SetOperation(operation);

			enqueueOperation(operation);
		}

		public void requestDeleteVoicemail(long emailBlobId, VoicemailDeletionListener listener)
		{
			VoicemailDeletionListenerAdapter operationListener = new VoicemailDeletionListenerAdapter(
				voicemailOperationProcessor,
				listener);
			VoicemailOperation operation = new DeleteVoicemailOperation(
				emailBlobId,
				operationListener);
			operationListener.SetOperation(operation);

			enqueueOperation(operation);
		}

		public void requestSendVoicemail(
			FileInfo recordedAudioFile,
			FileInfo attachmentAudioFile,
			string[] recipientExtensions,
			VoicemailSendListener listener)
		{
			VoicemailSendListenerAdapter operationListener = new VoicemailSendListenerAdapter(
				voicemailOperationProcessor,
				listener);
			VoicemailOperation operation = new SendVoicemailOperation(
				recordedAudioFile,
				attachmentAudioFile,
				recipientExtensions,
				operationListener);
			operationListener.SetOperation(operation);

			enqueueOperation(operation);
		}

		/// <summary>
		/// Only disables the processor through setEnabled(false); the dispatcher keeps no state of
		/// its own to tear down.
		/// </summary>
		public void shutdown()
		{
			voicemailOperationProcessor.setEnabled(false);
		}

		/// <summary>
		/// Shared adapter logic: it keeps the caller's listener, which may be null, and the
		/// processor, while the operation is attached after construction through SetOperation.
		/// </summary>
		private class OperationListenerBase : VoicemailOperationListener
		{
			protected VoicemailOperationListener Listener;
			protected VoicemailOperationProcessor Processor;

			public OperationListenerBase(
				VoicemailOperationProcessor operationProcessor,
				VoicemailOperationListener externalListener)
			{
				this.Processor = operationProcessor;
				this.Listener = externalListener;
			}

			private VoicemailOperation operation;

			/// <summary>
			/// The caller hears of the error before the processor does, and the processor is
			/// notified even when no listener was supplied.
			/// </summary>
			public void onOperationError(Exception exception)
			{
				if (Listener != null)
				{
					Listener.onOperationError(exception);
				}
				Processor.onOperationError(GetOperation());
			}

			public VoicemailOperation GetOperation()
			{
				return operation;
			}

			public void SetOperation(VoicemailOperation operation)
			{
				this.operation = operation;
			}
		}

		private class VoicemailListListenerAdapter : OperationListenerBase,
			VoicemailListListener
		{
			public VoicemailListListenerAdapter(VoicemailOperationProcessor operationProcessor, VoicemailListListener externalListener)
				: base(operationProcessor, externalListener) { }

			/// <summary>
			/// The cast is sound because the constructor accepts only a VoicemailListListener.
			/// </summary>
			public void onVoicemailListFetch(VoicemailListEntry[] voicemailList, int voicemailFull)
			{
				if (Listener != null)
				{
					((VoicemailListListener)Listener).onVoicemailListFetch(voicemailList, voicemailFull);
				}
				// Success is always reported to the processor as true, after the caller's listener
				// has returned.
				Processor.onOperationComplete(GetOperation(), true);
			}
		}

		private class VoicemailAudioListenerAdapter : OperationListenerBase,
			VoicemailAudioListener
		{
			public VoicemailAudioListenerAdapter(VoicemailOperationProcessor operationProcessor, VoicemailAudioListener externalListener)
				: base(operationProcessor, externalListener) { }

			public void onVoicemailAudioFetch(long emailBlobId, SliceBuffer audioSamples)
			{
				if (Listener != null)
				{
					((VoicemailAudioListener)Listener).onVoicemailAudioFetch(emailBlobId, audioSamples);
				}
				Processor.onOperationComplete(GetOperation(), true);
			}
		}

		private class VoicemailNewnessListenerAdapter : OperationListenerBase,
			VoicemailNewnessChangeListener
		{
			public VoicemailNewnessListenerAdapter(VoicemailOperationProcessor operationProcessor, VoicemailNewnessChangeListener externalListener)
				: base(operationProcessor, externalListener) { }

			public void onVoicemailNewnessChange(long emailBlobId, bool isNew)
			{
				if (Listener != null)
				{
					((VoicemailNewnessChangeListener)Listener).onVoicemailNewnessChange(emailBlobId, isNew);
				}
				Processor.onOperationComplete(GetOperation(), true);
			}
		}

		private class VoicemailDeletionListenerAdapter : OperationListenerBase,
			VoicemailDeletionListener
		{
			/// <summary>
			/// The constructor takes the base listener type, so the cast in onVoicemailDeleted
			/// depends on requestDeleteVoicemail passing a VoicemailDeletionListener.
			/// </summary>
			public VoicemailDeletionListenerAdapter(VoicemailOperationProcessor operationProcessor, VoicemailOperationListener externalListener)
				: base(operationProcessor, externalListener) { }

			public void onVoicemailDeleted(long emailBlobId)
			{
				if (Listener != null)
				{
					((VoicemailDeletionListener)Listener).onVoicemailDeleted(emailBlobId);
				}
				// Completion goes to the processor only after the caller's deletion callback has
				// run.
				Processor.onOperationComplete(GetOperation(), true);
			}
		}

		private class VoicemailSendListenerAdapter : OperationListenerBase,
			VoicemailSendListener
		{
			/// <summary>
			/// As with deletion, the constructor accepts any VoicemailOperationListener, and the
			/// cast in onVoicemailSent depends on requestSendVoicemail passing a
			/// VoicemailSendListener.
			/// </summary>
			public VoicemailSendListenerAdapter(VoicemailOperationProcessor operationProcessor, VoicemailOperationListener externalListener)
				: base(operationProcessor, externalListener) { }

			public void onVoicemailSent()
			{
				if (Listener != null)
				{
					((VoicemailSendListener)Listener).onVoicemailSent();
				}
				// No result data travels with a send; only the completion itself is reported to
				// the processor.
				Processor.onOperationComplete(GetOperation(), true);
			}
		}
	}
}
