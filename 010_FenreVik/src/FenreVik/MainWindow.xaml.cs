/*
 * Code-behind for the main window, which handles the window frame, preset buttons for the image
 * sliders, stretch toggling, a crop rectangle drawn on VideoImage and a motion-kernel line picked
 * with the mouse. A left-button drag on BackPlane goes through three handlers: mouse down records
 * the anchor and the mode, mouse move draws either a rectangle or, with Ctrl held at press time, a
 * line, and mouse up calls ResetRect to commit it. The rectangle mode stores its bounds in rc and
 * then checks cropbox. The line mode converts the line's length and angle into the kernel size and
 * rotation sliders, and PaintMotionKernel redraws a small preview from those two sliders. The crop
 * state is shared by rc, _clp and _felCur, and every crop change is pushed to the
 * MainWindowViewModel found on the application's main window.
 */
#region Usings

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using PELRINEX.Common.Utility;
using FenreVik.Support;
using FenreVik.ViewModel;
using EW;
using PELRINEX.Adorners;
using System.Collections.Generic;
using System.Linq;
using FenreVik.Support.DataAgent;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.ServiceModel;
using System.IO.MemoryMappedFiles;
using System.Windows.Media.TextFormatting;
using System.Windows.Shapes;



#endregion

namespace FenreVik
{
    public partial class MainWindow : Window
    {
        #region Global Variables

        /// <summary>
        /// Margin restored around MainGrid when the window leaves the maximized state.
        /// </summary>
        private double MainGridMargin = 10;
        /// <summary>
        /// The crop adorner currently attached, or null before the first crop; RefreshCropImage
        /// does nothing while it is null.
        /// </summary>
        private CroppingAdorner _clp = null;
        /// <summary>
        /// Stays true while InitializeComponent runs, so slider value events raised during
        /// construction skip PaintMotionKernel.
        /// </summary>
        private bool init = true;
        /// <summary>
        /// The element that _clp was last attached to; it is used to find the adorner layer when
        /// removing the adorner.
        /// </summary>
        private FrameworkElement _felCur;
        /// <summary>
        /// Crop rectangle in VideoImage layout coordinates, shared by the drag handlers, the resize
        /// handler and the adorner; a width of 0 means no crop has been set yet.
        /// </summary>
        private Rect rc = new Rect();


        /// <summary>
        /// Where the left button went down, in BackPlane coordinates; the rectangle or line being
        /// dragged starts here.
        /// </summary>
        private Point AnchorPoint = new Point();
        private bool _isDragging;
        /// <summary>
        /// Set only when Ctrl is held at mouse down, and cleared only in the kernel branch of
        /// ResetRect.
        /// </summary>
        private bool _isSelectingKernel;

        #endregion

        #region Public Methods

        /// <summary>
        /// The constructor wires the frame drag thumb, hides the crop controls and then clears
        /// init, so PaintMotionKernel works from here on.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            ThumbDrag.DragDelta += onDragDelta;
            CropSelection.Visibility = Visibility.Hidden;
            init = false;
        }

        #endregion

        #region Private Methods

        private void onDragDelta(Object sender, DragDeltaEventArgs e)
        {
            // The window position is moved by the drag offset. The drag
            // thumb is hidden while maximized.
            Left += e.HorizontalChange;
            Top += e.VerticalChange;
        }

        /// <summary>
        /// Maximized, the window drops its outer margin and rounded corners and hides the drag
        /// thumb. Otherwise the margin and the 8-unit radius come back, and the footer rounds only
        /// its bottom corners. Any state change also resets VideoImage to Uniform stretch.
        /// </summary>
        private void Window_StateChanged_1(object sender, EventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                MainGrid.Margin = new Thickness(0);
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

            VideoImage.Stretch = Stretch.Uniform;
        }

        /// <summary>
        /// Each rotation preset first runs FullSizeCommand and unchecks cropbox, so any active crop
        /// is dropped, and only then sets the rotation angle.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ((MainWindowViewModel)Application.Current.MainWindow.DataContext).FullSizeCommand.Execute(sender);
            cropbox.IsChecked = false;
            RotationSlider.Value = -180;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            ((MainWindowViewModel)Application.Current.MainWindow.DataContext).FullSizeCommand.Execute(sender);
            cropbox.IsChecked = false;
            RotationSlider.Value = -90;
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            ((MainWindowViewModel)Application.Current.MainWindow.DataContext).FullSizeCommand.Execute(sender);
            cropbox.IsChecked = false;
            RotationSlider.Value = 0;
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            ((MainWindowViewModel)Application.Current.MainWindow.DataContext).FullSizeCommand.Execute(sender);
            cropbox.IsChecked = false;
            RotationSlider.Value = 90;
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            ((MainWindowViewModel)Application.Current.MainWindow.DataContext).FullSizeCommand.Execute(sender);
            cropbox.IsChecked = false;
            RotationSlider.Value = 180;
        }

        /// <summary>
        /// The brightness and contrast presets jump to fixed points in steps of 50 from -100 to
        /// 100, and the gamma presets set whole values from 0 to 3.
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

        /// <summary>
        /// A right double click behaves like the rotation presets without changing the angle: full
        /// size, and no crop.
        /// </summary>
        private void VideoImage_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                ((MainWindowViewModel)Application.Current.MainWindow.DataContext).FullSizeCommand.Execute(sender);
                cropbox.IsChecked = false;
            }
        }

        /// <summary>
        /// Toggles between fitted and natural size. A Uniform image switches to None only when the
        /// control is larger than the source in both dimensions; for example, a 400x300 source in
        /// an 800x600 control switches, but in a 350x600 control it stays Uniform.
        /// </summary>
        private void PlayerSizer_Click(object sender, RoutedEventArgs e)
        {
            if (VideoImage2.Source != null && VideoImage2.Stretch == Stretch.None)
            {
                VideoImage2.Stretch = Stretch.Uniform;
            }
            else if (VideoImage2.Source != null && VideoImage2.Source != null && VideoImage2.ActualWidth > VideoImage2.Source.Width && VideoImage2.ActualHeight > VideoImage2.Source.Height)
            {
                VideoImage2.Stretch = Stretch.None;
            }
        }

        private void ResultImageSizer_Click(object sender, RoutedEventArgs e)
        {
            if (ResultVideoImage.Source != null && ResultVideoImage.Stretch == Stretch.None)
            {
                ResultVideoImage.Stretch = Stretch.Uniform;
            }
            else if (ResultVideoImage.Source != null && ResultVideoImage.Source != null && ResultVideoImage.ActualWidth > ResultVideoImage.Source.Width && ResultVideoImage.ActualHeight > ResultVideoImage.Source.Height)
            {
                ResultVideoImage.Stretch = Stretch.None;
            }
        }

        private void DeblurStartBt_Click(object sender, RoutedEventArgs e)
        {
            MainTab.SelectedIndex = 1;
        }

        private void Backward_Click(object sender, RoutedEventArgs e)
        {
            MainTab.SelectedIndex = 0;
        }

        /// <summary>
        /// Sends the view model the crop together with the displayed image size it is relative to,
        /// (0, 0, ActualWidth, ActualHeight), so that both values describe the same layout.
        /// </summary>
        private void RefreshCropImage()
        {
            if (_clp != null)
            {
                rc = _clp.ClippingRectangle;
                ((MainWindowViewModel)Application.Current.MainWindow.DataContext).FullSizeRectangle = new Rect(0, 0, VideoImage.ActualWidth, VideoImage.ActualHeight);
                ((MainWindowViewModel)Application.Current.MainWindow.DataContext).CropRectangle = rc;
            }
        }

        private void CropChanged(object sender, RoutedEventArgs rea)
        {
            RefreshCropImage();
        }

        /// <summary>
        /// Requires _felCur to be non-null, because the adorner layer is looked up from the element
        /// that holds the adorner.
        /// </summary>
        void RemoveCropFromCur()
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(_felCur);
            layer.Remove(_clp);
        }

        /// <summary>
        /// Only one crop adorner exists at a time: the previous one is removed before a new one is
        /// made from the current rc. The adorner's crop changes and mouse gestures are then routed
        /// to this window's handlers.
        /// </summary>
        void AddCropToElement(FrameworkElement fel)
        {
            if (_felCur != null)
            {
                RemoveCropFromCur();
            }

            AdornerLayer layer = AdornerLayer.GetAdornerLayer(fel);
            _clp = new CroppingAdorner(fel, rc);
            layer.Add(_clp);
            _clp.CropChanged += new RoutedEventHandler(CropChanged);
            _clp.RightMousePressed += Adorner_MouseRightButtonDown;
            _clp.LeftMouseDoublePressed += Adorner_LeftMouseDoublePressed;
            _clp.RightMouseDoublePressed += Adorner_RightMouseDoublePressed;


            _felCur = fel;
        }

        /// <summary>
        /// A missing rc, or one that overflows the image to the right or bottom, is replaced by a
        /// centred rectangle covering 60% of each side. For example, a 500x300 image gives (100,
        /// 60, 300, 180).
        /// </summary>
        private void cropbox_Checked(object sender, RoutedEventArgs e)
        {

            if (rc.Width == 0 || rc.Width + rc.X > VideoImage.ActualWidth || rc.Height + rc.Y > VideoImage.ActualHeight)
            {
                rc = new Rect(VideoImage.ActualWidth * 0.2, VideoImage.ActualHeight * 0.2, VideoImage.ActualWidth * 0.6, VideoImage.ActualHeight * 0.6);
            }
            AddCropToElement(VideoImage);
            RefreshCropImage();
            CropSelection.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Removes the adorner and hides the crop controls; rc is kept, so checking cropbox again
        /// restores the same rectangle.
        /// </summary>
        private void cropbox_Unchecked(object sender, RoutedEventArgs e)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(_felCur);
            layer.Remove(_clp);
            CropSelection.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The adorner is removed before rc is rescaled and added again afterwards, so it is
        /// rebuilt around the new size. The scale comes from the width alone and is applied to all
        /// four values. For example, a width going from 500 to 1000 gives a scale of 2 and turns
        /// (100, 60, 300, 180) into (200, 120, 600, 360).
        /// </summary>
        private void VideoImage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (cropbox.IsChecked == true)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(_felCur);
                layer.Remove(_clp);
            }
            if (rc.Width == 0)
            {
                rc = new Rect(VideoImage.ActualWidth * 0.2, VideoImage.ActualHeight * 0.2, VideoImage.ActualWidth * 0.6, VideoImage.ActualHeight * 0.6);
            }
            Size size = e.PreviousSize;
            Size size1 = e.NewSize;
            double scale = 0;
            scale = size1.Width / size.Width;
            rc = new Rect(rc.X * scale, rc.Y * scale, rc.Width * scale, rc.Height * scale);
            if (cropbox.IsChecked == true)
            {
                AddCropToElement(VideoImage);
                RefreshCropImage();
            }
        }

        /// <summary>
        /// The same stretch toggle as PlayerSizer_Click, applied to the image that carries the crop
        /// adorner; the stretch change in turn triggers a resize and rescales rc.
        /// </summary>
        private void ChangeSize_Click(object sender, RoutedEventArgs e)
        {

            if (VideoImage.Source != null && VideoImage.Stretch == Stretch.None)
            {
                VideoImage.Stretch = Stretch.Uniform;
            }
            else if (VideoImage.Source != null && VideoImage.Source != null && VideoImage.ActualWidth > VideoImage.Source.Width && VideoImage.ActualHeight > VideoImage.Source.Height)
            {
                VideoImage.Stretch = Stretch.None;
            }
        }

        private void ShowFullSize()
        {

        }
        /// <summary>
        /// Each of these gestures ends cropping by unchecking cropbox, which leaves the adorner
        /// teardown to the unchecked handler.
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
        /// A left double click on the adorner applies the crop through CropCommand before closing
        /// the crop mode; a right double click returns to full size instead.
        /// </summary>
        private void Adorner_LeftMouseDoublePressed(Object sender, EventArgs e)
        {
            ((MainWindowViewModel)Application.Current.MainWindow.DataContext).CropCommand.Execute(sender);
            cropbox.IsChecked = false;
        }
        private void Adorner_RightMouseDoublePressed(object sender, EventArgs e)
        {
            ((MainWindowViewModel)Application.Current.MainWindow.DataContext).FullSizeCommand.Execute(sender);
            cropbox.IsChecked = false;
        }
        /// <summary>
        /// Commits the drag when the button is released. In rectangle mode, checking cropbox hands
        /// rc to the adorner. In kernel mode, the line length is scaled from layout units to source
        /// pixels and capped at 120. The angle comes from Atan, so it lies between -90 and 90, and
        /// a line dragged in the opposite direction gives the same angle.
        /// </summary>
        private void ResetRect()
        {
            if (_isDragging)
            {
                if (!_isSelectingKernel)
                {

                    Rectangle.Visibility = Visibility.Collapsed;
                    cropbox.IsChecked = true;

                }
                else
                {
                    KernelSelectLine.Visibility = Visibility.Collapsed;
                    _isSelectingKernel = false;
                    // Example: a line of 30 by 40 units gives a distance of 50 and an angle of
                    // 53.1 degrees. If the source is twice as wide as the control, the kernel size
                    // becomes 100.
                    double deltaX = KernelSelectLine.X2 - KernelSelectLine.X1;
                    double deltaY = KernelSelectLine.Y2 - KernelSelectLine.Y1;
                    double distance = Math.Sqrt(Math.Pow(deltaX, 2) + Math.Pow(deltaY, 2));
                    double angle = 0;
                    // A vertical line is handled first so that deltaY / deltaX is never divided by
                    // zero.
                    if (deltaX == 0)
                    {
                        angle = 90;
                    }
                    else if (deltaY == 0)
                    {
                        angle = 0;
                    }
                    else
                    {
                        angle = RadianToDegree(Math.Atan(deltaY / deltaX));
                    }
                    double scale = 0;
                    scale = VideoImage.Source != null ? VideoImage.Source.Width / VideoImage.ActualWidth : 1;
                    distance = Math.Round(distance * scale, 1);
                    KernelSizeSlider.Value = Math.Min(120, distance);
                    KernleRotationSlider.Value = Math.Round(angle, 1);

                }
                _isDragging = false;
            }
        }

        /// <summary>
        /// The mode is chosen once, at press time, from either Ctrl key; releasing Ctrl during the
        /// drag does not change it. Leftovers from the previous drag are hidden.
        /// </summary>
        private void LayoutRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            AnchorPoint.X = e.GetPosition(BackPlane).X;
            AnchorPoint.Y = e.GetPosition(BackPlane).Y;
            _isDragging = true;
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                _isSelectingKernel = true;
            }
            KernelSelectLine.Visibility = Visibility.Collapsed;
            Rectangle.Visibility = Visibility.Collapsed;
        }
        private void LayoutRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ResetRect();

        }

        private void LayoutRoot_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Moves do nothing unless a drag started on this element.
        /// </summary>
        private void LayoutRoot_MouseMove(object sender, MouseEventArgs e)
        {

            if (_isDragging)
            {


                double x = e.GetPosition(BackPlane).X;
                double y = e.GetPosition(BackPlane).Y;

                if (_isSelectingKernel == false)
                {
                    // Taking the minimum of the anchor and the cursor as the top-left corner, with
                    // absolute sizes, lets the rectangle be dragged in any direction.
                    Rectangle.SetValue(Canvas.LeftProperty, Math.Min(x, AnchorPoint.X));
                    Rectangle.SetValue(Canvas.TopProperty, Math.Min(y, AnchorPoint.Y));
                    Rectangle.Width = Math.Abs(x - AnchorPoint.X);
                    Rectangle.Height = Math.Abs(y - AnchorPoint.Y);
                    if (Rectangle.Visibility == Visibility.Collapsed)
                    {
                        Rectangle.Visibility = Visibility.Visible;
                    }

                    // rc is updated on every move, so its latest value is what cropbox_Checked
                    // uses when the button is released.
                    rc = new Rect(Math.Min(x, AnchorPoint.X), Math.Min(y, AnchorPoint.Y), Rectangle.ActualWidth, Rectangle.ActualHeight);
                    
                }
                else
                {
                    // If the cursor has not moved from the anchor, the line is not drawn, which
                    // avoids showing a zero-length line.
                    if(AnchorPoint.X == x && AnchorPoint.Y == y)
                    {
                        return;
                    }
                    KernelSelectLine.X1 = AnchorPoint.X;
                    KernelSelectLine.X2 = x;
                    KernelSelectLine.Y1 = AnchorPoint.Y;
                    KernelSelectLine.Y2 = y;
                    if (KernelSelectLine.Visibility == Visibility.Collapsed)
                    {
                        KernelSelectLine.Visibility = Visibility.Visible;
                    }
                }

            }

        }

        private void KernelSmoothSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

        }

        private void KernleRotationSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            PaintMotionKernel();

        }

        /// <summary>
        /// Draws the kernel preview as a line centred at (40, 40) whose half-length on each axis is
        /// half the kernel size, with each offset limited to at most 34. For example, a size of 40
        /// at 0 degrees runs from (20, 40) to (60, 40), and a size of 100 at 0 degrees is held to
        /// (6, 40) to (74, 40).
        /// </summary>
        private void PaintMotionKernel()
        {
            if (!init)
            {
                double deltaY = Math.Min(KernelSizeSlider.Value * Math.Sin(DegreeToRadian(KernleRotationSlider.Value)) / 2, 34);
                double deltaX = Math.Min(KernelSizeSlider.Value * Math.Cos(DegreeToRadian(KernleRotationSlider.Value)) / 2, 34);
                KernelLine.X1 = 40 - deltaX;
                KernelLine.X2 = 40 + deltaX;
                KernelLine.Y1 = 40 - deltaY;
                KernelLine.Y2 = 40 + deltaY;
            }

        }

        public double DegreeToRadian(double angle)
        {
            return Math.PI * angle / 180.0;
        }

        private double RadianToDegree(double angle)
        {
            return angle * (180.0 / Math.PI);
        }

        /// <summary>
        /// Changing either the size or the rotation slider redraws the preview, including when
        /// ResetRect sets both sliders after a kernel drag.
        /// </summary>
        private void KernelSizeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            PaintMotionKernel();
        }




        #endregion
    }
}
