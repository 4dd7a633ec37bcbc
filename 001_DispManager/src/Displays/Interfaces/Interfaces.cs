using Pelmeto.SXDisplay.SX502;
using Pelmeto.Graph.VectorGraph;
using Xceed.Wpf.AvalonDock.Layout;
using DispManager.Components.Logging;
using Pelmeto.Image.FileCodec;
using DispManager.Components.Storage.BackupRestore;
using DispManager.Components.Storage;
using DispManager.Components.Storage.ISubCom;

using DispManager.Components.DeviceConnection;
using DispManager.Communication;
using DispManager.Dialogs.Serial.Settings.IbsMaster.Dr40;
using DispManager.Components.SubDisplays;
using DispManager.Communication.WcfGeneralDispDataClient;
using DispManager.Displays.DispServiceCom;
using DispManager.Components.Helper.Comparing;
using DispManager.Components.DataFileTimer;
using DispManager.Components.DisplayBrightnessTimer;
using DispManager.Components.OnlineTextTimer;


namespace DispManager.Displays.Interfaces
{
    public enum OnlineTextType
    {
        SingleText,
        MultiText
    }

    /// <summary>
    /// Paging can be switched on or off, and the interval is set separately.
    /// </summary>
    internal interface IPagingDisplay
    {
        void SetPagingInterval(int interval);
        bool PagingEnabled { get; set; }
    }

    public interface IMacroDisplay
    {
        ICustomMacros Macros { get; set; }
    }

    internal interface ITextTimerClient
    {
        ITextTimer TextTimer { get; set; }
    }

    internal interface IFileTimerClient
    {
        /// <summary>
        /// A display that a file timer drives, addressed by TargetID.
        /// </summary>
        IFileTimer FileTimer { get; set; }//default setting has to refresh after timer stops (because of last timer tick)
        string TargetID { get; }
    }

    /// <summary>
    /// A display whose brightness a timer controls.
    /// </summary>
    internal interface IBrightnessTimerClient
    {
        IBrightnessTimer BrightnessTimer { get; set; }
    }
}
