/*
 * Starts the application by hand: an "EN" command-line argument switches the current and default
 * thread cultures to English. The WPF default language is then taken from the resulting culture.
 * Next, the main window is created and bound to a view model built from the same arguments, and
 * the window closes when that view model raises RequestClose, unless CloseHandlerHandeled is true.
 * Any exception thrown during these steps is shown in a message box.
 */
using System;
using System.Windows;
using System.Security.Permissions;

using System.Globalization;
using System.Windows.Markup;
using System.Threading;

using FenreVik.ViewModel;

namespace FenreVik
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.ControlAppDomain)]
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler((sender, e0) => {
                });

                base.OnStartup(e);

                for(int i = 0; i < e.Args.Length; i++)
                {
                    if(e.Args[i] == "EN")
                    {
                        // Assigns the same English culture to both formatting and UI resource
                        // lookup on this thread, and keeps it in cu for the thread defaults.
                        CultureInfo cu = Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en");

                        CultureInfo.DefaultThreadCurrentUICulture = cu;
                        CultureInfo.DefaultThreadCurrentCulture = cu;
                    }
                }

                // Runs before MainWindow is constructed so every element created afterwards
                // inherits this language.
                FrameworkElement.LanguageProperty.OverrideMetadata(
                        typeof(FrameworkElement),
                        new FrameworkPropertyMetadata(
                        XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));

                MainWindow window = new MainWindow();
                MainWindowViewModel viewModel = new MainWindowViewModel(e.Args);
                // Declared as null first so the lambda can refer to itself and unsubscribe, which
                // keeps a later RequestClose from closing the window twice.
                EventHandler handler = null;
                handler = new EventHandler((s, e0) => {
                    if (viewModel.CloseHandlerHandeled == false)
                    {
                        viewModel.RequestClose -= handler;
                        window.Close();
                    }
                });

                viewModel.RequestClose += handler;

                window.DataContext = viewModel;
                window.Show();


            }
            catch (Exception ex0)
            {
                MessageBox.Show(ex0.Message);
            }

        }
    }
}
