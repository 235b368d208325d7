/*
 * Handles the metadata CSV export, the switch to and from the segmentation tab, the queueing of
 * segmentation jobs and the storing of manually snapped frames for the video list.
 * ExecuteSegmentation hands one or all items to SegmentationSelector, which marks them pending and
 * adds a work item of one of four kinds to WorkQueue. Each work item's begin and finish events go
 * back to ProcessExecuteSegmentVideo and FinishedExecuteSegmentVideo. Those run on the UI
 * dispatcher and move the shared ThreadPoolWaiting, ThreadPoolRunning and ThreadPoolCompleted
 * counters shown through QStats. Manual snapshots are written to the database on a worker thread,
 * then the shown tables are refreshed on the dispatcher.
 */
using System;
using System.Data;
using System.Text;
using System.Windows;
using AlphaChiTech.Virtualization;
using Forensic_Video_Report.Model;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Threading;
using Forensic_Video_Report.Properties;
using EWF.NetNamedPipeBinding;
using Forensic_Video_Report.DataAccess;
using Forensic_Video_Report.View;
using libavewfPlay;
using libavewf;
using libavewfsave;

namespace Forensic_Video_Report.ViewModel
{
    public partial class MainWindowViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// Exports the Name and Value columns of one metadata view as semicolon-separated lines,
        /// for example a row Name "Codec", Value "h264" becomes "Codec;h264". Parameter must be a
        /// boxed int: 0 picks DVG, 1 picks DVV and 2 picks DVA. Any other number leaves the text
        /// empty but still offers the save dialog. A non-int parameter throws on the cast and ends
        /// in the error box.
        /// </summary>
        public void ExecuteMetaSave(object Parameter)
        {
            try {
                var writeme = new StringBuilder();
                switch ((int) Parameter) {
                    case 0: {
                        // ToTable with distinct set to true drops rows whose Name and Value pair
                        // repeats, so each pair is written once.
                        var dtgu = DVG.ToTable(true, new[] {"Name", "Value"});
                        foreach (DataRow srw in dtgu.Rows) {
                            writeme.AppendLine(srw["Name"] + ";" + srw["Value"]);
                        }
                        break;
                    }
                    case 1: {
                        var dtvi = DVV.ToTable(true, new[] {"Name", "Value"});
                        foreach (DataRow srw in dtvi.Rows) {
                            writeme.AppendLine(srw["Name"] + ";" + srw["Value"]);
                        }
                        break;
                    }
                    case 2: {
                        var dtau = DVA.ToTable(true, new[] {"Name", "Value"});
                        foreach (DataRow srw in dtau.Rows) {
                            writeme.AppendLine(srw["Name"] + ";" + srw["Value"]);
                        }
                        break;
                    }
                }

                // The default file name is the selected video's file name plus ".csv", so
                // _SelectedVideoItem must be set before this runs.
                var saveFile = new System.Windows.Forms.SaveFileDialog {
                    Filter = Resources.CSVFilesCsvCsvAllFiles,
                    FileName = _SelectedVideoItem.FileName + ".csv",
                    OverwritePrompt = true,
                    Title = Resources.SaveYourForensicVideoReportMetaDataToCsv
                };
                // Cancelling the dialog returns before anything is written, so an existing file
                // stays as it was.
                if (saveFile.ShowDialog() != System.Windows.Forms.DialogResult.OK) {
                    return;
                }
                // AppendAllText adds to an existing file, so the old file is deleted first and the
                // export replaces it rather than extending it.
                if (System.IO.File.Exists(saveFile.FileName)) {
                    System.IO.File.Delete(saveFile.FileName);
                }
                System.IO.File.AppendAllText(saveFile.FileName, writeme.ToString());
            } catch (Exception ex) {
                MessageBox.Show(String.Format("ExecuteMetaSave:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #region Methods

        /// <summary>
        /// Keeps the current tab index in _MainTabSaver before switching to tab 4. The cancel and
        /// start commands both go back to the saved index, so this must run first.
        /// </summary>
        private void ExecuteOpenSegmentation()
        {
            _MainTabSaver = _MainTabSelectedIndex;
            MainTabSelectedIndex = 4;

        }

        private void ExecuteCancelSegmentation()
        {
            MainTabSelectedIndex = _MainTabSaver;
        }

        /// <summary>
        /// Closes the segmentation tab and then queues work, either for the selected item alone or
        /// for the whole list.
        /// </summary>
        private void ExecuteSegmentation()
        {

            MainTabSelectedIndex = _MainTabSaver;

            // In single-file mode an item that is already pending is refused with a dialog, so the
            // same item never has two segmentation jobs queued at once.
            if (_segmentworkitemtoggle == SegmentWorkItemToggle.SingleFile) {
                if (!_SelectedVideoItem.IsSegmentationPending) {
                    // OverwriteFrames is true here, so SegmentationSelector asks the user before
                    // it replaces frames the item already has.
                    SegmentationSelector(_SelectedVideoItem, true, false);
                    return;
                }
                var DialogComplete = new View.DialogOk(Resources.PendingTasksError, Resources.PendingSegmentationTask, _TabletMode);
                DialogComplete.ShowDialog();

                return;
            }

            // Batch mode skips pending items. It also skips items that already have frames, unless
            // _OverwriteExistingFrames is set, in which case those frames are removed without a
            // prompt.
            foreach (var VideoItem in _videoitems) {
                if (VideoItem.IsSegmentationPending == false) {
                    // Lets the UI handle pending messages between items, because each
                    // SegmentationSelector call does database work on the UI thread.
                    System.Windows.Forms.Application.DoEvents();

                    if (_OverwriteExistingFrames || _DatabaseClass.FramesCountDB(VideoItem.Id) <= 0)
                        SegmentationSelector(VideoItem, false, _OverwriteExistingFrames);
                }
            }

        }

        /// <summary>
        /// Prepares one video item and queues a segmentation job for it, with the kind chosen by
        /// _segmenttoggle. OverwriteFrames asks before deleting existing frames, and
        /// OverwriteExistingFramesAuto deletes them without asking. When the user answers no, the
        /// method returns before the item is marked pending and nothing is queued. Each branch
        /// increments ThreadPoolWaiting once, and ProcessExecuteSegmentVideo later moves that count
        /// to ThreadPoolRunning.
        /// </summary>
        private void SegmentationSelector(VideoItem ThisVideoItem, bool OverwriteFrames, bool OverwriteExistingFramesAuto)
        {
            try {
                // Marks the project as changed, whatever the outcome.
                toSave = true;

                if (OverwriteFrames) {
                    if (_DatabaseClass.FramesCountDB(ThisVideoItem.Id) > 0) {
                        var DIYN = new DialogYesNo(Resources.SegmentationQuestion, Resources.ThereAreAlreadySnappedFramesOnVideoItemDoYouWantToOverwrite, _TabletMode);

                        var yesno = DIYN.ShowDialog();

                        if (yesno == true) {
                            OnPropertyChanged("VideoOverviewTabIndex");
                            // Clears the frame flag, deletes the stored frames and refreshes the
                            // frames tab before any new job starts, so old and new frames never
                            // mix.
                            ThisVideoItem.IsHasFrames = false;
                            _DatabaseClass.RemoveFramesDB(ThisVideoItem);

                            OnPropertyChanged("FramesTabVisibility");

                            ThisVideoItem.UpdateFrameFinished();
                        }
                        else
                            return;

                    }


                }

                if (OverwriteExistingFramesAuto) {
                    if (_DatabaseClass.FramesCountDB(ThisVideoItem.Id) > 0) {
                        OnPropertyChanged("VideoOverviewTabIndex");
                        ThisVideoItem.IsHasFrames = false;
                        _DatabaseClass.RemoveFramesDB(ThisVideoItem);

                        OnPropertyChanged("FramesTabVisibility");

                        ThisVideoItem.UpdateFrameFinished();
                    }
                }
                // The pending flag is set and stored in the database before queueing.
                // ExecuteSegmentation checks it to refuse duplicate requests while the job waits
                // in WorkQueue.
                ThisVideoItem.IsSegmentationPending = true;
                ThisVideoItem.UpdatePending();

                _DatabaseClass.UpdateVideoDB_Progress(ThisVideoItem);

                if (_segmenttoggle == SegmentToogle.Fixed) {
                    // Fixed mode takes its percentage from _PercentSettings at the chosen combobox
                    // index and passes the _NoSeek setting.
                    var WorkItemFixed = new TPXWorkItem(ThisVideoItem.FullName, ThisVideoItem.Id, _PercentSettings[_PercentComboboxIndex], _NoSeek);
                    // POSITION and the item Id are both copied into the work item. The event
                    // handlers use them later to find this item in _videoitems again.
                    WorkItemFixed.POSITION = ThisVideoItem.Position;
                    WorkItemFixed.Duration = ThisVideoItem.DurationLong;
                    // Both handlers are attached before AddElement, so the begin event cannot fire
                    // before they are in place.
                    WorkItemFixed.BeginExecution += new EventHandler(ProcessExecuteSegmentVideo);
                    WorkItemFixed.FinishExecution += new EventHandler(FinishedExecuteSegmentVideo);
                    WorkQueue.AddElement(WorkItemFixed);

                    ThreadPoolWaiting++;
                    OnPropertyChanged("QStats");
                    return;

                }
                else if (_segmenttoggle == SegmentToogle.Time) {
                    // Time mode takes its interval from _TimeSettings at the selected combobox
                    // index.
                    var TimeValue = _TimeSettings[_TimeComboboxIndex];
                    var WorkItemTS = new TSWorkItem(ThisVideoItem.FullName, ThisVideoItem.Id, TimeValue);
                    WorkItemTS.Duration = ThisVideoItem.DurationLong;
                    WorkItemTS.POSITION = ThisVideoItem.Position;

                    WorkItemTS.BeginExecution += new EventHandler(ProcessExecuteSegmentVideo);
                    WorkItemTS.FinishExecution += new EventHandler(FinishedExecuteSegmentVideo);
                    WorkQueue.AddElement(WorkItemTS);
                    ThreadPoolWaiting++;

                    OnPropertyChanged("QStats");
                    return;

                }
                if (_segmenttoggle == SegmentToogle.Content) {
                    // Content mode turns on scene detection, turns off sub-shot detection and does
                    // not limit detection to hard cuts.
                    var TvsParameter = new cTVSParameter();

                    TvsParameter.detectScenes = true;
                    TvsParameter.detectSubShots = false;
                    TvsParameter.hardCutDetectionOnly = false;

                    // All three sensitivities are read from the same _HHISettingsInt table, each
                    // with its own combobox index.
                    TvsParameter.sceneDetectionSensitivity = this._HHISettingsInt[this._HHIComboboxIndexScene];
                    TvsParameter.shotDetectionSensitivity = this._HHISettingsInt[this._HHIComboboxIndexShot];
                    TvsParameter.subShotDetectionSensitivity = this._HHISettingsInt[this._HHIComboboxIndexSubShot];

                    // The separate-scene checkbox picks tvsMode 7. Without it, tvsMode 3 is used.
                    if (_HHISceneSeparateChecked) {
                        TvsParameter.tvsMode = 7;
                    }
                    else
                        TvsParameter.tvsMode = 3;

                    var CWorkItem = new CSWorkItem(ThisVideoItem.FullName, ThisVideoItem.Id, TvsParameter);

                    CWorkItem.Duration = ThisVideoItem.DurationLong;
                    CWorkItem.POSITION = ThisVideoItem.Position;

                    CWorkItem.BeginExecution += new EventHandler(ProcessExecuteSegmentVideo);
                    CWorkItem.FinishExecution += new EventHandler(FinishedExecuteSegmentVideo);

                    WorkQueue.AddElement(CWorkItem);
                    ThreadPoolWaiting++;


                    OnPropertyChanged("QStats");
                    return;

                }
                if (_segmenttoggle == SegmentToogle.ContentNablet) {
                    var TemporaryFolder = System.IO.Path.GetTempPath() + System.Guid.NewGuid().ToString() + "\\";
                    System.IO.Directory.CreateDirectory(TemporaryFolder);

                    // The frame length and motion vector come from their own tables at the
                    // selected indices, and NabletSensitivity is passed as it is.
                    var CNWorkItem = new CSNWorkItem(ThisVideoItem.FullName, ThisVideoItem.Id, this._NabletFrameLength[NabletFrameLengthIndex], this.NabletMotionVector[NabletMotionVectorIndex], NabletSensitivity);

                    CNWorkItem.Duration = ThisVideoItem.DurationLong;
                    CNWorkItem.POSITION = ThisVideoItem.Position;

                    CNWorkItem.BeginExecution += new EventHandler(ProcessExecuteSegmentVideo);
                    CNWorkItem.FinishExecution += new EventHandler(FinishedExecuteSegmentVideo);

                    WorkQueue.AddElement(CNWorkItem);
                    ThreadPoolWaiting++;


                    OnPropertyChanged("QStats");
                    return;
                }

            } catch (Exception ex) {
                MessageBox.Show(String.Format("SegmentationSelector:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>WHEN A SEGMENTATION IS COMPLETED, THIS METHOD IS CALLED, WHICH SETS EVERYTHING, SO THE OTHER TAKES
        /// CAN START.
        /// 
        /// WHAT TO DO:
        /// 1. Read the FullName and id of the item from WorkItem.
        /// 2. Look for an item in the bindingcollection at POSITION-1. If position is not equal, everything could change.
        /// 3. Set all fields, which should show the completed state.
        /// 4. Check for if the system is a PLUGINSYSTEM.
        /// 
        /// IF PLUGINSYSTEM IS ACTIVE:
        /// 1. Extract the frames as jpg files to the place, where the video file is lying.
        /// 2. For xwayserver the extracted frame must be send.
        /// 3. the extracted frame must be deleted.
        /// 4. Frames are read blockwise with ReadFramesDB(VideoItem.Id), sent and deleted.
        /// </summary>
        private void FinishedExecuteSegmentVideo(object sender, EventArgs e)
        {
            // The sender is the work item that raised the event. Its POSITION and ID say which
            // video item it belongs to.
            var TSItem = sender as WorkItem;

            // Invoke with Background priority runs the body on the UI thread and blocks the worker
            // thread until it returns. This includes the frame export and the report that follow.
            _dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate
            {
                try {
                    // Moves one job from running to completed. This pairs with the increment in
                    // ProcessExecuteSegmentVideo.
                    ThreadPoolRunning--;
                    ThreadPoolCompleted++;
                    OnPropertyChanged("QStats");

                    // Looks for the item at POSITION - 1 first. If the Id there differs, it tries
                    // the slot just before it, with the index kept at 0 or above. If that slot
                    // also differs, it searches the whole list by Id. For example, POSITION 5
                    // checks index 4, then index 3, then scans.
                    var VideoItem = _videoitems.ElementAt(TSItem.POSITION - 1);
                    if (VideoItem != null) {
                        if (TSItem.ID != VideoItem.Id) {
                            VideoItem = _videoitems.ElementAt(Math.Max(TSItem.POSITION - 2, 0));
                            if (VideoItem != null && TSItem.ID != VideoItem.Id)
                                VideoItem = _videoitems.FirstOrDefault(X => X.Id == TSItem.ID);
                        }
                        if (VideoItem != null) {
                            #region NextItemSelected Frames and Scenes
                            // When the finished item is the one on screen, its scene and frame
                            // tables are reloaded and the first scene is selected. For any other
                            // item only the frame flag is set, and its tables load when it is
                            // selected.
                            if (_SelectedVideoItem.Id == TSItem.ID) {
                                if (_DatabaseClass.FramesCountDB(_SelectedVideoItem.Id) > 0) {
                                    _DatabaseClass.ReadSceneDB(_SelectedVideoItem.Id, ref _SceneTable, ref _FrameTable);
                                    OnPropertyChanged("SceneTable");
                                    _SelectedVideoItem.IsHasFrames = true;
                                    OnPropertyChanged("FramesTabVisibility");
                                    _SelectedVideoItem.UpdateFrameFinished();
                                    SelectedSceneIndex = 0;
                                }
                            }
                                #endregion
                            #region NotNextItemSelected
                            else {
                                if (_DatabaseClass.FramesCountDB(TSItem.ID) > 0) {
                                    VideoItem.IsHasFrames = true;
                                }
                            }
                            #endregion
                            var vi = VideoItem;
                            if (vi.IsPlugin == true) {
                                #region plugin
                                // Plugin items that have frames have them exported only when the
                                // XWAYS flag is set.
                                if (_DatabaseClass.FramesCountDB(TSItem.ID) > 0 && XWAYS) {
                                    var MaxFrames = _DatabaseClass.FramesCountDB(TSItem.ID);

                                    // Frames are read 24 at a time. For 50 frames FrameBlocks is
                                    // 50 / 24 + 1 = 3, which reads from offsets 0, 24 and 48.
                                    const int FrameBlockSize = 24;
                                    var ShiftFrame = 0;
                                    var FrameBlocks = (MaxFrames / 24) + 1;

                                    for (var fx = 0; fx < FrameBlocks; fx++) {
                                        var FrameTable = new DataTable();
                                        ShiftFrame = fx * FrameBlockSize;
                                        _DatabaseClass.ReadFramesDB(TSItem.ID, ref FrameTable, ShiftFrame, FrameBlockSize);
                                        for (int fi = 0; fi < FrameTable.Rows.Count; fi++) {
                                            // Each stored frame blob is decoded to an image, then
                                            // copied into a new Bitmap before it is saved as JPEG.
                                            var ms = new MemoryStream((byte[])FrameTable.Rows[fi]["frame"], false);
                                            var FrameBmp = Image.FromStream(ms);
                                            var b = new Bitmap(FrameBmp);
                                            var fi2 = new FileInfo(vi.FullName);
                                            // The JPEG goes into the video's own folder, named
                                            // from the frame timestamp with colons changed to
                                            // dots. For example, a timestamp "00:01:05" gives
                                            // "00.01.05.jpg".
                                            var TargetFileName =
                                                fi2.DirectoryName + "\\" +
                                                ((string)FrameTable.Rows[fi]["timestamp"]).Replace(":", ".") + ".jpg";
                                            b.Save(TargetFileName, ImageFormat.Jpeg);

                                            // The pipe message uses a single space for the fields
                                            // it does not need. It carries the file name, the path
                                            // of the saved JPEG and the item's PluginExternID.
                                            var PI = new PROCESSITEM();
                                            PI.ITEMVOLUME = " ";
                                            PI.ITEMYPE = " ";
                                            PI.ITEMFULLNAME = " ";
                                            PI.ITEMNAME = ((string)FrameTable.Rows[fi]["timestamp"]).Replace(":", ".") + ".jpg";

                                            PI.ITEMID = vi.PluginExternID.ToString();
                                            PI.ITEMFILE = TargetFileName;

                                            if (XWAYS) {
                                                SingleInstance.SendPipeRequestFVRXT(PI.ToFrameString());
                                            }

                                            // The images are disposed before the JPEG is deleted,
                                            // because an open bitmap can keep the file locked.
                                            b.Dispose();
                                            FrameBmp.Dispose();
                                            File.Delete(TargetFileName);

                                        }
                                        FrameTable.Clear();
                                        FrameTable.Dispose();
                                    }

                                    // After every block has been sent, one more message with the
                                    // same PluginExternID reports that the item now has frames.
                                    var PI2 = new PROCESSITEM();
                                    PI2.ITEMVOLUME = " ";
                                    PI2.ITEMYPE = " ";
                                    PI2.ITEMFULLNAME = " ";
                                    PI2.ITEMNAME = " ";

                                    PI2.ITEMID = vi.PluginExternID.ToString();
                                    PI2.ITEMFILE = " ";

                                    if (XWAYS) {
                                        SingleInstance.SendPipeRequestFVRXT(PI2.ToHasFramesItemString());
                                    }
                                }

                                // When isTrueAntiStegano is set, an encrypted-item message goes to
                                // the XWAYS pipe and the UFED wrapper pipe, each only when its own
                                // flag is set.
                                if (vi.isTrueAntiStegano == true) {
                                    var PI2 = new PROCESSITEM();
                                    PI2.ITEMVOLUME = " ";
                                    PI2.ITEMYPE = " ";
                                    PI2.ITEMFULLNAME = " ";
                                    PI2.ITEMNAME = " ";

                                    PI2.ITEMID = vi.PluginExternID.ToString();
                                    PI2.ITEMFILE = " ";
                                    if (XWAYS) {
                                        SingleInstance.SendPipeRequestFVRXT(PI2.ToEncryptedItemString());
                                    }

                                    if (UFED) {
                                        SingleInstance.SendPipeRequestFVRUFEDWRAPPER(PI2.ToEncryptedItemString());
                                    }
                                }
                                #endregion
                                #region generate PDF report after analysis
                                // The PDF report is built only after IsHasMD5 becomes true.
                                // Meanwhile the loop pumps UI messages and sleeps 300 ms on each
                                // pass. Because it runs inside the dispatcher call, the worker
                                // thread stays blocked for the whole wait.
                                while (vi.IsHasMD5 == false) {
                                    System.Windows.Forms.Application.DoEvents();
                                    System.Threading.Thread.Sleep(300);
                                    vi = VideoItem;
                                }
                                // The report is written beside the video, named after its full
                                // path plus ".pdf". For example, "case.mp4" gives "case.mp4.pdf".
                                var PDFFileName = vi.FullName+ ".pdf" ;
                                    MakeReport(vi.Id, vi.Position, PDFFileName, false, false);

                                #endregion

                            }

                            // Stores the progress state. Then the progress bar is hidden and
                            // reset, and the pending flag is cleared, so the item can be segmented
                            // again.
                            _DatabaseClass.UpdateVideoDB_Progress(vi);

                            VideoItem.FrameProgressVisibility = Visibility.Hidden;
                            VideoItem.FrameProgressValue = 0;
                            VideoItem.IsSegmentationPending = false;
                            VideoItem.UpdatePending();
                            VideoItem.UpdateFrameProgress();
                            toSave = true;


                        }

                    }
                } catch (Exception ex) {
                    MessageBox.Show(String.Format("FinishedExecuteSegmentVideo:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }));
        }

        /// <summary>IF THE SEGMENTATION WORKERTHREAD IS READY FOR STARTING, THIS IS THE HELPER FOR THE GUI, SET
        /// INDIVIDUAL FIELDS.
        /// WHAT TO DO:
        /// 1. Read the FullName and id of the item from WorkItem.
        /// 2. Look for an item in the bindingcollection at POSITION-1. If position is not equal, everything could change.
        /// 3. Set all fields, which should show the pending/wait state.
        /// </summary>
        private void ProcessExecuteSegmentVideo(object sender, EventArgs e)
        {
            // Runs when a queued job starts. It moves the job from waiting to running and shows
            // the matching item's progress bar.
            var TSItem = sender as WorkItem;

            // The work is sent to the UI dispatcher because the bound item properties and QStats
            // must change on the UI thread.
            _dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate
            {
                try {
                    ThreadPoolWaiting--;
                    ThreadPoolRunning++;
                    OnPropertyChanged("QStats");

                    // Finds the item with the same three-step order as
                    // FinishedExecuteSegmentVideo: POSITION - 1, then the slot just before it,
                    // then a search by Id.
                    var VideoItem = _videoitems.ElementAt(TSItem.POSITION - 1);
                    if (VideoItem != null) {
                        if (TSItem.ID != VideoItem.Id) {
                            VideoItem = _videoitems.ElementAt(Math.Max(TSItem.POSITION - 2, 0));
                            if (VideoItem != null && TSItem.ID != VideoItem.Id)
                                VideoItem = _videoitems.FirstOrDefault(X => X.Id == TSItem.ID);
                        }
                        if (VideoItem != null) {
                            VideoItem.FrameProgressVisibility = Visibility.Visible;
                            // Sets the pending flag again, so the item also shows as pending if
                            // the flag was cleared while the job waited.
                            VideoItem.IsSegmentationPending = true;
                            VideoItem.UpdatePending();
                            VideoItem.UpdateFrameProgress();

                        }
                    }
                } catch (Exception ex) {
                    MessageBox.Show(String.Format("ProcessExecuteSegmentVideo:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }));

        }

        /// <summary>
        /// Takes frames snapped by hand for one file and stores them on a new named thread, while
        /// the wait spinner is shown. When the file already has frames, the insert path merges the
        /// snaps into the existing scenes. Otherwise the add path writes them directly. The worker
        /// clears the spinner when it finishes, and this method clears it only when the dispatch
        /// itself throws.
        /// </summary>
        private void ManualSnapshootReturn(int FileID, int PositionID, DataTable _FrameTableManual)
        {
            try {
                // Checks the item with the usual position-then-Id lookup. If no item matches, no
                // thread starts and the spinner stays off.
                var VideoItem = _videoitems.ElementAt(PositionID - 1);
                if (VideoItem != null) {
                    if (FileID != VideoItem.Id) {
                        VideoItem = _videoitems.ElementAt(Math.Max(PositionID - 2, 0));
                        if (VideoItem != null && FileID != VideoItem.Id)
                            VideoItem = _videoitems.FirstOrDefault(X => X.Id == FileID);
                    }
                    if (VideoItem != null) {
                        WaitSpinerVisibility = true;
                        // This frame count, read before the thread starts, decides between merging
                        // into scenes and writing fresh ones.
                        if (_DatabaseClass.FramesCountDB(FileID) > 0) {
                            new System.Threading.Thread((System.Threading.ThreadStart)delegate
                            {
                                ManualSnapInsertFunction(FileID, PositionID, ref _FrameTableManual);
                            })
                            { Name = "ManualSnapInsertFunctionThread" }.Start();
                        }
                        else {
                            new System.Threading.Thread((System.Threading.ThreadStart)delegate
                            {
                                ManualSnapAddFunction(FileID, PositionID, ref _FrameTableManual);
                            })
                            { Name = "ManualSnapAddFunctionThread" }.Start();
                        }
                    }
                }
            } catch (Exception ex) {
                MessageBox.Show(String.Format("ManualSnapshootReturn:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                WaitSpinerVisibility = false;
            }
            return;
        }
        /// <summary>
        /// Writes every snapped row as a scene and a frame, both with scene number 0, for a file
        /// that has no frames yet. It then refreshes the UI on the dispatcher. The rows need a
        /// double timeposition in seconds and a frame byte array. A missing or non-string
        /// plugindescription leaves the description empty.
        /// </summary>
        private void ManualSnapAddFunction(int FileID, int PositionID, ref DataTable _FrameTableManual)
        {
            try {
                #region insert new scene only
                foreach (DataRow r in _FrameTableManual.Rows) {
                    // The time is built by adding the seconds to DateTime's default value, so 3.2
                    // seconds becomes 00:00:03.2 on day one.
                    var SceneTime = new DateTime();
                    SceneTime = SceneTime.AddSeconds((double)r["timeposition"]);
                    var Row = new MemoryStream((byte[])r["frame"]);
                    var PluginDescription = "";
                    try {
                        PluginDescription = (string)r["plugindescription"];
                    } catch { }

                    var Map = new Bitmap(Image.FromStream(Row));

                    // The scene keeps a thumbnail resized with the value 200, while the frame
                    // keeps the full-size bitmap.
                    var si = new SceneItem(FileID, 0, SceneTime, SceneTime, ResizeImage(Map, 200));

                    var fi = new Forensic_Video_Report.Model.FrameItem(FileID, 0, 0, SceneTime, 0, Map, PluginDescription);
                    _DatabaseClass.UpdateSceneDB_Scene(si, false);
                    _DatabaseClass.InsertFrame_Frame(fi);
                    // Both items are disposed as soon as they are stored, so their bitmaps are
                    // released inside the loop.
                    si.Dispose();
                    fi.Dispose();
                }
                #endregion
                // The UI changes happen on the dispatcher because this method runs on the worker
                // thread that ManualSnapshootReturn started.
                _dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate
                {
                    try {
                        // The file on screen gets its scene and frame tables reloaded and its
                        // first scene selected. Another file only gets its frame flag set and its
                        // progress stored.
                        if (_SelectedVideoItem.Id == FileID) {
                            _DatabaseClass.ReadSceneDB(_SelectedVideoItem.Id, ref _SceneTable, ref _FrameTable);
                            OnPropertyChanged("SceneTable");
                            _SelectedVideoItem.IsHasFrames = true;
                            OnPropertyChanged("FramesTabVisibility");
                            _SelectedVideoItem.UpdateFrameFinished();
                            SelectedSceneIndex = 0;
                            OnPropertyChanged("SelectedSceneIndex");
                        }
                        else {
                            var VideoItem = _videoitems.ElementAt(PositionID - 1);
                            if (VideoItem != null) {
                                if (FileID != VideoItem.Id) {
                                    VideoItem = _videoitems.ElementAt(Math.Max(PositionID - 2, 0));
                                    if (VideoItem != null && FileID != VideoItem.Id)
                                        VideoItem = _videoitems.FirstOrDefault(X => X.Id == FileID);
                                }
                                if (VideoItem != null) {
                                    VideoItem.IsHasFrames = true;
                                    _DatabaseClass.UpdateVideoDB_Progress(VideoItem);
                                }
                            }
                        }
                    } catch (Exception ex) {
                        MessageBox.Show(String.Format("ManualSnapAddFunctionDispatcher:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    // Marks the project as changed and hides the spinner even when the refresh
                    // above threw.
                    toSave = true;
                    WaitSpinerVisibility = false;
                }));
            } catch (Exception ex) {
                MessageBox.Show(String.Format("ManualSnapAddFunction:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                WaitSpinerVisibility = false;
            }
        }

        /// <summary>
        /// Merges snapped frames into the scenes a file already has. Each snap is moved to a free
        /// timestamp and placed in the last scene row whose begin time is at or before it, or in a
        /// new scene when no row qualifies. The scene table is read before the loop and again after
        /// each new scene, so later snaps in the same batch can join a scene created earlier.
        /// </summary>
        private void ManualSnapInsertFunction(int FileID, int PositionID, ref DataTable _FrameTableManual)
        {
            try {
                var SceneDT = new DataTable();

                this._DatabaseClass.ReadSceneDB(FileID, ref _SceneTable);
                #region Insert snaps into the database and refresh the table
                foreach (DataRow r in _FrameTableManual.Rows) {
                    var FrameTime = new DateTime();
                    FrameTime = FrameTime.AddSeconds((double)r["timeposition"]);
                    // Two frames of one file may not share a timestamp. The time is pushed forward
                    // one tick at a time until no frame exists there. For example, a snap at 12.5
                    // s where frames already sit at 12.5 s and 12.5 s plus one tick ends up two
                    // ticks later.
                    while (this._DatabaseClass.ReadFramesCountDB_forTime(FileID, FrameTime.ToBinary()) != 0) {
                        FrameTime = FrameTime.AddTicks(1);
                    }

                    var PluginDescription = "";
                    try {
                        PluginDescription = (string)r["plugindescription"];
                    } catch { }

                    var Row = new MemoryStream((byte[])r["frame"]);

                    var Map = new Bitmap(Image.FromStream(Row));
                    System.Windows.Forms.Application.DoEvents();
                    var SceneID = 0;
                    var iRow = 0;
                    // Finds the scenes that begin at or before the frame. The filter compares
                    // timestampbegin with the frame time written as DateTime.ToBinary, so both
                    // values must be kept in that encoding.
                    var SceneRows = _SceneTable.Select("timestampbegin<=" + FrameTime.ToBinary().ToString());

                    // No scene begins early enough, so a new scene is made. It takes the lowest
                    // scene number, counting up from 0, that has no scenes stored yet for this
                    // file. It begins and ends at this frame's time.
                    if (SceneRows.Length == 0) {
                        System.Windows.Forms.Application.DoEvents();
                        while (this._DatabaseClass.ScenesCountDB(FileID, SceneID) > 0) {
                            SceneID = SceneID + 1;
                            System.Windows.Forms.Application.DoEvents();
                        }

                        var si = new SceneItem(FileID, SceneID, FrameTime, FrameTime, ResizeImage(Map, 200));
                        si.SceneName = "";
                        _DatabaseClass.UpdateSceneDB_Scene(si, false);
                        si.Dispose();
                        System.Windows.Forms.Application.DoEvents();
                        var fi = new Forensic_Video_Report.Model.FrameItem(FileID, 0, SceneID, FrameTime, 0, Map, PluginDescription);
                        _DatabaseClass.InsertFrame_Frame(fi);
                        fi.Dispose();
                        System.Windows.Forms.Application.DoEvents();
                        SceneDT = new DataTable();
                        // Reads the scenes again, so the next snap can find the scene just added.
                        _DatabaseClass.ReadSceneDB(FileID, ref _SceneTable);
                    }
                    else {
                        // Takes the last matching row in the array that Select returned. SCENEID
                        // is stored as a 64-bit value and narrowed to int.
                        iRow = _SceneTable.Rows.IndexOf(SceneRows[SceneRows.Length - 1]);
                        SceneID = (int)(Int64)_SceneTable.Rows[iRow]["SCENEID"];
                        System.Windows.Forms.Application.DoEvents();
                        var fi = new FrameItem(FileID, 0, SceneID, FrameTime, 0, Map, PluginDescription);
                        _DatabaseClass.InsertFrame_Frame(fi);
                        fi.Dispose();
                        SceneDT = new DataTable();
                        // After the insert, the scene's frames are read back. Its begin and end
                        // are then set from the first and last rows' timeposition, and its count
                        // from the number of rows, so the scene grows to cover the new frame.
                        _DatabaseClass.ReadFramesDB_onlyShort(FileID, SceneID, ref SceneDT);
                        System.Windows.Forms.Application.DoEvents();
                        _DatabaseClass.UpdateScene_Sceneitems(FileID, SceneID, (long)SceneDT.Rows[0]["timeposition"], (long)SceneDT.Rows[SceneDT.Rows.Count - 1]["timeposition"], SceneDT.Rows.Count);
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
                #endregion
                // The UI refresh runs on the dispatcher, the same way as in ManualSnapAddFunction.
                _dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate
                {
                    try {
                        #region Actualize button and table
                        if (_SelectedVideoItem.Id == FileID) {
                            _DatabaseClass.ReadSceneDB(_SelectedVideoItem.Id, ref _SceneTable, ref _FrameTable);
                            OnPropertyChanged("SceneTable");
                            _SelectedVideoItem.IsHasFrames = true;
                            OnPropertyChanged("FramesTabVisibility");
                            _SelectedVideoItem.UpdateFrameFinished();
                            SelectedSceneIndex = 0;
                            OnPropertyChanged("SelectedSceneIndex");
                        }
                        else {
                            var VideoItem = _videoitems.ElementAt(PositionID - 1);
                            if (VideoItem != null) {
                                if (FileID != VideoItem.Id) {
                                    VideoItem = _videoitems.ElementAt(Math.Max(PositionID - 2, 0));
                                    if (VideoItem != null && FileID != VideoItem.Id)
                                        VideoItem = _videoitems.FirstOrDefault(X => X.Id == FileID);
                                }
                                if (VideoItem != null) {
                                    VideoItem.IsHasFrames = true;
                                    _DatabaseClass.UpdateVideoDB_Progress(VideoItem);
                                }
                            }
                        }
                        #endregion
                    } catch (Exception ex) {
                        MessageBox.Show(String.Format("ManualSnapInsertFunctionDispatcher:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    // Marks the project as changed and clears the wait spinner whether the refresh
                    // worked or failed.
                    toSave = true;
                    WaitSpinerVisibility = false;
                }));
            } catch (Exception ex) {
                MessageBox.Show(String.Format("ManualSnapInsertFunction:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                WaitSpinerVisibility = false;
            }
        }
        #endregion

    }
}
