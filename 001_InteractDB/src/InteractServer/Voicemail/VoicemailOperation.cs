namespace Fensatix.Interact.Server
{
    /// <summary>
    /// One piece of work against the voicemail server, run by a VoicemailOperationProcessor in its session.
    /// </summary>
    public abstract class VoicemailOperation
    {
        public enum OperationCategory
        {
            FAST_GET,
            SLOW_GET,
            STATE_CHANGE,
            SEND
        }

        private VoicemailOperationProcessor processor;
        private long sessionId;

        /// <summary>
        /// Starts the operation's requests; the operation reports its end through its listener.
        /// </summary>
        protected abstract void start();

        public abstract OperationCategory getCategory();

        /// <summary>
        /// Called for an operation that will not run; reports a null error to its listener.
        /// </summary>
        public abstract void cancel();

        /// <summary>
        /// The voicemail session that the processor runs this operation in.
        /// </summary>
        public long getSessionId()
        {
            return sessionId;
        }

        /// <summary>
        /// Asks the processor to run this operation again after the given delay.
        /// </summary>
        protected void onOperationRetryNeeded(long delayMs)
        {
            processor.onOperationRetryNeeded(this, delayMs);
        }

        internal void run(VoicemailOperationProcessor processor, long sessionId)
        {
            this.processor = processor;
            this.sessionId = sessionId;
            start();
        }
    }
}
