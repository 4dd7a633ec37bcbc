/*
 * Declares a partial COM view of an Outlook mail item, so managed code can read and set its
 * recipient lines, subject and body, reach its attachments, and send it. Each member carries the
 * dispatch id that Outlook uses for it, and calls go directly to the underlying COM object.
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// TypeIdentifier with this Guid lets the runtime treat this locally declared interface as
    /// equivalent to the same COM interface declared elsewhere.
    /// </summary>
    [ComImport, Guid("00063034-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface _MailItem
    {
        /// <summary>
        /// Returned as a COM interface pointer, which the runtime wraps as an Attachments object.
        /// </summary>
        [DispId(0xf815)]
        Attachments Attachments { [MethodImpl(MethodImplOptions.InternalCall), DispId(0xf815)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Strings cross the COM boundary as BSTRs; In on the setter passes the value only toward
        /// Outlook.
        /// </summary>
        [DispId(0x9100)]
        string Body { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x9100)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x9100)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(0x37)]
        string Subject { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x37)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x37)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(0xe02)]
        string BCC { [MethodImpl(MethodImplOptions.InternalCall), DispId(0xe02)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0xe02)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(0xe03)]
        string CC { [MethodImpl(MethodImplOptions.InternalCall), DispId(0xe03)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0xe03)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(0xe04)]
        string To { [MethodImpl(MethodImplOptions.InternalCall), DispId(0xe04)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0xe04)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        /// <summary>
        /// Without PreserveSig, a failure HRESULT from Outlook surfaces as an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xf075)]
        void Send();
    }
}
