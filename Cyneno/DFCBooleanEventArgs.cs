/*
 * Event arguments that carry one read-only boolean result, set when they are constructed.
 */
using System;

namespace Cyneno
{
    public class DFCBooleanEventArgs : EventArgs
    {
        public DFCBooleanEventArgs(bool result)
        {
            Result = result;
        }

        public bool Result { get; }
    }
}
