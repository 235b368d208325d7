/*
 * Starts the program. Any "EN" argument switches the thread cultures to English, and the current
 * culture is then applied as the default WPF language. The main window is bound to a view model
 * built from the arguments, and the window closes when the view model raises RequestClose. Any
 * exception during startup is shown in a message box.
 */
namespace FenreVik
{
    using System;
    using System.Security.Permissions;
    using System.Windows;
    using System.Globalization;
    using System.Threading;
    using System.Windows.Markup;
    using FenreVik.ViewModel;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.ControlAppDomain)]
    public partial class App : Application
    {
        static UnhandledExceptionEventHandler ap;

        static App()
        {
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler((sender, e0) => { });
                base.OnStartup(e);
                for (int i = 0; i < e.Args.Length; i++)
                {
                    if (e.Args[i] == "EN")
                    {
                        // Both the current thread's cultures and the defaults for new threads are
                        // set, so background threads also format in English.
                        CultureInfo ci = Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
                        CultureInfo.DefaultThreadCurrentUICulture = ci;
                        CultureInfo.DefaultThreadCurrentCulture = ci;
                    }
                }

                // WPF elements otherwise format bindings as en-US no matter the thread culture.
                // OverrideMetadata can run only once per type, which holds because startup runs
                // once.
                FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
                    new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));

                MainWindow window = new MainWindow();
                var viewModel = new MainWindowViewModel(e.Args);
                // The handler is first set to null so that the delegate can refer to itself and
                // unsubscribe.
                EventHandler handler = null;
                handler = delegate
                {
                    // When the view model reports that it has already handled the close, the
                    // window is left open and the handler stays attached.
                    if (!viewModel.CloseHandlerHandeled)
                    {
                        viewModel.RequestClose -= handler;
                        window.Close();
                    }
                };
                viewModel.RequestClose += handler;

                window.DataContext = viewModel;
                window.Show();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }
    }
}
