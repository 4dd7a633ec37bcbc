/*
 * Immutable text payload that a broadcast display hands to its clients; the constructor rejects
 * null text.
 */
namespace DispManager.Displays.Interfaces
{
    using System;

    public class BroadcastItem
    {
        public string Text
        {
            get;
            private set;
        }

        public BroadcastItem(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            Text = text;
        }
    }
}
