/*
 * A single shared instance that forwards to System.Diagnostics.Trace: errors through TraceError,
 * information through TraceInformation, and verbose messages through WriteLine under the category
 * "Verbose". Whatever trace listeners are configured receive them.
 */
using System;

namespace Fensatix.Utility
{
    /// <summary>
    /// The application's trace, written to System.Diagnostics.Trace.
    /// </summary>
    public class Trace
    {
        public static readonly Trace Instance = new Trace();

        private Trace()
        {
        }

        public void TraceError(string message)
        {
            System.Diagnostics.Trace.TraceError(message);
        }

        public void TraceError(Exception exception)
        {
            // Convert.ToString turns a null exception into an empty message.
            System.Diagnostics.Trace.TraceError(Convert.ToString(exception));
        }

        public void TraceError(string message, Exception exception)
        {
            // The exception is appended through its ToString, so a null exception leaves only the
            // message and a trailing space.
            System.Diagnostics.Trace.TraceError(message + " " + exception);
        }

        public void TraceInformation(string message)
        {
            System.Diagnostics.Trace.TraceInformation(message);
        }

        public void TraceVerbose(string message)
        {
            System.Diagnostics.Trace.WriteLine(message, "Verbose");
        }
    }
}
