/*
 * Shows the frame viewer in a fixed-size window that moves when its drag thumb is dragged. The
 * constructor records the caller's frame aspect ratio, then sizes the window to 580 by 420.
 * Maximizing hides the margin, rounded corners, footer and thumb, and restoring brings them back.
 * Load, closing and double-click events go to the FrameViewerViewModel in DataContext, which must
 * be set before the window loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Forensic_Video_Report.ViewModel;

namespace Forensic_Video_Report.View
{
    /// <summary>
    /// Interaction logic for FrameWindow.xaml
    /// </summary>
    public partial class FrameWindow : Window
    {
        /// <summary>
        /// Margin put back around the main grid whenever the window leaves the maximized state.
        /// </summary>
        private double MainGridMargin = 10.0d;
        private float _AspectRatio;
        private float _aspectratio = 1f;
        private int _width = 1;
        private int _heigth = 1;

        public FrameWindow(int width, int heigth)
        {
            this.InitializeComponent();

            this.ThumbDrag.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(this.onDragDelta);
                      
            this.ForensicFramePanel.Opacity = 0;

            // Float division, so 1920 by 1080 gives about 1.78, and a zero height gives infinity
            // or NaN instead of throwing.
            this._aspectratio = (float)width / (float)heigth;

            // The requested size is replaced by a fixed 580 by 420, which also becomes the minimum
            // size, so the window can't shrink below its starting size.
            this._width = 580;  // 580
            this._heigth = 420; // 420

            this.Width  = (double)this._width;
            this.Height = (double)this._heigth;

            this.MinWidth = (double)this._width;
            this.MinHeight = (double)this._heigth;
        
            Activate();
        }

       
        private void onDragDelta(object sender, DragDeltaEventArgs e)
        {
            // Adds the thumb's movement to the window position, so the window follows the drag
            // one-to-one.
            this.Left += e.HorizontalChange;
            this.Top += e.VerticalChange;
        }

        private void Window_StateChanged_1(object sender, EventArgs e)
        {
            if (base.WindowState == System.Windows.WindowState.Maximized)
            {
                this.MainGrid.Margin = new Thickness(0.0);
                this.MainBorder.CornerRadius = new CornerRadius(0.0, 0.0, 0.0, 0.0);
                this.MainFooter.Visibility = System.Windows.Visibility.Hidden;
                ThumbDrag.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                this.MainGrid.Margin = new Thickness(this.MainGridMargin);
                this.MainBorder.CornerRadius = new CornerRadius(8.0, 8.0, 8.0, 8.0);
                ThumbDrag.Visibility = System.Windows.Visibility.Visible;
                this.MainFooter.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // With the constructor's 580 by 420 this is about 1.38.
            this._AspectRatio = (float)this.Width / (float)this.Height;
            ((FrameViewerViewModel)this.DataContext).WindowLoaded(sender, e);
        }

        // The window's closing and the title bar's double click go to the view model.
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ((FrameViewerViewModel)this.DataContext).WindowClosing(sender, e);
        }

        private void ThumbDrag_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ((FrameViewerViewModel)this.DataContext).WindowMaximizeDoubleClick(sender, e);
        }
    }
}
