/*
 * Lets the window be moved by dragging the ThumbDrag thumb and switches its look with the window
 * state: maximized removes the grid margin and rounded corners and hides the thumb, and any other
 * state restores them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;


namespace FenreVik
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Margin restored around MainGrid whenever the window leaves the maximized state.
        /// </summary>
        private double MainGridMargin = 10;

        public MainWindow()
        {
            InitializeComponent();
            // Subscribed after InitializeComponent, because ThumbDrag exists only once the XAML
            // has loaded.
            ThumbDrag.DragDelta += new DragDeltaEventHandler(onDragDelta);
        }

        /// <summary>
        /// Moves the window by the thumb's drag offset through its Left and Top properties.
        /// </summary>
        private void onDragDelta(object sender, DragDeltaEventArgs e)
        {
            this.Left += e.HorizontalChange;
            this.Top += e.VerticalChange;

        }

        private void Window_StateChanged_1(object sender, EventArgs e)
        {
            if (WindowState == System.Windows.WindowState.Maximized)
            {
                MainGrid.Margin = new Thickness(0);
                MainBorder.CornerRadius = new CornerRadius(0, 0, 0, 0);
                MainFooter2.CornerRadius = new CornerRadius(0, 0, 0, 0);
                ThumbDrag.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                MainGrid.Margin = new Thickness(MainGridMargin);
                MainBorder.CornerRadius = new CornerRadius(8, 8, 8, 8);
                // Rounds only the bottom corners so the footer follows the lower edge of
                // MainBorder.
                MainFooter2.CornerRadius = new CornerRadius(0, 0, 8, 8);
                ThumbDrag.Visibility = System.Windows.Visibility.Visible;
            }

            VideoImage.Stretch = System.Windows.Media.Stretch.Uniform; 

        }


    }
}
