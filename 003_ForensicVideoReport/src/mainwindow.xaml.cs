/*
 * Code-behind for a borderless WPF main window that handles its own chrome: a thumb element drags
 * the window, list selections scroll into view, and a one-shot timer tick fits the window to the
 * screen it is on. MainZoom computes a scale factor and a target size from the screen bounds
 * against a 1600x880 design size; the tick handler applies them to the window and the Scaler
 * transform, then stops the timer. State changes switch margins, corner radii and the drag thumb
 * between maximized and restored looks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Threading;
using Forensic_Video_Report.ViewModel;
using System.Windows.Media.Effects;
using Forensic_Video_Report.Model;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.Rendering;
using System.ServiceModel;

namespace Forensic_Video_Report
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        private Dispatcher _dispatcher;
        private WindowState WindowStateSaver;

        /// <summary>
        /// Outer margin of MainGrid in the restored state, in device-independent units.
        /// </summary>
        double MainGridMargin = 10;
        double _MainWidth = 1600;
        double _MainHeight = 880;
        /// <summary>
        /// Design size of the layout; MainZoom measures the screen against these values.
        /// </summary>
        double AppWidth = 1600;
        double AppHeight = 880;
        double _ScaleFactor = 1;

        System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();

        public MainWindow()
        {
            InitializeComponent();
            
            this._dispatcher = Dispatcher.CurrentDispatcher;

            this.ThumbDrag.DragDelta += new DragDeltaEventHandler(onDragDelta);
        }

        /// <summary>
        /// Moves the window by the thumb's drag offset, since the window has no system title bar to
        /// drag.
        /// </summary>
        private void onDragDelta(object sender, DragDeltaEventArgs e)
        {
            this.Left += e.HorizontalChange;
            this.Top += e.VerticalChange;
        }

        /// <summary>
        /// Clearing the selection leaves AddedItems empty, so indexing it throws; the empty catch
        /// swallows that case.
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ListBox listbox = (ListBox)sender;
                listbox.ScrollIntoView(e.AddedItems[0]);
            }
            catch { }
        }
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ListView listbox = (ListView)sender;
                listbox.ScrollIntoView(e.AddedItems[0]);
            }
            catch { }
        }



        private void DisplaySettingsChangedEventHandler(object sender, EventArgs e)
        {
           
        }

        /// <summary>
        /// Applies the size and uniform scale from MainZoom, then stops the timer and detaches this
        /// handler so it runs only once.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            MainZoom();
            this.Width = _MainWidth;
            this.Height = _MainHeight;
            Scaler.ScaleX = _ScaleFactor;
            Scaler.ScaleY = _ScaleFactor;
            this.UpdateLayout();
            dispatcherTimer.Stop();
            dispatcherTimer.Tick -= dispatcherTimer_Tick;
        }

        /// <summary>
        /// In portrait, screen width and height are swapped against the design size. The smaller
        /// ratio below 1 becomes the factor, else 1. Example: a 1366x768 screen gives 1366/1600 =
        /// 0.854 and 768/880 = 0.873, so the factor is 0.854 and the size 1366x751. A 1080x1920
        /// portrait screen gives 1.2 and 1.227, so the factor is 1 and the size 880x1600.
        /// </summary>
        private void MainZoom()
        {
            Application.Current.MainWindow.Activate();
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(Application.Current.MainWindow).Handle);

            double ScaleWidth;
            double ScaleHeight;
            if (screen.Bounds.Width > screen.Bounds.Height)
            {
                ScaleWidth = (double)screen.Bounds.Width / AppWidth;
                ScaleHeight = (double)screen.Bounds.Height / AppHeight;
            }
            else
            {
                ScaleWidth = (double)screen.Bounds.Height / AppWidth;
                ScaleHeight = (double)screen.Bounds.Width / AppHeight;
            }



            if (ScaleHeight < ScaleWidth && ScaleHeight < 1) _ScaleFactor = ScaleHeight;
            else if (ScaleWidth < ScaleHeight && ScaleWidth < 1) _ScaleFactor = ScaleWidth;
            else _ScaleFactor = 1;

            if (_ScaleFactor >= 1)
            {
                _MainWidth = AppWidth;
                _MainHeight = AppHeight;
                if (screen.Bounds.Width > screen.Bounds.Height)
                {
                    _MainWidth = AppWidth;
                    _MainHeight = AppHeight;
                }
                else
                {
                    _MainWidth = AppHeight;
                    _MainHeight = AppWidth;
                }
            }
            else
            {
                _MainWidth = AppWidth * _ScaleFactor;
                _MainHeight = AppHeight * _ScaleFactor;
                if (screen.Bounds.Width > screen.Bounds.Height)
                {
                    _MainWidth = AppWidth * _ScaleFactor;
                    _MainHeight = AppHeight * _ScaleFactor;
                }
                else
                {
                    _MainWidth = AppHeight * _ScaleFactor;
                    _MainHeight = AppWidth * _ScaleFactor;
                }
            }

        }


        /// <summary>
        /// Last factor computed by MainZoom; 1 until it has run.
        /// </summary>
        public double ScaleFactor
        {
            get { return _ScaleFactor; }
        }

        /// <summary>
        /// When maximized, a negative margin and square corners fill the screen edge and the drag
        /// thumb is hidden; restoring brings back the margin, 8-unit rounded corners and the thumb.
        /// </summary>
        private void Window_StateChanged_1(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Maximized)
            {
                this.MainGrid.Margin = new Thickness(-5);
                this.SpinWaitGrid.Margin = new Thickness(-5);
                this.MainFooter.CornerRadius = new CornerRadius(0,0,0,0);
                this.MainHeader.CornerRadius = new CornerRadius(0, 0, 0, 0);
                this.ThumbDrag.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                this.MainGrid.Margin = new Thickness(MainGridMargin);
                this.SpinWaitGrid.Margin = new Thickness(0);
                this.MainFooter.CornerRadius = new CornerRadius(0, 0, 8, 8);
                this.MainHeader.CornerRadius = new CornerRadius(8, 8, 0, 0);
                this.ThumbDrag.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Runs on every visibility change, both showing and hiding, and gives the box focus with
        /// its whole text selected.
        /// </summary>
        private void EVDTXT_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

            TextBox tb = sender as TextBox;
            tb.Focus();
            tb.SelectAll();
        }
        private void EVDTXT_IsVisibleChangedT(object sender, DependencyPropertyChangedEventArgs e)
        {

            TextBox tb = sender as TextBox;
            tb.Focus();
            tb.SelectAll();
        }

 

    }
}
