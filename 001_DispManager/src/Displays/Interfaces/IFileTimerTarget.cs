using DispManager.Components.DataFileTimer;

namespace DispManager.Displays.Interfaces
{
    /// <summary>
    /// Interface implemented by a display class that will be noted about timer events
    /// </summary>
    internal interface IFileTimerTarget 
    {
        /// <summary>
        /// Settable, so the timer is assigned from outside the display.
        /// </summary>
        IFileTimer FileTimer { get; set; }
        /// <summary>
        /// Id that timer items use to pick this display.
        /// </summary>
        string TargetID { get;}
    }
}
