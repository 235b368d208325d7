/*
 * Implements the main window's command handlers: tab switching, the general settings that persist
 * to the current user's registry, opening and saving case files, editing case details, adding
 * videos, and shutting down. A case is worked on as a temporary database copy owned by
 * _DatabaseClass; opening copies a case file into it, and saving copies it back out, so the chosen
 * file changes only on save. The toSave flag records unsaved edits, and the closing handler checks
 * it before offering to save. The settings and edit screens store the tab they were opened from in
 * LicensManagmentSaver or _MainTabSaver, and their Set, Save and Cancel commands return to it.
 * Slow work runs on named threads that marshal UI updates back through _dispatcher.
 */
using Forensic_Video_Report.Model;
using Forensic_Video_Report.Properties;
using Forensic_Video_Report.View;
using libavewfPlay;
using libavewfsave;
using Microsoft.Win32;
using PluginDescriptionModule;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Forensic_Video_Report.ViewModel
{
	public partial class MainWindowViewModel : WorkspaceViewModel
	{
		public void ExecuteAboutOpenCommand()
		{
			// Remembers the current tab so that the Set and Cancel commands of the settings screen
			// can return to it.
			LicensManagmentSaver = (MainTabItems)MainTabSelectedIndex;
			MainTabSelectedIndex = (int)MainTabItems.AboutScreen;
		}

        public void ExecuteSettingsOpenCommand()
		{
			LicensManagmentSaver = (MainTabItems)MainTabSelectedIndex;
            MainTabSelectedIndex = (int)MainTabItems.SettingScreen;
		}

        public void ExecuteGeneralSettingSetCommand()
		{

			// When HHI is requested and _TVSisTrue holds, a non-zero result from the library's
			// init check unchecks HHI and returns early. Nothing is written to the registry and
			// the settings tab stays open.
			if (_HHIActivatedChecked && _TVSisTrue)
			{
				libavsave lib = new libavsave(true);
				if (lib.GetFraunhoferInit() != 0)
				{
					_HHIActivatedChecked = false;
					OnPropertyChanged("HHIActivatedChecked");
					return;
				}
			}
			OnPropertyChanged("NabletVisibility");
			// Only reached when HHI passed its check or was not requested, so the visibility
			// follows the checkbox.
			HHIActivatedCheckedVisibility = _HHIActivatedChecked ? Visibility.Visible : Visibility.Collapsed;
			if (_IntelActivatedChecked)
			{
				libavsave lib = new libavsave(true);

				// A zero result from the acceleration query means no hardware acceleration, so
				// both acceleration flags are cleared and the method returns without saving.
				if (lib.GetIntelAcceleration() == 0)
				{
					_IntelActivatedChecked = false;
					_IntelHWActivateChecked = false;
					OnPropertyChanged("IntelActivatedChecked");
					OnPropertyChanged("IntelHWActivateChecked");
					return;
				}
			}
			// CreateSubKey opens the key, or creates it if absent. It is the same key that
			// ExecuteGeneralSettingRead reads back.
			RegistryKey rk = Registry.CurrentUser.CreateSubKey("Software\\Contoso Imaging\\Forensic Video Report 5.0");
			try
			{
				// Booleans are stored as DWORD 0 or 1, because the reader compares each against 1.
				int i = (_HHIActivatedChecked) ? 1 : 0;
				rk.SetValue("HHIActive", i, RegistryValueKind.DWord);
				int j = (_IntelActivatedChecked) ? 1 : 0;
				rk.SetValue("IntelAcceleration", j, RegistryValueKind.DWord);
				int k = (_IntelHWActivateChecked) ? 1 : 0;
				rk.SetValue("IntelAccelerationHW", k, RegistryValueKind.DWord);
				int s = (_DisableHeaderCheck) ? 1 : 0;
				rk.SetValue("DisableHeaderCheck", s, RegistryValueKind.DWord);
				rk.SetValue("Triple1", _Triple1ComboboxIndex, RegistryValueKind.DWord);
				rk.SetValue("Triple2", _Triple2ComboboxIndex, RegistryValueKind.DWord);
				rk.SetValue("Triple3", _Triple3ComboboxIndex, RegistryValueKind.DWord);
				rk.SetValue("SnapDir", _SnapDir, RegistryValueKind.String);
				// Any registry failure is swallowed. The tab is still switched back below, so
				// values may stay unsaved without any notice.
				rk.SetValue("TripleNoSeek", _NoSeek, RegistryValueKind.DWord);
			}
			catch
			{
			}
			MainTabSelectedIndex = (int)LicensManagmentSaver;
		}

		public void ExecuteGeneralSettingCancelCommand()
		{
			// Reloading from the registry throws away whatever the user changed on the settings
			// screen before going back to the earlier tab.
			ExecuteGeneralSettingRead();
			MainTabSelectedIndex = (int)LicensManagmentSaver;
		}
		public void ExecuteGeneralSettingRead()
		{
			RegistryKey rk = Registry.CurrentUser.CreateSubKey("Software\\Contoso Imaging\\Forensic Video Report 5.0");
			try
			{
				// The running executable's path is recorded under the same key on every read, and
				// failures are ignored.
				rk.SetValue("Executable", System.Reflection.Assembly.GetExecutingAssembly().Location, RegistryValueKind.String);
			}
			catch
			{
			}
			// These defaults of 0 stand whenever the key is missing or a read fails, and that
			// leaves every feature off.
			int HHI = 0;
			int Intel = 0;
			int IntelHW = 0;
			int NOHD = 0;
			RegistryKey rkr = Registry.CurrentUser.OpenSubKey("Software\\Contoso Imaging\\Forensic Video Report 5.0");
			if (rkr != null)
			{

				// All reads share one try block, so a value that is not an int makes the cast
				// throw. Values read before it are kept, and the rest keep their defaults.
				try
				{
					HHI = (int)rkr.GetValue("HHIActive", 0);
					Intel = (int)rkr.GetValue("IntelAcceleration", 0);
					IntelHW = (int)rkr.GetValue("IntelAccelerationHW", 0);
					NOHD = (int)rkr.GetValue("DisableHeaderCheck", 0);

					_Triple1ComboboxIndex = (int)rkr.GetValue("Triple1", 0);
					_Triple2ComboboxIndex = (int)rkr.GetValue("Triple2", 0);
					_Triple3ComboboxIndex = (int)rkr.GetValue("Triple3", 0);
                    _NoSeek = (int)rkr.GetValue("TripleNoSeek", 0);

					// Without a stored SnapDir the desktop folder is used. When the key itself is
					// missing, SnapDir is left unchanged.
					SnapDir = (string)rkr.GetValue("SnapDir",
								Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
				}
				catch (Exception)
				{

				}
			}

			// HHI turns on only if it was stored as 1, _TVSisTrue holds, and the init check
			// returns 0 at this moment. A stored 1 on a machine where the check fails reads as
			// off.
			if (HHI == 1 && _TVSisTrue)
			{
				libavsave lib = new libavsave(true);

				if (lib.GetFraunhoferInit() != 0)
				{
					_HHIActivatedChecked = false;
					HHIActivatedCheckedVisibility = Visibility.Collapsed;
				}
				else
				{
					_HHIActivatedChecked = true;
					HHIActivatedCheckedVisibility = Visibility.Visible;
				}
			}
			else
			{
				_HHIActivatedChecked = false;
				HHIActivatedCheckedVisibility = Visibility.Collapsed;
			}

            if (Intel == 1)
			{
				libavsave lib = new libavsave(true);
				// A query result of 1 or 2 counts as acceleration available. Any other value turns
				// the option off even when it was stored as 1.
				int acceleration = lib.GetIntelAcceleration();

				if ((acceleration == 1) || (acceleration == 2))
				{
					_IntelActivatedChecked = true;
				}
				else
				{
					_IntelActivatedChecked = false;
				}
			}
			else
			{
				_IntelActivatedChecked = false;
			}

			if (IntelHW == 1)
			{
				libavsave lib = new libavsave(true);

				// The hardware variant needs a query result of exactly 2. For example, a stored 1
				// with a query result of 1 sets the first flag to true and this one to false.
				if ((lib.GetIntelAcceleration()== 2) )
				{
					_IntelHWActivateChecked = true;
				}
				else
				{
					_IntelHWActivateChecked = false;
				}
			}
			else
			{
				_IntelHWActivateChecked = false;
			}

			// This goes through the property setter, while the other values were written to
			// backing fields and are announced together below.
			DisableHeaderCheck = (NOHD == 1) ? true : false;

			OnPropertyChanged("IntelHWActivateChecked");
			OnPropertyChanged("IntelActivatedChecked");
			OnPropertyChanged("HHIActivatedChecked");
			OnPropertyChanged("NabletVisibility");
			OnPropertyChanged("Triple1ComboboxIndex");
			OnPropertyChanged("Triple2ComboboxIndex");
			OnPropertyChanged("Triple3ComboboxIndex");
            // The _NoSeek field is announced under the TripleNoSeekChecked property name.
            OnPropertyChanged("TripleNoSeekChecked");
        }

		public void ExecuteSnapDirCommand()
		{
			System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
			fbd.Description = "Select general snapshoot directory:";
			// On cancel the existing SnapDir is kept. The new path is saved only when the settings
			// are confirmed with Set.
			if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				SnapDir = fbd.SelectedPath;
			}
		}

		public void ExecuteEditMediaTemplateCommand()
		{
            frmTest _memoEditor = new frmTest();
            _memoEditor.ShowDialog();
        }

		public void ExecuteCheckup()
		{

		}

		public void ExecuteHelpCommand()
		{
            // A missing manual or a missing viewer raises an exception here, which is swallowed,
            // so the command then does nothing.
            try
            {
                // Open the manual with its default viewer.
                System.Diagnostics.Process helpProcess = new System.Diagnostics.Process();
                helpProcess.StartInfo.FileName = "Manual.pdf";
                helpProcess.Start();
            }
            catch
            {
            }
		}

		public void ExecuteMainWindowClosingCommand()
		{
			try
			{
                // _exit marks a close started by other code, which skips the confirmation and save
                // prompts.
                if (!_exit)	
                {
                    DialogYesNo closeDialog = new DialogYesNo(Resources.CloseApplication, Resources.CloseForensicVideoReport, _TabletMode);
                    if (closeDialog.ShowDialog() == true)
                    {
                        // The save question is asked only when toSave records changes made since
                        // the last open or save.
                        if (toSave)
                        {
                            DialogYesNo saveDialog = new DialogYesNo(Resources.TitleSaveCase, Resources.SaveThisCaseBeforeClosingTheApplication, _TabletMode);
                            // ExecuteSaveCase runs only when the user answers yes. A false
                            // result, from a cancelled Save As dialog or a failed copy, cancels
                            // the close. Answering no closes without saving.
                            if (saveDialog.ShowDialog() == true && !ExecuteSaveCase())
                            {
                                // Abort, set handled so the dialog box does not come back up
                                CloseHandlerHandeled = true; // cancel the close
                                return;
                            }
                        }

                        #region try to kill possibly running Player Processing (in case for some reason it could not shutdown gracefully, WM_QUIT was not set, etc)

                        // The player is killed only if it is still running. Errors such as an
                        // already disposed process are ignored so that the shutdown carries on.
                        try
                        {
                            if (VideoPlayerProcess != null)
                            { 
                                if (!VideoPlayerProcess.HasExited)
                                    VideoPlayerProcess.Kill();
                            }
                        }
                        catch { }
                        #endregion
                        // Signals the work queue to stop before the resources it might use are
                        // torn down.
                        WorkQueue.QueueStop = true;

                        #region Create and save recent file list for memo editor

                        // Opens the memo editor key with write access, and creates it if it does
                        // not exist yet.
                        var rkcu = Registry.CurrentUser.OpenSubKey(_memoEditorPath, true);
                        if (rkcu == null)
                        {
                            rkcu = Registry.CurrentUser.CreateSubKey(_memoEditorPath);
                        }
                       
                        if (rkcu != null)
                        {
                            // Delete existing recent document values
                            for (int i = 1; i <= _maxRecentDocs; i++)
                            {
                                // Blanks every slot from 1 to _maxRecentDocs first, so that
                                // entries left from a longer earlier list do not survive.
                                rkcu.SetValue(i.ToString(), string.Empty, RegistryValueKind.String);
                            }

                            // Save new FileInfo values according to number of items
                            for (int i = 0; i < _RecentFiles.Count; i++)
                            {
                                // Slots are numbered from 1. For example, three recent files are
                                // written to values "1", "2" and "3", and the higher slots stay
                                // blank.
                                rkcu.SetValue((i + 1).ToString(), _RecentFiles[i].FullName, RegistryValueKind.String);
                            }
                            
                            rkcu.Close();
                        }
                        #endregion


                        #region TempFile Database delete

                        try
                        {
                            // The temporary working copy of the case database is removed on exit.
                            // Any unsaved work in it is lost after the user has declined the save.
                            if (File.Exists(_DatabaseClass.GetTempFile))
                            {
                                File.Delete(_DatabaseClass.GetTempFile);
                            }
                        }
                        catch { }
                       
                        #endregion

                        // Closing through the bulk viewer's view model runs its RequestClose
                        // handler, which closes the window and clears _BulkViewerWindow.
                        if (_BulkViewerWindow != null)
                        {
                            ((BulkViewerWindowModel)_BulkViewerWindow.DataContext).ExecuteCloseCommand();
                        }

                        // False lets the window close, while true, as set in the branches above,
                        // cancels it. The log line records that the full shutdown path ran.
                        CloseHandlerHandeled = false; // we are OK to close
                        File.AppendAllText(GlobalVariables.LogFile, "ELVEMEX CLEAN SHUTDOWN\r\n");
                    }

                    // Abort, set handled so the dialog box does not come back up
                    else
                    {
                        CloseHandlerHandeled = true; // cancel the close
                    }
                }
                else // session is being closed by upstream call such as model closing all.
                {
                    // Even when the prompts are skipped, the bulk viewer is still closed so that
                    // it does not outlive the main window.
                    if (_BulkViewerWindow != null)
                    {
                        ((BulkViewerWindowModel)_BulkViewerWindow.DataContext).ExecuteCloseCommand();
                    }
                    CloseHandlerHandeled = false; // we are OK to close
                }

			}
			catch (Exception e)
			{
				// An exception in the handler shows its message and inner exception and leaves
				// CloseHandlerHandeled as it was.
				MessageBox.Show(String.Format("ExecuteMainWindowClosingCommand:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
			}

		}


		private void ExecuteCloseCommand(object sender, EventArgs e)
		{
			ExecuteMainWindowClosingCommand();
		}

		public void ExecuteMinimizeCommand()
		{
			// The property is announced by hand because MainWindowState is set here and then
			// notified explicitly.
			MainWindowState = WindowState.Minimized;
			OnPropertyChanged("MainWindowState");
		}

		public void ExecuteMaximizeCommand()
		{
			// Switches between Normal and Maximized and swaps the caption glyph to match. In the
			// Minimized state neither branch runs and only the notifications fire.
			if (MainWindowState == WindowState.Normal)
			{
				MainWindowState = WindowState.Maximized;
				MainWindoMaximizeBox = "❐";
			}
			else if (MainWindowState == WindowState.Maximized)
			{
				MainWindowState = WindowState.Normal;
				MainWindoMaximizeBox = "☐";
			}
			OnPropertyChanged("MainWindowState");
			OnPropertyChanged("MainWindoMaximizeBox");
		}

		public void ExecuteVideoBoxView()
		{
			MainTabSelectedIndex = (int)MainTabItems.VideoView;
		}

		public void ExecuteVideoListView()
		{
			MainTabSelectedIndex = (int)MainTabItems.VideoListView;
		}

		public void ExecuteSkippedListView()
		{
			MainTabSelectedIndex = (int)MainTabItems.SkippedVideoList;
		}
		public void ExecutePluginView()
		{
			// Stores the tab in _MainTabSaver. ExecuteEditCase uses the same field, and
			// ExecuteEditSaveCommand and ExecuteEditCancleCommand return to whatever tab it holds.
			_MainTabSaver = _MainTabSelectedIndex;
			MainTabSelectedIndex = (int)MainTabItems.RunPlugins;
		}
		public void ExecuteNewCase()
		{
			MainTabSelectedIndex = (int)MainTabItems.NewCase;
		}

		public void ExecuteCreateCase()
		{
			// A new case file is created only when none exists, and on success the view moves to
			// video import.
			if (!CaseExists)
			{
				if (_DatabaseClass.CreateNewCaseFile())
				{
                    MainTabSelectedIndex = (int)MainTabItems.ImportVideo;
                }
				else
				{
					DialogOk errorDialog = new DialogOk(Resources.Error, Resources.ERRORCreatingCaseFile, _TabletMode);
					errorDialog.ShowDialog();
				}
			}
			else
			{
				DialogOk errorDialog = new DialogOk(Resources.Error, Resources.ERRORCreatingCaseFileCaseAlreadyExisting, _TabletMode);
				errorDialog.ShowDialog();
			}
		}

        public void ExecuteSingleVideoAdder()
		{
			// False means the file dialog was cancelled or the add failed, and either one leads to
			// the import tab. On success the tab is not changed here.
			if (!ExecuteAddVideoCommand()) MainTabSelectedIndex = (int)MainTabItems.ImportVideo;
		}

		public void ExecuteFolderVideoAdder()
		{
			// The spinner stays on while the folder's videos are being added, and goes off when the
			// folder dialog was cancelled.
			if (!ExecuteAddMoreVideoCommand()) WaitSpinerVisibility = isAddMore;
		}

		public void ExecuteOpenCase()
		{
			System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
			dlg.Filter = Resources.ForensicVideoReportFilesType;
			dlg.FileName = "ELVEMEX_Case_File.elvemex";
			dlg.Title = Resources.OpenYourForensicVideoReportCaseFile;

			if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				OpenCase(dlg.FileName);
			}
		}
		public void OpenCase(string CaseFile)
		{
			// The spinner is shown and DoEvents lets it draw before the slow open moves to a
			// worker thread.
			WaitSpinerVisibility = true;
			System.Windows.Forms.Application.DoEvents();
			Thread OpenCaseThread = new Thread(new ThreadStart(() => OpenCaseFunction(CaseFile)));
			OpenCaseThread.Name = "OpenCaseThread";
			OpenCaseThread.Start();
		}
		public void OpenCaseFunction(string CaseFile)
		{
			try
			{
				// The chosen file is copied over a fresh temp file, and all later database work
				// and saves use that copy.
				File.Copy(CaseFile, _DatabaseClass.GetNewTempFile, true);
				// OpenFileDB appends to the tables, so each opened case starts with empty ones.
				_VideoTable = new DataTable();
				_CaseTable = new DataTable();
				// Files in the older format first get their video cache table created, and then
				// they open the same way as new ones. Any failed step hides the spinner and stops.
				if (_DatabaseClass.CeckForNewDBFormat())
				{
					if (!_DatabaseClass.OpenFileDB(ref _VideoTable, ref _CaseTable))
					{
						// The worker thread cannot touch bound properties directly, so each UI
						// change is sent through _dispatcher.Invoke, which waits until it has run.
						_dispatcher.Invoke(DispatcherPriority.Background, new Action(() => WaitSpinerVisibility = false));
						return;
					}
				}
				else
				{
					if (_DatabaseClass.CreateVideoCacheTable())
					{
						if (!_DatabaseClass.OpenFileDB(ref _VideoTable, ref _CaseTable))
						{
							_dispatcher.Invoke(DispatcherPriority.Background, new Action(() => WaitSpinerVisibility = false));
							return;
						}


					}
					else
					{
						_dispatcher.Invoke(DispatcherPriority.Background, new Action(() => WaitSpinerVisibility = false));
						return;
					}
				}

				_dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { StartVideoItemVirtualization = true; OnPropertyChanged("VideoItemCollectionVirtualized"); }));
				_dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
				{
					// FileIDCounter is seeded from the last file ID stored in the database.
					FileIDCounter = _DatabaseClass.LastFileIDDB();
					// The first row of the case table holds the case details. An empty table or a
					// null column makes this throw, and Invoke passes that exception on to the
					// catch below.
					DataRow c = _CaseTable.Rows[0];
					_caseitem = new CaseItem((string)c["caseno"], (string)c["casedesc"], (string)c["creationdate"], (string)c["examiner"], (string)c["notes"]);
					CaseRefresh();
					// Takes a snapshot of the loaded case into _casesaveitem, which an edit cancel
					// copies back.
					CopyCaseItem(_caseitem, _casesaveitem);
					MainTabSelectedIndex = (int)MainTabItems.CaseOverview;
										
					SaveCaseFilename = CaseFile;
					RecentFileItem RCI = new RecentFileItem(CaseFile);
					// Moves the file to the front of the recent list and keeps at most ten
					// entries. For example, opening B with [A, B, C] gives [B, A, C], and opening
					// a new D when ten entries exist removes the eleventh.
					_RecentFiles.Remove(_RecentFiles.FirstOrDefault(X => X.FullName == RCI.FullName));
					_RecentFiles.Insert(0, RCI);
					if (_RecentFiles.Count > 10) _RecentFiles.RemoveAt(10);
					// A case that was just opened matches its file, so there is nothing to save.
					toSave = false;

				}));

                _dispatcher.Invoke(DispatcherPriority.Background, new Action(() => WaitSpinerVisibility = false));
			}
			catch (Exception e)
			{
				// Any failure, including a failed copy or a bad case row, is reported and the
				// spinner is turned off.
				MessageBox.Show(String.Format("OpenCaseFunction:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
				_dispatcher.Invoke(DispatcherPriority.Background, new Action(() => WaitSpinerVisibility = false));
			}
		}

		public void ExecuteCasePopupClose()
		{
			MainTabSelectedIndex = (int)MainTabItems.VideoView;
		}

		public bool ExecuteSaveCase()
		{
            // When there is no existing file at SaveCaseFilename, including a case that was never
            // saved, the call falls through to Save As, which asks for a path.
            if (!File.Exists(SaveCaseFilename))
            {
                return ExecuteSaveCaseAs();
            }

            bool rc = false;
            try
            {
                WaitSpinerVisibility = true;
                // The copy runs on the UI thread, so DoEvents lets the spinner draw and the window
                // keep responding around it.
                System.Windows.Forms.Application.DoEvents();
                // Overwrites the saved case with the working temp copy.
                File.Copy(_DatabaseClass.GetTempFile, SaveCaseFilename, true);
                RecentFileItem RCI = new RecentFileItem(SaveCaseFilename);
                // Uses the same move-to-front rule and ten-entry cap as OpenCaseFunction.
                _RecentFiles.Remove(_RecentFiles.FirstOrDefault(X => X.FullName == RCI.FullName));
                _RecentFiles.Insert(0, RCI);
                if (_RecentFiles.Count > 10) _RecentFiles.RemoveAt(10);
                System.Windows.Forms.Application.DoEvents();
                toSave = false;
                rc = true;
                System.Windows.Forms.Application.DoEvents();
            }
            catch (Exception e)
            {
                MessageBox.Show(String.Format("ExecuteSaveCase:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            WaitSpinerVisibility = false;
            System.Windows.Forms.Application.DoEvents();
            // False when the copy threw, so a close that asked for the save does not go on.
            return rc;
        }

		public bool ExecuteSaveCaseAs()
		{
			// Saving needs both an existing case and its temp database file. Without a case,
			// nothing is shown and false is returned.
			if (CaseExists)
			{
				System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
				dlg.Filter = Resources.ForensicVideoReportFilesType;
				dlg.FileName = "ELVEMEX_Case_File.elvemex";
				// The dialog asks for confirmation before overwriting, and the copy below then
				// overwrites without asking again.
				dlg.OverwritePrompt = true;
				dlg.Title = Resources.SaveYourForensicVideoReportCaseFileTo;
				if (File.Exists(_DatabaseClass.GetTempFile))
				{
					if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						bool rc = false;
						try
						{
                            WaitSpinerVisibility = true;
                            System.Windows.Forms.Application.DoEvents();
                            File.Copy(_DatabaseClass.GetTempFile, dlg.FileName, true);
                            System.Windows.Forms.Application.DoEvents();
                            RecentFileItem RCI = new RecentFileItem(dlg.FileName);
                            _RecentFiles.Remove(_RecentFiles.FirstOrDefault(X => X.FullName == RCI.FullName));
                            _RecentFiles.Insert(0, RCI);
                            if (_RecentFiles.Count > 10) _RecentFiles.RemoveAt(10);
                            // After success the chosen path becomes SaveCaseFilename, so later
                            // plain saves write to it without asking.
                            SaveCaseFilename = dlg.FileName;
                            toSave = false;
                            rc = true;
                            System.Windows.Forms.Application.DoEvents();
						}
						catch (Exception e)
						{
							MessageBox.Show(String.Format("ExecuteSaveCaseAs:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
						}
						WaitSpinerVisibility = false;
						System.Windows.Forms.Application.DoEvents();
						return rc;
					}
					else return false;
				}
				else
				{
					// No case file yet
					DialogOk errorDialog = new DialogOk(Resources.Error, Resources.ERRORSavingCaseFile, _TabletMode);
					errorDialog.ShowDialog();
				}
			}
			// False when no case exists, when no temp file exists, or when the dialog is
			// cancelled. A failed copy also returns false, above.
			return false;
		}

		public void ExecuteEditCase()
		{
			// Remembers the tab to return to, and takes a snapshot of the case so that a cancel
			// can undo edits made on the edit screen.
			_MainTabSaver = _MainTabSelectedIndex;
			MainTabSelectedIndex = (int)MainTabItems.EditCase;
			CopyCaseItem(_caseitem, _casesaveitem);
		}

		public void ExecuteCancelNewCaseCommand()
		{
			MainTabSelectedIndex = (int)MainTabItems.StartScreen;
           
		}

		public void ExecuteEditSaveCommand()
		{
			// The tab is restored before the database update, so the view goes back even when the
			// update fails.
			MainTabSelectedIndex = _MainTabSaver;
			try
			{
				_DatabaseClass.UpdateCaseDB(_caseitem);
				CaseRefresh();
				// The change is in the temp database only, so the case is marked as unsaved for
				// the closing prompt.
				toSave = true;
			}
			catch (Exception e)
			{
				MessageBox.Show(String.Format("ExecuteEditSaveCommand:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}
		public void ExecuteEditCancleCommand()
		{
			MainTabSelectedIndex = _MainTabSaver;
			// Restores the fields from the snapshot taken by ExecuteEditCase and announces them.
			CopyCaseItem(_casesaveitem, _caseitem);
			CaseRefresh();
		}

		public void CaseRefresh()
		{
			OnPropertyChanged("CaseNo");
			OnPropertyChanged("CaseDesc");
			OnPropertyChanged("CaseExaminer");
			OnPropertyChanged("CaseNotes");
			OnPropertyChanged("CaseCreationDate");
            // The header shows the case number and description through the localized format
            // string.
            MainHeaderText = String.Format(Resources.CaseOverviewForCaseHeader, _caseitem.CaseNo, _caseitem.CaseDesc);
		}

		/// <summary>
		/// Copies the five fields into the existing destination object instead of swapping
		/// references, so any holder of dest sees the new values.
		/// </summary>
		private void CopyCaseItem(CaseItem src, CaseItem dest)
		{
			dest.Notes = src.Notes;
			dest.CaseDesc = src.CaseDesc;
			dest.CaseNo = src.CaseNo;
			dest.CreationDate = src.CreationDate;
			dest.Examiner = src.Examiner;
		}

		private void ExecuteEvidenceTextBoxEdited(object Param)
		{
			string evidence = (string)Param;
            // Null or empty text is ignored, so clearing the box stores nothing.
            if (!string.IsNullOrEmpty(evidence))
            {
                try
                {
                    // Writes the evidence to the database for the selected video and mirrors it
                    // into the first row of the selected-video table, so that the shown data stays
                    // in step.
                    _DatabaseClass.UpdateVideoDB_Evidence(_SelectedVideoItem.Id, evidence);
                    _SelectedVideoTable.Rows[0]["Evidence"] = evidence;
                    toSave = true;
                }
                catch (Exception e)
                {
                    MessageBox.Show(String.Format("ExecuteEvidenceTextBoxEdited:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
		}

		private void ExecuteBulkViewCommand()
		{
			// Only one bulk viewer exists at a time, and further calls while it is open do
			// nothing.
			if (_BulkViewerWindow == null)
			{
				_BulkViewerWindow = new BulkViewerWindow();
				var viewModel = new BulkViewerWindowModel(ref _DatabaseClass);
				EventHandler handler = null;
				// The handler unsubscribes itself, closes the window and clears the field, so that
				// the next command builds a new viewer.
				handler = delegate
				{
					viewModel.RequestClose -= handler;
					_BulkViewerWindow.Close();
					_BulkViewerWindow = null;
				};
				viewModel.RequestClose += handler;

				_BulkViewerWindow.DataContext = viewModel;
				_BulkViewerWindow.Show();
			}
		}

		private bool ExecuteAddVideoCommand()
		{
			System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// The first video added creates the case record, stamped with today's date in the
				// current culture's short date format.
				if (!CaseExists)
				{
					_caseitem.CreationDate = DateTime.Now.ToShortDateString();
					_DatabaseClass.AddCaseDB(_caseitem);
					CaseRefresh();
				}
				// A single add is not a plugin run, so it passes empty evidence, an XWaysID of -1
				// and no process item.
				if (!AddVideo(dlg.FileName, false, "", -1, null)) return false;
				return true;

			}
			return false;
		}

		private bool ExecuteAddMoreVideoCommand()
		{
			System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
			if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				if (!CaseExists)
				{
					_caseitem.CreationDate = DateTime.Now.ToShortDateString();
					_DatabaseClass.AddCaseDB(_caseitem);
					CaseRefresh();
				}

				DirectoryInfo TMP = new DirectoryInfo(dlg.SelectedPath);

                // The recursion question is asked only when the chosen folder has subfolders.
                // Otherwise recursion is off.
                if (TMP.GetDirectories().Count() > 0)
				{
					DialogYesNo recursiveDialog = new DialogYesNo(Resources.RecursiveLabel, Resources.RecursiveText, _TabletMode);
					if (recursiveDialog.ShowDialog() == true)
                    {
						_RecursiveActivatedChecked = true;
					}
                    else
                    {
						_RecursiveActivatedChecked = false;
					}
				}
				else
				{
					_RecursiveActivatedChecked = false;
				}
				
				// AddMoreVideo returns false after starting its thread, so this method returns
				// false even on success, and ExecuteFolderVideoAdder relies on isAddMore to keep
				// the spinner on.
				if (!AddMoreVideo(dlg.SelectedPath)) return false;
				return true;
			}
			return false;
		}

		private bool AddVideo(string Filepath, bool IsPlugin, string Evidence, int XWaysID, PROCESSITEM ProcessItem)
		{
			bool rc =false;
			try
			{
				// rc is set before the call, so only an exception from AddVideoCaller turns the
				// result to false.
				rc = true;
				WaitSpinerVisibility = true;
				// Clearing isAddMore marks this as a single-file add rather than a folder add.
				isAddMore = false;
				AddVideoCaller(Filepath, IsPlugin, Evidence, XWaysID, ProcessItem);
				File.AppendAllText(GlobalVariables.LogFile, String.Format("\r\nAddVideoItem TSItem:{0}\r\nFile: {1}\r\n", FileIDCounter, Filepath));
			}
			catch (Exception e)
			{
				rc = false;
				// During a plugin run the failure is logged and recorded as skipped without a
				// message box, so a batch is not blocked by dialogs.
				if (PLUGINStart)
				{
					File.AppendAllText(GlobalVariables.LogFile, String.Format("AddVideo:\r\nMessage: {0}\r\n InnerException: {1}\r\nAddVideoItem TSItem:{2}\r\nFile: {3}\r\n",e.Message,e.InnerException, FileIDCounter, Filepath));
					SkipItem SKI = new SkipItem();
					SKI.FileName = new FileInfo(Filepath).Name;
                    // FullName of the skip entry holds the file's directory, while FileName holds
                    // the bare file name.
                    SKI.FullName = new FileInfo(Filepath).DirectoryName;
					SKI.Reason = Resources.SkipVideoFileError;
					_SkippedItems.Add(SKI);
					_ErrorInformationAvailable = Visibility.Visible;
					OnPropertyChanged("ErrorInformationAvailable");
					WaitSpinerVisibility = false;
				}
				else
				{
					File.AppendAllText(GlobalVariables.LogFile, String.Format("AddVideo:\r\nMessage: {0}\r\n InnerException: {1}\r\nAddVideoItem TSItem:{2}\r\nFile: {3}\r\n", e.Message, e.InnerException, FileIDCounter, Filepath));
					SkipItem SKI = new SkipItem();
					SKI.FileName = new FileInfo(Filepath).Name;
                    SKI.FullName = new FileInfo(Filepath).DirectoryName;
					SKI.Reason = Resources.SkipVideoFileError;
					_SkippedItems.Add(SKI);
					_ErrorInformationAvailable = Visibility.Visible;
					OnPropertyChanged("ErrorInformationAvailable");
					// Outside plugin runs the same log and skip entry are made, and the error is
					// also shown to the user.
					MessageBox.Show(String.Format("AddVideo:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
					WaitSpinerVisibility = false;
				}

			}
			return rc;
		}

		private bool AddMoreVideo(string Folderpath)
		{
			bool rc = false;
			WaitSpinerVisibility = true;
			System.Windows.Forms.Application.DoEvents();
			// The folder scan runs on its own named thread. isAddMore is set before Start, so it
			// is already true when the caller reads it.
			AddMoreVideoThread = new Thread(new ThreadStart(() => RecursiveFileAdder(Folderpath)));
			AddMoreVideoThread.Name = "AddMoreVideoThread";
			isAddMore = true;
			AddMoreVideoThread.Start();

			// Returns while the worker is still running, and rc is never changed from false.
			return rc;
		}
    }
}
