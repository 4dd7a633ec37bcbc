using System.Security.Cryptography;
using System.Text;
using DispManager.Components.Storage;

namespace DispManager.Components.Helper
{
    /// <summary>
    /// Image paths of the display types and the TCP connection state, and the name hash of the documents.
    /// </summary>
    static class Tools
    {
        private const string ImagePath = "pack://application:,,,/DispManager;component/Resources/Images/";

        /// <summary>
        /// Gets the image of the display type.
        /// </summary>
        public static string GetDispImagePath(DisplayInfo dispInfo)
        {
            if (dispInfo == null)
                return ImagePath + "DispUnknown.png";

            switch (dispInfo.DisplayDoc)
            {
                case DisplayDocType.SX502DefaultDoc:
                case DisplayDocType.SX502ServiceDoc:
                    return ImagePath + "DispSX502.png";
                case DisplayDocType.SX502DefBroadcastDoc:
                    return ImagePath + "DispBroadcast.png";
                case DisplayDocType.XCDispDoc:
                case DisplayDocType.MyXCDispDoc:
                    return ImagePath + "DispXC.png";
                case DisplayDocType.XCNumDispDoc:
                    return ImagePath + "DispXCNum.png";
                default:
                    return ImagePath + "DispUnknown.png";
            }
        }

        /// <summary>
        /// Gets the image of the display type stored in the display document; a document that
        /// cannot be read gets the unknown display image.
        /// </summary>
        public static string GetDispImagePath(string sxdPath)
        {
            DisplayInfo dispInfo;
            new DisplayInfoStorage().Load(sxdPath, out dispInfo);
            return GetDispImagePath(dispInfo);
        }

        /// <summary>
        /// Gets the image of the TCP connection state.
        /// </summary>
        public static string GetTcpConnectionImage(bool connected)
        {
            return ImagePath + (connected ? "TcpConnected.png" : "TcpDisconnected.png");
        }

        /// <summary>
        /// Gets the MD5 hash of the text as lower case hex string.
        /// </summary>
        public static string GetMd5Hash(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
