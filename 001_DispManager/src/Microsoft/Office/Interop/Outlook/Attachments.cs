namespace Microsoft.Office.Interop.Outlook
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Embedded interop type of the mail client's attachment collection, as _MailItem.Attachments
    /// returns it; no member of it is called, so none is declared.
    /// </summary>
    [ComImport, Guid("0006303C-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface Attachments
    {
    }
}
