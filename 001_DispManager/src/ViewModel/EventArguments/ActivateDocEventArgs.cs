/*
 * Event data holding a single DispManagerDoc, set once in the constructor.
 */
using DispManager.Displays;
using System;

namespace DispManager.ViewModel.EventArguments
{
    public class ActivateDocEventArgs : EventArgs
    {
        public DispManagerDoc Document { get; private set; }

        public ActivateDocEventArgs(DispManagerDoc doc)
        {
            this.Document = doc;
        }
    }
}
