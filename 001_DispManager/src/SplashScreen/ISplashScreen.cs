using System.Threading;

namespace DispManager.SplashScreen
{
    /// <summary>
    /// Interface of a SplashScreen
    /// </summary>
    internal interface ISplashScreen
    {
        /// <summary>
        /// Signalled once fading in ends; waiting code blocks on it until then.
        /// </summary>
        ManualResetEvent FadingInCompleted { get; }
    }
}
