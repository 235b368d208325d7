/*
 * Reacts to events from background work on video files (triple-thumbnail extraction, MD5 hashing,
 * scene segmentation and report building) and loads plugin definitions from XML files. Worker
 * callbacks push their results onto the UI thread through _dispatcher.Invoke. There they update
 * the shared in-memory list _videoitems, write through _DatabaseClass, set toSave, and re-read
 * _SelectedVideoTable when the affected item is the one on show. The Process* handlers move a work
 * item from waiting to running and the Finished* handlers move it from running to completed, so
 * the QStats counters stay balanced only if each start event is followed by its finish event.
 * Image helpers resize, screenshot and convert bitmaps, and the Win32 layout types mirror native
 * POINT, RECT, MONITORINFO and MINMAXINFO.
 */
using AlphaChiTech.Virtualization;
using Forensic_Video_Report.DataAccess;
using Forensic_Video_Report.Model;
using Forensic_Video_Report.Properties;
using libavewfPlay;
using libavewfsave;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;
using Forms = System.Windows.Forms;

namespace Forensic_Video_Report.ViewModel
{
    public partial class MainWindowViewModel : WorkspaceViewModel
    {
        #region fields

        /// <summary>
        /// Lock objects are static, so one instance of each is shared by every instance of this
        /// view model.
        /// </summary>
        private static readonly object _locker = new object();
        private static readonly object _XTlocker = new object();
        private static readonly object _PLUGINlocker = new object();
        private static readonly int _maxRecentDocs = 10;
        /// <summary>
        /// Verbatim string, so the backslashes separating the registry subkeys are kept literally.
        /// </summary>
        private static readonly string _memoEditorPath = @"Software\Contoso Labs\Forensic Video Report 5.0\Recent";
        private static object _syncLock = new object();
        private static readonly object _locker_AddVideo = new object();
        #endregion // Fields

        #region Private Helpers
        /// <summary>
        /// Called when a triple-thumbnail work item ends. It updates the queue counters, then finds
        /// the item's VideoItem by slot and Id. For a plugin item with UFED set, it builds a
        /// composite image of the three stored frames, saves it as a JPEG next to the video, and
        /// sends a description of it. Last, it starts segmentation through SegmentationSelector.
        /// </summary>
        private void FinishedExecuteTripleVideo(object sender, EventArgs e)
        {
            // `as` yields null for any other sender type; the later TSItem.ID access then throws
            // inside the try and ends in the error message box.
            WorkItem TSItem = sender as WorkItem;

            // Invoke is synchronous: the worker thread waits until this lambda has run on the UI
            // thread, so the counters and _videoitems are only touched there.
            _dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    // Undoes the running increment made by ProcessExecuteTripleVideo and counts
                    // the item as completed, then tells the UI to refresh QStats.
                    ThreadPoolRunning--;
                    ThreadPoolCompleted++;
                    OnPropertyChanged("QStats");


                    // Only the item currently shown needs its detail table re-read, so the new
                    // thumbnails appear without reselecting it.
                    if (_SelectedVideoItem != null)
                        if (TSItem.ID == _SelectedVideoItem.Id)
                        {
                            _DatabaseClass.ReadCurrentVideoDB(ref _SelectedVideoTable, _SelectedVideoItem.Id);
                            OnPropertyChanged("SelectedVideoItemTable");
                        }

                    // POSITION is 1-based, so position 5 reads slot 4. The slot is only a first
                    // guess; the Id comparison below confirms it, and the item is otherwise found
                    // by the fallbacks.
                    VideoItem CurrentVideoItem = _videoitems.ElementAt(TSItem.POSITION - 1);
                    if (CurrentVideoItem != null)
                    {
                        if (TSItem.ID != CurrentVideoItem.Id)
                        { // Wenn nicht finde das Element nochmal
                            // With POSITION 1 there is no earlier slot, so slot 0 is read
                            // again, and the scan by Id follows.
                            CurrentVideoItem = _videoitems.ElementAt(Math.Max(TSItem.POSITION - 2, 0));
                            if (CurrentVideoItem != null)
                                if (TSItem.ID != CurrentVideoItem.Id)
                                    CurrentVideoItem = (from X in _videoitems where X.Id == TSItem.ID select X).FirstOrDefault();
                        }

                        // Only items marked as plugin items get the composite image and the start
                        // of segmentation; other items end here.
                        if (CurrentVideoItem != null)
                            if (CurrentVideoItem.IsPlugin)
                            {
                                if (UFED)
                                {
                                    DataTable dt = new DataTable();
                                    // Reads this item's row from the database; the first row's
                                    // Triple1..Triple3 columns hold encoded image bytes and
                                    // TripleDuration1..3 hold the time labels as strings.
                                    _DatabaseClass.ReadCurrentVideoDB(ref dt, CurrentVideoItem.Id);
                                    if (dt.Rows.Count > 0)
                                    {
                                        // The streams are left open, as an Image created by
                                        // Image.FromStream reads from its stream for as long as
                                        // the image is alive.
                                        MemoryStream Trip1Stream = new MemoryStream((byte[])dt.Rows[0]["Triple1"], false);
                                        Image d1 = Image.FromStream(Trip1Stream);
                                        MemoryStream Trip2Stream = new MemoryStream((byte[])dt.Rows[0]["Triple2"], false);
                                        Image d2 = Image.FromStream(Trip2Stream);
                                        MemoryStream Trip3Stream = new MemoryStream((byte[])dt.Rows[0]["Triple3"], false);
                                        Image d3 = Image.FromStream(Trip3Stream);

                                        // The Windows Forms control serves as a layout: its three
                                        // picture boxes and time labels are filled and then
                                        // rendered off screen.
                                        ScanUserControl scan = new ScanUserControl();
                                        scan.PictureBoxVideo1.Image = d1;
                                        scan.PictureBoxVideo2.Image = d2;
                                        scan.PictureBoxVideo3.Image = d3;
                                        scan.lblTime1.Text = (String)dt.Rows[0]["TripleDuration1"];
                                        scan.lblTime2.Text = (String)dt.Rows[0]["TripleDuration2"];
                                        scan.lblTime3.Text = (String)dt.Rows[0]["TripleDuration3"];

                                        // The bitmap takes the panel's size, and DrawToBitmap
                                        // paints the panel with its child controls into it.
                                        Bitmap Trippelbimage = new Bitmap(scan.PanelVideo.Width, scan.PanelVideo.Height);
                                        scan.PanelVideo.DrawToBitmap(Trippelbimage, new Rectangle(0, 0, Trippelbimage.Width, Trippelbimage.Height));

                                        FileInfo TheVideoItem = new FileInfo(CurrentVideoItem.FullName);
                                        // The JPEG goes into the video's own folder, named after
                                        // FileName plus ".jpg": with directory D:\case and
                                        // FileName clip this gives D:\case\clip.jpg.
                                        String TheTrippleitemImageFull = TheVideoItem.DirectoryName + @"\" + CurrentVideoItem.FileName + ".jpg";
                                        Trippelbimage.Save(TheTrippleitemImageFull, ImageFormat.Jpeg);

                                        // Volume, type and full name are set to a single space;
                                        // only the name, the plugin's external Id and the JPEG
                                        // path describe the image.
                                        PROCESSITEM PI = new PROCESSITEM();
                                        PI.ITEMVOLUME = " ";
                                        PI.ITEMYPE = " ";
                                        PI.ITEMFULLNAME = " ";

                                        PI.ITEMNAME = CurrentVideoItem.FileName + ".jpg";
                                        PI.ITEMID = CurrentVideoItem.PluginExternID.ToString();
                                        PI.ITEMFILE = TheTrippleitemImageFull;
                                        if (UFED)
                                        {
                                            // The item is serialized by ToFrameString and passed
                                            // to SingleInstance.SendPipeRequestFVRUFEDWRAPPER.
                                            SingleInstance.SendPipeRequestFVRUFEDWRAPPER(PI.ToFrameString());
                                        }

                                        // The bitmap is released only after it has been saved and
                                        // announced; the three source images are not disposed
                                        // here.
                                        Trippelbimage.Dispose();
                                    }
                                }

                                // Runs for every plugin item, whether UFED is set or not.
                                SegmentationSelector(CurrentVideoItem, false, true); //Sollte AUCH bei Thumbs schon laufen
                            }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are shown and not rethrown, so the worker's event call returns
                    // normally.
                    System.Windows.MessageBox.Show(string.Format("FinishedExecuteTripleVideo:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }));
        }
        /// <summary>
        /// Start event of a triple work item: moves one item from waiting to running on the UI
        /// thread.
        /// </summary>
        private void ProcessExecuteTripleVideo(object sender, EventArgs e)
        {
            _dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                ThreadPoolWaiting--;
                ThreadPoolRunning++;
                OnPropertyChanged("QStats"); ;
            }));
        }
        /// <summary>
        /// Finish event of a hash work item; only the queue counters change here, the hash itself
        /// is stored by HashQueueMD5Ready.
        /// </summary>
        private void FinishedExecuteHashVideo(object sender, EventArgs e)
        {
            _dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    ThreadPoolRunning--;
                    ThreadPoolCompleted++;
                    OnPropertyChanged("QStats");
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(string.Format("FinishedExecuteTripleVideo:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }));
        }
        /// <summary>
        /// Start event of a hash work item, the counterpart to FinishedExecuteHashVideo.
        /// </summary>
        private void ProcessExecuteHashVideo(object sender, EventArgs e)
        {
            _dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                ThreadPoolWaiting--;
                ThreadPoolRunning++;
                OnPropertyChanged("QStats"); ;
            }));
        }

        /// <summary>
        /// This Event is called when the Thread produces a new Image from the Video File
        /// </summary>
        private void TripleNewBitmap(object sender, EventArgs e)
        {
            // Direct cast outside the try: any other sender type throws InvalidCastException back
            // to the thread that raised the event.
            libaveventhandler libaveventclass = (libaveventhandler)sender;

            // A temporary VideoItem that carries only the file Id, the frame and its position to
            // UpdateVideoDB_Thumbs; it is not the item in _videoitems.
            VideoItem CurrentVideoItem = new VideoItem(libaveventclass.FileID, 0, "...");
            _dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    if (CurrentVideoItem != null)
                    {
                        // frameno 1 to 3 fill the three triple slots. Frame 1 also becomes the
                        // list thumbnail; any other number writes nothing but still sets toSave
                        // and refreshes the selected table.
                        if (libaveventclass.frameno == 1)
                        {
                            CurrentVideoItem.bTripleThumb1 = libaveventclass.Frame;
                            CurrentVideoItem.longTripleDuration1 = libaveventclass.position;

                            _DatabaseClass.UpdateVideoDB_Thumbs(CurrentVideoItem, 1);
                            // Same lookup as elsewhere: slot POSITIONID-1, then POSITIONID-2 (slot
                            // 0 when POSITIONID is 1), then a scan by FileID.
                            VideoItem TheVideoItemToUpdate = _videoitems.ElementAt(libaveventclass.POSITIONID - 1);

                            if (TheVideoItemToUpdate != null)
                                if (libaveventclass.FileID != TheVideoItemToUpdate.Id)
                                { // Wenn nicht finde das Element nochmal
                                    TheVideoItemToUpdate = _videoitems.ElementAt(Math.Max(libaveventclass.POSITIONID - 2, 0));
                                    if (TheVideoItemToUpdate != null)
                                        if (libaveventclass.FileID != TheVideoItemToUpdate.Id)
                                            TheVideoItemToUpdate = (from X in _videoitems where X.Id == libaveventclass.FileID select X).FirstOrDefault();
                                }

                            if (TheVideoItemToUpdate != null)
                            {
                                // The list thumbnail is shrunk to fit 200 pixels, while the
                                // database keeps the full frame.
                                TheVideoItemToUpdate.bThumbnail = ResizeImage(libaveventclass.Frame, 200);
                                TheVideoItemToUpdate.UpdateVideoitem(); ;
                            }
                        }
                        else
                        if (libaveventclass.frameno == 2)
                        {
                            CurrentVideoItem.bTripleThumb2 = libaveventclass.Frame;
                            CurrentVideoItem.longTripleDuration2 = libaveventclass.position;
                            _DatabaseClass.UpdateVideoDB_Thumbs(CurrentVideoItem, 2);
                        }
                        else
                        if (libaveventclass.frameno == 3)
                        {
                            CurrentVideoItem.bTripleThumb3 = libaveventclass.Frame;
                            CurrentVideoItem.longTripleDuration3 = libaveventclass.position;
                            _DatabaseClass.UpdateVideoDB_Thumbs(CurrentVideoItem, 3);
                        }
                        // Marks the document as changed.
                        toSave = true;

                        if (_SelectedVideoItem != null)
                            if (CurrentVideoItem.Id == _SelectedVideoItem.Id)
                            {
                                _DatabaseClass.ReadCurrentVideoDB(ref _SelectedVideoTable, _SelectedVideoItem.Id);
                                OnPropertyChanged("SelectedVideoItemTable");
                            }
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(string.Format("TripleNewBitmap:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }));
            // Invoke has returned by this point, so the lambda no longer uses the temporary item
            // when it is disposed.
            CurrentVideoItem.Dispose();
            // Forces a full collection and blocks this thread until pending finalizers, such as
            // those of released frame bitmaps, have run.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        private void VideoItemMD5Ready(object sender, EventArgs e)
        {
            // Direct cast: the sender must be the VideoItem itself. Its hash is written to the
            // database on the calling thread, before the switch to the UI thread.
            VideoItem CurrentVideoItem = (VideoItem)sender;
            _DatabaseClass.UpdateVideoDB_MD5Hash(CurrentVideoItem);
            _dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    if (CurrentVideoItem != null)
                    {
                        // Here toSave is set only when the hashed item is the selected one, unlike
                        // TripleNewBitmap, which sets it for every frame.
                        CurrentVideoItem.IsHasMD5 = true;
                        if (_SelectedVideoItem != null)
                            if (CurrentVideoItem.Id == _SelectedVideoItem.Id)
                            {
                                _DatabaseClass.ReadCurrentVideoDB(ref _SelectedVideoTable, (int)CurrentVideoItem.Id);
                                OnPropertyChanged("SelectedVideoItemTable");
                                toSave = true;
                            }
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(string.Format("VideoItemMD5Ready:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }));
        }
        private void HashQueueMD5Ready(object sender, EventArgs e)
        {
            // Sender is the hash work item; its ID and POSITION locate the VideoItem, and
            // Md5Hash() supplies the value.
            ThreadWorkItemMD5 CurrentVideoItem = (ThreadWorkItemMD5)sender;

            _dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    // The Id is read once inside the UI-thread lambda and used for all three
                    // lookup steps.
                    Int64 CurrentVideoItemID = CurrentVideoItem.ID;
                    VideoItem TheVideoItemToUpdate = _videoitems.ElementAt(CurrentVideoItem.POSITION - 1);
                    if (TheVideoItemToUpdate != null)
                        if (CurrentVideoItemID != TheVideoItemToUpdate.Id)
                        {
                            // Versuche es ein Stück hinter der Position
                            TheVideoItemToUpdate = _videoitems.ElementAt(Math.Max(CurrentVideoItem.POSITION - 2, 0));
                            if (TheVideoItemToUpdate != null)
                                if (CurrentVideoItemID != TheVideoItemToUpdate.Id)
                                {
                                    // Sonst weit Suchen .... Sollte normal nicht vorkommen .... nur wenn der User rumwühlt ... Unwahrscheinlich ...
                                     TheVideoItemToUpdate = (from X in _videoitems where X.Id == CurrentVideoItemID select X).FirstOrDefault();
                                }
                        }
                    if (TheVideoItemToUpdate != null)
                    {
                        // The hash is copied onto the list item first, because
                        // UpdateVideoDB_MD5Hash is passed that list item.
                        TheVideoItemToUpdate.MD5Hash = CurrentVideoItem.Md5Hash();
                        TheVideoItemToUpdate.IsHasMD5 = true;
                      
                        _DatabaseClass.UpdateVideoDB_MD5Hash(TheVideoItemToUpdate);

                        if (_SelectedVideoItem != null)
                            if (CurrentVideoItem.ID == _SelectedVideoItem.Id)
                            {
                                _DatabaseClass.ReadCurrentVideoDB(ref _SelectedVideoTable, (int)CurrentVideoItem.ID);
                                OnPropertyChanged("SelectedVideoItemTable");
                                toSave = true;
                            }
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(string.Format("VideoItemMD5Ready:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }));
        }

        /// <summary>
        /// This is triggered through the EventListener from Scene sequence liberary
        /// So this Event is called when the Thread produces a new Scene Image
        /// </summary>
        private void SegmentationNewBitmap(object sender, EventArgs e)
        {
            try
            {
                libaveventhandler libaveventclass = (libaveventhandler)sender;
                Int32 _CurrentID = libaveventclass.FileID;
                // Same three-step lookup: slot POSITIONID-1, then POSITIONID-2, then a scan by Id;
                // with no match nothing is stored.
                VideoItem CurrentVideoItem = _videoitems.ElementAt(libaveventclass.POSITIONID - 1);
                if (CurrentVideoItem != null)
                {
                    if (_CurrentID != CurrentVideoItem.Id)
                    { // Wenn nicht finde das Element nochmal
                        CurrentVideoItem = _videoitems.ElementAt(Math.Max(libaveventclass.POSITIONID - 2, 0));
                        if (CurrentVideoItem != null)
                            if (_CurrentID != CurrentVideoItem.Id)
                                CurrentVideoItem = (from X in _videoitems where X.Id == _CurrentID select X).FirstOrDefault();
                    }

                    if (CurrentVideoItem != null)
                    {
                        // The scene keeps a 200-pixel thumbnail, and the same position is passed
                        // for both of its position arguments.
                        SceneItem Scene = new SceneItem(libaveventclass.FileID, libaveventclass.sceneno, libaveventclass.position, libaveventclass.position, ResizeImage(libaveventclass.Frame, 200));
                        // The frame record keeps the full-size image, under the same FileID and
                        // scene number as the scene.
                        FrameItem Frame = new FrameItem(libaveventclass.FileID, 0, libaveventclass.sceneno, libaveventclass.position, 0, libaveventclass.Frame, "");

                        _dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                        {
                            // The scene row is written only when the frame insert reports success,
                            // so a failed insert leaves no scene without its frame.
                            Boolean Success = _DatabaseClass.InsertFrame_Frame(Frame);
                            if (Success)
                                _DatabaseClass.UpdateSceneDB_Scene(Scene, true);
                        }));
                        // Both objects are disposed after the synchronous Invoke has finished
                        // writing them.
                        Scene.Dispose();
                        Frame.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(string.Format("SegmentationNewBitmap:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// This is triggered through the EventListener from Scene sequence liberary
        /// This is Progress
        /// </summary>
        /// <param name="_CurrentID"></param>
        /// <param name="PositionID"></param>
        /// <param name="_Progress"></param>
        private void SegmentationProgress(Int32 _CurrentID, Int32 PositionID, Int32 _Progress)
        {
            // Writes e.g. "12 3: 45" for Id 12 at position 3 with progress 45.
            Console.WriteLine(_CurrentID + " " + PositionID + ": " + _Progress);

            // This uses the same three-step lookup as the other handlers: the slot at position-1,
            // then position-2 (slot 0 again at position 1), then a scan by Id.
            VideoItem CurrentVideoItem = _videoitems.ElementAt(PositionID - 1);
            if (CurrentVideoItem != null)
            {
                if (_CurrentID != CurrentVideoItem.Id)
                { // Wenn nicht finde das Element nochmal
                    CurrentVideoItem = _videoitems.ElementAt(Math.Max(PositionID - 2, 0));
                    if (CurrentVideoItem != null)
                        if (_CurrentID != CurrentVideoItem.Id)
                            CurrentVideoItem = (from X in _videoitems where X.Id == _CurrentID select X).FirstOrDefault();
                }

                if (CurrentVideoItem != null)
                {
                    _dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                        {
                            //Process Segmentation
                            CurrentVideoItem.FrameProgressValue = _Progress;
                            _DatabaseClass.UpdateVideoDB_Progress(CurrentVideoItem);
                            CurrentVideoItem.UpdateFrameProgress();
                        }));
                }
            }
        }

        /// <summary>
        /// Report-building progress. It has no try/catch: an exception in the lookup reaches the
        /// thread that raised the event, and one in the UI lambda comes out of Invoke to that same
        /// thread.
        /// </summary>
        private void ReportProgress(object sender, EventArgs e)
        {
            // `as` gives null for any other sender, and the next line then throws
            // NullReferenceException.
            ThreadWorkItemReport TSItem = sender as ThreadWorkItemReport; ;

            VideoItem CurrentVideoItem = _videoitems.ElementAt(TSItem.POSITION - 1);
            if (CurrentVideoItem != null)
            {
                if (TSItem.ID != CurrentVideoItem.Id)
                { // Wenn nicht finde das Element nochmal
                    CurrentVideoItem = _videoitems.ElementAt(Math.Max(TSItem.POSITION - 2, 0));
                    if (CurrentVideoItem != null)
                        if (TSItem.ID != CurrentVideoItem.Id)
                            CurrentVideoItem = (from X in _videoitems where X.Id == TSItem.ID select X).FirstOrDefault();
                }

                if (CurrentVideoItem != null)
                {
                    // The on-screen progress is updated before the database write; both run on the
                    // UI thread.
                    _dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                         {
                             CurrentVideoItem.ReportProgressValue = TSItem.ReportProgress;
                             CurrentVideoItem.UpdateReportProgress();

                             _DatabaseClass.UpdateVideoDB_Progress(CurrentVideoItem);
                         }));
                     
                   
                }
            }
        }

        /// <summary>
        /// Create a resized version of an bitmap
        /// </summary>
        /// <param name="image"></param>
        /// <param name="newSize"></param>
        /// <returns></returns>
        public Bitmap ResizeImage(Bitmap image, int newSize)
        {
            try
            {
                var newWidth = newSize;
                var newHeight = newSize;
                var imageRatio = (double)image.Width / (double)image.Height;

                if (imageRatio > 1)
                {
                    newHeight = (int)(newHeight / imageRatio);
                }
                else
                {
                    newWidth = (int)(newWidth * imageRatio);
                }
                // The thumbnail from GetThumbnailImage is copied into a new Bitmap, which the
                // caller owns.
                return new Bitmap(image.GetThumbnailImage(newWidth, newHeight, null, IntPtr.Zero));
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(string.Format("ResizeImage:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                // On failure the input bitmap itself is returned, so caller and source then share
                // one object.
                return (Bitmap)image; ;
            }
        }

        /// <summary>
        /// Capture the provided UIElement's current visual state and produce a BitmapSource of it suitable for 
        /// using with an ImageSource object.
        /// </summary>
        /// <param name="element">UIElement to capture</param>
        /// <param name="dpi">Resolution for the image (96 is normal res for WPF)</param>
        /// <returns>BitmapSource of the provided UIElement</returns>
        /// <remarks>MS KB: http://support.microsoft.com/kb/887821 </remarks>
        static BitmapSource CreateElementScreenshot(FrameworkElement element, int dpi)
        {
            try
            {
                if (element.IsMeasureValid == false)
                {
                    System.Windows.Size size = new System.Windows.Size(element.ActualWidth, element.ActualHeight);
                    element.Measure(size);
                    element.Arrange(new Rect(size));
                }

                element.UpdateLayout();

                double scaling = (double)dpi / 96d;


                RenderTargetBitmap _renderTargetBitmap = new RenderTargetBitmap((int)(scaling * element.RenderSize.Width),
                                                                                (int)(scaling * element.RenderSize.Height),
                                                                                dpi, dpi, PixelFormats.Pbgra32);

                // Rendering is done through the element's own Dispatcher, as a WPF element may
                // only be used on the thread that owns it.
                element.Dispatcher.Invoke(new Action(() =>
                {
                    _renderTargetBitmap.Render(element);
                }), DispatcherPriority.Background);

                // Converting from Pbgra32 to Bgr32 drops the alpha channel.
                FormatConvertedBitmap _formatedBitmap = new FormatConvertedBitmap(_renderTargetBitmap, PixelFormats.Bgr32, null, 0);

                return _formatedBitmap;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(string.Format("CreateElementScreenshot:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                return null;

            }
        }

        /// <summary>
        /// Converts a WPF BitmapSource to a GDI+ Bitmap; returns null after showing an error.
        /// </summary>
        private System.Drawing.Bitmap BitmapFromSource(BitmapSource bitmapsource)
        {
            try
            {
                System.Drawing.Bitmap bitmap;
                // The WPF bitmap is round-tripped through a BMP stream to get a GDI+ Bitmap. The
                // stream stays open, as GDI+ reads it again when the Bitmap is saved or drawn.
                MemoryStream outStream = new MemoryStream();
                // BMP is an uncompressed format, so no pixel data is lost in the round trip.
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapsource));
                enc.Save(outStream);
                bitmap = new System.Drawing.Bitmap(outStream);
                return bitmap;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(string.Format("BitmapFromSource:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }


        #endregion // Private Helpers

        /// <summary>
        /// Attached to each loaded plugin in ReadXML: starting a plugin first cancels any running
        /// segmentation.
        /// </summary>
        private void PluginBeginExecution(object sender, EventArgs e)
        {
            ExecuteCancelSegmentation();
        }

        /// <summary>
        /// Picks plugin files in PluginXMLDIR by the UI language. If the first two letters of the
        /// IETF tag are "de" (e.g. "de-DE"), it uses files whose name starts with "plugin.de"
        /// (case-insensitive, e.g. "Plugin.de.Video.xml"); for any other language it uses
        /// "plugin.en" files. The name must be longer than the prefix. Only the German branch also
        /// requires the extension ".xml", and that comparison is case-sensitive. If a listed file
        /// no longer exists, the loop stops and later files are not read.
        /// </summary>
        public void ReadPlugins()
        {
            CultureInfo CurrentUICulture = Thread.CurrentThread.CurrentUICulture;

            DirectoryInfo d = new DirectoryInfo(PluginXMLDIR);
            // Wähle die Richtige Sprache
            foreach (var file in d.GetFiles())
            {
                if (CurrentUICulture.IetfLanguageTag.ToString().Substring(0, 2) == "de")
                {
                    if (File.Exists(file.FullName))
                    {
                        if (file.Extension == ".xml")
                            if (file.Name.Length > "Plugin.de".Length)
                                if (file.Name.Substring(0, "Plugin.de".Length).ToLower() == "plugin.de")
                                {
                                    ReadXML(file.FullName);
                                }
                    }
                    else
                        break;
                }
                else
                {
                    if (File.Exists(file.FullName))
                    {
                        if (file.Name.Length > "Plugin.en".Length)
                            if (file.Name.Substring(0, "Plugin.en".Length).ToLower() == "plugin.en")
                                ReadXML(file.FullName);
                    }
                    else
                        break;
                }
            }
        }

        /// <summary>
        /// Creates one Plugin per &lt;Plugin&gt; element found anywhere in the document and adds
        /// every one that has a usable executable; nothing is de-duplicated, so a plugin listed
        /// twice is added twice.
        /// </summary>
        public void ReadXML(String XMLDocument)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the file are not fetched.
            doc.XmlResolver = null;
            doc.Load(XMLDocument);

            // GetElementsByTagName matches descendants at any depth, not only direct children of
            // the root.
            XmlNodeList PluginNodes = doc.DocumentElement.GetElementsByTagName("Plugin");
            foreach (XmlNode SinglePlugin in PluginNodes)
            {
                // The first attribute, whatever its name, picks the subclass; an unknown value or
                // no attributes leaves PluginGeneric.
                Plugin CP = new PluginGeneric();
                if (SinglePlugin.Attributes.Count > 0)
                {
                    if (SinglePlugin.Attributes[0].Value == "FensaRix")
                        CP = new PluginELVEMEXDesktop();

                    if (SinglePlugin.Attributes[0].Value == "TubeVideoDownloader")
                        CP = new PluginTubeDownloader();

                    if (SinglePlugin.Attributes[0].Value == "libavPlay")
                        CP = new PluginlibavPlay();
                }

                XmlNodeList Fields = SinglePlugin.ChildNodes;
                foreach (XmlNode TheField in Fields)
                {
                    if (TheField.Name == "Name")
                        CP.Name = TheField.InnerText;
                    if (TheField.Name == "Description")
                        CP.Description = TheField.InnerText;
                    if (TheField.Name == "CopyRight")
                        CP.Copyright = TheField.InnerText;
                    // Executer is taken as given if that file exists, else relative to StartupDir,
                    // else set to "", which keeps the plugin out of the list.
                    if (TheField.Name == "Executer")
                    {
                        if (File.Exists(TheField.InnerText))
                            CP.Excuter = TheField.InnerText;
                        else
                            if (File.Exists(StartupDir + @"\" + TheField.InnerText))
                                CP.Excuter = StartupDir + @"\" + TheField.InnerText;
                            else
                                CP.Excuter = "";
                    }
                    // Unlike Executer, a Thumb path that is found in neither place leaves Thumb
                    // unchanged.
                    if (TheField.Name == "Thumb")
                    {
                        if (File.Exists(TheField.InnerText))
                            CP.Thumb = TheField.InnerText;
                        else
                            if (File.Exists(StartupDir + @"\" + TheField.InnerText))
                                CP.Thumb = StartupDir + @"\" + TheField.InnerText;
                    }
                    // Any casing of "true" enables SingleMode; any other text disables it.
                    if (TheField.Name == "SingleMode")
                        CP.SingleMode = TheField.InnerText.ToLower() == "true";
                }
                // Only plugins with a non-empty executable are subscribed, added to _PluginItems,
                // and reported through HasPlugins.
                if (CP.Excuter != "") // Kann gestartet werden
                {
                    CP.BeginExecution += PluginBeginExecution;
                    _PluginItems.Add(CP);
                    _hasPlugins = true;
                    OnPropertyChanged("HasPlugins");
                }
            }
        }

        #region StructLayout

        /// <summary>
        /// The POINT structure defines the x- and y- coordinates of a point
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public POINT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
            /// <summary>
            /// Declaration order x then y is the native memory order under sequential layout, so
            /// the fields must not be reordered.
            /// </summary>
            public int x;

            public int y;
        }

        /// <summary>
        /// Declared as a class, so it is passed to native code by reference. cbSize is computed
        /// from the managed layout, and the field order below fixes the native offsets.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]

        public class MONITORINFO
        {

            /// <summary>
            /// The size, in bytes, of the structure. Set this member to sizeof(MONITORINFO) (40) before calling the GetMonitorInfo
            /// function. Doing so lets the function determine the type of structure you are passing to it.
            /// </summary>
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            /// <summary>
            /// A RECT structure that specifies the display monitor rectangle, expressed in virtual-screen coordinates.
            /// Note that if the monitor is not the primary display monitor, some of the rectangle's coordinates may be negative values.
            /// </summary>
            public RECT rcMonitor = new RECT();
            /// <summary>
            /// A RECT structure that specifies the work area rectangle of the display monitor that can be used by applications,
            /// expressed in virtual-screen coordinates. Windows uses this rectangle to maximize an application on the monitor.
            /// The rest of the area in rcMonitor contains system windows such as the task bar and side bars.
            /// Note that if the monitor is not the primary display monitor, some of the rectangle's coordinates may be negative values.
            /// </summary>
            public RECT rcWork = new RECT();
            /// <summary>
            /// The attributes of the display monitor.
            ///
            /// This member can be the following value:
            ///   1 : MONITORINFOF_PRIMARY
            /// </summary>
            public int dwFlags = 0;
        }

        /// <summary> Win32 </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            /// <summary>
            /// Fields follow the native RECT order left, top, right, bottom; changing the order
            /// changes the marshalled layout.
            /// </summary>
            public int left;
            public int top;
            public int right;
            public int bottom;

            /// <summary>
            /// All four fields zero; ToString compares against this value.
            /// </summary>
            public static readonly RECT Empty = new RECT();

            /// <summary>
            /// Width is made positive with Math.Abs while Height is not: left 10, right 4 gives
            /// Width 6, but top 10, bottom 4 gives Height -6.
            /// </summary>
            public int Width { get { return Math.Abs(right - left); } }
            public int Height { get { return bottom - top; } }

            public RECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }


            /// <summary>
            /// Copy constructor; as RECT is a value type, this copies the four integers.
            /// </summary>
            public RECT(RECT rcSrc)
            {
                this.left = rcSrc.left;
                this.top = rcSrc.top;
                this.right = rcSrc.right;
                this.bottom = rcSrc.bottom;
            }

            public bool IsEmpty
            {
                get
                {
                    // BUGBUG : On Bidi OS (hebrew arabic) left > right
                    return left >= right || top >= bottom;
                }
            }
            /// <summary> Return a user friendly representation of this struct </summary>
            public override string ToString()
            {
                // Only an all-zero rectangle prints as "RECT {Empty}"; any other, even one with
                // zero width, prints its four values.
                if (this == RECT.Empty) { return "RECT {Empty}"; }
                return "RECT { left : " + left + " / top : " + top + " / right : " + right + " / bottom : " + bottom + " }";
            }

            /// <summary> Determine if 2 RECT are equal (deep compare) </summary>
            public override bool Equals(object obj)
            {
                if (!(obj is RECT)) { return false; }
                return (this == (RECT)obj);
            }

            /// <summary>Return the HashCode for this struct (not garanteed to be unique)</summary>
            public override int GetHashCode()
            {
                // Sums the four values: RECT(1,2,3,4) and RECT(4,3,2,1) both hash to 10 yet are
                // not equal.
                return left.GetHashCode() + top.GetHashCode() + right.GetHashCode() + bottom.GetHashCode();
            }


            /// <summary> Determine if 2 RECT are equal (deep compare)</summary>
            public static bool operator ==(RECT rect1, RECT rect2)
            {
                // Equal only if all four coordinates match; Equals and != both go through this
                // operator.
                return (rect1.left == rect2.left && rect1.top == rect2.top && rect1.right == rect2.right && rect1.bottom == rect2.bottom);
            }

            /// <summary> Determine if 2 RECT are different(deep compare)</summary>
            public static bool operator !=(RECT rect1, RECT rect2)
            {
                return !(rect1 == rect2);
            }
        }


        /// <summary>
        /// Five POINTs in native order; with sequential layout this gives 5 × 8 = 40 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;

        };
        #endregion
    }
}
