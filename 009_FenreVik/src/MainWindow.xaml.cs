/*
 * Code-behind for a window that shows an image in VideoImage and offers rotation, brightness,
 * contrast and gamma presets, a crop selection and a two-thumb range bar. The crop rectangle rc is
 * the shared state. A left-button drag on BackPlane sets it, a resize of VideoImage rescales it,
 * and it seeds each new CroppingAdorner, whose edits flow back into rc. Every handler reads the
 * view model from Application.Current.MainWindow.DataContext and pushes to it the crop and
 * full-size rectangles, or the range ends as integer percentages of CanvasOut's width. Checking
 * cropbox attaches the adorner and unchecking removes it, so many actions dismiss cropping just by
 * setting cropbox.IsChecked to false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using MFS = System.IO;
using System.Windows.Controls.Primitives;
using DAP.Adorners;
using PluginDescriptionModule;


namespace FenreVik
{
	public partial class MainWindow : Window
	{

		//Ausschnitt-Thumbnail
		double MainGridMargin = 10;
		/// <summary>
		/// Point in BackPlane coordinates where the current left-button drag began; it stays fixed
		/// as the opposite corner while the mouse moves.
		/// </summary>
		Point AnchorPoint = new Point();
		/// <summary>
		/// Set on left button down and cleared by ResetRect; only while it is true does mouse
		/// movement resize the rubber band.
		/// </summary>
		bool _isDragging;
		/// <summary>
		/// Crop rectangle in element coordinates; it is empty (Width 0) until first set.
		/// </summary>
		Rect rc;
		/// <summary>
		/// Adorner currently created for cropping; it is null until cropbox is first checked.
		/// </summary>
		CroppingAdorner _clp;
		/// <summary>
		/// Element that _clp was attached to, used to find the adorner layer when removing it.
		/// </summary>
		FrameworkElement _felCur;


		public MainWindow()
		{
			this.InitializeComponent();
			// Dragging ThumbDrag moves the whole window by the thumb's drag deltas.
			this.ThumbDrag.DragDelta += this.onDragDelta;

			// The crop selection controls stay hidden until cropbox is checked.
			this.CropSelection.Visibility = Visibility.Collapsed;

		}


		private void onDragDelta(object sender, DragDeltaEventArgs e)
		{
			this.Left += e.HorizontalChange;
			this.Top += e.VerticalChange;
		}


		private void Window_StateChanged_1(object sender, EventArgs e)
		{
			#region Maximize/Restore  Window Height Corrections
			// When maximized, the margin and rounded corners go and the drag thumb is hidden;
			// restoring brings all three back.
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
			#endregion
			#region Maximize/Restore Image correct Stretching

			// Every state change resets Stretch to Uniform, undoing a Stretch.None set by
			// ChangeSize_Click.
			VideoImage.Stretch = Stretch.Uniform;

			#endregion
		}


		/// <summary>
		/// Each rotation preset first runs FullSizeCommand and unchecks cropbox, then sets
		/// RotationSlider; the five handlers use -180, -90, 0, 90 and 180.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			ViewModel.MainWindowViewModel vm = (ViewModel.MainWindowViewModel)Application.Current.MainWindow.DataContext;
			vm.FullSizeCommand.Execute(sender);
			cropbox.IsChecked = false;

			RotationSlider.Value = -180;
		}
		private void Button_Click_1(object sender, RoutedEventArgs e)
		{
			ViewModel.MainWindowViewModel vm = (ViewModel.MainWindowViewModel)Application.Current.MainWindow.DataContext;
			vm.FullSizeCommand.Execute(sender);
			cropbox.IsChecked = false;

			RotationSlider.Value = -90;
		}
		private void Button_Click_2(object sender, RoutedEventArgs e)
		{
			ViewModel.MainWindowViewModel vm = (ViewModel.MainWindowViewModel)Application.Current.MainWindow.DataContext;
			vm.FullSizeCommand.Execute(sender);
			cropbox.IsChecked = false;

			RotationSlider.Value = 0;
		}
		private void Button_Click_3(object sender, RoutedEventArgs e)
		{
			ViewModel.MainWindowViewModel vm = (ViewModel.MainWindowViewModel)Application.Current.MainWindow.DataContext;
			vm.FullSizeCommand.Execute(sender);
			cropbox.IsChecked = false;

			RotationSlider.Value = 90;
		}
		private void Button_Click_4(object sender, RoutedEventArgs e)
		{
			ViewModel.MainWindowViewModel vm = (ViewModel.MainWindowViewModel)Application.Current.MainWindow.DataContext;
			vm.FullSizeCommand.Execute(sender);
			cropbox.IsChecked = false;

			RotationSlider.Value = 180;
		}

		/// <summary>
		/// Brightness presets run from -100 to 100 in steps of 50.
		/// </summary>
		private void Button_Click_5(object sender, RoutedEventArgs e)
		{
			BrightnessSlider.Value = -100;
		}
		private void Button_Click_6(object sender, RoutedEventArgs e)
		{
			BrightnessSlider.Value = -50;
		}
		private void Button_Click_7(object sender, RoutedEventArgs e)
		{
			BrightnessSlider.Value = 0;
		}
		private void Button_Click_8(object sender, RoutedEventArgs e)
		{
			BrightnessSlider.Value = 50;
		}
		private void Button_Click_9(object sender, RoutedEventArgs e)
		{
			BrightnessSlider.Value = 100;
		}

		/// <summary>
		/// Contrast presets use the same five values as brightness.
		/// </summary>
		private void Button_Click_10(object sender, RoutedEventArgs e)
		{
			ContrastSlider.Value = -100;
		}
		private void Button_Click_11(object sender, RoutedEventArgs e)
		{
			ContrastSlider.Value = -50;
		}
		private void Button_Click_12(object sender, RoutedEventArgs e)
		{
			ContrastSlider.Value = 0;
		}
		private void Button_Click_13(object sender, RoutedEventArgs e)
		{
			ContrastSlider.Value = 50;
		}
		private void Button_Click_14(object sender, RoutedEventArgs e)
		{
			ContrastSlider.Value = 100;
		}
		/// <summary>
		/// Gamma presets 0 to 3; the handler named 18 sets 2 and the one named 17 sets 3.
		/// </summary>
		private void Button_Click_15(object sender, RoutedEventArgs e)
		{
			GammaSlider.Value = 0;
		}
		private void Button_Click_16(object sender, RoutedEventArgs e)
		{
			GammaSlider.Value = 1;
		}
		private void Button_Click_18(object sender, RoutedEventArgs e)
		{
			GammaSlider.Value = 2;
		}
		private void Button_Click_17(object sender, RoutedEventArgs e)
		{
			GammaSlider.Value = 3;
		}

		private void VideoImage_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Only a double right-click returns to full size; single clicks are ignored.
			if (e.ClickCount == 2)
			{
				ViewModel.MainWindowViewModel vm = (ViewModel.MainWindowViewModel)Application.Current.MainWindow.DataContext;
				vm.FullSizeCommand.Execute(sender);
				cropbox.IsChecked = false;
			}
		}

		#region Cropping
		/// <summary>
		/// Copies the adorner's current rectangle into rc and sends it together with VideoImage's
		/// rendered size, so the view model can relate the crop to the displayed image; it does
		/// nothing before the first adorner exists.
		/// </summary>
		private void RefreshCropImage()
		{

			if (_clp != null)
			{
				rc = _clp.ClippingRectangle;

				ViewModel.MainWindowViewModel vm = (ViewModel.MainWindowViewModel)Application.Current.MainWindow.DataContext;
				vm.FullSizeRectangle = new Rect(0, 0, VideoImage.ActualWidth, VideoImage.ActualHeight);
				vm.CropRectangle = rc;
			}
		}

		private void CropChanged(object sender, RoutedEventArgs rea)
		{
			RefreshCropImage();
		}

		/// <summary>
		/// Expects _felCur to be set and to have an adorner layer.
		/// </summary>
		private void RemoveCropFromCur()
		{
			AdornerLayer al = AdornerLayer.GetAdornerLayer(_felCur);
			al.Remove(_clp);
		}
		private void AddCropToElement(FrameworkElement fel)
		{
			// The previous adorner is removed first so only one is ever attached; the new one
			// starts from rc.
			if (_felCur != null) RemoveCropFromCur();
			AdornerLayer al = AdornerLayer.GetAdornerLayer(fel);
			_clp = new CroppingAdorner(fel, rc);
			al.Add(_clp);
			_clp.CropChanged += new RoutedEventHandler(CropChanged);
			_clp.RightMousePressed += new EventHandler(Adorner_MouseRightButtonDown);

			_clp.LeftMouseDoublePressed += new EventHandler(Adorner_LeftMouseDoublePressed);
			_clp.RightMouseDoublePressed += new EventHandler(Adorner_RightMouseDoublePressed);
			_felCur = fel;
		}

		private void cropbox_Checked(object sender, RoutedEventArgs e)
		{
			// An empty rc, or one reaching past the image, is replaced by a centred box of 60%
			// size; for a 500×300 image that is (100, 60, 300, 180).
			if (rc.Width == 0 || rc.Width + rc.X > VideoImage.ActualWidth || rc.Height + rc.Y > VideoImage.ActualHeight)
			{
				rc = new Rect(VideoImage.ActualWidth * 0.2, VideoImage.ActualHeight * 0.2, VideoImage.ActualWidth * 0.6, VideoImage.ActualHeight * 0.6);
			}
			AddCropToElement(VideoImage);
			RefreshCropImage();
			CropSelection.Visibility = Visibility.Visible;
		}

		private void cropbox_Unchecked(object sender, RoutedEventArgs e)
		{
			// Only the visual is removed; _clp and _felCur keep their values.
			AdornerLayer al = AdornerLayer.GetAdornerLayer(_felCur);
			al.Remove(_clp);
			CropSelection.Visibility = Visibility.Collapsed;
		}
		private void VideoImage_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// While cropping, the adorner is detached before rc is rescaled and rebuilt afterwards
			// so it matches the new size.
			if (cropbox.IsChecked == true && cropbox.IsChecked != null)
			{
				AdornerLayer al = AdornerLayer.GetAdornerLayer(_felCur);
				al.Remove(_clp);
			}
			if (rc.Width == 0)
			{
				rc = new Rect(VideoImage.ActualWidth * 0.2, VideoImage.ActualHeight * 0.2, VideoImage.ActualWidth * 0.6, VideoImage.ActualHeight * 0.6);
			}

			Size h = e.PreviousSize;
			Size w = e.NewSize;
			double x = 0;
			// One factor from the width ratio scales all four values, so rc keeps its shape; width
			// 400→600 gives 1.5 and turns (80, 40, 200, 100) into (120, 60, 300, 150).
			x = w.Width / h.Width;
			rc = new Rect(rc.X * x, rc.Y * x, rc.Width * x, rc.Height * x);
			if (cropbox.IsChecked == true && cropbox.IsChecked != null)
			{
				AddCropToElement(VideoImage);
				RefreshCropImage();
			}
		}
		#endregion


		#region Size Methods
		private void ChangeSize_Click(object sender, RoutedEventArgs e)
		{
			// Toggles the display mode: from None back to Uniform, otherwise to None, but only
			// when the image is shown larger than its source in both dimensions.
			if (VideoImage.Source != null && VideoImage.Stretch == Stretch.None)
			{
				VideoImage.Stretch = Stretch.Uniform;
			}
			else
			{
				if (VideoImage.Source != null && VideoImage.ActualWidth > VideoImage.Source.Width && VideoImage.ActualHeight > VideoImage.Source.Height)
				{
					VideoImage.Stretch = Stretch.None;
				}
			}
		}

		private void ShowFullSize()
		{
		}

		/// <summary>
		/// A right-click on the adorner dismisses cropping.
		/// </summary>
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

		/// <summary>
		/// A double left-click on the adorner applies the crop through CropCommand, then dismisses
		/// the adorner.
		/// </summary>
		private void Adorner_LeftMouseDoublePressed(object sender, EventArgs e)
		{
			ViewModel.MainWindowViewModel vm = (ViewModel.MainWindowViewModel)Application.Current.MainWindow.DataContext;
			vm.CropCommand.Execute(sender);
			cropbox.IsChecked = false;
		}
		/// <summary>
		/// A double right-click on the adorner returns to full size and dismisses it.
		/// </summary>
		private void Adorner_RightMouseDoublePressed(object sender, EventArgs e)
		{
			ViewModel.MainWindowViewModel vm = (ViewModel.MainWindowViewModel)Application.Current.MainWindow.DataContext;
			vm.FullSizeCommand.Execute(sender);
			cropbox.IsChecked = false;
		}

		//Layout
		private void ResetRect()
		{
			// Ending a drag hides the rubber band and checks cropbox, whose Checked handler builds
			// the adorner from the rc set during the last mouse move.
			if (this._isDragging)
			{
				Rectangle.Visibility = Visibility.Hidden;
				cropbox.IsChecked = true;
				this._isDragging = false;
			}
		}

		private void LayoutRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// The anchor is taken relative to BackPlane, the same element used for positions in
			// LayoutRoot_MouseMove.
			AnchorPoint.X = e.GetPosition(BackPlane).X;
			AnchorPoint.Y = e.GetPosition(BackPlane).Y;

			this._isDragging = true;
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
			if (this._isDragging)
			{
				double x = e.GetPosition(BackPlane).X, y = e.GetPosition(BackPlane).Y;
				// Min and Abs let the drag go in any direction; with anchor (200, 150) and mouse
				// (120, 180) the box is left 120, top 150, width 80, height 30.
				Rectangle.SetValue(Canvas.LeftProperty, Math.Min(x, AnchorPoint.X));
				Rectangle.SetValue(Canvas.TopProperty, Math.Min(y, AnchorPoint.Y));
				Rectangle.Width = Math.Abs(x - AnchorPoint.X);
				Rectangle.Height = Math.Abs(y - AnchorPoint.Y);

				if (Rectangle.Visibility != Visibility.Visible)
				{
					Rectangle.Visibility = Visibility.Visible;
				}
				rc = new Rect(Math.Min(x, AnchorPoint.X), Math.Min(y, AnchorPoint.Y), Rectangle.ActualWidth, Rectangle.ActualHeight);
			}
		}
		#endregion

		#region Main Range
		/// <summary>
		/// The left thumb moves only while it stays strictly between 0 and the right thumb. The
		/// begin position is its truncated percentage of CanvasOut's width: a thumb at 100 moved by
		/// 20 on a 600-wide canvas gives 20.
		/// </summary>
		private void thumbLeft_DragDelta(object sender, DragDeltaEventArgs e)
		{
			double left = Canvas.GetLeft(thumbLeft);
			double right = Canvas.GetLeft(thumbRight);

			if (left + e.HorizontalChange < right && left + e.HorizontalChange > 0)
			{
				Canvas.SetLeft(thumbLeft, left + e.HorizontalChange);
				SelectionRectangle.Width = right - (left + e.HorizontalChange);
				Canvas.SetLeft(SelectionRectangle, left + e.HorizontalChange);

				ViewModel.MainWindowViewModel vm = (ViewModel.MainWindowViewModel)Application.Current.MainWindow.DataContext;
				vm.RangeBeginPosition = (int)((left + e.HorizontalChange) * 100 / CanvasOut.ActualWidth);

			}
		}

		/// <summary>
		/// The right thumb stays between the left thumb and the canvas width; only the selection's
		/// width changes because its left edge is fixed.
		/// </summary>
		private void thumbRight_DragDelta(object sender, DragDeltaEventArgs e)
		{
			double left = Canvas.GetLeft(thumbLeft);
			double right = Canvas.GetLeft(thumbRight);

			if (right + e.HorizontalChange > left && right + e.HorizontalChange < CanvasOut.ActualWidth)
			{
				Canvas.SetLeft(thumbRight, right + e.HorizontalChange);
				SelectionRectangle.Width = right + e.HorizontalChange - left;

				ViewModel.MainWindowViewModel vm = (ViewModel.MainWindowViewModel)Application.Current.MainWindow.DataContext;
				vm.RangeEndPosition = (int)((right + e.HorizontalChange) * 100 / CanvasOut.ActualWidth);

			}
		}

		/// <summary>
		/// Thumbs and selection scale with the canvas; factor is the new width as a percentage of
		/// the old, so 400→600 gives 150 and moves a thumb at 80 to 120.
		/// </summary>
		private void CanvasOut_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			double left = Canvas.GetLeft(thumbLeft);
			double right = Canvas.GetLeft(thumbRight);

			double factor;

			factor = (e.NewSize.Width * 100) / (e.PreviousSize.Width);

			// The bounds skip a zero new width and an unusable ratio, such as an infinite or NaN
			// factor when the previous width is 0, and cap growth at 50 times.
			if (factor > 0 && factor <= 5000)
			{
				left = (left * factor) / 100;
				right = (right * factor) / 100;

				Canvas.SetLeft(thumbLeft, left);
				Canvas.SetLeft(thumbRight, right);
				Canvas.SetLeft(SelectionRectangle, left);
				SelectionRectangle.Width = right - left;

				ViewModel.MainWindowViewModel vm = (ViewModel.MainWindowViewModel)Application.Current.MainWindow.DataContext;
				vm.RangeBeginPosition = (int)(left * 100 / CanvasOut.ActualWidth);
				vm.RangeEndPosition = (int)(right * 100 / CanvasOut.ActualWidth);
			}
		}

		#endregion

	}

}
