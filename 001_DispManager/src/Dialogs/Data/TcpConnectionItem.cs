/*
 * Wraps a TcpConnectionInfo, passed to the base constructor, together with an image path that can
 * only be set at construction.
 */
using DispManager.Components.Data;

namespace DispManager.Dialogs.Data
{
    internal class TcpConnectionItem : TcpConnectionInfo
    {
        private string _imgPath;

        public TcpConnectionItem(TcpConnectionInfo tcpConnectionInfo, string imagePath)
            : base(tcpConnectionInfo)
        {
            this._imgPath = imagePath;
        }

        public string ImagePath
        {
            get
            {
                return _imgPath;
            }
        }
    }
}
