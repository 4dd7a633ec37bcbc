using System.Threading;
using System.Windows.Threading;

namespace DispManager.SplashScreen
{
	/// <summary>
	/// View model of the splash window. FadingInCompleted is set by the window when its fade-in
	/// ends; Dispatcher is the splash thread's dispatcher.
	/// </summary>
	internal class DisplayManagerSplashVM : ISplashScreen
	{
		private readonly ManualResetEvent _fadingInCompleted = new ManualResetEvent(false);

		public ManualResetEvent FadingInCompleted
		{
			get { return _fadingInCompleted; }
		}

		public Dispatcher Dispatcher { get; set; }
	}
}
