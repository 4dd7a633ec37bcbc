using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace DispManager.SplashScreen
{
	/// <summary>
	/// Runs the splash window on its own STA thread with its own dispatcher, so it stays responsive
	/// while the main thread starts up.
	/// </summary>
	internal static class SplashScreenManager
	{
		private static Window _splashWnd;
		private static DisplayManagerSplashVM _splashVM;
		private static object _lock = new object();

		/// <summary>
		/// Erzeugt einen neue Thread und zeigt in diesem ein Window für den Splashscreen an.
		/// </summary>
		/// <returns>Gibt ein ViewModel für den Splashscreen zurück</returns>
		public static ISplashScreen CreateSplashScreen()
		{
			// The lock and null check make repeated calls return the same view model instead of
			// starting a second splash thread.
			lock (_lock)
			{
				if (_splashVM != null)
					return _splashVM;

				//Erstellt ein neues ViewModel
				DisplayManagerSplashVM vm = new DisplayManagerSplashVM();
				
				//Warteschreibung, dieser Thread wird solange angehalten bis der andere Thread den Resetevent auslöst.
				AutoResetEvent uiCreated = new AutoResetEvent(false);

				//startet einen neuen Thread
				Thread thread = new Thread(() =>
				{
					//Setzt den SynchronizationContext des Dispatchers der den neuen Thread läuft.
					SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher));

					//Erstellt einen neuen Dispatcher
					vm.Dispatcher = Dispatcher.CurrentDispatcher;
					
					DisplayManagerSplash splashWnd = new DisplayManagerSplash();
					splashWnd.DataContext = vm;

					//EventHandler der ausgelöst wird wenn der Splashscreen geschlossen wird.
					splashWnd.Closed += delegate
					{
						//Promt den Dispatcher zum Exit, dieser stoppt den neuen Thread.
						Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
					};

					//zeigt das Fenster des Splashscreen an.
					splashWnd.Show();

					// These fields are set before uiCreated is signalled, so callers see them once
					// CreateSplashScreen returns.
					_splashWnd = splashWnd;
					_splashVM = vm;

					uiCreated.Set();

					Dispatcher.Run();
				});

				thread.SetApartmentState(ApartmentState.STA);
				// A background thread does not keep the process alive if the splash is never
				// closed.
				thread.IsBackground = true;
				thread.Start();

				//Wird solange zurück gehalten bis der neue Thread ausgeführt wird.
				uiCreated.WaitOne();

				// By the time vm is returned, its Dispatcher is assigned and the window is shown.
				return vm;
			}
		}

		/// <summary>
		/// Schließt das Fenster des Splashscreen (welches im anderen Thread läuft).
		/// </summary>
		public static void CloseSplashScreen()
		{
			// Returns without doing anything if no splash exists or it was already closed.
			if (_splashVM == null)
				return;

			//sendet einen Befehl zu dem anderem Thread um das Fenser des Splashscreen zu schließen.
			_splashVM.Dispatcher.BeginInvoke(new Action(() =>
			{
				// The fields are cleared on the splash thread, so a second close request that was
				// already queued finds _splashWnd null and does nothing.
				if (_splashWnd != null)
				{
					_splashWnd.Close();
					_splashWnd = null;
					_splashVM = null;
				}
			}));
		}

		/// <summary>
		/// Bringt den Splashscreen in den Fokus.
		/// </summary>
		public static void ActivateSplash()
		{
			if (_splashVM == null)
				return;

			//sendet einen Befehl an den anderen Thread, welcher dann die Methode Activate() des Splashscreens aufruft.
			_splashVM.Dispatcher.BeginInvoke(new Action(() =>
			{
				if (_splashWnd != null)
					_splashWnd.Activate();
			}));
		}
	}
}
