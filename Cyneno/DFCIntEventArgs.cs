/*
 * Event arguments that carry one integer, set at construction and read-only after that.
 */
using System;

namespace Cyneno
{
    public class DFCIntEventArgs : EventArgs
    {
        public DFCIntEventArgs(int value)
        {
            Value = value;
        }

        public int Value { get; }
    }
}
