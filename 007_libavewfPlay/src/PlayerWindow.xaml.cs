/*
 * Code-behind for the player window. A drag thumb moves the window, and a change of window state
 * switches between a framed look and a full-screen look. Closing, double-clicks on the thumb and
 * clicks on the progress bar go to the PlayerControlViewModel found in DataContext, and are
 * ignored when DataContext holds anything else.
 */
namespace libavewfPlay
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Media.Animation;

    /// <summary>
    /// Interaction logic for PlayerWindow.xaml
    /// </summary>
    public partial class PlayerWindow : Window
    {
		/// <summary>
		/// Margin around the main grid in every state except Maximized.
		/// </summary>
		double MainGridMargin = 10.0;

        public PlayerWindow()
        {
            InitializeComponent();

			// Adding each drag step's offsets to Left and Top lets the thumb act as a handle for
			// moving the window.
			ThumbDrag.DragDelta += new DragDeltaEventHandler(onDragDelta);

			// Both panels start fully transparent, so they stay in the layout but cannot be seen
			// until their opacity is raised.
			this.ForensicPanel.Opacity = 0.0;
			this.ForensicPanel2.Opacity = 0.0;
		}

		private void onDragDelta(object sender, DragDeltaEventArgs e)
		{
			this.Left = this.Left + e.HorizontalChange;
			this.Top = this.Top + e.VerticalChange;
		}

		// The view model is set as DataContext after the window is built, so these handlers look it
		// up when the event comes and hand the event on to its member of the same purpose.
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			PlayerControlViewModel viewModel = DataContext as PlayerControlViewModel;
			if (viewModel != null)
				viewModel.WindowClosing(sender, e);
		}

		private void ThumbDrag_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			PlayerControlViewModel viewModel = DataContext as PlayerControlViewModel;
			if (viewModel != null)
				viewModel.WindowMaximizeDoubleClick(sender, e);
		}

		private void PGd3D_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			PlayerControlViewModel viewModel = DataContext as PlayerControlViewModel;
			if (viewModel != null)
				viewModel.D3DProgressClicked(sender, e);
		}

		private void Window_StateChanged_1(object sender, EventArgs e)
		{
			// When maximized, the margin and rounded corners are dropped so the content fills the
			// screen, and the footer and drag thumb are hidden. Hidden keeps their layout space.
			if (this.WindowState == WindowState.Maximized)
			{
				MainGrid.Margin = new Thickness(0);
				this.MainBorder.CornerRadius = new CornerRadius(0, 0, 0, 0);
				MainFooter.Visibility = System.Windows.Visibility.Hidden;
				ThumbDrag.Visibility = System.Windows.Visibility.Hidden;
			}
			else
			{
				// Any other state, Minimized included, restores a margin of 10, corner radius 8
				// and the visible thumb and footer.
				MainGrid.Margin = new Thickness(MainGridMargin);
				this.MainBorder.CornerRadius = new CornerRadius(8, 8, 8, 8);
				ThumbDrag.Visibility = System.Windows.Visibility.Visible;
				MainFooter.Visibility = System.Windows.Visibility.Visible;
			}
		}
    }
}
