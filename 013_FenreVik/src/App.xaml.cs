/*
 * Starts the WPF application. Any "EN" command-line argument switches the thread cultures to
 * English, and element language metadata is set from the resulting culture. The main window is
 * then created with a view model built from the same arguments, and the view model's RequestClose
 * event closes the window. Startup exceptions are shown in a message box. RelayCommand adapts a
 * pair of delegates to ICommand for the view model's commands.
 */
using System;
using System.Globalization;
using System.Security.Permissions;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using FenreVik.ViewModel;

namespace FenreVik
{
	public class RelayCommand : System.Windows.Input.ICommand
	{
		private readonly Action<object> _execute;
		private readonly Predicate<object> _canExecute;

		public RelayCommand(Action<object> execute)
			: this(execute, null)
		{
		}

		public RelayCommand(Action<object> execute, Predicate<object> canExecute)
		{
			if (execute == null)
			{
				throw new ArgumentNullException("execute");
			}
			_execute = execute;
			_canExecute = canExecute;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public bool CanExecute(object parameter)
		{
			// With no predicate the command is always enabled.
			return _canExecute == null || _canExecute(parameter);
		}

		public event EventHandler CanExecuteChanged
		{
			// Forwarding to CommandManager.RequerySuggested lets WPF re-query CanExecute on its
			// own input events, so the command never raises this event itself.
			add { System.Windows.Input.CommandManager.RequerySuggested += value; }
			remove { System.Windows.Input.CommandManager.RequerySuggested -= value; }
		}

		public void Execute(object parameter)
		{
			_execute(parameter);
		}
	}
	
    [SecurityPermissionAttribute(SecurityAction.Demand, Flags=SecurityPermissionFlag.ControlAppDomain)]
    public partial class App : Application
    {

        #region Methods

		protected override void OnStartup(StartupEventArgs e)
		{
			try
			{
				AppDomain.CurrentDomain.UnhandledException += (sender, e0) =>
				{
					return;
				};
				base.OnStartup(e);
				for (int i = 0; i < e.Args.Length; i++)
				{
					// Each "EN" sets English for the current thread and as the default for threads
					// created later; other arguments are only passed to the view model.
					if (e.Args[i] == "EN")
					{
						var lang = System.Threading.Thread.CurrentThread.CurrentCulture =
							System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
						CultureInfo.DefaultThreadCurrentUICulture = lang; 
						CultureInfo.DefaultThreadCurrentCulture = lang;
					}
				}
				// This runs before the window is created, so its elements take the culture chosen
				// above.
				FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(
						XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
				var window = new MainWindow();

				// add view-model
				var viewModel = new MainWindowViewModel(e.Args);
				EventHandler handler = null;
				// The handler detaches itself and closes the window only while
				// CloseHandlerHandeled is false; otherwise it stays subscribed and the window
				// stays open.
				handler = delegate
				{
					if (viewModel.CloseHandlerHandeled == false)
					{
						viewModel.RequestClose -= handler;
						window.Close();
					}
				};
				viewModel.RequestClose += handler;
				// allow all controls in window to bind to view-model by setting 
				// DataContext
				window.DataContext = viewModel;

				window.Show();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

        #endregion Methods

    }
}
