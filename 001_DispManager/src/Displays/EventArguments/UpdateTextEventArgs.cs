/*
 * Carries a replacement text and its index; NewText and NewTextIndex are fixed at construction,
 * while OldText stays settable after the object is created.
 */
using System;

namespace DispManager.Displays.EventArguments
{
    public class UpdateTextEventArgs : EventArgs
    {
        #region prop
        public string NewText { get; private set; }
        public int NewTextIndex { get; private set; }
        public string OldText { get; set; }
        #endregion
        #region ctor
        public UpdateTextEventArgs(string newText, int newTextIndex)
        {
            this.NewText = newText;
            this.NewTextIndex = newTextIndex;
        }
        #endregion
    }
}
