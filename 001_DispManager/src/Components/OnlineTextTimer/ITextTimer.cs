using System;

namespace DispManager.Components.OnlineTextTimer
{
    /// <summary>
    /// Decides how the time of a text timer entry repeats.
    /// </summary>
    public enum DateOpt
    {
        Date,                       //Time of a specific day
        Daily,                      //Time of every day
        DayOfWeek                   //Time of every specific week day
    }

    public interface ITextTimer
    {
        /// <summary>
        /// Raised when a timed text should be shown.
        /// </summary>
        event EventHandler<ShowTextEventArgs> ShowTextEvent;
    }

}
