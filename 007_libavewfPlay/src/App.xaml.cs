/*
 * Sets up the process and launches playback: it attaches a handler with an empty body to
 * AppDomain.UnhandledException and switches the thread cultures to English when an argument equals
 * "EN". It then makes WPF elements default to the chosen culture's language and opens a
 * HiddenWindow with the raw command-line arguments. An exception thrown in these steps is reported
 * in a message box instead of escaping OnStartup.
 */
using System;

using System.Data.SqlClient;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Threading;

using System.Windows.Markup;

using System.Security.Permissions;

using System.Globalization;

namespace libavewfPlay
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    [SecurityPermissionAttribute(SecurityAction.Demand, ControlAppDomain = true)]
    public partial class App : Application
    {

        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                AppDomain.CurrentDomain.UnhandledException += delegate(object sender, UnhandledExceptionEventArgs e0)
                {

                };

                base.OnStartup(e);

                // Every argument is checked, but only an exact, case-sensitive "EN" matches; for
                // example, {"clip.ewf", "EN"} switches to English, while "en" leaves the system
                // culture.
                for(int i = 0; i < e.Args.Length; i++)
                {
                    if(e.Args[i] == "EN")
                    {
                        // The chained assignment gives the startup thread's formatting culture and
                        // UI culture the same neutral "en" instance.
                        CultureInfo customCulture = System.Threading.Thread.CurrentThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
                        // The process-wide defaults make threads created later, such as the
                        // decoder thread in VideoPlayer, start with this culture as well.
                        CultureInfo.DefaultThreadCurrentUICulture = customCulture;
                        CultureInfo.DefaultThreadCurrentCulture = customCulture;

                    }
                }
                 

                // Without this, WPF elements format bound numbers and dates as en-US whatever the
                // thread culture is; it runs before any window is created so every element
                // inherits it.
                FrameworkElement.LanguageProperty.OverrideMetadata(
                typeof(FrameworkElement),
                new FrameworkPropertyMetadata(
                XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));

                // The full argument list, including any "EN", is passed on unchanged and reaches
                // the player view model.
                HiddenWindow playerWindow = new HiddenWindow(e.Args);
                playerWindow.Show();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }   
    }    
}
