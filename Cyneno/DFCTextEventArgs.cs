/*
 * Event args that carry one string, fixed at construction.
 */
using System;

namespace Cyneno
{
    public class DFCTextEventArgs : EventArgs
    {
        public DFCTextEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }
}
