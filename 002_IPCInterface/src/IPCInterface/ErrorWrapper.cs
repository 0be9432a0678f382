/*
 * Runs a callback either directly or, when a wrapper delegate has been set, hands it to that
 * wrapper to invoke.
 */
using System;

namespace IPCInterface
{
    internal static class ErrorWrapper
    {
        public static Action<Action> ThreadErrorWrapper { private get; set; }

        public static void WrapAction(Action action)
        {
            if (ThreadErrorWrapper == null)
            {
                action();
            }
            else
            {
                ThreadErrorWrapper(action);
            }
        }
    }
}
