/*
 * Small display capability contracts. OnlineTextType tells single texts from multiple texts.
 * Paging displays take an interval and an enable flag, and macro displays hold settable custom
 * macros. Each of the three timer client interfaces extends its matching target interface and adds
 * a settable timer; file timer clients also expose a TargetID.
 */
using Pelmeto.SXDisplay.SX502;
using DispManager.Components.Logging;
using DispManager.Components.Storage;

using DispManager.Communication;
using DispManager.Communication.WcfGeneralDispDataClient;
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

    internal interface IPagingDisplay
    {
        void SetPagingInterval(int interval);
        bool PagingEnabled { get; set; }
    }

    public interface IMacroDisplay
    {
        ICustomMacros Macros { get; set; }
    }

    internal interface ITextTimerClient : ITextTimerTarget
    {
        ITextTimer TextTimer { get; set; }
    }

    internal interface IFileTimerClient : IFileTimerTarget
    {
        IFileTimer FileTimer { get; set; }//default setting has to refresh after timer stops (because of last timer tick)
        string TargetID { get; }
    }

    internal interface IBrightnessTimerClient : IBrightnessTimerTarget
    {
        IBrightnessTimer BrightnessTimer { get; set; }
    }
}
