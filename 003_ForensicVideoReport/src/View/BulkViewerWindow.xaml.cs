/*
 * Lets the user move through the items of BulkList by keyboard, by buttons, by pressing or
 * dragging on a horizontal strip that maps its width onto the scroll range, and by a timer that
 * advances one line per tick. Every handler reaches the list's ScrollViewer through the same fixed
 * walk down the visual tree, and BulkList_ScrollChanged mirrors each resulting offset into a thumb
 * position and a percentage label. The timer is created stopped; Space or the start button toggles
 * it, and the combo box sets its speed. Loading, closing and the title double click are passed to
 * the BulkViewerWindowModel found in DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using AlphaChiTech.VirtualizingCollection;
using Forensic_Video_Report.ViewModel;

namespace Forensic_Video_Report.View
{
    public partial class BulkViewerWindow : Window
    {
        //setting control values for click and move
        double MainGridMargin = 10;
        /// <summary>
        /// Armed by a mouse press on the strip and cleared on release or leave, so mouse moves seek
        /// only while the button is held down over the strip.
        /// </summary>
        bool MouseOver = false;
        /// <summary>
        /// Drives auto-advance; it is never started here, only toggled by ExecuteStartPauseCommand,
        /// and its interval is later replaced by the combo box selection.
        /// </summary>
        DispatcherTimer dispatcherTimer = new DispatcherTimer();

        public BulkViewerWindow()
        {
            //first initi component
            InitializeComponent();

            //event for drag and move
            ThumbDrag.DragDelta += new DragDeltaEventHandler(onDragDelta);
           
            this.Activate();
           
            //Add this to the contructor to allow the virtualization manager to marshal calls that it makes and requires to be exectued in the UI thread.
            //The easiest way to do this is to call .Invoke on the Dispatcher for the UI thread when the window is created, normally in the contructor.
            if (!VirtualizationManager.IsInitialized)
            {
                // This block runs only while the manager reports it is not initialized, so the UI
                // action and the one-second cleanup timer are bound to the dispatcher of the
                // window that set them up.
                var manager = VirtualizationManager.Instance;
                manager.UiThreadExcecuteAction = a => this.Dispatcher.Invoke(a);
                // Set up a timer to periodically call the cleanup actions
                new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Background, (s, a) => VirtualizationManager.Instance.ProcessActions(), Dispatcher).Start();

            }

            //add events
            this.KeyDown += new KeyEventHandler(Window_KeyDown);
            // The tick handler is attached now but does nothing until the timer is started.
            this.dispatcherTimer.Interval = TimeSpan.FromSeconds(1);
            dispatcherTimer.Tick += dispatcherTimer_Tick;
        }
       

        #region EVENTS     

        //Drag and move
        void onDragDelta(object sender, DragDeltaEventArgs e)
        {
            //Drag en X
            this.Left += e.HorizontalChange;
            //Drag en Y
            this.Top += e.VerticalChange;
        }

        //Key Down
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Key.Prior and Key.Next are Page Up and Page Down; like Enter, they move the list by
            // one line, not by a page.
            if (e.Key == Key.Prior)
            {
                // The same lookup is repeated in every handler: it needs the list's template to be
                // applied and to hold a ScrollViewer as child 1 at the fourth level down, so any
                // template change must keep that shape.
                var scrollViewer = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(BulkList, 0), 0), 0), 1) as ScrollViewer;
                scrollViewer.LineUp();
            }
            else if (e.Key == Key.Next)
            {
                var scrollViewer = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(BulkList, 0), 0), 0), 1) as ScrollViewer;
                scrollViewer.LineDown();
            }
            else if (e.Key == Key.Enter)
            {
                var scrollViewer = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(BulkList, 0), 0), 0), 1) as ScrollViewer;
                scrollViewer.LineDown();
            }
            else if (e.Key == Key.Space)
            {
                // Space shares the start button's toggle, so both always agree on the timer state
                // and the button label.
                ExecuteStartPauseCommand();
            }
        }

        //Window State Change
        void Window_StateChanged_1(object sender, EventArgs e)
        {
            // Maximized drops the outer margin and rounded corners and hides the footer and drag
            // thumb; restoring puts back the MainGridMargin of 10 and the 8-pixel corners.
            if (WindowState == WindowState.Maximized)
            {
                MainGrid.Margin = new Thickness(0);
                MainBorder.CornerRadius = new CornerRadius(0, 0, 0, 0);
                MainFooter.Visibility = System.Windows.Visibility.Hidden;
                ThumbDrag.Visibility = System.Windows.Visibility.Hidden;
                ScrollContainer.Margin = new Thickness(4, 0, 4, 0);
            }
            else
            {
                MainGrid.Margin = new Thickness(MainGridMargin);
                MainBorder.CornerRadius = new CornerRadius(8, 8, 8, 8);
                ThumbDrag.Visibility = System.Windows.Visibility.Visible;
                MainFooter.Visibility = System.Windows.Visibility.Visible;
                ScrollContainer.Margin = new Thickness(0);
            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var grid = (Grid)sender;
            var position = e.GetPosition(grid);
            // The press position becomes a share of the strip width; for example X = 150 on a
            // 600-wide grid gives 25, and with ExtentHeight 2000 and ViewportHeight 400 the offset
            // is 25 * 1600 / 100 = 400.
            var perc = position.X * 100 / grid.ActualWidth;
            var scrollViewer = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(BulkList, 0), 0), 0), 1) as ScrollViewer;
            scrollViewer.ScrollToVerticalOffset(perc * (scrollViewer.ExtentHeight - scrollViewer.ViewportHeight) / 100);
            MouseOver = true;

        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            MouseOver = false;
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            // Repeats the press-time seek for every move while the button is held.
            if (MouseOver)
            {

                var grid = (Grid)sender;
                var position = e.GetPosition(grid);
                var perc = position.X * 100 / grid.ActualWidth;
                var scrollViewer = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(BulkList, 0), 0), 0), 1) as ScrollViewer;
                scrollViewer.ScrollToVerticalOffset(perc * (scrollViewer.ExtentHeight - scrollViewer.ViewportHeight) / 100);
                MouseOver = true;
            }
        }

        private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MouseOver = false;
        }

        /// <summary>
        /// First and last jump to the ends of the list, while before and next move one line like
        /// the keys.
        /// </summary>
        private void btFirst_Click(object sender, RoutedEventArgs e)
        {
            var scrollViewer = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(BulkList, 0), 0), 0), 1) as ScrollViewer;
            scrollViewer.ScrollToTop();
        }

        private void btBefore_Click(object sender, RoutedEventArgs e)
        {
            var scrollViewer = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(BulkList, 0), 0), 0), 1) as ScrollViewer;
            scrollViewer.LineUp();
        }

        private void btLast_Click(object sender, RoutedEventArgs e)
        {
            var scrollViewer = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(BulkList, 0), 0), 0), 1) as ScrollViewer;
            scrollViewer.ScrollToEnd();
        }

        private void btNext_Click(object sender, RoutedEventArgs e)
        {
            var scrollViewer = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(BulkList, 0), 0), 0), 1) as ScrollViewer;
            scrollViewer.LineDown();
        }

        private void BulkList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var scrollViewer = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(BulkList, 0), 0), 0), 1) as ScrollViewer;

            // Per stays 0 when the content fits in the viewport, which also keeps the division
            // below from using a zero or negative range.
            double per = 0;
            if (scrollViewer.ExtentHeight - scrollViewer.ViewportHeight > 0)
            {

                per = scrollViewer.VerticalOffset * 100 / (scrollViewer.ExtentHeight - scrollViewer.ViewportHeight);
            }
            // Maps the percentage onto the strip width less 6; for example per 50 with ActualWidth
            // 406 puts the thumb's left margin at 200.
            double pos = per * (ScrollContainer.ActualWidth - 6) / 100;

            ScrollThumb.Margin = new Thickness(pos, 0, 0, 0);


            // The cast truncates, so 99.9 shows as 99 %; the same text goes to both the button
            // label and the thumb.
            int z = (int)per;      
            PercentButtons.Text = PercentThumb.Text = z.ToString() + " %";
        }

        // The window's loading and closing and the title bar's double click go to the view model.
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ((BulkViewerWindowModel)DataContext).WindowLoaded(sender, e);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ((BulkViewerWindowModel)DataContext).WindowClosing(sender, e);
        }

        private void ThumbBig_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ((BulkViewerWindowModel)DataContext).WindowMaximizeDoubleClick(sender, e);
        }

        private void btStart_Click(object sender, RoutedEventArgs e)
        {
            ExecuteStartPauseCommand();
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Lower indices mean slower stepping, from 1.5 s down to 0.5 s; any other index,
            // including -1 when nothing is selected, falls to 0.2 s.
            switch (ComboBoxV.SelectedIndex)
            {
                case 0:
                    this.dispatcherTimer.Interval = TimeSpan.FromSeconds(1.5);
                    break;
                case 1:
                    this.dispatcherTimer.Interval = TimeSpan.FromSeconds(1.2);
                    break;
                case 2:
                    this.dispatcherTimer.Interval = TimeSpan.FromSeconds(1.0);
                    break;
                case 3:
                    this.dispatcherTimer.Interval = TimeSpan.FromSeconds(0.5);
                    break;
                default:
                    this.dispatcherTimer.Interval = TimeSpan.FromSeconds(0.2);
                    break;
            }
        }
        #endregion

        /// <summary>
        /// 
        /// Execute Start Pause Command
        /// 
        /// </summary>
        private void ExecuteStartPauseCommand()
        {
            try
            {
                // The current IsEnabled state decides the direction, so each call flips between
                // running and stopped and sets the button text to the resource string for the next
                // action.
                if (dispatcherTimer != null)
                {
                    if (dispatcherTimer.IsEnabled)
                    {
                       dispatcherTimer.Stop();
                        btStart.Content = Properties.Resources.btStart;
                    }
                    else
                    {
                        dispatcherTimer.Start();
                        btStart.Content = Properties.Resources.bststop;
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors are shown to the user in a message box instead of leaving the key or
                // click handler.
                MessageBox.Show(string.Format("ExecuteStopCommand:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            var scrollViewer = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(BulkList, 0), 0), 0), 1) as ScrollViewer;
            // Each tick moves one line down; once the end is reached the timer keeps running and
            // the view stays put until it is stopped.
            scrollViewer.LineDown();
        }

    }
}
