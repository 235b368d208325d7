/*
 * Code-behind for a borderless main window that shows a video image and a result image, sets image
 * adjustment sliders, and offers two ways to mark a region on the video image. A plain left drag
 * on BackPlane draws a rubber-band rectangle into rc. Releasing the button checks cropbox, which
 * attaches a CroppingAdorner to VideoImage, and each adorner change pushes rc and the image's full
 * size into the MainWindowViewModel reached through Application.Current.MainWindow.DataContext. A
 * Ctrl+left click places up to four numbered markers in turn; releasing after the fourth copies
 * their eight coordinates to the view model and calls DeWarpImage. Resizing VideoImage rescales rc
 * and the visible markers, and several buttons and adorner gestures clear the markers and the view
 * model's points.
 */
using DAP.Adorners;
using FenreVik.ViewModel;
using PluginDescriptionModule;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
namespace FenreVik
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    /// 

    public partial class MainWindow : Window
    {
        /// <summary>
        /// Marker coordinates, in BackPlane units, for Rectanglex1 to Rectanglex4. Each pair is set
        /// when its marker is placed or dragged and rescaled in VideoImage_SizeChanged. They are
        /// copied to the view model only when ResetRect finds marker 4 visible.
        /// </summary>
        public double px1, py1, px2, py2, px3, py3, px4, py4;




        /// <summary>
        /// Margin restored around MainGrid whenever the window leaves the maximized state; a
        /// maximized window uses zero margin.
        /// </summary>
        private double MainGridMargin = 10;
        private bool init = true;

        //cropping
        private CroppingAdorner _clp;
        /// <summary>
        /// Element the current adorner is attached to. AddCropToElement uses it to detach the
        /// previous adorner before adding a new one, and it stays set after the adorner is removed.
        /// </summary>
        private FrameworkElement _felCur;
        /// <summary>
        /// Crop rectangle shared by the rubber-band drag, the adorner and resizing. MouseMove
        /// writes it in BackPlane coordinates, the adorner on VideoImage is built from it,
        /// RefreshCropImage reads it back from the adorner, and VideoImage_SizeChanged scales it. A
        /// zero width means no rectangle has been set yet.
        /// </summary>
        private Rect rc;

        /// <summary>
        /// InitializeComponent must run first so that ThumbDrag and CropSelection exist. The
        /// selection button starts collapsed and becomes visible only while cropbox is checked.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            ThumbDrag.DragDelta += new DragDeltaEventHandler(onDragDelta);


            CropSelection.Visibility = Visibility.Collapsed;

            init = false;
        }
        #region move ergonomics
        /// <summary>
        /// The drag offsets are added to the window's Left and Top.
        /// </summary>
        void onDragDelta(object sender, DragDeltaEventArgs e)
        {
            this.Left += e.HorizontalChange;
            this.Top += e.VerticalChange;
        }
        #endregion

        #region buttons toggle rendering
        /// <summary>
        /// Maximizing drops the outer margin and the rounded corners and hides the drag thumb.
        /// Restoring brings back the 10-unit margin, 8-unit corners on the border and bottom-only
        /// corners on the footer. Both paths reset VideoImage to Uniform stretch.
        /// </summary>
        private void Window_StateChanged_1(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Maximized)
            {
                this.MainGrid.Margin = new Thickness(0);
                this.MainBorder.CornerRadius = new CornerRadius(0, 0, 0, 0);
                this.MainFooter2.CornerRadius = new CornerRadius(0, 0, 0, 0);
                this.ThumbDrag.Visibility = Visibility.Collapsed;
             
            }
            else
            {
                this.MainGrid.Margin = new Thickness(this.MainGridMargin);
                this.MainBorder.CornerRadius = new CornerRadius(8, 8, 8, 8);
                this.MainFooter2.CornerRadius = new CornerRadius(0, 0, 8, 8);
                ThumbDrag.Visibility = Visibility.Visible;
   
            }
            VideoImage.Stretch = Stretch.Uniform;
        }


        /// <summary>
        /// Preset buttons: _5 to _9 set brightness to -100, -50, 0, 50 and 100, and _10 to _14 set
        /// contrast to the same steps.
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

        /// <summary>
        /// Gamma presets. The handler numbers do not follow the values: _18 sets 2 and _17 sets 3.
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


        /// <summary>
        /// A right double-click asks the view model for the full-size image and unchecks cropbox,
        /// so cropbox_Unchecked removes the adorner if one was shown. It then hides the four
        /// markers. Unlike the other reset paths, it leaves the view model's point coordinates as
        /// they are.
        /// </summary>
        private void VideoImage_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {

            if (e.ClickCount == 2)
            {

                ((MainWindowViewModel)Application.Current.MainWindow.DataContext).FullSizeCommand.Execute(sender);
                cropbox.IsChecked = false;
                Rectanglex1.Visibility = Visibility.Hidden;
                Rectanglex2.Visibility = Visibility.Hidden;
                Rectanglex3.Visibility = Visibility.Hidden;
                Rectanglex4.Visibility = Visibility.Hidden;

            }

        }

        /// <summary>
        /// Toggles between Uniform and natural size. From None it always returns to Uniform. From
        /// any other stretch it switches to None only when the image is laid out larger than its
        /// source in both dimensions. Example: a 640x480 source shown at 1280x960 drops to 640x480,
        /// while one shown at 320x240 stays as it is.
        /// </summary>
        private void PlayerSizer_Click(object sender, RoutedEventArgs e)
        {
            if (VideoImage2.Source != null && VideoImage2.Stretch == Stretch.None)
            {
                VideoImage2.Stretch = Stretch.Uniform;


                return;
            }
            if (VideoImage2.Source != null && (VideoImage2.Source != null && VideoImage2.ActualWidth > VideoImage2.Source.Width &&
                VideoImage2.ActualHeight > VideoImage2.Source.Height))
            {
                VideoImage2.Stretch = Stretch.None;

                return;
            }

        }

        /// <summary>
        /// Same toggle as PlayerSizer_Click, applied to ResultVideoImage.
        /// </summary>
        private void ResultImageSizer_Click(object sender, RoutedEventArgs e)
        {
            if (ResultVideoImage.Source != null && ResultVideoImage.Stretch == Stretch.None)
            {
                ResultVideoImage.Stretch = Stretch.Uniform;

                return;
            }
            if (ResultVideoImage.Source != null && (ResultVideoImage.Source != null && ResultVideoImage.ActualWidth > ResultVideoImage.Source.Width &&
                ResultVideoImage.ActualHeight > ResultVideoImage.Source.Height))
            {
                ResultVideoImage.Stretch = Stretch.None;

                return;
            }
        }
        #endregion

        #region r.Tabs interaction
        /// <summary>
        /// The deblur start button opens tab 1 and the back button opens tab 0; the indices follow
        /// the order of MainTab's items.
        /// </summary>
        private void DeblurStartBt_Click(object sender, RoutedEventArgs e)
        {
            MainTab.SelectedIndex = 1;
        }
        private void Backward_Click(object sender, RoutedEventArgs e)
        {
            MainTab.SelectedIndex = 0;
        }


        #endregion


        #region rectangle crop

        /// <summary>
        /// Copies the adorner's ClippingRectangle into rc. It then gives the view model both the
        /// crop and a rectangle covering VideoImage's whole laid-out size, so the two are in the
        /// same units. Does nothing before the first adorner exists.
        /// </summary>
        private void RefreshCropImage()
        {
            if (_clp != null)
            {
                rc = _clp.ClippingRectangle;

                ((MainWindowViewModel)Application.Current.MainWindow.DataContext).FullSizeRectangle = new Rect(0,0, VideoImage.ActualWidth, VideoImage.ActualHeight);
                ((MainWindowViewModel)Application.Current.MainWindow.DataContext).CropRectangle = rc;

            }
        }

        /// <summary>
        /// Adorner event handler that keeps rc and the view model in step with the adorner's
        /// rectangle.
        /// </summary>
        private void CropChanged(object sender, RoutedEventArgs rea)
        {
            RefreshCropImage();
        }

        private void RemoveCropFromCur()
        {
            // Expects _felCur and _clp to have been set by an earlier AddCropToElement.
            var layer = AdornerLayer.GetAdornerLayer(_felCur);
            layer.Remove(_clp);
        }

        /// <summary>
        /// Replaces any previous adorner with a new CroppingAdorner on fel, built from the current
        /// rc, and wires its four events. Each call makes a fresh adorner, so rc must already hold
        /// the wanted rectangle, and the handlers are attached only to the new instance.
        /// </summary>
        private void AddCropToElement(FrameworkElement fel)
        {
            if (_felCur != null)
            {
                RemoveCropFromCur();
            }

            var layer = AdornerLayer.GetAdornerLayer(fel);
            _clp = new CroppingAdorner(fel, rc);
            layer.Add(_clp);
            _clp.CropChanged += new RoutedEventHandler(CropChanged);
            _clp.RightMousePressed += new EventHandler(Adorner_MouseRightButtonDown);
            _clp.LeftMouseDoublePressed += new EventHandler(Adorner_LeftMouseDoublePressed);
            _clp.RightMouseDoublePressed += new EventHandler(Adorner_RightMouseDoublePressed);
            _felCur = fel;
        }

        private void cropbox_Checked(object sender, RoutedEventArgs e)
        {
            // An empty rc, or one running past the right or bottom edge, falls back to a centred
            // rectangle covering 60% of each dimension. Example: a 500x300 image gives (100, 60,
            // 300, 180).
            if (rc.Width == 0 || rc.Width + rc.X> VideoImage.ActualWidth || rc.Height + rc.Y > VideoImage.ActualHeight)
            {
                rc = new Rect(VideoImage.ActualWidth * .2, VideoImage.ActualHeight * .2, VideoImage.ActualWidth * .6, VideoImage.ActualHeight * .6);
            }

            // RefreshCropImage must follow AddCropToElement because it reads from the new _clp.
            AddCropToElement(VideoImage);
            RefreshCropImage();
            CropSelection.Visibility = Visibility.Visible;
        }

        private void cropbox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Removes the adorner but keeps _clp and rc, so checking the box again restores the
            // last rectangle.
            var layer = AdornerLayer.GetAdornerLayer(this._felCur);
            layer.Remove(this._clp);

            CropSelection.Visibility = Visibility.Collapsed;
        }

        private void VideoImage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The adorner is removed first and rebuilt below, because it was created with the old
            // rc.
            if (cropbox.IsChecked == true)
            {
                var layer = AdornerLayer.GetAdornerLayer(this._felCur);
                layer.Remove(this._clp);
            }

            if (rc.Width == 0)
            {
                rc = new Rect(VideoImage.ActualWidth * .2, VideoImage.ActualHeight * .2, VideoImage.ActualWidth * .6, VideoImage.ActualHeight * .6);
            }


            Size szOld = e.PreviousSize;
            Size szNew = e.NewSize;

            double ratio= 0;
            // The width ratio is used for both axes. Example: a width change from 400 to 800 gives
            // ratio 2 and turns rc (40, 30, 100, 80) into (80, 60, 200, 160). When
            // PreviousSize.Width is 0, as on a first layout, the ratio is infinite;
            // cropbox_Checked later replaces an rc that runs past the image with the default.
            ratio = szNew.Width / szOld.Width;


            
                rc = new Rect(rc.X * ratio, rc.Y * ratio, rc.Width * ratio, rc.Height * ratio);
          
          
            

            

            // With cropping on, the adorner is rebuilt from the scaled rc and the view model is
            // updated. Otherwise only the full-size rectangle is refreshed, and the view model's
            // crop keeps its last value.
            if (cropbox.IsChecked == true)
            {      
                AddCropToElement(VideoImage);
                RefreshCropImage();
            }
            else
            {
                ((MainWindowViewModel)Application.Current.MainWindow.DataContext).FullSizeRectangle = new Rect(0, 0, VideoImage.ActualWidth, VideoImage.ActualHeight);                                               
            }

            // Visible markers are scaled by the same ratio and repositioned; hidden ones keep
            // their old coordinates. Only the window's fields change here, not the view model's
            // copies.
            if ( Rectanglex4.Visibility == Visibility.Visible)
            {               
                px4 = px4* ratio;
                py4 = py4* ratio;
                Rectanglex4.SetValue(Canvas.LeftProperty, px4);
                Rectanglex4.SetValue(Canvas.TopProperty, py4);

            }
            if (Rectanglex3.Visibility == Visibility.Visible)
            {
                px3 = px3 * ratio;
                py3 = py3 * ratio;
                Rectanglex3.SetValue(Canvas.LeftProperty, px3);
                Rectanglex3.SetValue(Canvas.TopProperty, py3);
            }
            if (Rectanglex2.Visibility == Visibility.Visible)
            {
                px2 = px2 * ratio;
                py2 = py2 * ratio;
                Rectanglex2.SetValue(Canvas.LeftProperty, px2);
                Rectanglex2.SetValue(Canvas.TopProperty, py2);
            }
            if (Rectanglex1.Visibility == Visibility.Visible)
            {
                px1 = px1 * ratio;
                py1 = py1 * ratio;
                Rectanglex1.SetValue(Canvas.LeftProperty, px1);
                Rectanglex1.SetValue(Canvas.TopProperty, py1);
            }
        }

        /// <summary>
        /// Same toggle as PlayerSizer_Click, applied to VideoImage. A resulting change in
        /// VideoImage's size runs VideoImage_SizeChanged, which rescales rc and the markers.
        /// </summary>
        private void ChangeSize_Click(object sender, RoutedEventArgs e)
        {
            if (VideoImage.Source != null && VideoImage.Stretch == Stretch.None)
            {
                VideoImage.Stretch = Stretch.Uniform;
             

                return;
            }
            if (VideoImage.Source != null && (VideoImage.Source != null && VideoImage.ActualWidth > VideoImage.Source.Width &&
                VideoImage.ActualHeight > VideoImage.Source.Height))
            {
                VideoImage.Stretch = Stretch.None;
               
                return;
            }
        }

        private void ShowFullSize()
        {

        }
        #endregion

        

        #region LocalPoints class
        /// <summary>
        /// Zeros the eight point coordinates on the view model and has it run DeWarpImage again
        /// with them. The window's own px and py fields are left unchanged.
        /// </summary>
        private void SetSelectionBack()
        {
            ((MainWindowViewModel)Application.Current.MainWindow.DataContext).px1 = 0;
            ((MainWindowViewModel)Application.Current.MainWindow.DataContext).py1 = 0;
            ((MainWindowViewModel)Application.Current.MainWindow.DataContext).px2 = 0;
            ((MainWindowViewModel)Application.Current.MainWindow.DataContext).py2 = 0;
            ((MainWindowViewModel)Application.Current.MainWindow.DataContext).px3 = 0;
            ((MainWindowViewModel)Application.Current.MainWindow.DataContext).py3 = 0;
            ((MainWindowViewModel)Application.Current.MainWindow.DataContext).px4 = 0;
            ((MainWindowViewModel)Application.Current.MainWindow.DataContext).py4 = 0;
            ((MainWindowViewModel)Application.Current.MainWindow.DataContext).DeWarpImage();
        }
        /// <summary>
        /// Adorner right-press, the selection button and the full-size button share one reset: hide
        /// the markers, clear the view model's points, then uncheck cropbox so cropbox_Unchecked
        /// detaches the adorner.
        /// </summary>
        private void Adorner_MouseRightButtonDown(object sender, EventArgs e)
        {
            Rectanglex1.Visibility = Visibility.Hidden;
            Rectanglex2.Visibility = Visibility.Hidden;
            Rectanglex3.Visibility = Visibility.Hidden;
            Rectanglex4.Visibility = Visibility.Hidden;

            SetSelectionBack();

            cropbox.IsChecked = false;

                
            
        }

        private void CropSelection_Click(object sender, RoutedEventArgs e)
        {
            Rectanglex1.Visibility = Visibility.Hidden;
            Rectanglex2.Visibility = Visibility.Hidden;
            Rectanglex3.Visibility = Visibility.Hidden;
            Rectanglex4.Visibility = Visibility.Hidden;

            SetSelectionBack();

            cropbox.IsChecked = false;
        }

        private void CropFullsize_Click(object sender, RoutedEventArgs e)
        {
            Rectanglex1.Visibility = Visibility.Hidden;
            Rectanglex2.Visibility = Visibility.Hidden;
            Rectanglex3.Visibility = Visibility.Hidden;
            Rectanglex4.Visibility = Visibility.Hidden;

            SetSelectionBack();

            cropbox.IsChecked = false;
        }

        /// <summary>
        /// Runs CropCommand while cropbox is still checked and the view model holds the current
        /// crop. It then unchecks cropbox and clears the points, so DeWarpImage runs after the
        /// crop.
        /// </summary>
        private void Adorner_LeftMouseDoublePressed(object sender, EventArgs e)
        {
            Rectanglex1.Visibility = Visibility.Hidden;
            Rectanglex2.Visibility = Visibility.Hidden;
            Rectanglex3.Visibility = Visibility.Hidden;
            Rectanglex4.Visibility = Visibility.Hidden;

            ((MainWindowViewModel)Application.Current.MainWindow.DataContext).CropCommand.Execute(sender);
            cropbox.IsChecked = false;

            SetSelectionBack();
        }

        /// <summary>
        /// Clears the points both before and after FullSizeCommand, so DeWarpImage runs twice, once
        /// on each side of the command.
        /// </summary>
        private void Adorner_RightMouseDoublePressed(object sender, EventArgs e)
        {
            Rectanglex1.Visibility = Visibility.Hidden;
            Rectanglex2.Visibility = Visibility.Hidden;
            Rectanglex3.Visibility = Visibility.Hidden;
            Rectanglex4.Visibility = Visibility.Hidden;

            SetSelectionBack();

            ((MainWindowViewModel)Application.Current.MainWindow.DataContext).FullSizeCommand.Execute(sender);
            cropbox.IsChecked = false;

            SetSelectionBack();
        }
        /// <summary>
        /// Set on every left press on the layout root and cleared in ResetRect; MouseMove does
        /// nothing while it is false.
        /// </summary>
        bool _isDragging = false;
        /// <summary>
        /// Chosen once at press time from the Ctrl key, so releasing Ctrl mid-drag does not change
        /// the mode.
        /// </summary>
        bool _isSelectingPoints = false;

        /// <summary>
        /// Ends a press, on button release or when the pointer leaves. In rectangle mode it hides
        /// the rubber band and checks cropbox, whose Checked handler builds the adorner from rc. If
        /// cropbox is already checked, no Checked event fires and the existing adorner stays. A
        /// click without movement also checks cropbox and reuses the previous rc. In point mode,
        /// only a visible marker 4 commits the eight coordinates to the view model and runs
        /// DeWarpImage.
        /// </summary>
        void ResetRect()
        {
            if (_isDragging)
            {
                if (!_isSelectingPoints)
                {
                    Rectangle.Visibility = Visibility.Hidden;
                    cropbox.IsChecked = true;

                }
                else
                {
                    _isSelectingPoints = false;
                    _isDragging = false;
                    if (Rectanglex4.Visibility == Visibility.Visible)
                    {
                        ((MainWindowViewModel)Application.Current.MainWindow.DataContext).px1 = px1;
                        ((MainWindowViewModel)Application.Current.MainWindow.DataContext).py1 = py1;
                        ((MainWindowViewModel)Application.Current.MainWindow.DataContext).px2 = px2;
                        ((MainWindowViewModel)Application.Current.MainWindow.DataContext).py2 = py2;
                        ((MainWindowViewModel)Application.Current.MainWindow.DataContext).px3 = px3;
                        ((MainWindowViewModel)Application.Current.MainWindow.DataContext).py3 = py3;
                        ((MainWindowViewModel)Application.Current.MainWindow.DataContext).px4 = px4;
                        ((MainWindowViewModel)Application.Current.MainWindow.DataContext).py4 = py4;
                        ((MainWindowViewModel)Application.Current.MainWindow.DataContext).DeWarpImage();
                        return;
                    }
                }
                _isDragging = false;
            }
        }
        /// <summary>
        /// Press position in BackPlane coordinates; the rubber band spans from here to the pointer.
        /// </summary>
        Point AnchorPoint = new Point();
        /// <summary>
        /// Starts a press. With Ctrl held, it places the next marker after the highest visible one,
        /// or marker 1 when none is visible, and every Ctrl path returns. Without Ctrl, it only
        /// hides the rubber band until MouseMove shows it again.
        /// </summary>
        private void LayoutRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            var x = this.AnchorPoint.X = e.GetPosition(BackPlane).X;
            var y = this.AnchorPoint.Y = e.GetPosition(BackPlane).Y;

            _isDragging = true;

            if ((Keyboard.IsKeyDown(Key.LeftCtrl)) || (Keyboard.IsKeyDown(Key.RightCtrl)))
            {

                _isSelectingPoints = true;

                // A Ctrl-click with all four markers shown hides them all. The cascade below then
                // falls through to marker 1, and a new set starts at this click.
                if (Rectanglex4.Visibility == Visibility.Visible)
                {
                    Rectanglex1.Visibility = Visibility.Hidden;
                    Rectanglex2.Visibility = Visibility.Hidden;
                    Rectanglex3.Visibility = Visibility.Hidden;
                    Rectanglex4.Visibility = Visibility.Hidden;
                }

                if (Rectanglex3.Visibility == Visibility.Visible)
                {
                    this.px4 = x;
                    this.py4 = y;
                    Rectanglex4.Visibility = Visibility.Visible;
                    // Math.Min against the anchor that was just set returns the click point
                    // itself, so each marker's top-left corner sits on its point.
                    Rectanglex4.SetValue(Canvas.LeftProperty, Math.Min(x, this.AnchorPoint.X));
                    Rectanglex4.SetValue(Canvas.TopProperty, Math.Min(y, this.AnchorPoint.Y));
                    Rectanglex4.Visibility = Visibility.Visible;
                    return;
                }
                else
                {
                    if (Rectanglex2.Visibility == Visibility.Visible)
                    {
                        this.px3 = x;
                        this.py3 = y;
                        Rectanglex3.SetValue(Canvas.LeftProperty, Math.Min(x, this.AnchorPoint.X));
                        Rectanglex3.SetValue(Canvas.TopProperty, Math.Min(y, this.AnchorPoint.Y));
                        Rectanglex3.Visibility = Visibility.Visible;
                        return;
                    }
                    else
                    {
                        if (Rectanglex1.Visibility == Visibility.Visible)
                        {
                            this.px2 = x;
                            this.py2 = y;
                            Rectanglex2.SetValue(Canvas.LeftProperty, Math.Min(x, this.AnchorPoint.X));
                            Rectanglex2.SetValue(Canvas.TopProperty, Math.Min(y, this.AnchorPoint.Y));
                            Rectanglex2.Visibility = Visibility.Visible;
                            return;
                        }
                        else
                        {
                            // A first point is placed while marker 1 is not visible, whether it
                            // is Collapsed as at load or Hidden after a reset.
                            if (Rectanglex1.Visibility != Visibility.Visible)
                            {
                                this.px1 = x;
                                this.py1 = y;
                                Rectanglex1.SetValue(Canvas.LeftProperty, Math.Min(x, this.AnchorPoint.X));
                                Rectanglex1.SetValue(Canvas.TopProperty, Math.Min(y, this.AnchorPoint.Y));
                                Rectanglex1.Visibility = Visibility.Visible;
                                return;
                            }
                        }
                    }

                }


            }

            Rectangle.Visibility = Visibility.Hidden;
        }

        private void LayoutRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ResetRect();
        }

        private void LayoutRoot_MouseLeave(object sender, MouseEventArgs e)
        {
            ResetRect();
        }
        /// <summary>
        /// While a press is active, resizes the rubber band or drags the newest marker.
        /// </summary>
        private void LayoutRoot_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isDragging)
            {
                double x, y;
                x = e.GetPosition(BackPlane).X;
                y = e.GetPosition(BackPlane).Y;
                if (!_isSelectingPoints)
                {
                    Rectangle.SetValue(Canvas.LeftProperty, Math.Min(x, this.AnchorPoint.X));
                    Rectangle.SetValue(Canvas.TopProperty, Math.Min(y, this.AnchorPoint.Y));
                    // Min and Abs normalise the rectangle for any drag direction. Example: anchor
                    // (100, 50) and pointer (40, 80) give left 40, top 50, width 60 and height 30.
                    Rectangle.Width = Math.Abs(x - this.AnchorPoint.X);
                    Rectangle.Height = Math.Abs(y - this.AnchorPoint.Y);

                    if (Rectangle.Visibility != Visibility.Visible)
                    {
                        Rectangle.Visibility = Visibility.Visible;
                    }
                    // rc takes ActualWidth and ActualHeight, which come from the last completed
                    // layout. They can therefore trail the Width and Height just assigned by one
                    // move.
                    rc = new Rect(Math.Min(x, this.AnchorPoint.X), Math.Min(y, this.AnchorPoint.Y), Rectangle.ActualWidth, Rectangle.ActualHeight);

                    return;
                }

                // Markers become visible in order, so the highest-numbered visible marker is the
                // one placed by this press, and it follows the pointer.
                if (Rectanglex4.Visibility == Visibility.Visible)
                {
                    this.px4 = x;
                    this.py4 = y;
                    Rectanglex4.SetValue(Canvas.LeftProperty, Math.Min(x, this.AnchorPoint.X));
                    Rectanglex4.SetValue(Canvas.TopProperty, Math.Min(y, this.AnchorPoint.Y));
                    return;
                }

                if (Rectanglex3.Visibility == Visibility.Visible)
                {
                    this.px3 = x;
                    this.py3 = y;
                    Rectanglex3.SetValue(Canvas.LeftProperty, Math.Min(x, this.AnchorPoint.X));
                    Rectanglex3.SetValue(Canvas.TopProperty, Math.Min(y, this.AnchorPoint.Y));
                    return;

                }

                if (Rectanglex2.Visibility == Visibility.Visible)
                {
                    this.px2 = x;
                    this.py2 = y;
                    Rectanglex2.SetValue(Canvas.LeftProperty, Math.Min(x, this.AnchorPoint.X));
                    Rectanglex2.SetValue(Canvas.TopProperty, Math.Min(y, this.AnchorPoint.Y));
                    return;

                }


                if (Rectanglex1.Visibility == Visibility.Visible)
                {
                    this.px1 = x;
                    this.py1 = y;
                    Rectanglex1.SetValue(Canvas.LeftProperty, Math.Min(x, this.AnchorPoint.X));
                    Rectanglex1.SetValue(Canvas.TopProperty, Math.Min(y, this.AnchorPoint.Y));
                    return;

                }
            }
        }
        #endregion
    }


}
