/*
 * Code-behind for the main window: it handles the custom window chrome, sets the brightness,
 * contrast and gamma sliders from preset buttons, lets the user draw six reference lines (L1–L4,
 * LR, LT) with the mouse, and collects lens-distortion polylines. Drawing a line takes four steps.
 * A line button arms it and disables the settings panels. The next left press on the layout root
 * records anchor points. Mouse moves stretch the armed line to the cursor. The release (ResetRect)
 * writes the endpoints into MainWindowViewModel, shows the line's midpoint handle and rebuilds the
 * Parameter1 text. Video resizes rescale every drawn line. Polylines from LensDistLinePlane are
 * converted to source pixels and passed to the view model's lens-distortion commands.
 */
using DAP.Adorners;
using FenreVik.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using Image = System.Windows.Controls.Image;
using Line = System.Windows.Shapes.Line;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace FenreVik
{
    public partial class MainWindow
    {
        #region Fields

        /// <summary>
        /// Adorner that cropbox_Unchecked removes from the adorner layer of _felCur.
        /// </summary>
        private CroppingAdorner _clp;
        /// <summary>
        /// Margin put back around MainGrid when the window leaves the maximized state; when
        /// maximized the margin is zero so the content fills the screen.
        /// </summary>
        private double MainGridMargin = 10;
        /// <summary>
        /// Stays true until the constructor has run InitializeComponent. Slider values set in XAML
        /// raise ValueChanged while loading, and PaintMotionKernel returns early during that phase.
        /// </summary>
        private bool init = true;

        /// <summary>
        /// Element that currently carries the crop adorner; while it is null, cropbox_Unchecked
        /// does nothing.
        /// </summary>
        private FrameworkElement _felCur;

        /// <summary>
        /// Rectangle in VideoImage coordinates. A zero width means it is not set yet: the first
        /// size change seeds it, and later resizes scale it by the width ratio.
        /// </summary>
        private Rect rc;

        /// <summary>
        /// Set by every left press on the layout root and cleared by ResetRect on release;
        /// ResetRect commits nothing unless it is set.
        /// </summary>
        private bool _isDragging;
        /// <summary>
        /// Marks which line the current drag is drawing. Each is set on press from its armed flag
        /// and cleared in ResetRect. MouseMove and ResetRect test these flags in the fixed order
        /// L1, L2, L3, L4, RGRH, TGTH and handle only the first one that is set.
        /// </summary>
        private bool _isSelectingL1, _isSelectingL2, _isSelectingL3, _isSelectingL4, _isSelectingRGRH, _isSelectingTGTH;
        /// <summary>
        /// Armed flags set by the line buttons, cleared only when a drag for that line is
        /// committed. If several are armed, one press marks all of them as selecting, but each drag
        /// draws and commits only the first in order; the rest stay armed for the following drags.
        /// </summary>
        private bool _isSelectingL1active, _isSelectingL2active, _isSelectingL3active, _isSelectingL4active, _isSelectingRGRHactive, _isSelectingTGTHactive;
        private Point AnchorPoint = new Point();
        /// <summary>
        /// Per-line start points. Each press overwrites all of them with the same BackPlane
        /// position, and each line's X1,Y1 is taken from its own anchor.
        /// </summary>
        private Point AnchorPointL1 = new Point();
        private Point AnchorPointL2 = new Point();
        private Point AnchorPointL3 = new Point();
        private Point AnchorPointL4 = new Point();
        private Point AnchorPointRGRH = new Point();
        private Point AnchorPointTGTH = new Point();

         #endregion

        #region constructors

        /// <summary>
        /// Dragging the thumb moves the window. init is cleared only after InitializeComponent, so
        /// kernel repainting starts once loading is done. Finished lens-distortion polylines reach
        /// NewLineSetEvent through the NewLineSet subscription.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            this.ThumbDrag.DragDelta += new DragDeltaEventHandler(onDragDelta);
            init = false;
            LensDistLinePlane.NewLineSet += NewLineSetEvent;
        }

        #endregion

        /// <summary>
        /// Moves the window by the thumb's drag delta; for example, Left 100 with HorizontalChange
        /// 15 becomes 115. The thumb is hidden while maximized, so no dragging happens then.
        /// </summary>
        void onDragDelta(object sender, DragDeltaEventArgs e)
        {
            this.Left += e.HorizontalChange;
            this.Top += e.VerticalChange;
        }

        #region Brightness-Button

        /// <summary>
        /// The brightness presets (-100, -50, 0, 50, 100) write Slider.Value directly, so anything
        /// listening on BrightnessSlider.Value reacts as if the user had dragged it.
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

        #endregion

        #region Contrast-Button

        /// <summary>
        /// Contrast presets, same pattern as brightness: -100, -50, 0, 50, 100.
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

        #endregion

        #region Gamma-Button

        /// <summary>
        /// Gamma presets 0 to 3; Button_Click_18 sets 2 and Button_Click_17 sets 3, so the handler
        /// numbers don't follow the values.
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

        #endregion Image Enhance-Tools

        /// <summary>
        /// Maximized drops the margin and the rounded corners and hides the drag thumb. Any other
        /// state restores margin 10, 8-pixel corners on MainBorder and bottom-only corners on
        /// MainFooter2. Stretch goes back to Uniform in both cases, so a 1:1 view set by
        /// ChangeSize_Click is lost on any state change.
        /// </summary>
        private void Window_StateChanged_1(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Maximized)
            {
                this.MainGrid.Margin = new Thickness(0);
                this.MainBorder.CornerRadius = new CornerRadius(0, 0, 0, 0);
                this.MainFooter2.CornerRadius = new CornerRadius(0, 0, 0, 0);
                this.ThumbDrag.Visibility = Visibility.Hidden;
            }
            else
            {
                this.MainGrid.Margin = new Thickness(MainGridMargin);
                this.MainBorder.CornerRadius = new CornerRadius(8, 8, 8, 8);
                this.MainFooter2.CornerRadius = new CornerRadius(0, 0, 8, 8);
                this.ThumbDrag.Visibility = Visibility.Visible;
            }
            VideoImage.Stretch = System.Windows.Media.Stretch.Uniform;
        }

        private void VideoImage_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Toggles VideoImage2 between Uniform and None. None is chosen only when the control is
        /// larger than the source in both dimensions, so the 1:1 view never crops. Example: actual
        /// 1200x800 with source 640x480 switches to None, and the next click switches back. A
        /// larger source makes the click do nothing.
        /// </summary>
        private void PlayerSizer_Click(object sender, RoutedEventArgs e)
        {
            if (VideoImage2.Source != null && VideoImage2.Stretch == System.Windows.Media.Stretch.None)
            {
                this.VideoImage2.Stretch = System.Windows.Media.Stretch.Uniform;
            }
            else if (VideoImage2.Source != null && VideoImage2.Source != null && VideoImage2.ActualWidth > VideoImage2.Source.Width && VideoImage2.ActualHeight > VideoImage2.Source.Height)
            {
                this.VideoImage2.Stretch = System.Windows.Media.Stretch.None;
            }
        }

        /// <summary>
        /// ResetLensDist is enabled only after Calculate_Click, so this re-runs the lens-distortion
        /// command with the stored polylines before showing tab 1.
        /// </summary>
        private void SVMStartBt_Click(object sender, RoutedEventArgs e)
        {
            if (ResetLensDist.IsEnabled)
            {
                CalculateIt();
            }
            MainTab.SelectedIndex = 1;
        }

        /// <summary>
        /// Returning to tab 0 hides all lines and resets lens distortion, unless either Ctrl key is
        /// held, which keeps them.
        /// </summary>
        private void Backward_Click(object sender, RoutedEventArgs e)
        {
            if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
            {
                ResetOut();
            }
            MainTab.SelectedIndex = 0;
        }

        /// <summary>
        /// Arms L1 for the next drag. The panels stay disabled until ResetRect re-enables them at
        /// the end of that drag.
        /// </summary>
        private void L1_Click(object sender, RoutedEventArgs e)
        {
            _isSelectingL1active = true;

            set_all_disabled();
        }

        private void L2_Click(object sender, RoutedEventArgs e)
        {
            _isSelectingL2active = true;

            set_all_disabled();
        }

        private void L3_Click(object sender, RoutedEventArgs e)
        {
            _isSelectingL3active = true;

            set_all_disabled();
        }

        private void L4_Click(object sender, RoutedEventArgs e)
        {
            _isSelectingL4active = true;

            set_all_disabled();
        }

        /// <summary>
        /// Arms the LR line, whose endpoints ResetRect stores as PointRG and PointRH.
        /// </summary>
        private void RHRG_Click(object sender, RoutedEventArgs e)
        {
            _isSelectingRGRHactive = true;

            set_all_disabled();
        }

        /// <summary>
        /// Arms the LT line, whose endpoints ResetRect stores as PointTG and PointTH.
        /// </summary>
        private void THTG_Click(object sender, RoutedEventArgs e)
        {
            _isSelectingTGTHactive = true;

            set_all_disabled();
        }

        /// <summary>
        /// The panels stay disabled until the next release after a press on the layout root, where
        /// ResetRect turns them back on.
        /// </summary>
        void set_all_disabled()
        {
            SingleVanishingPoint.IsEnabled = false;
            DoubleVanishingPoint.IsEnabled = false;
            CommonSVMSettig.IsEnabled = false;
        }

        /// <summary>
        /// Hides L3/L4 and their handles, then rebuilds Parameter1. Their coordinates and the view
        /// model's PointE to PointH keep their last values. SetParam1 includes L3/L4 only while
        /// DoubleVanishingPoint is visible.
        /// </summary>
        private void SingleVCheck_Checked(object sender, RoutedEventArgs e)
        {
            LineL3.Visibility = Visibility.Collapsed;
            LineL4.Visibility = Visibility.Collapsed;
            RectL3.Visibility = Visibility.Collapsed;
            RectL4.Visibility = Visibility.Collapsed;
            SetParam1();
        }

        /// <summary>
        /// Hides all six lines and handles but leaves their coordinates and the view-model points
        /// as they are. Then it resets lens distortion: clears pLines, disables ResetLensDist, runs
        /// the view-model reset and shows the front plane.
        /// </summary>
        private void ResetOut()
        {
            LineL1.Visibility = Visibility.Collapsed;
            LineL2.Visibility = Visibility.Collapsed;
            RectL1.Visibility = Visibility.Collapsed;
            RectL2.Visibility = Visibility.Collapsed;


            LineL3.Visibility = Visibility.Collapsed;
            LineL4.Visibility = Visibility.Collapsed;
            RectL3.Visibility = Visibility.Collapsed;
            RectL4.Visibility = Visibility.Collapsed;

            LineLR.Visibility = Visibility.Collapsed;
            LineLT.Visibility = Visibility.Collapsed;
            RectLR.Visibility = Visibility.Collapsed;
            RectLT.Visibility = Visibility.Collapsed;

            ResetLensDistSettings();
        }

        private void RefreshCropImage()
        {
        }

        private void CropChanged(object sender, RoutedEventArgs rea)
        {
            RefreshCropImage();
        }

        private void RemoveCropFromCur()
        {
        }

        private void AddCropToElement(FrameworkElement fel)
        {
        }

        private void cropbox_Checked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Without a current element there is no adorner layer to look up, so the method returns.
        /// </summary>
        private void cropbox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_felCur == null)
            {
                return;
            }
            AdornerLayer ald = AdornerLayer.GetAdornerLayer(_felCur);
            ald.Remove(_clp);
        }

        /// <summary>
        /// The first size change seeds rc as a centred box at 60% of the image; for 1000x500 that
        /// is (200,100,600,300). The view model then receives the new size, and drawn lines are
        /// rescaled so they stay on the same image content.
        /// </summary>
        private void VideoImage_SizeChanged(object sender, SizeChangedEventArgs e)
        {

            if (rc.Width == 0)
            {
                //Incomming and set defaults
                rc = new Rect(VideoImage.ActualWidth * 0.2,
                    VideoImage.ActualHeight * 0.2,
                    VideoImage.ActualWidth * 0.6,
                    VideoImage.ActualHeight * 0.6);
            }
            Size prev = e.PreviousSize;
            Size actSize = e.NewSize;

            ((MainWindowViewModel)(Application.Current.MainWindow.DataContext)).VideoImageSize = e.NewSize;

            // f = new width / old width. The first layout reports a previous width of 0, so
            // nothing is scaled then. Both axes use the width ratio, so lines stay aligned only
            // while height changes in the same proportion. Example: width 800 to 1000 gives f =
            // 1.25, and (80,40)-(400,200) becomes (100,50)-(500,250).
            double f = 0;
            if (prev.Width != 0)
            {
                f = actSize.Width / prev.Width;
                rc = new Rect(rc.X * f, rc.Y * f, rc.Width * f, rc.Height * f);
                LineL1.X1 = LineL1.X1 * f;
                LineL1.X2 = LineL1.X2 * f;
                LineL1.Y1 = LineL1.Y1 * f;
                LineL1.Y2 = LineL1.Y2 * f;

                LineL2.X1 = LineL2.X1 * f;
                LineL2.X2 = LineL2.X2 * f;
                LineL2.Y1 = LineL2.Y1 * f;
                LineL2.Y2 = LineL2.Y2 * f;


                LineL3.X1 = LineL3.X1 * f;
                LineL3.X2 = LineL3.X2 * f;
                LineL3.Y1 = LineL3.Y1 * f;
                LineL3.Y2 = LineL3.Y2 * f;

                LineL4.X1 = LineL4.X1 * f;
                LineL4.X2 = LineL4.X2 * f;
                LineL4.Y1 = LineL4.Y1 * f;
                LineL4.Y2 = LineL4.Y2 * f;

                LineLR.X1 = LineLR.X1 * f;
                LineLR.X2 = LineLR.X2 * f;
                LineLR.Y1 = LineLR.Y1 * f;
                LineLR.Y2 = LineLR.Y2 * f;


                LineLT.X1 = LineLT.X1 * f;
                LineLT.X2 = LineLT.X2 * f;
                LineLT.Y1 = LineLT.Y1 * f;
                LineLT.Y2 = LineLT.Y2 * f;

                // Handles sit at the line midpoint minus 10 on each axis; for (100,50)-(500,250),
                // RectL1 goes to (290,140).
                Canvas.SetLeft(RectL1, ((LineL1.X2 - LineL1.X1) / 2) + LineL1.X1 - 10);
                Canvas.SetTop(RectL1, ((LineL1.Y2 - LineL1.Y1) / 2) + LineL1.Y1 - 10);
                Canvas.SetLeft(RectL2, ((LineL2.X2 - LineL2.X1) / 2) + LineL2.X1 - 10);
                Canvas.SetTop(RectL2, ((LineL2.Y2 - LineL2.Y1) / 2) + LineL2.Y1 - 10);

                Canvas.SetLeft(RectL3, ((LineL3.X2 - LineL3.X1) / 2) + LineL3.X1 - 10);
                Canvas.SetTop(RectL3, ((LineL3.Y2 - LineL3.Y1) / 2) + LineL3.Y1 - 10);
                Canvas.SetLeft(RectL4, ((LineL4.X2 - LineL4.X1) / 2) + LineL4.X1 - 10);
                Canvas.SetTop(RectL4, ((LineL4.Y2 - LineL4.Y1) / 2) + LineL4.Y1 - 10);

                Canvas.SetLeft(RectLR, ((LineLR.X2 - LineLR.X1) / 2) + LineLR.X1 - 10);
                Canvas.SetTop(RectLR, ((LineLR.Y2 - LineLR.Y1) / 2) + LineLR.Y1 - 10);
                Canvas.SetLeft(RectLT, ((LineLT.X2 - LineLT.X1) / 2) + LineLT.X1 - 10);
                Canvas.SetTop(RectLT, ((LineLT.Y2 - LineLT.Y1) / 2) + LineLT.Y1 - 10);

                // Only children whose exact type is Line are scaled. The stored pLines are already
                // in source pixels (see NewLineSetEvent), so they don't depend on display size and
                // are left alone.
                for (int i = LensDistLinePlane.Children.Count - 1; i >= 0; i--)
                {
                    if (LensDistLinePlane.Children[i].GetType() == typeof(Line))
                    {
                        ((Line)LensDistLinePlane.Children[i]).X1 = ((Line)LensDistLinePlane.Children[i]).X1 * f;
                        ((Line)LensDistLinePlane.Children[i]).X2 = ((Line)LensDistLinePlane.Children[i]).X2 * f;
                        ((Line)LensDistLinePlane.Children[i]).Y1 = ((Line)LensDistLinePlane.Children[i]).Y1 * f;
                        ((Line)LensDistLinePlane.Children[i]).Y2 = ((Line)LensDistLinePlane.Children[i]).Y2 * f;
                    }
                }
            }
        }

        /// <summary>
        /// Same toggle as PlayerSizer_Click, for VideoImage: 1:1 only when the control exceeds the
        /// source in both dimensions, otherwise Uniform.
        /// </summary>
        private void ChangeSize_Click(object sender, RoutedEventArgs e)
        {
            if (VideoImage.Source != null && VideoImage.Stretch == System.Windows.Media.Stretch.None)
            {
                this.VideoImage.Stretch = System.Windows.Media.Stretch.Uniform;
            }
            else if (VideoImage.Source != null && VideoImage.Source != null && VideoImage.ActualWidth > VideoImage.Source.Width && VideoImage.ActualHeight > VideoImage.Source.Height)
            {
                this.VideoImage.Stretch = System.Windows.Media.Stretch.None;
            }
        }

        private void ShowFullSize()  
        {
        }

        private void Adorner_MouseRightButtonDown(object sender, EventArgs e)
        {
        }

        private void CropSelection_Click(object sender, RoutedEventArgs e)
        {
        }

        private void CropFullsize_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Adorner_LeftMouseDoublePressed(object sender, EventArgs e)
        {
        }

        private void Adorner_RightMouseDoublePressed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs on every left release. It does nothing unless a press started a drag, and otherwise
        /// always re-enables the panels. Only the first selecting line in order is committed.
        /// Endpoints go to the view model as (x, y, 1) vectors in BackPlane coordinates: L1 to A/B,
        /// L2 to C/D, L3 to E/F, L4 to G/H, LR to RG/RH, LT to TG/TH. A press and release without
        /// movement commits the line's previous coordinates.
        /// </summary>
        private void ResetRect()
        {
            if (_isDragging)
            {
                SingleVanishingPoint.IsEnabled = true;
                DoubleVanishingPoint.IsEnabled = true;
                CommonSVMSettig.IsEnabled = true;
                if (_isSelectingL1)
                {
                    // Clearing both flags disarms L1, so the next drag no longer redraws it.
                    _isSelectingL1 = false;
                    _isSelectingL1active = false;

                    MainWindowViewModel dataContext = Application.Current.MainWindow.DataContext as MainWindowViewModel;
                    dataContext.PointA = new Vector3D(LineL1.X1, LineL1.Y1, 1);
                    dataContext.PointB = new Vector3D(LineL1.X2, LineL1.Y2, 1);


                    Canvas.SetLeft(RectL1, ((LineL1.X2 - LineL1.X1) / 2) + LineL1.X1 - 10);
                    Canvas.SetTop(RectL1, ((LineL1.Y2 - LineL1.Y1) / 2) + LineL1.Y1 - 10);
                    RectL1.Visibility = Visibility.Visible;
                }
                else if (_isSelectingL2)
                {
                    _isSelectingL2 = false;
                    _isSelectingL2active = false;

                    MainWindowViewModel dataContext = Application.Current.MainWindow.DataContext as MainWindowViewModel;
                    dataContext.PointC = new Vector3D(LineL2.X1, LineL2.Y1, 1);
                    dataContext.PointD = new Vector3D(LineL2.X2, LineL2.Y2, 1);


                    Canvas.SetLeft(RectL2, ((LineL2.X2 - LineL2.X1) / 2) + LineL2.X1 - 10);
                    Canvas.SetTop(RectL2, ((LineL2.Y2 - LineL2.Y1) / 2) + LineL2.Y1 - 10);
                    RectL2.Visibility = Visibility.Visible;
                }
                else if (_isSelectingL3)
                {
                    _isSelectingL3 = false;
                    _isSelectingL3active = false;

                    MainWindowViewModel dataContext = Application.Current.MainWindow.DataContext as MainWindowViewModel;
                    dataContext.PointE = new Vector3D(LineL3.X1, LineL3.Y1, 1);
                    dataContext.PointF = new Vector3D(LineL3.X2, LineL3.Y2, 1);


                    Canvas.SetLeft(RectL3, ((LineL3.X2 - LineL3.X1) / 2) + LineL3.X1 - 10);
                    Canvas.SetTop(RectL3, ((LineL3.Y2 - LineL3.Y1) / 2) + LineL3.Y1 - 10);
                    RectL3.Visibility = Visibility.Visible;
                }
                else if (_isSelectingL4)
                {
                    _isSelectingL4 = false;
                    _isSelectingL4active = false;

                    MainWindowViewModel dataContext = Application.Current.MainWindow.DataContext as MainWindowViewModel;
                    dataContext.PointG = new Vector3D(LineL4.X1, LineL4.Y1, 1);
                    dataContext.PointH = new Vector3D(LineL4.X2, LineL4.Y2, 1);


                    Canvas.SetLeft(RectL4, ((LineL4.X2 - LineL4.X1) / 2) + LineL4.X1 - 10);
                    Canvas.SetTop(RectL4, ((LineL4.Y2 - LineL4.Y1) / 2) + LineL4.Y1 - 10);
                    RectL4.Visibility = Visibility.Visible;
                }
                else if (_isSelectingRGRH)
                {
                    _isSelectingRGRH = false;
                    _isSelectingRGRHactive = false;

                    MainWindowViewModel dataContext = Application.Current.MainWindow.DataContext as MainWindowViewModel;
                    dataContext.PointRG = new Vector3D(LineLR.X1, LineLR.Y1, 1);
                    dataContext.PointRH = new Vector3D(LineLR.X2, LineLR.Y2, 1);
                    Canvas.SetLeft(RectLR, ((LineLR.X2 - LineLR.X1) / 2) + LineLR.X1 - 10);
                    Canvas.SetTop(RectLR, ((LineLR.Y2 - LineLR.Y1) / 2) + LineLR.Y1 - 10);
                    RectLR.Visibility = Visibility.Visible;
                }
                else if (_isSelectingTGTH)
                {
                    _isSelectingTGTH = false;
                    _isSelectingTGTHactive = false;

                    MainWindowViewModel dataContext = Application.Current.MainWindow.DataContext as MainWindowViewModel;
                    dataContext.PointTG = new Vector3D(LineLT.X1, LineLT.Y1, 1);
                    dataContext.PointTH = new Vector3D(LineLT.X2, LineLT.Y2, 1);

                    Canvas.SetLeft(RectLT, ((LineLT.X2 - LineLT.X1) / 2) + LineLT.X1 - 10);
                    Canvas.SetTop(RectLT, ((LineLT.Y2 - LineLT.Y1) / 2) + LineLT.Y1 - 10);
                    RectLT.Visibility = Visibility.Visible;
                }
                // Runs after every drag, even one with no line armed, so Parameter1 always matches
                // the current line coordinates.
                SetParam1();
                _isDragging = false;
            }
        }


        /// <summary>
        /// Builds one text line per reference line, with coordinates truncated to int, such as
        /// "L1(12,34,56,78)" for 12.9 → 12. The leading "\n" makes the text start with an empty
        /// line.
        /// </summary>
        private void SetParam1()
        {
            StringBuilder parameters = new StringBuilder();
            parameters.AppendLine(string.Format("\nL1({0},{1},{2},{3})", (int)LineL1.X1, (int)LineL1.Y1, (int)LineL1.X2, (int)LineL1.Y2));
            parameters.AppendLine(string.Format("L2({0},{1},{2},{3})", (int)LineL2.X1, (int)LineL2.Y1, (int)LineL2.X2, (int)LineL2.Y2));
            // IsVisible is false when the element or any ancestor is hidden or not rendered, so a
            // hidden DoubleVanishingPoint panel drops L3 and L4 from the text.
            if (DoubleVanishingPoint.IsVisible)
            {
                parameters.AppendLine(string.Format("L3({0},{1},{2},{3})", (int)LineL3.X1, (int)LineL3.Y1, (int)LineL3.X2, (int)LineL3.Y2));
                parameters.AppendLine(string.Format("L4({0},{1},{2},{3})", (int)LineL4.X1, (int)LineL4.Y1, (int)LineL4.X2, (int)LineL4.Y2));
            }
            parameters.AppendLine(string.Format("LR({0},{1},{2},{3})", (int)LineLR.X1, (int)LineLR.Y1, (int)LineLR.X2, (int)LineLR.Y2));
            parameters.AppendLine(string.Format("LT({0},{1},{2},{3})", (int)LineLT.X1, (int)LineLT.Y1, (int)LineLT.X2, (int)LineLT.Y2));

            ((MainWindowViewModel)(Application.Current.MainWindow.DataContext)).Parameter1 = parameters.ToString();
        }

        /// <summary>
        /// Every anchor gets the same press position relative to BackPlane, even though the event
        /// comes from the layout root. Presses outside BackPlane can therefore give negative or
        /// oversized coordinates.
        /// </summary>
        private void LayoutRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AnchorPoint.X = e.GetPosition(BackPlane).X;
            AnchorPoint.Y = e.GetPosition(BackPlane).Y;

            AnchorPointL1.X = e.GetPosition(BackPlane).X;
            AnchorPointL1.Y = e.GetPosition(BackPlane).Y;
            AnchorPointL2.X = e.GetPosition(BackPlane).X;
            AnchorPointL2.Y = e.GetPosition(BackPlane).Y;

            AnchorPointL3.X = e.GetPosition(BackPlane).X;
            AnchorPointL3.Y = e.GetPosition(BackPlane).Y;
            AnchorPointL4.X = e.GetPosition(BackPlane).X;
            AnchorPointL4.Y = e.GetPosition(BackPlane).Y;

            AnchorPointRGRH.X = e.GetPosition(BackPlane).X;
            AnchorPointRGRH.Y = e.GetPosition(BackPlane).Y;
            AnchorPointTGTH.X = e.GetPosition(BackPlane).X;
            AnchorPointTGTH.Y = e.GetPosition(BackPlane).Y;

            // Set even when no line is armed; the release then only re-enables the panels and
            // rebuilds Parameter1.
            _isDragging = true;
            if (_isSelectingL1active)
            {
                // The handle of an armed line is hidden while it is redrawn; ResetRect places it
                // again at the new midpoint.
                RectL1.Visibility = Visibility.Collapsed;
                _isSelectingL1 = true;
            }
            if (_isSelectingL2active)
            {
                RectL2.Visibility = Visibility.Collapsed;
                _isSelectingL2 = true;
            }
            if (_isSelectingL3active)
            {
                RectL3.Visibility = Visibility.Collapsed;
                _isSelectingL3 = true;
            }
            if (_isSelectingL4active)
            {
                RectL4.Visibility = Visibility.Collapsed;
                _isSelectingL4 = true;
            }
            if (_isSelectingRGRHactive)
            {
                RectLR.Visibility = Visibility.Collapsed;
                _isSelectingRGRH = true;
            }
            if (_isSelectingTGTHactive)
            {
                RectLT.Visibility = Visibility.Collapsed;
                _isSelectingTGTH = true;
            }
        }

        private void LayoutRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ResetRect();
        }

        private void LayoutRoot_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// While dragging, the first selecting line in order runs from its anchor to the cursor. If
        /// the cursor equals the anchor, the method returns, so a line is never reduced to a single
        /// point. A collapsed line becomes visible on the first real move.
        /// </summary>
        private void LayoutRoot_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isDragging)
            {
                double xMove, yMove;
                Point CorMove;
                CorMove = e.GetPosition(BackPlane);
                xMove = CorMove.X;
                yMove = e.GetPosition(BackPlane).Y;

                if (_isSelectingL1)
                {
                    if (AnchorPointL1.X == xMove && AnchorPointL1.Y == yMove)
                    {
                        return;
                    }
                    LineL1.X1 = AnchorPointL1.X;
                    LineL1.X2 = xMove;
                    LineL1.Y1 = AnchorPointL1.Y;
                    LineL1.Y2 = yMove;
                    if (LineL1.Visibility == Visibility.Collapsed)
                    {
                        LineL1.Visibility = Visibility.Visible;
                    }
                }
                else if (_isSelectingL2)
                {
                    if (AnchorPointL2.X == xMove && AnchorPointL2.Y == yMove)
                    {
                        return;
                    }
                    LineL2.X1 = AnchorPointL2.X;
                    LineL2.X2 = xMove;
                    LineL2.Y1 = AnchorPointL2.Y;
                    LineL2.Y2 = yMove;
                    if (LineL2.Visibility == Visibility.Collapsed)
                    {
                        LineL2.Visibility = Visibility.Visible;
                    }
                }

                else if (_isSelectingL3)
                {
                    if (AnchorPointL3.X == xMove && AnchorPointL3.Y == yMove)
                    {
                        return;
                    }
                    LineL3.X1 = AnchorPointL3.X;
                    LineL3.X2 = xMove;
                    LineL3.Y1 = AnchorPointL3.Y;
                    LineL3.Y2 = yMove;
                    if (LineL3.Visibility == Visibility.Collapsed)
                    {
                        LineL3.Visibility = Visibility.Visible;
                    }
                }
                else if (_isSelectingL4)
                {
                    if (AnchorPointL4.X == xMove && AnchorPointL4.Y == yMove)
                    {
                        return;
                    }
                    LineL4.X1 = AnchorPointL4.X;
                    LineL4.X2 = xMove;
                    LineL4.Y1 = AnchorPointL4.Y;
                    LineL4.Y2 = yMove;
                    if (LineL4.Visibility == Visibility.Collapsed)
                    {
                        LineL4.Visibility = Visibility.Visible;
                    }
                }
                else if (_isSelectingRGRH)
                {
                    if (AnchorPointRGRH.X == xMove && AnchorPointRGRH.Y == yMove)
                    {
                        return;
                    }
                    LineLR.X1 = AnchorPointRGRH.X;
                    LineLR.X2 = xMove;
                    LineLR.Y1 = AnchorPointRGRH.Y;
                    LineLR.Y2 = yMove;
                    if (LineLR.Visibility == Visibility.Collapsed)
                    {
                        LineLR.Visibility = Visibility.Visible;
                    }
                }
                else if (_isSelectingTGTH)
                {
                    if (AnchorPointTGTH.X == xMove && AnchorPointTGTH.Y == yMove)
                    {
                        return;
                    }
                    LineLT.X1 = AnchorPointTGTH.X;
                    LineLT.X2 = xMove;
                    LineLT.Y1 = AnchorPointTGTH.Y;
                    LineLT.Y2 = yMove;
                    if (LineLT.Visibility == Visibility.Collapsed)
                    {
                        LineLT.Visibility = Visibility.Visible;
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

        private void PaintMotionKernel()
        {
            if (init)
                return;
        }

        /// <summary>
        /// 180 degrees gives π and 90 gives π/2.
        /// </summary>
        public double DegreeToRadian(double angle)
        {
            return System.Math.PI * angle / 180.0;
        }
        /// <summary>
        /// Inverse of DegreeToRadian: π gives 180.
        /// </summary>
        double RadianToDegree(double angle)
        {
            return angle * (180.0 / System.Math.PI);
        }

        private void KernelSizeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            PaintMotionKernel();
        }

        #region LensDistort

        /// <summary>
        /// Empties the stored polylines and removes the drawn Line children. The loop runs
        /// backwards so removals don't shift indices still to be visited. Calculate and ClearLines
        /// stay disabled until NewLineSetEvent enables them again.
        /// </summary>
        private void ClearLines_Click(object sender, RoutedEventArgs e)
        {
            LensDistLinePlane.pLines.Clear();
            for (int i = LensDistLinePlane.Children.Count - 1; i >= 0; i--)
            {
                if (LensDistLinePlane.Children[i].GetType() == typeof(Line))
                {
                    LensDistLinePlane.Children.Remove(LensDistLinePlane.Children[i]);
                }
            }
            Calculate.IsEnabled = false;
            ClearLines.IsEnabled = false;
        }

        /// <summary>
        /// ResetLensDist is enabled here, which also makes SVMStartBt_Click recompute. The drawn
        /// lines are removed, but pLines is kept, so the same polylines can be passed again later.
        /// Parameter2 is written before the command runs.
        /// </summary>
        private void Calculate_Click(object sender, RoutedEventArgs e)
        {
            Calculate.IsEnabled = false;
            ClearLines.IsEnabled = false;
            ResetLensDist.IsEnabled = true;
            for (int i = LensDistLinePlane.Children.Count - 1; i >= 0; i--)
            {
                if (LensDistLinePlane.Children[i].GetType() == typeof(Line))
                {
                    LensDistLinePlane.Children.Remove(LensDistLinePlane.Children[i]);
                }
            }
            SetParam2();
            LensDistLineFrontPlane.Visibility = Visibility.Hidden;
            CalculateIt();
        }

        private void CalculateIt()
        {
            ((MainWindowViewModel)(Application.Current.MainWindow.DataContext)).ExecuteSVMLensDistCommand(LensDistLinePlane.pLines);
        }

        /// <summary>
        /// One text line per stored polyline, such as "L(P(10,20)P(30,40))", in source pixels
        /// truncated to int.
        /// </summary>
        private void SetParam2()
        {
            StringBuilder parameters = new StringBuilder();
            parameters.AppendLine("Lens distortion parameter:");
            foreach (Polyline pPoly in LensDistLinePlane.pLines)
            { 
                parameters.Append("L(");
                foreach (Point p in pPoly.Points)
                {
                    parameters.Append(string.Format("P({0},{1})", (int)p.X, (int)p.Y));
                }
                parameters.Append(")\n");
            }
            ((MainWindowViewModel)(Application.Current.MainWindow.DataContext)).Parameter2 = parameters.ToString();
        }

        private void ResetLensDist_Click(object sender, RoutedEventArgs e)
        {
            ResetLensDistSettings();
        }
        /// <summary>
        /// Shared by the reset button and ResetOut. The front plane is made visible again, which
        /// reverses the hiding done in Calculate_Click.
        /// </summary>
        private void ResetLensDistSettings()
        {
            LensDistLinePlane.pLines.Clear();
            ResetLensDist.IsEnabled = false;
            ((MainWindowViewModel)(Application.Current.MainWindow.DataContext)).ExecuteResetLensDistCommand();

            LensDistLineFrontPlane.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Copies the finished polyline into source pixels using the height ratio for both axes.
        /// Example: source height 1080 shown at 540 gives factor 2, so (100,50) becomes (200,100).
        /// The sender must be a Polyline and VideoImage must have a source; otherwise the method
        /// throws.
        /// </summary>
        private void NewLineSetEvent(object sender, EventArgs e)
        {
            Polyline l = sender as Polyline;
            Polyline cloneL = new Polyline();
            double scaleH = VideoImage.Source.Height / VideoImage.ActualHeight;
            for (int i = 0; i < l.Points.Count; i++)
            {
              cloneL.Points.Add(new Point(l.Points[i].X * scaleH, l.Points[i].Y * scaleH));
            }
            LensDistLinePlane.pLines.Add(cloneL);

            this.ClearLines.IsEnabled = true;
            // Calculate is enabled only when the first stored polyline has at least three points.
            // Later polylines don't affect this, and once enabled it stays so until ClearLines or
            // Calculate disables it.
            if (LensDistLinePlane.pLines[0].Points.Count > 2)
            {
                this.Calculate.IsEnabled = true;
            }
        }
        #endregion
    }
}
