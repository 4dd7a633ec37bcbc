using System;
using System.Windows.Input;

namespace DispManager.WizardBase.Command
{
	// Command that relays Execute and CanExecute to delegates.
	public class RelayCommand : ICommand
	{
		private readonly Action _execute;
		private readonly Func<bool> _canExecute;

		public RelayCommand(Action execute)
			: this(execute, null)
		{
		}

		public RelayCommand(Action execute, Func<bool> canExecute)
		{
			if(execute == null)
				throw new ArgumentNullException("execute");

			_execute = execute;
			_canExecute = canExecute;
		}

		// Re-queried by WPF whenever CommandManager suggests it (CommandManager.InvalidateRequerySuggested).
		public event EventHandler CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public bool CanExecute(object parameter)
		{
			return _canExecute == null || _canExecute();
		}

		public void Execute(object parameter)
		{
			_execute();
		}
	}
}

namespace DispManager.ViewModel
{
	// The view models and dialog data classes name the command from DispManager.ViewModel.
	public class RelayCommand : WizardBase.Command.RelayCommand
	{
		public RelayCommand(Action execute)
			: base(execute)
		{
		}

		public RelayCommand(Action execute, Func<bool> canExecute)
			: base(execute, canExecute)
		{
		}
	}
}
