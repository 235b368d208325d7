using System;
using System.IO;
using System.Security.Permissions;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;
using System.Windows.Markup;

namespace Forensic_Video_Report
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.ControlAppDomain)]
    public partial class App : System.Windows.Application
    {
        bool SingleStarter = true;
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                Directory.SetCurrentDirectory(System.Windows.Forms.Application.StartupPath);
                AppDomain.CurrentDomain.UnhandledException += delegate (object sender, UnhandledExceptionEventArgs e2) { };
                base.OnStartup(e);
                // Any argument equal to "EN" switches every thread's culture and UI culture to
                // English; it must run before the language override below and before any window is
                // created.
                for (int i = 0; i < e.Args.Length; i++)
                    if (e.Args[i] == "EN")
                        Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en");
                // Makes WPF bindings format with the chosen culture; this override may be
                // registered only once per process, so it must stay in startup.
                FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));
                // When another copy already runs, this launch forwards its arguments and exits
                // instead of opening a window.
                if (SingleStarter && !Forensic_Video_Report.Model.SingleInstance.Start())
                {
                    StringBuilder NewItem = new StringBuilder();
                    // The first line marks the message as a new item request; each argument
                    // follows on its own line.
                    NewItem.AppendLine("NEWITEM");
                    for (int i = 0; i < e.Args.Length; i++)
                        NewItem.AppendLine(e.Args[i].ToString());
                    Forensic_Video_Report.Model.SingleInstance.SendPipeRequestELVEMEX(NewItem.ToString());
                    this.Shutdown();
                }

                else
                {
                    MainWindow window = new MainWindow();
                    var viewModel = new ViewModel.MainWindowViewModel(e.Args);

                    EventHandler handler = null;
                    // Set once the close questions were answered through CloseCommand, so the
                    // window's Closing does not ask them again.
                    bool closeAnswered = false;
                    
                    // The handler detaches itself before closing so a repeated close request
                    // cannot close the window twice or stop the instance server again.
                    handler = delegate
                    {

                        if (!viewModel.CloseHandlerHandeled)
                        {
                            viewModel.RequestClose -= handler;
                            closeAnswered = true;
                            window.Close();
                            // Releases the single instance hold only when this copy took it at
                            // startup.
                            if (SingleStarter)
                                Forensic_Video_Report.Model.SingleInstance.Stop();
                        }
                    };
                    viewModel.RequestClose += handler;

                    // The window's own events go to the view model. WindowLoaded shows the window in
                    // the taskbar, hooks WndProc (WM_COPYDATA, WM_GETMINMAXINFO) and starts the work
                    // given on the command line.
                    window.Loaded += viewModel.WindowLoaded;
                    // A close that does not come through CloseCommand (Alt+F4, taskbar, system
                    // menu) asks the same questions through MainWindowClosing and stays open when
                    // the user says so; every close then releases the pipe hosts, the player and the
                    // case's temporary files.
                    window.Closing += delegate (object s, System.ComponentModel.CancelEventArgs ce)
                    {
                        if (!closeAnswered)
                        {
                            viewModel.MainWindowClosing.Execute(null);
                            if (viewModel.CloseHandlerHandeled)
                            {
                                ce.Cancel = true;
                                return;
                            }
                            viewModel.RequestClose -= handler;
                            if (SingleStarter)
                                Forensic_Video_Report.Model.SingleInstance.Stop();
                        }
                        viewModel.WindowClosing(s, ce);
                    };
                    window.Drop += viewModel.DragFile;
                    window.DragEnter += viewModel.DragEnter;
                    window.VideoItemsListView.MouseDoubleClick += viewModel.ListVideoDoubleClick;
                    window.ThumbDrag.MouseDoubleClick += viewModel.WindowMaximizeDoubleClick;

                    window.ShowInTaskbar = false;
                    window.DataContext = viewModel;
                    window.Show();
                }
            }
            catch (Exception er)
            {
                System.Windows.MessageBox.Show(er.Message);
            }
        }
    }
}
