using AlphaChiTech.Virtualization;
using Forensic_Video_Report.DataAccess;
using Forensic_Video_Report.Model;
using Forensic_Video_Report.Properties;
using libavewfPlay;
using MigraDocCore.Rendering;
using PdfSharpCore.Pdf;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Forensic_Video_Report.ViewModel
{
    /// <summary>
    /// View model for the bulk item window; its item list is paged from the case database only as
    /// the view asks for it.
    /// </summary>
    class BulkViewerWindowModel : WorkspaceViewModel
    {

        #region - Binding properties -


        //This part of the code handles all the binding operations that are required to run the windows and the commands.
        private clDatabase _clDatabase;
        /// <summary>
        /// Starts maximized, so the first maximize command switches the window to Normal.
        /// </summary>
        private WindowState _MainWindowState = WindowState.Maximized;
        /// <summary>
        /// The setter raises no change notification; callers must call
        /// OnPropertyChanged("MainWindowState") after setting it.
        /// </summary>
        public WindowState MainWindowState { get => _MainWindowState; set => _MainWindowState = value; }
        private string _MainWindoMaximizeBox = "\u2610";
        public string MainWindoMaximizeBox { get => _MainWindoMaximizeBox; set => _MainWindoMaximizeBox = value; }

        private VirtualizingObservableCollection<BulkItem> _BulkItemDataVirtualized;

        public VirtualizingObservableCollection<BulkItem> BulkItemDataVirtualized
        {
            get
            {
              // Built on first read, so the database is only touched once the view binds; the
              // constructor must have set _clDatabase before then.
              if(this._BulkItemDataVirtualized == null)
                { _BulkItemDataVirtualized = new VirtualizingObservableCollection<BulkItem>(new AlphaChiTech.Virtualization.Pageing.PaginationManager<BulkItem>(new BulkSource(ref _clDatabase)));
                }
              
              return this._BulkItemDataVirtualized;
            }

        }

        // This part of the code handles all the binding operations for the buttons for this window
        public ICommand MinimizeCommand { get; private set; }
        public ICommand MaximizeCommand { get; private set; }


        /// <summary>
        /// Constructor.
        /// </summary>
        public BulkViewerWindowModel(ref clDatabase _refclDatabase) : base()
        {
            _clDatabase = _refclDatabase;
            this.MinimizeCommand = new RelayCommand((param) => this.ExecuteMinimizeCommand());//Window minimize command
            this.MaximizeCommand = new RelayCommand((param) => this.ExecuteMaximizeCommand());//Window maximize command
        }

        // Standard code towards window.

        public void WindowClosing(object sender, CancelEventArgs e)
        {
        }
        public void WindowLoaded(object sender, RoutedEventArgs e)
        {
        }
        public void WindowMaximizeDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ExecuteMaximizeCommand();
        }
        public void IconDoubleClick(object sender, MouseButtonEventArgs e)
        {
            CloseCommand.Execute(null);
        }

        public void ExecuteMinimizeCommand()
        {
            MainWindowState = WindowState.Minimized;
            this.OnPropertyChanged("MainWindowState");
        }

        /// <summary>
        /// Toggles only between Normal and Maximized; when minimized neither branch runs, but both
        /// notifications are still raised.
        /// </summary>
        public void ExecuteMaximizeCommand()
        {
            // If Windows is Normal, maximize it, then change the symbol on the top right button.
            if (MainWindowState == WindowState.Normal)
            {
                MainWindowState = WindowState.Maximized;
                this.MainWindoMaximizeBox = "\u274F";
            }
            //if it maximized, then normalize it, then change the symbol on the top right button.
            else if (MainWindowState == WindowState.Maximized)
            {
                MainWindowState = WindowState.Normal;
                this.MainWindoMaximizeBox = "\u2610";
            }

            this.OnPropertyChanged("MainWindowState");
            this.OnPropertyChanged("MainWindoMaximizeBox");
        }
        public void ExecuteCloseCommand()
        {
            this.CloseCommand.Execute(null);
        }





        #endregion


    }
}
