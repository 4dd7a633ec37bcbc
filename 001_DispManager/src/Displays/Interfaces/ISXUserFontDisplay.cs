/*
 * Font transfer contract in which SendFont takes an SXCharacterSet and ReceiveFont a FontHeight;
 * ReceiveFont returns nothing, and font file names are kept per FontHeight.
 */
using System;
using Pelmeto.SXTools.Fonts;

namespace DispManager.Displays.Interfaces
{
    interface ISXUserFontDisplay
    {
        void SendFont(SXCharacterSet sxcharSet);
        void ReceiveFont(FontHeight sxUserFont);

        event EventHandler<SXFontReceivedEventArgs> FontReceived;

        String GetFontFile(FontHeight sxUserFont);
        void SetFontFile(FontHeight sxUserFont, String fileName);

        Boolean CanSendFont { get; }
        Boolean CanReceiveFont { get; }
    }
}
