/*
 * Applies the culture chosen on the command line, then opens the main window; a startup exception
 * is shown in a message box.
 */
namespace FensaRix
{
    using System;
    using System.Windows;
    using System.Globalization;
    using System.Threading;
    using System.Windows.Markup;

    /// <summary>
    /// Interaction logic for App.xaml: the culture from the arguments, then the main window.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                base.OnStartup(e);
                // "EN" anywhere among the arguments switches the program to English.
                for (int i = 0; i < e.Args.Length; i++)
                {
                    if (e.Args[i] == "EN")
                    {
                        // Setting both the thread and the default cultures makes threads started
                        // later use English too.
                        CultureInfo ci = Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
                        CultureInfo.DefaultThreadCurrentUICulture = ci;
                        CultureInfo.DefaultThreadCurrentCulture = ci;
                    }
                }

                // This must follow the culture switch, because WPF elements take their language
                // from this metadata and not from the thread culture.
                FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
                    new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));

                MainWindow window = new MainWindow();
                window.Show();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }
    }
}
