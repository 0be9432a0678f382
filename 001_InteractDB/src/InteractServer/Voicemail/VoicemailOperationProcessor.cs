/*
 * Each processor holds at most one voicemail session and one worker thread. enqueueOperation
 * queues an operation and starts the worker when none is running. The worker takes operations in
 * order, makes sure a session exists, runs the operation, and waits until it reports through
 * onOperationComplete, onOperationError or onOperationRetryNeeded. A retry runs again after its
 * delay. setEnabled(false) cancels the queued operations, ends the session and lets the worker
 * exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Fensatix.Utility;

namespace Fensatix.Interact.Server
{
    /// <summary>
    /// Holds the voicemail session with the server and runs the queued operations in it, one after another,
    /// on a worker thread of its own.
    /// </summary>
    public class VoicemailOperationProcessor : StartVoicemailSessionRequest.StartSessionListener, EndVoicemailSessionRequest.EndSessionListener
    {
        /// <summary>
        /// RUNNING means the current operation has not reported yet; the other two values are what
        /// finish records.
        /// </summary>
        private enum Outcome
        {
            RUNNING,
            DONE,
            RETRY
        }

        /// <summary>
        /// sync guards the queue, the worker, the session and outcome fields, and is the monitor on
        /// which the worker waits and is pulsed.
        /// </summary>
        private readonly object sync = new object();
        private readonly Queue<VoicemailOperation> queue = new Queue<VoicemailOperation>();
        private readonly string clientUniqueIdentifier;
        private bool enabled = true;
        private Thread worker;
        private bool hasSession;
        private long sessionId;
        private Exception sessionError;
        private VoicemailOperation current;
        private Outcome outcome;
        private long retryDelayMs;

        public VoicemailOperationProcessor()
        {
            // The client identifier is read once, here, and used for every start and end session
            // request.
            clientUniqueIdentifier = VoicemailSrpcRequest.Login.ClientUniqueIdentifier;
        }

        /// <summary>
        /// Queues an operation to run; false once the processor is disabled.
        /// </summary>
        public bool enqueueOperation(VoicemailOperation operation)
        {
            lock (sync)
            {
                if (!enabled)
                {
                    return false;
                }
                queue.Enqueue(operation);
                // The worker is created lazily. It is created again after it has exited on disable
                // and a later enqueue arrives.
                if (worker == null)
                {
                    worker = new Thread(run) { IsBackground = true, Name = "VoicemailOperationProcessor" };
                    worker.Start();
                }
                // The pulse wakes the worker if it is waiting on an empty queue.
                Monitor.PulseAll(sync);
                return true;
            }
        }

        public void onOperationComplete(VoicemailOperation operation, bool success)
        {
            // Success and failure both end the operation; the value of success makes no
            // difference.
            finish(operation, Outcome.DONE, 0);
        }

        public void onOperationError(VoicemailOperation operation)
        {
            finish(operation, Outcome.DONE, 0);
        }

        internal void onOperationRetryNeeded(VoicemailOperation operation, long delayMs)
        {
            finish(operation, Outcome.RETRY, delayMs);
        }

        /// <summary>
        /// Disabling cancels the queued operations and ends the session.
        /// </summary>
        public void setEnabled(bool enable)
        {
            List<VoicemailOperation> cancelled;
            bool endSession;
            long endSessionId;
            lock (sync)
            {
                enabled = enable;
                if (enable)
                {
                    // Enabling only sets the flag; the worker starts again at the next enqueue.
                    return;
                }
                // The queue is copied and cleared under the lock, but cancel and the end request
                // run after the lock is released, so listener code never runs while sync is held.
                cancelled = queue.ToList();
                queue.Clear();
                endSession = hasSession;
                endSessionId = sessionId;
                // With hasSession cleared, the next operation after a re-enable starts a new
                // session.
                hasSession = false;
                // The pulse wakes the worker whether it is waiting for work, for an outcome or for
                // a retry delay.
                Monitor.PulseAll(sync);
            }
            foreach (var operation in cancelled)
            {
                operation.cancel();
            }
            if (endSession)
            {
                new EndVoicemailSessionRequest(clientUniqueIdentifier, endSessionId, this).start();
            }
        }

        private void run()
        {
            while (true)
            {
                VoicemailOperation operation;
                lock (sync)
                {
                    while (enabled && queue.Count == 0)
                    {
                        Monitor.Wait(sync);
                    }
                    if (!enabled)
                    {
                        // Clearing worker lets a later enqueue start a new thread.
                        worker = null;
                        return;
                    }
                    operation = queue.Dequeue();
                    // current lets finish accept reports only from the operation that is running.
                    current = operation;
                }

                // The session is started outside the lock because onSessionStart takes sync
                // itself.
                bool started = startSession();
                bool cancelled;
                lock (sync)
                {
                    // Disabling may have happened while the session was starting; in that case the
                    // operation is cancelled rather than run.
                    cancelled = !enabled;
                }
                if (cancelled)
                {
                    operation.cancel();
                }
                else if (!started)
                {
                    // The listener gets whatever onException stored, which is null if the start
                    // failed without an exception.
                    reportError(operation, sessionError);
                }
                else
                {
                    runOperation(operation);
                }
                lock (sync)
                {
                    current = null;
                }
            }
        }

        private bool startSession()
        {
            lock (sync)
            {
                if (hasSession)
                {
                    return true;
                }
            }
            // Clearing the error first keeps an earlier attempt's error from being reported.
            sessionError = null;
            // hasSession is read right after start returns, so only a session that onSessionStart
            // reported during start counts; otherwise this returns false.
            new StartVoicemailSessionRequest(clientUniqueIdentifier, this).start();
            lock (sync)
            {
                return hasSession;
            }
        }

        private void runOperation(VoicemailOperation operation)
        {
            while (true)
            {
                long session;
                lock (sync)
                {
                    // outcome is reset before each try so that a previous RETRY cannot end the
                    // wait below.
                    outcome = Outcome.RUNNING;
                    session = sessionId;
                }
                try
                {
                    // The operation may report before run returns; finish has then already set
                    // outcome, and the wait below does not block.
                    operation.run(this, session);
                }
                catch (Exception e)
                {
                    reportError(operation, e);
                    // An exception thrown by start counts as a finished operation.
                    finish(operation, Outcome.DONE, 0);
                }
                lock (sync)
                {
                    // Disabling does not end this wait; the running operation still has to report.
                    while (outcome == Outcome.RUNNING)
                    {
                        Monitor.Wait(sync);
                    }
                    if (outcome == Outcome.DONE)
                    {
                        return;
                    }
                    // Example: a 2000 ms retry waits until 2 s have passed, computing the
                    // remaining time again after each wake so that pulses do not shorten the
                    // delay. Disabling ends the wait early, and the operation is then cancelled
                    // below.
                    var retryAt = DateTime.UtcNow.AddMilliseconds(retryDelayMs);
                    Trace.Instance.TraceVerbose(operation + " retries in " + retryDelayMs + " ms");
                    TimeSpan remaining;
                    while (enabled && (remaining = retryAt - DateTime.UtcNow) > TimeSpan.Zero)
                    {
                        Monitor.Wait(sync, remaining);
                    }
                    if (enabled)
                    {
                        continue;
                    }
                }
                operation.cancel();
                return;
            }
        }

        private void finish(VoicemailOperation operation, Outcome result, long delayMs)
        {
            lock (sync)
            {
                // Reports from an operation that is no longer current, such as late callbacks, are
                // dropped.
                if (operation != current)
                {
                    return;
                }
                outcome = result;
                retryDelayMs = delayMs;
                Monitor.PulseAll(sync);
            }
        }

        /// <summary>
        /// Hands an error to the listener of an operation, through the request listener that the operation is.
        /// </summary>
        private static void reportError(VoicemailOperation operation, Exception e)
        {
            // An operation that is also one of these request listeners receives the error through
            // it; the first matching case wins. Any other operation is traced and cancelled.
            switch (operation)
            {
                case GetVoicemailListRequest.VoicemailListRequestListener listener:
                    listener.onException(null, e);
                    break;
                case ChangeVoicemailMessageStateRequest.VoicemailStateChangeListener listener:
                    listener.onException(e);
                    break;
                case GetPartialVoicemailAudioRequest.AudioRequestListener listener:
                    listener.onException(e);
                    break;
                case StartRecordedBlobSendRequest.StartBlobSendRequestListener listener:
                    listener.onException(e);
                    break;
                default:
                    Trace.Instance.TraceError(operation + " failed:", e);
                    operation.cancel();
                    break;
            }
        }

        public void onSessionStart(StartVoicemailSessionRequest request, long sessionId)
        {
            bool endNow;
            lock (sync)
            {
                // A session that arrives after disabling is ended at once rather than kept.
                endNow = !enabled;
                if (!endNow)
                {
                    this.sessionId = sessionId;
                    hasSession = true;
                }
            }
            if (endNow)
            {
                new EndVoicemailSessionRequest(clientUniqueIdentifier, sessionId, this).start();
            }
        }

        public void onSessionEnd(EndVoicemailSessionRequest request)
        {
            Trace.Instance.TraceVerbose("Voicemail session ended.");
        }

        public void onException(RPCServerRequest request, Exception e)
        {
            // Only errors from starting a session are kept; they are what run reports when
            // startSession fails.
            if (request is StartVoicemailSessionRequest)
            {
                sessionError = e;
            }
        }
    }
}
