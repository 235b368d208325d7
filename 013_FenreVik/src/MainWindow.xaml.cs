/*
 * Code-behind for the borderless main window. It moves the window by a drag thumb, adjusts margins
 * and corners when maximized, toggles image stretch between fit and native size, links two sliders
 * and restores filter defaults. The crop rectangle rc is shared state. A mouse drag over
 * BackPlane, the CroppingAdorner or a resize of VideoImage sets it. RefreshCropImage pushes it
 * with VideoImage's displayed size into the view model. Checking cropbox attaches the adorner,
 * unchecking removes it, and several mouse handlers uncheck it after running a view-model command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using DAP.Adorners;
using FenreVik.ViewModel;

namespace FenreVik
{
	/// <summary>
	///     Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow
	{
		#region cropping stuff

		/// <summary>
		/// Adorner attached to _felCur; AddCropToElement replaces it and unchecking cropbox removes
		/// it.
		/// </summary>
		private CroppingAdorner _clp;

		private FrameworkElement _felCur;

	    /// <summary>
	    /// Current crop rectangle; a width of 0 means unset, which makes checking or resizing fall
	    /// back to a centred default.
	    /// </summary>
	    private Rect rc;

	    #endregion

		public MainWindow()
		{
			InitializeComponent();
			// Dragging ThumbDrag shifts the window by the drag delta.
			ThumbDrag.DragDelta += onDragDelta;
			CropSelection.Visibility = Visibility.Collapsed;
		}

        /// <summary>
        /// Margin put back around MainGrid when the window leaves the maximized state.
        /// </summary>
        private double MainGridMargin = 10;
        private Point AnchorPoint = new Point();
        
		private void onDragDelta(object sender, DragDeltaEventArgs e)
		{
			Left += e.HorizontalChange;
			Top += e.VerticalChange;
		}

		private void Window_StateChanged_1(object sender, EventArgs e)
		{
			if (WindowState == WindowState.Maximized)
			{
				MainGrid.Margin = new Thickness(0);
				MainBorder.CornerRadius = new CornerRadius(0, 0, 0, 0);
				MainFooter2.CornerRadius = new CornerRadius(0, 0, 0, 0);
                ThumbDrag.Visibility = Visibility.Collapsed;
			}
			else
			{
                MainGrid.Margin = new Thickness(MainGridMargin);
				MainBorder.CornerRadius = new CornerRadius(8, 8, 8, 8);
				MainFooter2.CornerRadius = new CornerRadius(0, 0, 8, 8);
                ThumbDrag.Visibility = Visibility.Visible;
			}

			// Each state change resets the preview to Uniform so it fits the new size.
			VideoImage.Stretch = System.Windows.Media.Stretch.Uniform;
		}
		

		private void Stretch_Preview_Click(object sender, RoutedEventArgs e)
		{
			TogglePreviewSizeVideoImage();
		}

		private void ChangeSize_Click(object sender, RoutedEventArgs e)
		{
			TogglePreviewSizeVideoImage();
		}

		/// <summary>
		/// From None it always returns to Uniform. From Uniform it goes to None only when the
		/// control is larger than the source in both dimensions. For example, a 640x480 source in
		/// an 800x600 control is shown at 640x480, while a 600x600 control keeps Uniform.
		/// </summary>
		private void TogglePreviewSizeVideoImage()
		{
			if (VideoImage.Source != null && VideoImage.Stretch == System.Windows.Media.Stretch.None)
			{
				VideoImage.Stretch = System.Windows.Media.Stretch.Uniform;
			}
			else if (VideoImage.Source != null && VideoImage.ActualWidth > VideoImage.Source.Width
		 && VideoImage.ActualHeight > VideoImage.Source.Height)
			{
				VideoImage.Stretch = System.Windows.Media.Stretch.None;
			}
		}

		/// <summary>
		///     Show Superpresenter Tab
		/// </summary>
		private void SuperresBt_Click(object sender, RoutedEventArgs e)
		{
		    // Opening the second tab unlinks the sliders and clears their toggle.
		    LinkSlider = false;
		    LinkSliderToggleBt.IsChecked = false;
            MainTab.SelectedIndex = 1;
		}

	    /// <summary>
	    ///     Show Preview Tab
	    /// </summary>
	    private void Back_to_Preview_Click(object sender, RoutedEventArgs e)
		{
			MainTab.SelectedIndex = 0;
		}

		private void VideoImage_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ClickCount == 2)
			{
				((MainWindowViewModel)(Application.Current.MainWindow.DataContext)).FullSizeCommand.Execute(sender);

                // Cropping is switched off after the full-size view is requested.
                cropbox.IsChecked = false;
			}
		}

		#region VideoImages.MouseRightButtonDown

		/// <summary>
		/// Same stretch toggle as TogglePreviewSizeVideoImage, applied to LRImage.
		/// </summary>
		private void LRImagePreview_Click(object sender, RoutedEventArgs e)
		{
			if (LRImage.Source != null && LRImage.Stretch == System.Windows.Media.Stretch.None)
			{
				LRImage.Stretch = System.Windows.Media.Stretch.Uniform;
			}
			else if (LRImage.Source != null && LRImage.ActualWidth > LRImage.Source.Width
			 && LRImage.ActualHeight > LRImage.Source.Height)
			{
				LRImage.Stretch = System.Windows.Media.Stretch.None;
			}
		}

		private void SRImagePreview_Click(object sender, RoutedEventArgs e)
		{
			if (SRImage.Source != null && SRImage.Stretch == System.Windows.Media.Stretch.None)
			{
				SRImage.Stretch = System.Windows.Media.Stretch.Uniform;
			}
			else if (SRImage.Source != null && SRImage.ActualWidth > SRImage.Source.Width
			 && SRImage.ActualHeight > SRImage.Source.Height)
			{
				SRImage.Stretch = System.Windows.Media.Stretch.None;
			}
		}
	    private bool LinkSlider;

	    private void LinkSlider_Click(object sender, RoutedEventArgs e)
	    {
			// Linking is allowed only when both sliders share a maximum. Turning it on copies the
			// HR value to LR so both start aligned. Otherwise linking is forced off and the toggle
			// is unchecked.
			if (LRSlider.Maximum == HRSlider.Maximum)
			{
				if (LinkSlider)
				{
					LinkSlider = false;
					LinkSliderToggleBt.IsChecked = false;
				}
				else
				{
					LinkSlider = true;

					LRSlider.Value = HRSlider.Value;
				}
			}
			else
			{
				LinkSlider = false;
				LinkSliderToggleBt.IsChecked = false;
			}

		}

	    #endregion
		
		#region Reset Filter
		/// <summary>
		/// Restores the default filter parameters and clears both deinterlace options.
		/// </summary>
		private void ResetDefBt_Click(object sender, RoutedEventArgs e)
		{
			Iteration.Value = 100.0;
			Scale.Value = 2.0;
			Temporal.Value = 2.0;
			Kernelsize.Value = 7.0;
			BlurKernelsize.Value = 5;
			Lambda.Value = 0.03;
			Alpha.Value = 0.7;
			Tau.Value = 1.3;
			FrameLength.Value = 20.0;
			DeInterlaceBoxReverse.IsChecked = false;
			DeInterlaceBox.IsChecked = false;
		}

		#endregion

		#region cropping helper methods

		/// <summary>
		///     refresh crop image on current visual element
		///     need to be called after this.Rc changes
		/// </summary>
		private void RefreshCropImage()
		{
			// Does nothing until an adorner exists. The adorner's rectangle becomes rc, and the
			// view model receives it with VideoImage's displayed size so the crop can be related
			// to that size.
			if (_clp != null)
			{
				rc = _clp.ClippingRectangle;

				((MainWindowViewModel)(Application.Current.MainWindow.DataContext)).FullSizeRectangle =
					new Rect(0, 0, VideoImage.ActualWidth, VideoImage.ActualHeight);

				((MainWindowViewModel)(Application.Current.MainWindow.DataContext)).CropRectangle = rc;
			}
		}

		private void CropChanged(object sender, RoutedEventArgs rea)
		{
			RefreshCropImage();
		}

		private void RemoveCropFromCur()
		{
			// Requires _felCur to be set, since the layer is looked up from it.
			var layer = AdornerLayer.GetAdornerLayer(_felCur);
			layer.Remove(_clp);
		}

		private void AddCropToElement(FrameworkElement fel)
		{
			// remove old added crop first
			if (_felCur != null)
			{
				// Only one adorner is kept: the previous one is removed first.
				RemoveCropFromCur();
			}

			var layer = AdornerLayer.GetAdornerLayer(fel);

			// The adorner starts from the current rc, so rc must already be valid here.
			_clp = new CroppingAdorner(fel, rc);

			layer.Add(_clp);

			_clp.CropChanged += CropChanged;
			_clp.RightMousePressed += Adorner_MouseRightButtonDown;
			_clp.LeftMouseDoublePressed += Adorner_LeftMouseDoublePressed;
			_clp.RightMouseDoublePressed += Adorner_RightMouseDoublePressed;
			_felCur = fel;
		}

		#endregion

		#region crophandling

		private void cropbox_Checked(object sender, RoutedEventArgs e)
		{
			// Falls back to a centred 60% rectangle when rc is unset or extends past the image.
			// For an 800x600 image this gives (160,120,480,360).
			if (rc.Width == 0 || rc.Width + rc.X > VideoImage.ActualWidth
				|| rc.Height + rc.Y > VideoImage.ActualHeight)
			{
				// FS-Bilder sind kleiner als Vorschau eingestellt!!
				rc = new Rect(VideoImage.ActualWidth * 0.2, VideoImage.ActualHeight * 0.2,
					VideoImage.ActualWidth * 0.6, VideoImage.ActualHeight * 0.6);
			}

			AddCropToElement(VideoImage);
			// Pushes the new rectangle to the view model immediately instead of waiting for a crop
			// change.
			RefreshCropImage();
			CropSelection.Visibility = Visibility.Visible;
		}

		private void cropbox_Unchecked(object sender, RoutedEventArgs e)
		{
			var layer = AdornerLayer.GetAdornerLayer(_felCur);

			layer.Remove(_clp);
			CropSelection.Visibility = Visibility.Collapsed;
		}

		#endregion

		#region VideoImageSizeChanged

		private void VideoImage_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (cropbox.IsChecked == true)
			{
				// The adorner is removed before rc is rescaled and re-added afterwards, so it
				// picks up the scaled rectangle.
				var layer = AdornerLayer.GetAdornerLayer(_felCur);

				layer.Remove(_clp);
			}
            
			if (rc.Width == 0)
			{
				rc = new Rect(VideoImage.ActualWidth * 0.2, VideoImage.ActualHeight * 0.2,
					VideoImage.ActualWidth * 0.6, VideoImage.ActualHeight * 0.6);
			}
			// calc relative scale
			Size dtsOld = e.PreviousSize;
			Size dtsNew = e.NewSize;

			double rw = 0;

			// Both axes are scaled by the width ratio only. For a width going from 400 to 800, rw
			// is 2, and (10,20,100,50) becomes (20,40,200,100), keeping the rectangle's shape.
			rw = dtsNew.Width / dtsOld.Width;

			//scale crop rectangle

			rc = new Rect(rc.X * rw, rc.Y * rw,
				rc.Width * rw, rc.Height * rw);

			// add adorner if checkbox checked
			if (cropbox.IsChecked == true)
			{
				AddCropToElement(VideoImage);
				RefreshCropImage();
			}
		}
		#endregion

		private void ShowFullSize()
		{
		}

		#region handleMouseMessageEvents

		private void Adorner_MouseRightButtonDown(object sender, EventArgs e)
		{
			cropbox.IsChecked = false;
		}

		private void CropSelection_Click(object sender, RoutedEventArgs e)
		{
			cropbox.IsChecked = false;
		}

		private void CropFullsize_Click(object sender, RoutedEventArgs e)
		{
			cropbox.IsChecked = false;
		}

		private void Adorner_LeftMouseDoublePressed(object sender, EventArgs e)
		{
			((MainWindowViewModel)(Application.Current.MainWindow.DataContext)).CropCommand.Execute(sender);
			cropbox.IsChecked = false;
		}

		//if the Adorner is double clicked
		private void Adorner_RightMouseDoublePressed(object sender, EventArgs e)
		{
			((MainWindowViewModel)(Application.Current.MainWindow.DataContext)).FullSizeCommand.Execute(sender);
			cropbox.IsChecked = false;
		}

		#endregion

		private void ResetRect()
		{
			// Ending a drag hides the rubber band and checks cropbox so the adorner can take over
			// from the dragged rc.
			if (_isDragging)
			{
				Rectangle.Visibility = Visibility.Hidden;
				cropbox.IsChecked = true;
			}
			_isDragging = false;
		}

		private bool _isDragging;

		#region DragCrop

		private void LayoutRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// The anchor is the corner where the press happened, in BackPlane coordinates.
			AnchorPoint.X = e.GetPosition(BackPlane).X;
			AnchorPoint.Y = e.GetPosition(BackPlane).Y;
			_isDragging = true;
		}

		private void LayoutRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			ResetRect();
		}

		private void LayoutRoot_MouseLeave(object sender, MouseEventArgs e)
		{
		}

		private void LayoutRoot_MouseMove(object sender, MouseEventArgs e)
		{
			if (_isDragging)
			{
				double x = e.GetPosition(BackPlane).X;
				double y = e.GetPosition(BackPlane).Y;

				// Min and Abs normalise the rectangle so dragging left or up works. With anchor
				// (100,100) and the mouse at (40,70), the rectangle is at left 40, top 70 with
				// size 60x30.
				Rectangle.SetValue(Canvas.LeftProperty, Math.Min(x, AnchorPoint.X));
				Rectangle.SetValue(Canvas.TopProperty, Math.Min(y, AnchorPoint.Y));
				Rectangle.Width = Math.Abs(x - AnchorPoint.X);
				Rectangle.Height = Math.Abs(y - AnchorPoint.Y);

				if (Rectangle.Visibility != Visibility.Visible)
				{
					Rectangle.Visibility = Visibility.Visible;
				}

				// Takes ActualWidth and ActualHeight, which WPF updates on layout rather than from
				// the Width and Height just assigned.
				rc = new Rect(Math.Min(x, AnchorPoint.X), Math.Min(y, AnchorPoint.Y),
					Rectangle.ActualWidth, Rectangle.ActualHeight);
			}
		}

		#endregion

        #region Link Slider

		/// <summary>
		/// Each linked slider copies its value to the other. The second assignment matches the
		/// current value, so it raises no further change and does not loop.
		/// </summary>
		private void LRSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (LinkSlider)
				HRSlider.Value = LRSlider.Value;
		}

		private void HRSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (LinkSlider)
				LRSlider.Value = HRSlider.Value;
		}

		#endregion
    }
}
