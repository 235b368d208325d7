/*
 * The main window's code-behind drives the window chrome, the image view and the preset buttons. A
 * crop rectangle is drawn by dragging on the image, and a range is chosen with two thumbs on a
 * bar. The crop is kept in rc and in the on-screen Rectangle, and both are rescaled when the image
 * is resized. The crop rectangle, the full-size rectangle, the crop flag and the range ends, given
 * in percent, are pushed into MainWindowViewModel. Application.Current.MainWindow is the first
 * window created in the program, so its DataContext is the same view model as this.DataContext.
 */
namespace FenreVik
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using FenreVik.ViewModel;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Margin around the main grid in the normal window state. It drops to zero while the
        /// window is maximized.
        /// </summary>
        private double MainGridMargin = 10;

        /// <summary>
        /// The point where the crop drag started, in BackPlane coordinates.
        /// </summary>
        private Point AnchorPoint = new Point();

        /// <summary>
        /// The crop rectangle in image-control coordinates. A width of zero means that it has not
        /// been set yet.
        /// </summary>
        private Rect rc;

        /// <summary>
        /// True from a left button press until the button is released or the mouse leaves the area.
        /// While it is true, mouse moves resize the crop.
        /// </summary>
        private bool _isDragging;

        public MainWindow()
        {
            this.InitializeComponent();
            // The custom drag thumb stands in for a title bar, so it moves the window.
            ThumbDrag.DragDelta += new DragDeltaEventHandler(this.onDragDelta);
        }

        /// <summary>
        /// Moves the top-level Window by the thumb's drag delta.
        /// </summary>
        private void onDragDelta(object sender, DragDeltaEventArgs e)
        {
            this.Left = this.Left + e.HorizontalChange;
            this.Top = this.Top + e.VerticalChange;
        }

        /// <summary>
        /// A maximized window fills the screen, so the margin and rounded corners are removed and
        /// the drag thumb is hidden. Other states restore the margin of 10 and the 8-pixel corners.
        /// </summary>
        private void Window_StateChanged_1(object sender, EventArgs e)
        {
            if (WindowState == System.Windows.WindowState.Maximized)
            {
                MainGrid.Margin = new Thickness(0, 0, 0, 0);
                MainBorder.CornerRadius = new CornerRadius(0, 0, 0, 0);
                MainFooter2.CornerRadius = new CornerRadius(0, 0, 0, 0);
                ThumbDrag.Visibility = Visibility.Hidden;
            }
            else
            {
                MainGrid.Margin = new Thickness(MainGridMargin);
                MainBorder.CornerRadius = new CornerRadius(8, 8, 8, 8);
                MainFooter2.CornerRadius = new CornerRadius(0, 0, 8, 8);
                ThumbDrag.Visibility = Visibility.Visible;
            }

            // A state change always returns the image to fit mode, which undoes any native-size
            // mode set by ChangeSize_Click.
            this.VideoImage.Stretch = Stretch.Uniform;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the crop first keeps it from applying to a rotated frame.
            // RotationSlider_ValueChanged then clears it again.
            this.DisableRectangle();
            this.RotationSlider.Value = -180;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.DisableRectangle();
            this.RotationSlider.Value = -90;
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            this.DisableRectangle();
            this.RotationSlider.Value = 0;
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            this.DisableRectangle();
            this.RotationSlider.Value = 90;
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            this.DisableRectangle();
            this.RotationSlider.Value = 180;
        }

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            this.BrightnessSlider.Value = -100;
        }

        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            this.BrightnessSlider.Value = -50;
        }

        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            this.BrightnessSlider.Value = 0;
        }

        private void Button_Click_8(object sender, RoutedEventArgs e)
        {
            this.BrightnessSlider.Value = 50;
        }

        private void Button_Click_9(object sender, RoutedEventArgs e)
        {
            this.BrightnessSlider.Value = 100;
        }

        private void Button_Click_10(object sender, RoutedEventArgs e)
        {
            this.ContrastSlider.Value = -100;
        }

        private void Button_Click_11(object sender, RoutedEventArgs e)
        {
            this.ContrastSlider.Value = -50;
        }

        private void Button_Click_12(object sender, RoutedEventArgs e)
        {
            this.ContrastSlider.Value = 0;
        }

        private void Button_Click_13(object sender, RoutedEventArgs e)
        {
            this.ContrastSlider.Value = 50;
        }

        private void Button_Click_14(object sender, RoutedEventArgs e)
        {
            this.ContrastSlider.Value = 100;
        }

        private void Button_Click_15(object sender, RoutedEventArgs e)
        {
            this.GammaSlider.Value = 0;
        }

        private void Button_Click_16(object sender, RoutedEventArgs e)
        {
            this.GammaSlider.Value = 1;
        }

        private void Button_Click_18(object sender, RoutedEventArgs e)
        {
            this.GammaSlider.Value = 2;
        }

        private void Button_Click_17(object sender, RoutedEventArgs e)
        {
            this.GammaSlider.Value = 3;
        }

        private void VideoImage_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Keeps the crop aligned with the image when the image control resizes.
        /// </summary>
        private void VideoImage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // On the first layout, the crop is set to the middle 60% of the image. For example, a
            // 1000x500 control gives (200, 100, 600, 300).
            if (this.rc.Width == 0)
                this.rc = new Rect(this.VideoImage.ActualWidth * 0.2,
                    this.VideoImage.ActualHeight * 0.2,
                    this.VideoImage.ActualWidth * 0.6,
                    this.VideoImage.ActualHeight * 0.6);

            Size previousSize = e.PreviousSize;
            Size newSize = e.NewSize;
            double scale = 0;
            // Only the width ratio is used, because Stretch=Uniform keeps the aspect ratio.
            // Example: 800 to 1200 gives 1.5. The first resize has a previous width of 0, so the
            // scale is kept at 1.
            scale = previousSize.Width > 0 ? newSize.Width / previousSize.Width : 1; // Масштаб
            // The scale is applied about the origin, so the crop keeps its relative place. For
            // example, a crop at X 100 after a resize from 800 to 1200 moves to X 150.
            this.rc = new Rect(this.rc.X * scale, this.rc.Y * scale, this.rc.Width * scale, this.rc.Height * scale);
            ((MainWindowViewModel)Application.Current.MainWindow.DataContext).FullSizeRectangle = new Rect(0, 0, VideoImage.ActualWidth, VideoImage.ActualHeight);
            ((MainWindowViewModel)Application.Current.MainWindow.DataContext).CropRectangle = rc;

            // The visible overlay is scaled by the same ratio so that it stays over rc.
            Rectangle.SetValue(Canvas.LeftProperty, (double)Rectangle.GetValue(Canvas.LeftProperty) * scale);
            Rectangle.SetValue(Canvas.TopProperty, (double)Rectangle.GetValue(Canvas.TopProperty) * scale);

            Rectangle.Width = Rectangle.Width * scale;
            Rectangle.Height = Rectangle.Height * scale;
        }

        /// <summary>
        /// Toggles between fit mode and the image's own size.
        /// </summary>
        private void ChangeSize_Click(object sender, RoutedEventArgs e)
        {
            if (this.VideoImage.Source != null && this.VideoImage.Stretch == Stretch.None)
            {
                VideoImage.Stretch = Stretch.Uniform;
                return;
            }

            // Native size is chosen only when the control is larger than the source in both
            // dimensions, so the image is never clipped.
            if (this.VideoImage.Source != null && VideoImage.ActualWidth > VideoImage.Source.Width && VideoImage.ActualHeight > VideoImage.Source.Height)
                this.VideoImage.Stretch = Stretch.None;
        }

        /// <summary>
        /// Ends a drag. The finished crop and the current image size go to the view model, and
        /// cropping is switched on. Without a drag in progress, this does nothing.
        /// </summary>
        private void ResetRect()
        {
            if (this._isDragging)
            {
                ((MainWindowViewModel)Application.Current.MainWindow.DataContext).FullSizeRectangle = new Rect(0, 0, VideoImage.ActualWidth, VideoImage.ActualHeight);
                ((MainWindowViewModel)Application.Current.MainWindow.DataContext).CropRectangle = this.rc;
                ((MainWindowViewModel)Application.Current.MainWindow.DataContext).IsCrop = true;
                this._isDragging = false;
            }
        }

        private void LayoutRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.AnchorPoint.X = e.GetPosition(this.BackPlane).X;
            this.AnchorPoint.Y = e.GetPosition(this.BackPlane).Y;
            this._isDragging = true;
        }

        private void LayoutRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.ResetRect();
        }

        private void LayoutRoot_MouseLeave(object sender, MouseEventArgs e)
        {
            this.ResetRect();
        }

        /// <summary>
        /// The overlay spans from the anchor to the cursor. Taking the minimum corner and the
        /// absolute size lets the drag go in any direction. For example, an anchor at (200, 150)
        /// and the cursor at (120, 180) give left 120, top 150, width 80 and height 30.
        /// </summary>
        private void LayoutRoot_MouseMove(object sender, MouseEventArgs e)
        {
            if (this._isDragging)
            {
                double x = e.GetPosition(this.BackPlane).X;
                double y = e.GetPosition(this.BackPlane).Y;

                this.Rectangle.SetValue(Canvas.LeftProperty, Math.Min(x, this.AnchorPoint.X));
                this.Rectangle.SetValue(Canvas.TopProperty, Math.Min(y, this.AnchorPoint.Y));

                this.Rectangle.Width = Math.Abs(x - this.AnchorPoint.X);
                this.Rectangle.Height = Math.Abs(y - this.AnchorPoint.Y);

                if (this.Rectangle.Visibility == Visibility.Collapsed)
                    this.Rectangle.Visibility = Visibility.Visible;

                // rc uses the overlay's ActualWidth and ActualHeight rather than the Width and
                // Height just set.
                this.rc = new Rect(Math.Min(x, this.AnchorPoint.X), Math.Min(y, this.AnchorPoint.Y), this.Rectangle.ActualWidth, this.Rectangle.ActualHeight);
            }
        }

        /// <summary>
        /// Moves the left end of the range.
        /// </summary>
        private void thumbLeft_DragDelta(object sender, DragDeltaEventArgs e)
        {
            double l = Canvas.GetLeft(this.thumbLeft);
            double r = Canvas.GetLeft(this.thumbRight);
            // The move is applied only when the thumb stays strictly between 0 and the right
            // thumb. Otherwise the whole step is dropped.
            if (l + e.HorizontalChange < r && l + e.HorizontalChange > 0)
            {
                Canvas.SetLeft(this.thumbLeft, l + e.HorizontalChange);
                // The selection bar is stretched from the new left end to the right thumb.
                this.SelectionRectangle.Width = r - (l + e.HorizontalChange);
                Canvas.SetLeft(this.SelectionRectangle, l + e.HorizontalChange);
                ((MainWindowViewModel)Application.Current.MainWindow.DataContext).RangeBeginPosition = (int)((l + e.HorizontalChange) * 100 / this.CanvasOut.ActualWidth);
            }
        }

        /// <summary>
        /// The right thumb must stay strictly between the left thumb and the canvas width.
        /// </summary>
        private void thumbRight_DragDelta(object sender, DragDeltaEventArgs e)
        {
            double l = Canvas.GetLeft(this.thumbLeft);
            double r = Canvas.GetLeft(this.thumbRight);
            if (r + e.HorizontalChange > l && r + e.HorizontalChange < this.CanvasOut.ActualWidth)
            {
                Canvas.SetLeft(this.thumbRight, r + e.HorizontalChange);
                this.SelectionRectangle.Width = r + e.HorizontalChange - l;
                ((MainWindowViewModel)Application.Current.MainWindow.DataContext).RangeEndPosition = (int)((r + e.HorizontalChange) * 100 / this.CanvasOut.ActualWidth);
            }
        }

        /// <summary>
        /// Scales both thumbs and the selection bar with the canvas width, then recomputes the
        /// range ends as percentages. The range ends are cast to int, so the fraction is cut off.
        /// </summary>
        private void CanvasOut_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double l = Canvas.GetLeft(this.thumbLeft);
            double r = Canvas.GetLeft(this.thumbRight);
            double scale;
            Size newSize = e.NewSize;
            // scale is a percentage. For example, a resize from 800 to 1200 gives 150, so a thumb
            // at 100 moves to 150, which is 12% of 1200. On the first layout the previous width is
            // 0, which makes the scale infinite or NaN.
            scale = newSize.Width * 100 / e.PreviousSize.Width;
            // The range check skips those first-layout values and any jump above fifty times.
            if (scale > 0 && scale <= 5000)
            {
                l = (l * scale) / 100;
                r = (r * scale) / 100;
                Canvas.SetLeft(this.thumbLeft, l);
                Canvas.SetLeft(this.thumbRight, r);
                Canvas.SetLeft(this.SelectionRectangle, l);
                this.SelectionRectangle.Width = r - l;
                ((MainWindowViewModel)Application.Current.MainWindow.DataContext).RangeBeginPosition = (int)(l * 100 / this.CanvasOut.ActualWidth);
                ((MainWindowViewModel)Application.Current.MainWindow.DataContext).RangeEndPosition = (int)(r * 100 / this.CanvasOut.ActualWidth);
            }
        }

        private void LayoutRoot_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a right double-click clears the crop.
            if (e.ClickCount == 2)
            {
                this.DisableRectangle();
            }
        }

        /// <summary>
        /// Hides the overlay, resets the crop to the whole image and switches cropping off in the
        /// view model.
        /// </summary>
        private void DisableRectangle()
        {
            this.Rectangle.Visibility = Visibility.Collapsed;
            this.rc = new Rect(0, 0, this.VideoImage.ActualWidth, this.VideoImage.ActualHeight);
            ((MainWindowViewModel)Application.Current.MainWindow.DataContext).FullSizeRectangle = new Rect(0, 0, this.VideoImage.ActualWidth, this.VideoImage.ActualHeight);
            ((MainWindowViewModel)Application.Current.MainWindow.DataContext).CropRectangle = this.rc;
            ((MainWindowViewModel)Application.Current.MainWindow.DataContext).IsCrop = false;
        }

        // The window's Loaded and Closing and the position bar's click go to the view model.
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ((MainWindowViewModel)this.DataContext).WindowLoaded(sender, e);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ((MainWindowViewModel)this.DataContext).WindowClosing(sender, e);
        }

        private void PGd3D_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((MainWindowViewModel)this.DataContext).VideoPositionClicked(sender, e);
        }

        /// <summary>
        /// Any change of rotation, whether from a preset or from dragging the slider, drops the
        /// current crop.
        /// </summary>
        private void RotationSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            this.DisableRectangle();
        }
    }
}
