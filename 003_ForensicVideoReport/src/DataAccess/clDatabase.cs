/*
 * Stores one case in a SQLite database file in the temporary folder, with five tables: video
 * records, a per-video status cache, the case record, scenes and extracted frames. Each database
 * method opens a new connection to the path held in TempDatabaseFile, runs its statements and
 * closes it again, all inside one static lock, so calls from any instance run one at a time.
 * CreateNewCaseFile or GetNewTempFile must set that path before any other call. Failures are
 * caught and reported as false or as a count of 0. Images are stored as JPEG bytes, and times used
 * for ordering are stored as DateTime.ToBinary longs.
 */
using System;
using System.Linq;
using System.Data.SQLite;
using System.Data;
using System.IO;
using System.Windows;
using Forensic_Video_Report.Model;
using System.Threading;

namespace Forensic_Video_Report.DataAccess 
{
    public class clDatabase
    {
        /// <summary>
        /// Static, so a single lock is shared by every instance in the process, and calls on
        /// different instances pointing at different files still wait on each other.
        /// </summary>
        private static readonly object _locker = new object();
        /// <summary>
        /// Per-instance path of the working SQLite file that every database method connects to. It
        /// is null until GetNewTempFile or CreateNewCaseFile assigns it, and ReleaseTempFiles
        /// deletes the file but leaves the path in place.
        /// </summary>
        private string TempDatabaseFile;

        public clDatabase()
        {
        }
        /// <summary>
        /// Reading this property has a side effect: Path.GetTempFileName creates a new zero-byte
        /// file on disk, and the instance switches to that path. The file used before is not
        /// deleted here, so two reads leave two temp files behind.
        /// </summary>
        public string GetNewTempFile
        {
            get
            {
                TempDatabaseFile = Path.GetTempFileName();
                return TempDatabaseFile;
            }
        }

        /// <summary>
        /// Returns the current path without creating anything, which is null if no path has been
        /// assigned yet.
        /// </summary>
        public string GetTempFile
        {
            get
            {
                return TempDatabaseFile;
            }
        }

        /// <summary>
        /// Waits two seconds, then deletes the working file under the lock so that no database call
        /// is using it at that moment. Any delete error is swallowed, so the result is true whether
        /// or not the file was removed.
        /// </summary>
        public bool ReleaseTempFiles()
        {
            // Blocks the calling thread for 2000 ms on every call, before the lock is taken.
            Thread.Sleep(2000);
            lock (_locker)
            {
                // File.Exists returns false for a null path, so calling this before any path is
                // set does nothing.
                if (File.Exists(TempDatabaseFile))
                {
                    try { File.Delete(TempDatabaseFile); }
                    catch {  }
                }
            }
            return true;
        }

        /// <summary>
        /// Creates a new empty case database at a fresh temp path and builds all five tables. It
        /// returns false if the connection cannot be opened or any CREATE statement fails. The
        /// statements run without a transaction, so a failure part-way leaves the tables created up
        /// to that point.
        /// </summary>
        public bool CreateNewCaseFile( )
        {
            // Replaces the instance's path, so any earlier database file is left behind and every
            // later call works on the new file.
            TempDatabaseFile = Path.GetTempFileName();
            // The zero-byte placeholder from GetTempFileName is removed so that opening the
            // connection creates the database file at the same path. If the delete fails, the
            // error is ignored and the empty file is opened instead.
            if (File.Exists(TempDatabaseFile))
            {
                try
                {
                    File.Delete(TempDatabaseFile);
                }
                catch { }
            }

            lock (_locker)
            { 
                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));
                try
                {
                    _sqlite_conn.Open();
                }
                catch
                {
                    return false;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);

                    // VIDEOID is the only declared key here. Sizes, dates, durations and codecs
                    // are stored as TEXT, while the thumbnail, the three preview images and the
                    // media-info XML go into BLOBs.
                    _sqlite_cmd.CommandText = "CREATE TABLE videorecord (VIDEOID INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, MediaInfoDataSet BLOB,FileName TEXT NOT NULL, FullName TEXT NOT NULL, FileSize TEXT, Width TEXT, Height TEXT, AccessDate TEXT, CreationDate TEXT,ModifyDate TEXT, MD5Hash TEXT, FileAttribs TEXT, NTFSSID TEXT, CodecContainer TEXT, CodecVideo TEXT, CodecAudio TEXT, Duration TEXT, FramesCount INTEGER, Thumb BLOB, Triple1 BLOB, Triple2 BLOB, Triple3 BLOB, TripleDuration1 TEXT, TripleDuration2 TEXT, TripleDuration3 TEXT, Evidence Text, TrueAntiStegano Text );";
                    _sqlite_cmd.ExecuteNonQuery();

                    // One status row per video, linked to videorecord only through VIDEOID; no
                    // foreign key is declared. The flag columns hold 0 or 1 as written by the
                    // methods below.
                    _sqlite_cmd.CommandText = "CREATE TABLE videocache (CACHEID INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,VIDEOID INTEGER NOT NULL, HASFRAMES INTEGER , HASREPORT INTEGER, FRAMESPROGRESS INTEGER, REPORTPROGRESS INTEGER , isTrueAntiStegano INTEGER , IsExisting INTEGER, IsPlugin INTEGER, PluginExternID INTEGER, IsReportPending INTEGER, IsSegmentationPending INTEGER);";
                    _sqlite_cmd.ExecuteNonQuery();
                    _sqlite_cmd.CommandText = "CREATE TABLE caserecord (ID INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, caseno TEXT , casedesc TEXT, examiner TEXT , creationdate TEXT, notes TEXT   );";
                    _sqlite_cmd.ExecuteNonQuery();
                    // No primary key: a scene is identified by the pair VIDEOID and SCENEID in
                    // every query, so nothing in the schema stops duplicate pairs. The timestamp
                    // columns receive DateTime.ToBinary values.
                    _sqlite_cmd.CommandText = "CREATE TABLE scenerecord (SCENEID INTEGER NOT NULL, VIDEOID INTEGER NOT NULL, Name TEXT, sceneframe BLOB NOT NULL,timestampbegin INTEGER NOT NULL,timestampend INTEGER NOT NULL,framestotal INTEGER NOT NULL, Comment TEXT);";
                    _sqlite_cmd.ExecuteNonQuery();
                    // Frames are also keyed only by convention (VIDEOID with FRAMEID). timestamp
                    // holds display text, while timeposition holds the ToBinary long that all
                    // frame queries sort and filter on.
                    _sqlite_cmd.CommandText = "CREATE TABLE framerecord (FRAMEID INTEGER  NOT NULL, SCENEID INTEGER NOT NULL,VIDEOID INTEGER NOT NULL, timestamp TEXT NOT NULL, frame BLOB NOT NULL,Comment TEXT, timeposition INTEGER);";
                    _sqlite_cmd.ExecuteNonQuery();
                    _sqlite_cmd.Dispose();

                    _sqlite_conn.Close();
                }
                catch
                {
                    _sqlite_conn.Close();
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Returns true only when sqlite_master lists exactly one table named videocache. A file
        /// that opens but lacks that table yields false, and so does a file that cannot be opened
        /// or queried. CreateVideoCacheTable builds the table this method looks for.
        /// </summary>
        public bool CeckForNewDBFormat( )
        {

            lock (_locker)
            {
                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));
                try
                {
                    _sqlite_conn.Open();
                }
                catch {
                    return false;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    _sqlite_cmd.CommandText = "SELECT count(*) FROM sqlite_master WHERE type='table' AND name='videocache';";
                    int numTables = 0;
                    // ExecuteScalar returns the count boxed as a long, and a boxed long can only
                    // be unboxed as Int64. It is therefore cast to Int64 first and then narrowed
                    // to int, a pattern repeated by every count query in the class.
                    numTables = (int)(Int64)_sqlite_cmd.ExecuteScalar();
                    _sqlite_conn.Close();

                    if (numTables == 1) return true; else return false;
                  }
                catch
                {
                    _sqlite_conn.Close();
                    return false;
                }

            }
        }

        /// <summary>
        /// Adds the videocache table to a database that lacks it, then fills one status row per
        /// existing video. Frame presence, the stored TrueAntiStegano text and whether the video's
        /// file still exists on disk are derived from current data; progress, report, plugin and
        /// pending flags start at 0. If the table already exists, the CREATE throws and the method
        /// returns false without inserting anything.
        /// </summary>
        public bool CreateVideoCacheTable()
        {
            lock (_locker)
            {
                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));
                try
                {
                    _sqlite_conn.Open();
                }
                catch
                {
                    return false;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    _sqlite_cmd.CommandText = "CREATE TABLE videocache (CACHEID INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,VIDEOID INTEGER NOT NULL, HASFRAMES INTEGER , HASREPORT INTEGER, FRAMESPROGRESS INTEGER, REPORTPROGRESS INTEGER , isTrueAntiStegano INTEGER , IsExisting INTEGER, IsPlugin INTEGER, PluginExternID INTEGER, IsReportPending INTEGER, IsSegmentationPending INTEGER);";
                    _sqlite_cmd.ExecuteNonQuery();

                    // ExecuteScalar yields only the first column of the first row, so the extra
                    // star columns are ignored and the result is the number of video rows. For
                    // example, three videos give 3 and the loop below runs for offsets 0, 1 and 2.
                    _sqlite_cmd.CommandText = "Select count(*), * FROM  videorecord ;";
                    int numTables = 0;
                    numTables = (int)(Int64)_sqlite_cmd.ExecuteScalar();
                    for (int i = 0; i < numTables; i++)
                    {
                        int currentcount = 0;
                        // Fetches a single video row per pass, chosen by OFFSET i. ROWNUM is the
                        // video's 1-based rank by VIDEOID, computed as the number of smaller ids
                        // plus one; for ids 3, 7 and 9 the ranks are 1, 2 and 3.
                        _sqlite_cmd.CommandText = "Select *, ((SELECT COUNT(*) FROM videorecord AS t2 WHERE t2.VIDEOID < t1.VIDEOID) + 1) AS ROWNUM FROM videorecord AS t1 LIMIT 1 OFFSET " + i.ToString() + "; ";

                        DataTable _VideoTable = new DataTable();
                        SQLiteDataAdapter _DataAdapter = new SQLiteDataAdapter(_sqlite_cmd);
                        _DataAdapter.Fill(_VideoTable);
                        foreach (DataRow _tablerow in _VideoTable.Rows)
                        {
                            currentcount = 0;
                            // Counts that video's frames in framerecord; the count only decides
                            // whether HASFRAMES is written as 1 or 0.
                            _sqlite_cmd.CommandText = "Select count(*), * FROM  framerecord WHERE (VIDEOID=@VIDEOID)";
                            _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", (int)(Int64)_tablerow["VIDEOID"]);
                            currentcount = (int)(Int64)_sqlite_cmd.ExecuteScalar();

                            _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                            _sqlite_cmd.CommandText = "INSERT INTO videocache (  VIDEOID , HASFRAMES , HASREPORT , FRAMESPROGRESS , REPORTPROGRESS , isTrueAntiStegano , IsExisting, IsPlugin , PluginExternID , IsReportPending , IsSegmentationPending ) VALUES ( @VIDEOID , @HASFRAMES , @HASREPORT , @FRAMESPROGRESS , @REPORTPROGRESS , @isTrueAntiStegano , @IsExisting ,@IsPlugin , @PluginExternID , @IsReportPending , @IsSegmentationPending )";
                            _sqlite_cmd.Parameters.AddWithValue("@CACHEID", (int)(Int64)_tablerow["VIDEOID"]);
                            _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", (int)(Int64)_tablerow["VIDEOID"]);
                            // Convert.ToInt32 turns the bool into 1 or 0, so a video with 12
                            // frames gets HASFRAMES 1 and one with none gets 0.
                            _sqlite_cmd.Parameters.AddWithValue("@HASFRAMES", Convert.ToInt32(currentcount > 0));
                            _sqlite_cmd.Parameters.AddWithValue("@HASREPORT", 0);
                            _sqlite_cmd.Parameters.AddWithValue("@FRAMESPROGRESS", 0);
                            _sqlite_cmd.Parameters.AddWithValue("@REPORTPROGRESS", 0);
                            // A DBNull column cast with "as string" becomes null, so both a
                            // missing and an empty TrueAntiStegano value are written as 0; any
                            // non-empty text gives 1.
                            _sqlite_cmd.Parameters.AddWithValue("@isTrueAntiStegano", Convert.ToInt32(!string.IsNullOrEmpty(_tablerow["TrueAntiStegano"] as string)));
                            // Checks the disk at migration time, so a video whose file was moved
                            // or deleted is marked with IsExisting 0.
                            _sqlite_cmd.Parameters.AddWithValue("@IsExisting", Convert.ToInt32(File.Exists((string)_tablerow["FullName"])));
                            _sqlite_cmd.Parameters.AddWithValue("@IsPlugin", 0);
                            _sqlite_cmd.Parameters.AddWithValue("@PluginExternID", 0);
                            _sqlite_cmd.Parameters.AddWithValue("@IsReportPending", 0);
                            _sqlite_cmd.Parameters.AddWithValue("@IsSegmentationPending", 0);
                            _sqlite_cmd.ExecuteNonQuery();
                        }
                    }
                    _sqlite_cmd.Dispose();

                    _sqlite_conn.Close();
                }
                catch
                {
                    _sqlite_conn.Close();
                    return false;
                }
            }
            return true;
        }
            /// <summary>
            /// Fills the two caller-supplied tables with all video rows and all case rows. The
            /// tables are filled in place and not cleared first, so calling it twice on the same
            /// tables appends the rows again. A null table makes Fill throw, and that is reported
            /// as false.
            /// </summary>
            public bool OpenFileDB(ref DataTable _VideoTable, ref DataTable _CaseTable )
        {
            lock (_locker)
            {
                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));
                try
                {
                    _sqlite_conn.Open();
                }
                catch {
                    return false;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);

                    MemoryStream streambuffer = new MemoryStream();

                    _sqlite_cmd.CommandText = "Select * FROM videorecord";

                    SQLiteDataAdapter _DataAdapter = new SQLiteDataAdapter(_sqlite_cmd);
                    // Plain SELECT star on videorecord, so the videocache status columns are not
                    // included here; ReadDBPage is the query that joins them.
                    _DataAdapter.Fill(_VideoTable);


                    /////////////////////////////////////////////
                    // Read Case

                    _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    _sqlite_cmd.CommandText = "Select * FROM caserecord";

                    _DataAdapter = new SQLiteDataAdapter(_sqlite_cmd);
                    // The case table is filled by a second command on the same open connection. If
                    // this step fails, the video table has already been filled and the method
                    // still returns false.
                    _DataAdapter.Fill(_CaseTable);

                    _sqlite_conn.Close();
                }
                catch {

                    _sqlite_conn.Close();
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// Appends every caserecord row to the caller's table without clearing it first. The result
        /// is false only on an open or query failure.
        /// </summary>
        public bool ReadCaseDB( ref DataTable _CaseTable)
        {
            lock (_locker)
            {
                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));
                try
                {
                    _sqlite_conn.Open();
                }
                catch {
                    return false;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);

                    MemoryStream streambuffer = new MemoryStream();

                    /////////////////////////////////////////////
                    // Read Case

                    _sqlite_cmd.CommandText = "Select * FROM caserecord";

                    SQLiteDataAdapter _DataAdapter = new SQLiteDataAdapter(_sqlite_cmd);
                    _DataAdapter.Fill(_CaseTable);

                    _sqlite_conn.Close();
                }
                catch {

                    _sqlite_conn.Close();
                    return false;
                }

            }
            return true;
        }
        /// <summary>
        /// Inserts the case with ID fixed at 1, so a database holds at most one case row. A second
        /// call violates the primary key, the exception is caught and the method returns false,
        /// leaving the first row unchanged.
        /// </summary>
        public bool AddCaseDB(CaseItem _caseitem)
        {
            lock (_locker)
            {
                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));
                try
                {
                    _sqlite_conn.Open();
                }
                catch {
                    return false;
                }
                try
                {
                    //Insert Case information
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    _sqlite_cmd.CommandText = "INSERT INTO caserecord (ID , caseno  , casedesc , examiner  , creationdate , notes  ) VALUES(@ID , @caseno  , @casedesc , @examiner  , @creationdate , @notes)";
                    // Hard-coded key that UpdateCaseDB also targets, which ties the two methods to
                    // the same single row.
                    _sqlite_cmd.Parameters.AddWithValue("@ID", 1);
                    _sqlite_cmd.Parameters.AddWithValue("@caseno", _caseitem.CaseNo);
                    _sqlite_cmd.Parameters.AddWithValue("@casedesc", _caseitem.CaseDesc);
                    _sqlite_cmd.Parameters.AddWithValue("@examiner", _caseitem.Examiner);
                    _sqlite_cmd.Parameters.AddWithValue("@creationdate", _caseitem.CreationDate);
                    _sqlite_cmd.Parameters.AddWithValue("@notes", _caseitem.Notes);
                    _sqlite_cmd.ExecuteNonQuery();
                    _sqlite_cmd.Dispose();
                    _sqlite_conn.Close();
                }
                catch {

                    _sqlite_conn.Close();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Rewrites every field of the case row with ID 1 from the item. If AddCaseDB never ran,
        /// the UPDATE matches no row, nothing is stored and the method still returns true.
        /// </summary>
        public bool UpdateCaseDB(CaseItem _caseitem)
        {
            lock (_locker)
            {
                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));
                try
                {
                    _sqlite_conn.Open();
                }
                catch {
                    return false;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    _sqlite_cmd.CommandText = "UPDATE caserecord SET caseno=@caseno,casedesc=@casedesc,examiner=@examiner,notes=@notes,creationdate=@creationdate WHERE ID=@ID";
                    _sqlite_cmd.Parameters.AddWithValue("@ID", 1);
                    _sqlite_cmd.Parameters.AddWithValue("@caseno", _caseitem.CaseNo);
                    _sqlite_cmd.Parameters.AddWithValue("@casedesc", _caseitem.CaseDesc);
                    _sqlite_cmd.Parameters.AddWithValue("@examiner", _caseitem.Examiner);
                    _sqlite_cmd.Parameters.AddWithValue("@notes", _caseitem.Notes);
                    _sqlite_cmd.Parameters.AddWithValue("@creationdate", _caseitem.CreationDate);
                    _sqlite_cmd.ExecuteNonQuery();
                    _sqlite_cmd.Dispose();
                    _sqlite_conn.Close();
                }
                catch {

                    _sqlite_conn.Close();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Registers a video: first its videorecord row under the item's own Id, then a matching
        /// videocache row that uses the same Id for both CACHEID and VIDEOID. The two inserts are
        /// not in a transaction, so if the second fails the video row stays and the method returns
        /// false. A duplicate Id fails the first insert on the primary key.
        /// </summary>
        public bool AddVideoDB( VideoItem VideoFile)
        {
            lock(_locker)
            { 
                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));
                try
                {
                    _sqlite_conn.Open();
                }
                catch {
                    return false;
                }
                try
                {
                    // Insert video information
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    _sqlite_cmd.CommandText = "INSERT INTO videorecord (VIDEOID, FileName, FullName,MediaInfoDataSet, FileSize, Width, Height, AccessDate,  CreationDate, ModifyDate, MD5Hash, FileAttribs, NTFSSID, CodecContainer, CodecVideo, CodecAudio , Duration , FramesCount,Thumb , Triple1 , Triple2 , Triple3 , TripleDuration1 , TripleDuration2 , TripleDuration3, Evidence ,TrueAntiStegano ) VALUES(@VIDEOID,@FileName,@FullName,@MediaInfoDataSet ,@FileSize, @Width, @Height, @AccessDate,  @CreationDate, @ModifyDate, @MD5Hash, @FileAttribs, @NTFSSID, @CodecContainer, @CodecVideo, @CodecAudio , @Duration , @FramesCount, @Thumb , @Triple1 , @Triple2 , @Triple3 , @TripleDuration1 , @TripleDuration2 , @TripleDuration3, @Evidence,@TrueAntiStegano  )";
                    // The id is supplied explicitly rather than left to AUTOINCREMENT, so callers
                    // choose it; LastFileIDDB reports the highest one in use.
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", VideoFile.Id);
                    _sqlite_cmd.Parameters.AddWithValue("@FileName", VideoFile.FileName);
                    _sqlite_cmd.Parameters.AddWithValue("@FullName", VideoFile.FullName);
                    MemoryStream mstream = new MemoryStream();
                    Forensic_Video_Report.MediaInfoLib.MediaInfoDataSet mediainfo = VideoFile.GetMediaInfo;
                    // The media-info dataset is serialized with WriteXml into memory, and the
                    // resulting bytes are stored as a BLOB.
                    mediainfo.WriteXml(mstream);
                    _sqlite_cmd.Parameters.AddWithValue("@MediaInfoDataSet", mstream.ToArray());
                    _sqlite_cmd.Parameters.AddWithValue("@FileSize", VideoFile.FileSize);
                    _sqlite_cmd.Parameters.AddWithValue("@Width", VideoFile.Width);
                    _sqlite_cmd.Parameters.AddWithValue("@Height", VideoFile.Height);
                    _sqlite_cmd.Parameters.AddWithValue("@AccessDate", VideoFile.AccessDate);
                    _sqlite_cmd.Parameters.AddWithValue("@CreationDate", VideoFile.CreationDate);
                    _sqlite_cmd.Parameters.AddWithValue("@ModifyDate", VideoFile.ModifyDate);
                    _sqlite_cmd.Parameters.AddWithValue("@MD5Hash", VideoFile.MD5Hash);
                    _sqlite_cmd.Parameters.AddWithValue("@FileAttribs", VideoFile.FileAttribs);
                    _sqlite_cmd.Parameters.AddWithValue("@NTFSSID", VideoFile.NTFSSID);
                    _sqlite_cmd.Parameters.AddWithValue("@CodecContainer", VideoFile.CodecContainer);
                    _sqlite_cmd.Parameters.AddWithValue("@CodecVideo", VideoFile.CodecVideo);
                    _sqlite_cmd.Parameters.AddWithValue("@CodecAudio", VideoFile.CodecAudio);
                    _sqlite_cmd.Parameters.AddWithValue("@Duration", VideoFile.Duration);
                    _sqlite_cmd.Parameters.AddWithValue("@FramesCount", VideoFile.FramesCount);

                    MemoryStream memoryStream = new MemoryStream();
                    // The placeholder resource is shrunk to fit within 200 pixels by ResizeImage
                    // and saved as JPEG for the small Thumb column. UpdateVideoDB_Thumbs case 1
                    // later replaces it with a real preview.
                    ResizeImage(Forensic_Video_Report.Properties.Resources.askmark, 200).Save(memoryStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                    _sqlite_cmd.Parameters.AddWithValue("@Thumb", memoryStream.GetBuffer());
                    memoryStream = new MemoryStream();
                    // All three preview slots receive the same full-size placeholder JPEG until
                    // UpdateVideoDB_Thumbs fills each slot with its own image.
                    Forensic_Video_Report.Properties.Resources.askmark.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                    _sqlite_cmd.Parameters.AddWithValue("@Triple1", memoryStream.GetBuffer());
                    _sqlite_cmd.Parameters.AddWithValue("@Triple2", memoryStream.GetBuffer());
                    _sqlite_cmd.Parameters.AddWithValue("@Triple3", memoryStream.GetBuffer());
                    // Placeholder durations; UpdateVideoDB_Thumbs overwrites each one with
                    // HH:mm:ss.fff text when the matching preview is stored.
                    _sqlite_cmd.Parameters.AddWithValue("@TripleDuration1", "00:00:00");
                    _sqlite_cmd.Parameters.AddWithValue("@TripleDuration2", "00:00:00");
                    _sqlite_cmd.Parameters.AddWithValue("@TripleDuration3", "00:00:00");
                    _sqlite_cmd.Parameters.AddWithValue("@Evidence", VideoFile.Evidence);
                    _sqlite_cmd.Parameters.AddWithValue("@TrueAntiStegano", VideoFile.TrueAntiStegano);
                    _sqlite_cmd.ExecuteNonQuery();

                    //////

                    _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    // New videos always start with every progress, report and pending flag at 0
                    // and IsExisting at 1. Only IsPlugin and PluginExternID come from the item.
                    _sqlite_cmd.CommandText = "INSERT INTO videocache (CACHEID,VIDEOID, HASFRAMES  , HASREPORT , FRAMESPROGRESS , REPORTPROGRESS, isTrueAntiStegano, IsExisting, IsPlugin, PluginExternID, IsReportPending , IsSegmentationPending) VALUES(@CACHEID,@VIDEOID, @HASFRAMES  , @HASREPORT , @FRAMESPROGRESS , @REPORTPROGRESS , @isTrueAntiStegano , @IsExisting ,@IsPlugin ,@PluginExternID, @IsReportPending , @IsSegmentationPending)";
                    _sqlite_cmd.Parameters.AddWithValue("@CACHEID", VideoFile.Id);
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", VideoFile.Id);
                    _sqlite_cmd.Parameters.AddWithValue("@HASFRAMES", 0);
                    _sqlite_cmd.Parameters.AddWithValue("@HASREPORT", 0);
                    _sqlite_cmd.Parameters.AddWithValue("@FRAMESPROGRESS", 0);
                    _sqlite_cmd.Parameters.AddWithValue("@REPORTPROGRESS", 0);
                    _sqlite_cmd.Parameters.AddWithValue("@isTrueAntiStegano", 0);
                    _sqlite_cmd.Parameters.AddWithValue("@IsExisting", 1);
                    _sqlite_cmd.Parameters.AddWithValue("@IsPlugin",Convert.ToInt32(VideoFile.IsPlugin));
                    _sqlite_cmd.Parameters.AddWithValue("@PluginExternID", VideoFile.PluginExternID);
                    _sqlite_cmd.Parameters.AddWithValue("@IsReportPending", 0);
                    _sqlite_cmd.Parameters.AddWithValue("@IsSegmentationPending", 0);
                    _sqlite_cmd.ExecuteNonQuery();
                    _sqlite_cmd.Dispose();
                    _sqlite_conn.Close();
                }
                catch {

                    _sqlite_conn.Close();
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Replaces the caller's table with a new one holding the row for FileId, which is either
        /// no row or exactly one because VIDEOID is the primary key. The old table is cleared and
        /// disposed before the lock is taken; a null reference is simply skipped through the
        /// null-conditional calls.
        /// </summary>
        public bool ReadCurrentVideoDB(ref DataTable _SelectedVideoTable, int FileId)
        {
            // The ref parameter lets the new DataTable replace the caller's reference, so anything
            // still holding the old object sees it emptied and disposed.
            _SelectedVideoTable?.Clear();
            _SelectedVideoTable?.Dispose();
            _SelectedVideoTable = new DataTable();
            lock (_locker)
            {
                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));

                try
                {
                    _sqlite_conn.Open();
                }
                catch
                {
                    return false;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    MemoryStream streambuffer = new MemoryStream();

                    // Unlike ReadDBPage, this reads only videorecord columns, so the cache flags
                    // are not part of the result.
                    _sqlite_cmd.CommandText = "Select * FROM videorecord WHERE VIDEOID=@VIDEOID";
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileId);

                    SQLiteDataAdapter _DataAdapter = new SQLiteDataAdapter(_sqlite_cmd);
                    _DataAdapter.Fill(_SelectedVideoTable);

                    _sqlite_conn.Close();
                } catch {
                    _sqlite_conn.Close();
                    return false;
                }




            }
            return true;
        }



        /// <summary>
        /// Swaps both caller tables for new ones but fills only the scene table. The frame table
        /// always comes back empty, so frames must be read separately with a ReadFramesDB overload.
        /// </summary>
        public bool ReadSceneDB(int FileId, ref DataTable _SceneTable, ref DataTable _FrameTable)
        {
            lock (_locker)
            {
                // Old tables are cleared and disposed before being replaced, so other references
                // to them see empty, disposed objects.
                if (_SceneTable != null) { _SceneTable.Clear(); _SceneTable.Dispose(); }
                _SceneTable = new DataTable();
                if (_FrameTable != null) { _FrameTable.Clear(); _FrameTable.Dispose(); }
                _FrameTable = new DataTable();

                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));

                try
                {
                    _sqlite_conn.Open();
                }
                catch
                {
                    return false;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    MemoryStream streambuffer = new MemoryStream();

                    _sqlite_cmd.CommandText = "Select * FROM scenerecord WHERE VIDEOID=@VIDEOID ORDER BY timestampbegin";
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileId);

                    SQLiteDataAdapter _DataAdapter = new SQLiteDataAdapter(_sqlite_cmd);
                    _DataAdapter.Fill(_SceneTable);


                    _sqlite_conn.Close();
                }
                catch
                {
                    _sqlite_conn.Close();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same as the three-argument overload without the frame table: returns the video's scenes
        /// ordered by their stored timestampbegin value.
        /// </summary>
        public bool ReadSceneDB(int FileId, ref DataTable _SceneTable)
        {
            lock (_locker)
            {
                if (_SceneTable != null) { _SceneTable.Clear(); _SceneTable.Dispose(); }
                _SceneTable = new DataTable();

                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));

                try
                {
                    _sqlite_conn.Open();
                }
                catch
                {
                    return false;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    MemoryStream streambuffer = new MemoryStream();

                    _sqlite_cmd.CommandText = "Select * FROM scenerecord WHERE VIDEOID=@VIDEOID ORDER BY timestampbegin";
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileId);

                    SQLiteDataAdapter _DataAdapter = new SQLiteDataAdapter(_sqlite_cmd);
                    _DataAdapter.Fill(_SceneTable);


                    _sqlite_conn.Close();
                }
                catch
                {
                    _sqlite_conn.Close();
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Reads a scene's frames through the overload that takes a video id and a scene id. A null
        /// scene returns false and leaves the caller's table untouched.
        /// </summary>
        public bool ReadFramesDB(SceneItem Scene, ref DataTable _FrameTable)
        {
            if (Scene != null ) return ReadFramesDB( Scene.VideoID, Scene.SceneID, ref  _FrameTable);
            return false;
        }
        /// <summary>
        /// Pages through all frames of one video in timeposition order. For example, OFFSET 20 with
        /// LIMIT 10 returns the 21st to 30th frames. The caller's table must not be null, because
        /// Clear runs before any try block and its exception reaches the caller.
        /// </summary>
        public bool ReadFramesDB(int FileID, ref DataTable _FrameTable, int OFFSET, int LIMIT)
        {
            lock (_locker)
            {
                // The old object is emptied before the reference is replaced, so other holders of
                // the old table also lose its rows.
                _FrameTable.Clear();
                _FrameTable = new DataTable();

                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));

                try
                {
                    _sqlite_conn.Open();
                } catch {
                    return false;
                }

                try
                {
                        SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                        MemoryStream streambuffer = new MemoryStream();


                        // LIMIT and OFFSET are bound as parameters here, unlike ReadDBPage, which
                        // splices them into the SQL text.
                        _sqlite_cmd.CommandText = "Select * FROM  framerecord WHERE (VIDEOID=@VIDEOID) ORDER BY timeposition LIMIT @LIMIT OFFSET @OFFSET";
                        _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileID);
                        _sqlite_cmd.Parameters.AddWithValue("@LIMIT", LIMIT);
                        _sqlite_cmd.Parameters.AddWithValue("@OFFSET", OFFSET);

                        SQLiteDataAdapter _DataAdapter = new SQLiteDataAdapter(_sqlite_cmd);
                        _DataAdapter.Fill(_FrameTable);

                        _sqlite_conn.Close();
                }
                catch {
                    _sqlite_conn.Close();
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Loads every frame of one scene in timeposition order and adds a boolean First column.
        /// The column is true on every row except the earliest, which is false. For example, three
        /// frames give false, true, true, and an empty result gets no First column at all.
        /// </summary>
        public bool ReadFramesDB(int FileID, int SceneID,  ref DataTable _FrameTable)
        {
            lock (_locker)
            {
                _FrameTable.Clear();
                _FrameTable = new DataTable();

                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));

                try
                {
                    _sqlite_conn.Open();
                }
                catch {
                    return false;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    MemoryStream streambuffer = new MemoryStream();


                    _sqlite_cmd.CommandText = "Select * FROM  framerecord WHERE (VIDEOID=@VIDEOID AND SCENEID=@SCENEID) ORDER BY timeposition";
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileID);
                    _sqlite_cmd.Parameters.AddWithValue("@SCENEID", SceneID);

                    SQLiteDataAdapter _DataAdapter = new SQLiteDataAdapter(_sqlite_cmd);
                    _DataAdapter.Fill(_FrameTable);
                    // The column is added only when rows exist, so consumers must handle a table
                    // without First when the scene has no frames.
                    if (_FrameTable.Rows.Count > 0 )
                    {
                        // Adding a column that has a DefaultValue to a table that already has rows
                        // sets that default, true, on every existing row.
                        DataColumn column = new DataColumn("First", typeof(System.Boolean));
                        column.DefaultValue = true;
                        _FrameTable.Columns.Add(column);
                        // Marks the earliest frame; in this table First is false for the earliest
                        // frame and true for every later one.
                        _FrameTable.Rows[0]["First"] = false;
                    }

                    _sqlite_conn.Close();
                }
                catch {
                    _sqlite_conn.Close();
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Paged form of the scene frame read. First is set false only on the first page: with
        /// OFFSET 0 the top row is false, and with OFFSET 10 every row on the page stays true,
        /// because the scene's earliest frame lies on an earlier page.
        /// </summary>
        public bool ReadFramesDB(int FileID, int SceneID, ref DataTable _FrameTable, int OFFSET, int LIMIT)
        {
            lock (_locker)
            {
                _FrameTable.Clear();
                _FrameTable = new DataTable();

                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));

                try
                {
                    _sqlite_conn.Open();
                }
                catch {
                    return false;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    MemoryStream streambuffer = new MemoryStream();


                    _sqlite_cmd.CommandText = "Select * FROM  framerecord WHERE (VIDEOID=@VIDEOID AND SCENEID=@SCENEID) ORDER BY timeposition LIMIT @LIMIT OFFSET @OFFSET";
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileID);
                    _sqlite_cmd.Parameters.AddWithValue("@SCENEID", SceneID);
                    _sqlite_cmd.Parameters.AddWithValue("@LIMIT", LIMIT);
                    _sqlite_cmd.Parameters.AddWithValue("@OFFSET", OFFSET);

                    SQLiteDataAdapter _DataAdapter = new SQLiteDataAdapter(_sqlite_cmd);
                    _DataAdapter.Fill(_FrameTable);
                    if (_FrameTable.Rows.Count > 0)
                    {
                        DataColumn column = new DataColumn("First", typeof(System.Boolean));
                        column.DefaultValue = true;
                        _FrameTable.Columns.Add(column);
                        // Only page zero holds the scene's earliest frame, so the false marker is
                        // applied only there.
                        if (OFFSET == 0) _FrameTable.Rows[0]["First"] = false;
                    }

                    _sqlite_conn.Close();
                }
                catch
                {
                    _sqlite_conn.Close();
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Loads all frames of one video in timeposition order into the caller's own table. Unlike
        /// the overloads above, the object is cleared and kept rather than replaced, so its
        /// existing columns remain and the new rows are filled into them.
        /// </summary>
        public bool ReadFramesDB(int FileID, ref DataTable _FrameTable)
        {
            lock (_locker)
            {
                // A null table throws here, outside the try block, so the exception reaches the
                // caller instead of becoming false.
                _FrameTable.Clear();

                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));

                try
                {
                    _sqlite_conn.Open();
                }
                catch {
                    return false;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    MemoryStream streambuffer = new MemoryStream();


                    _sqlite_cmd.CommandText = "Select * FROM  framerecord WHERE (VIDEOID=@VIDEOID) ORDER BY timeposition";
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileID);

                    SQLiteDataAdapter _DataAdapter = new SQLiteDataAdapter(_sqlite_cmd);
                    _DataAdapter.Fill(_FrameTable);

                    _sqlite_conn.Close();
                }
                catch {

                    _sqlite_conn.Close();
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Reads only the id and time columns of a scene's frames, without the frame image BLOB,
        /// for listings that need order and identity but no pictures. The caller's table is cleared
        /// and reused.
        /// </summary>
        public bool ReadFramesDB_onlyShort(int FileID, int SceneID, ref DataTable _FrameTable)
        {

            lock (_locker)
            {
                _FrameTable.Clear();

                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));

                try
                {
                    _sqlite_conn.Open();
                }
                catch {
                    return false;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    MemoryStream streambuffer = new MemoryStream();

                    _sqlite_cmd.CommandText = "Select VIDEOID,SCENEID,timeposition,FRAMEID FROM  framerecord WHERE (VIDEOID=@VIDEOID AND SCENEID=@SCENEID) ORDER BY timeposition";
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileID);
                    _sqlite_cmd.Parameters.AddWithValue("@SCENEID", SceneID);

                    SQLiteDataAdapter _DataAdapter = new SQLiteDataAdapter(_sqlite_cmd);
                    _DataAdapter.Fill(_FrameTable);
                    

                    _sqlite_conn.Close();
                }
                catch
                {
                    _sqlite_conn.Close();
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Counts frames of a video whose timeposition equals fromtime exactly. The value must be
        /// in the same ToBinary encoding that InsertFrame_Frame stores. A connection or query
        /// failure returns 0, which cannot be told apart from no match.
        /// </summary>
        public int ReadFramesCountDB_forTime(int FileID, long fromtime)
        {
            int currentcount = 0;
            lock (_locker)
            {

                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));

                try
                {
                    _sqlite_conn.Open();
                }
                catch
                {
                    return currentcount;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);


                    // count(*) is the first column, so ExecuteScalar returns the number of
                    // matching frames and the extra star columns are ignored.
                    _sqlite_cmd.CommandText = "Select count(*), * FROM  framerecord WHERE (VIDEOID=@VIDEOID AND timeposition = @timeposition)";
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileID);
                    _sqlite_cmd.Parameters.AddWithValue("@timeposition", fromtime);
                    currentcount = (int)(Int64)_sqlite_cmd.ExecuteScalar();
                    _sqlite_conn.Close();
                }
                catch
                {
                    _sqlite_conn.Close();
                    return currentcount;
                }
            }
            return currentcount;
        }
        /// <summary>
        /// Lists the scene's frames at or after fromtime; the bound is inclusive. Only the VIDEOID,
        /// SCENEID and timeposition columns are returned, in ascending time order, into the
        /// caller's cleared table.
        /// </summary>
        public bool ReadFramesDB_fromTime(int FileID, int SceneID, ref DataTable _FrameTable, long fromtime)
        {
            lock (_locker)
            {
                _FrameTable.Clear();

                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));

                try
                {
                    _sqlite_conn.Open();
                }
                catch {
                    return false;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    MemoryStream streambuffer = new MemoryStream();


                    // The >= comparison is made on the stored ToBinary longs, so fromtime must use
                    // the same encoding.
                    _sqlite_cmd.CommandText = "Select VIDEOID,SCENEID,timeposition FROM  framerecord WHERE (VIDEOID=@VIDEOID AND SCENEID=@SCENEID AND timeposition >= @timeposition) ORDER BY timeposition";
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileID);
                    _sqlite_cmd.Parameters.AddWithValue("@SCENEID", SceneID);
                    _sqlite_cmd.Parameters.AddWithValue("@timeposition", fromtime);

                    SQLiteDataAdapter _DataAdapter = new SQLiteDataAdapter(_sqlite_cmd);
                    _DataAdapter.Fill(_FrameTable);

                    _sqlite_conn.Close();
                }
                catch {

                    _sqlite_conn.Close();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Mirror of ReadFramesDB_fromTime: frames of the scene at or before totime, inclusive,
        /// with the same three columns in ascending time order.
        /// </summary>
        public bool ReadFramesDB_toTime(int FileID, int SceneID, ref DataTable _FrameTable, long totime)
        {
            lock (_locker)
            {
                _FrameTable.Clear();

                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));

                try
                {
                    _sqlite_conn.Open();
                } catch {
                    return false;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    MemoryStream streambuffer = new MemoryStream();


                    _sqlite_cmd.CommandText = "Select VIDEOID,SCENEID,timeposition FROM  framerecord WHERE (VIDEOID=@VIDEOID AND SCENEID=@SCENEID AND timeposition <= @timeposition) ORDER BY timeposition";
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileID);
                    _sqlite_cmd.Parameters.AddWithValue("@SCENEID", SceneID);
                    _sqlite_cmd.Parameters.AddWithValue("@timeposition", totime);

                    SQLiteDataAdapter _DataAdapter = new SQLiteDataAdapter(_sqlite_cmd);
                    _DataAdapter.Fill(_FrameTable);

                    _sqlite_conn.Close();
                }
                catch {

                    _sqlite_conn.Close();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Number of frames stored for a video across all its scenes; 0 on any failure as well as
        /// when there are none.
        /// </summary>
        public int FramesCountDB( int FileId )
        {
            int currentcount = 0;
            lock (_locker)
            {

                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));

                try
                {
                    _sqlite_conn.Open();
                }
                catch
                {
                    return currentcount;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);


                    _sqlite_cmd.CommandText = "Select count(*), * FROM  framerecord WHERE (VIDEOID=@VIDEOID)";
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileId);
                    currentcount =  (int)(Int64)_sqlite_cmd.ExecuteScalar();
                    _sqlite_conn.Close();
                }
                catch
                {
                    _sqlite_conn.Close();
                    return currentcount;
                }
            }
            return currentcount;
        }

        /// <summary>
        /// Number of frames in one scene of a video, counted on the VIDEOID and SCENEID pair; 0 on
        /// failure.
        /// </summary>
        public int FramesCountDB(int FileId, int SceneID)
        {
            int currentcount = 0;
            lock (_locker)
            {

                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));

                try
                {
                    _sqlite_conn.Open();
                }
                catch
                {
                    return currentcount;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);


                    _sqlite_cmd.CommandText = "Select count(*), * FROM  framerecord WHERE (VIDEOID=@VIDEOID AND SCENEID=@SCENEID)";
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileId);
                    _sqlite_cmd.Parameters.AddWithValue("@SCENEID", SceneID);
                    currentcount = (int)(Int64)_sqlite_cmd.ExecuteScalar();
                    _sqlite_conn.Close();
                }
                catch
                {
                    _sqlite_conn.Close();
                    return currentcount;
                }
            }
            return currentcount;
        }

        /// <summary>
        /// Number of scene rows for a video. Because scenerecord has no key, duplicate scene rows
        /// are each counted.
        /// </summary>
        public int ScenesCountDB(int FileId)
        {
            int currentcount = 0;
            lock (_locker)
            {

                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));

                try
                {
                    _sqlite_conn.Open();
                }
                catch
                {
                    return currentcount;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);


                    _sqlite_cmd.CommandText = "Select count(*), * FROM  scenerecord WHERE (VIDEOID=@VIDEOID)";
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileId);
                    currentcount = (int)(Int64)_sqlite_cmd.ExecuteScalar();
                    _sqlite_conn.Close();
                }
                catch
                {
                    _sqlite_conn.Close();
                    return currentcount;
                }
            }
            return currentcount;
        }
        /// <summary>
        /// Returns the highest VIDEOID in videorecord, or 0 when the table is empty or the query
        /// fails. Deleted videos are not counted, so after removing the highest id the result drops
        /// back to the next one.
        /// </summary>
        public int LastFileIDDB()
        {
            int currentcount = 0;
            lock (_locker)
            {

                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));

                try
                {
                    _sqlite_conn.Open();
                }
                catch
                {
                    return currentcount;
                }

                try
                {
                    DataTable _VideoTable = new DataTable();
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    MemoryStream streambuffer = new MemoryStream();

                    // Descending order puts the largest id first; for ids 1, 4 and 2 the first row
                    // holds 4.
                    _sqlite_cmd.CommandText = "Select VIDEOID FROM videorecord ORDER BY VIDEOID DESC";
                    SQLiteDataAdapter _DataAdapter = new SQLiteDataAdapter(_sqlite_cmd);
                    _DataAdapter.Fill(_VideoTable);
                    if (_VideoTable.Rows.Count > 0)
                    {
                        currentcount = Convert.ToInt32(_VideoTable.Rows[0][0]);
                    }
                    _sqlite_conn.Close();
                }
                catch { 
                    _sqlite_conn.Close(); 
                    }
            }
            return currentcount;
        }
        /// <summary>
        /// Counts scene rows for one VIDEOID and SCENEID pair. A result above 0 shows that the
        /// scene exists, and a result above 1 shows duplicate rows.
        /// </summary>
        public int ScenesCountDB(int FileId , int SceneId)
        {
            int currentcount = 0;
            lock (_locker)
            {

                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));

                try
                {
                    _sqlite_conn.Open();
                }
                catch
                {
                    return currentcount;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);


                    _sqlite_cmd.CommandText = "Select count(*), * FROM  scenerecord WHERE (VIDEOID=@VIDEOID AND SCENEID=@SCENEID)";
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileId);
                    _sqlite_cmd.Parameters.AddWithValue("@SCENEID", SceneId);
                    currentcount = (int)(Int64)_sqlite_cmd.ExecuteScalar();
                    _sqlite_conn.Close();
                }
                catch
                {
                    _sqlite_conn.Close();
                    return currentcount;
                }
            }
            return currentcount;
        }
        /// <summary>
        /// Stores one of the three preview images, chosen by Thumb with values 1 to 3, together
        /// with its duration text. Any other value, or a null image for the chosen slot, writes
        /// nothing and still returns true.
        /// </summary>
        public bool UpdateVideoDB_Thumbs(VideoItem VideoFile,int Thumb)
        {

            lock (_locker)
            {
                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));
                try
                {
                    _sqlite_conn.Open();
                }
                catch {
                    return false;
                }
                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    MemoryStream memoryStream = new MemoryStream();
                    switch (Thumb)
                    {
                        // Slot 1 also regenerates the small Thumb column from the same image,
                        // shrunk to fit within 200 pixels, so the list thumbnail follows the first
                        // preview.
                        case 1:
                            if (VideoFile.bTripleThumb1 != null)
                            {
                                _sqlite_cmd.CommandText = "UPDATE videorecord SET Thumb=@Thumb, Triple1=@Triple1, TripleDuration1=@TripleDuration1 WHERE VIDEOID=@VIDEOID";
                                _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", VideoFile.Id);

                                // The image is copied into a new Bitmap before resizing. The
                                // resized thumbnail goes into the stream first, and a new stream
                                // is then used for the full-size Triple1 image.
                                ResizeImage(new System.Drawing.Bitmap(VideoFile.bTripleThumb1), 200).Save(memoryStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                                _sqlite_cmd.Parameters.AddWithValue("@Thumb", memoryStream.GetBuffer());
                                memoryStream = new MemoryStream();
                                VideoFile.bTripleThumb1.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                                _sqlite_cmd.Parameters.AddWithValue("@Triple1", memoryStream.GetBuffer());
                                // The duration is written as text with the HH:mm:ss.fff pattern,
                                // replacing the 00:00:00 placeholder written by AddVideoDB.
                                _sqlite_cmd.Parameters.AddWithValue("@TripleDuration1", string.Format("{0:HH:mm:ss.fff}", VideoFile.TripleDuration1));
                                _sqlite_cmd.ExecuteNonQuery();
                                _sqlite_cmd.Dispose();
                            }
                            break;
                        // Slots 2 and 3 update only their own preview and duration; the small
                        // Thumb column is left as it is.
                        case 2:
                            if (VideoFile.bTripleThumb2 != null)
                            {
                                _sqlite_cmd.CommandText = "UPDATE videorecord SET Triple2=@Triple2, TripleDuration2=@TripleDuration2 WHERE VIDEOID=@VIDEOID";
                                _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", VideoFile.Id);

                                VideoFile.bTripleThumb2.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                                _sqlite_cmd.Parameters.AddWithValue("@Triple2", memoryStream.GetBuffer());
                                _sqlite_cmd.Parameters.AddWithValue("@TripleDuration2", string.Format("{0:HH:mm:ss.fff}", VideoFile.TripleDuration2));
                                _sqlite_cmd.ExecuteNonQuery();
                                _sqlite_cmd.Dispose();
                            }
                            break;

                        case 3:
                            if (VideoFile.bTripleThumb3 != null)
                            {
                                _sqlite_cmd.CommandText = "UPDATE videorecord SET Triple3=@Triple3, TripleDuration3=@TripleDuration3 WHERE VIDEOID=@VIDEOID";
                                _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", VideoFile.Id);

                                VideoFile.bTripleThumb3.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                                _sqlite_cmd.Parameters.AddWithValue("@Triple3", memoryStream.GetBuffer());
                                _sqlite_cmd.Parameters.AddWithValue("@TripleDuration3", string.Format("{0:HH:mm:ss.fff}", VideoFile.TripleDuration3));
                                _sqlite_cmd.ExecuteNonQuery();
                                _sqlite_cmd.Dispose();
                            }
                            break;
                    }
                    _sqlite_conn.Close();
                }
                catch {

                    _sqlite_conn.Close();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Saves the item's MD5Hash and then rewrites the whole videocache row from the item's
        /// current flags and progress values, just as UpdateVideoDB_Progress does. Both updates
        /// match on VIDEOID, so a missing row changes nothing and still returns true.
        /// </summary>
        public bool UpdateVideoDB_MD5Hash(VideoItem VideoFile)
        {
            lock (_locker)
            {
                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));
                try
                {
                    _sqlite_conn.Open();
                }
                catch {
                    return false;
                }
                try
                {
                    // Update video information
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    _sqlite_cmd.CommandText = "UPDATE videorecord SET MD5Hash=@MD5Hash  WHERE VIDEOID=@VIDEOID";
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", VideoFile.Id);
                    _sqlite_cmd.Parameters.AddWithValue("@MD5Hash", VideoFile.MD5Hash);
                    _sqlite_cmd.ExecuteNonQuery();

                    //////
                    
                    _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    // The statement text is identical to the one in UpdateVideoDB_Progress, so
                    // changes to the cache columns must be made in both places.
                    _sqlite_cmd.CommandText = "UPDATE videocache SET HASFRAMES=@HASFRAMES , HASREPORT=@HASREPORT , FRAMESPROGRESS=@FRAMESPROGRESS , REPORTPROGRESS=@REPORTPROGRESS , isTrueAntiStegano=@isTrueAntiStegano , IsExisting=@IsExisting,IsPlugin=@IsPlugin, PluginExternID=@PluginExternID, IsReportPending=@IsReportPending, IsSegmentationPending=@IsSegmentationPending WHERE VIDEOID=@VIDEOID";
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", VideoFile.Id);
                    _sqlite_cmd.Parameters.AddWithValue("@HASFRAMES", Convert.ToInt32(VideoFile.IsHasFrames));
                    _sqlite_cmd.Parameters.AddWithValue("@HASREPORT", Convert.ToInt32(VideoFile.IsHasReport));
                    _sqlite_cmd.Parameters.AddWithValue("@FRAMESPROGRESS", VideoFile.FrameProgressValue);
                    _sqlite_cmd.Parameters.AddWithValue("@REPORTPROGRESS", VideoFile.ReportProgressValue);
                    _sqlite_cmd.Parameters.AddWithValue("@isTrueAntiStegano", Convert.ToInt32(VideoFile.isTrueAntiStegano));
                    _sqlite_cmd.Parameters.AddWithValue("@IsExisting", Convert.ToInt32(VideoFile.IsExisting));
                    _sqlite_cmd.Parameters.AddWithValue("@IsPlugin", Convert.ToInt32(VideoFile.IsPlugin));
                    _sqlite_cmd.Parameters.AddWithValue("@PluginExternID", VideoFile.PluginExternID);
                    _sqlite_cmd.Parameters.AddWithValue("@IsReportPending", Convert.ToInt32(VideoFile.IsReportPending));
                    _sqlite_cmd.Parameters.AddWithValue("@IsSegmentationPending", Convert.ToInt32(VideoFile.IsSegmentationPending));
                    _sqlite_cmd.ExecuteNonQuery();
                    _sqlite_cmd.Dispose();
                    _sqlite_conn.Close();
                }
                catch {

                    _sqlite_conn.Close();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the item's status into its videocache row. Each bool is converted to 1 or 0,
        /// while the two progress values and PluginExternID are stored as they are. Without a cache
        /// row the update affects nothing and the method still returns true.
        /// </summary>
        public bool UpdateVideoDB_Progress(VideoItem VideoFile)
        {
            lock (_locker)
            {
                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));
                try
                {
                    _sqlite_conn.Open();
                }
                catch {
                    return false;
                }
                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    _sqlite_cmd.CommandText = "UPDATE videocache SET HASFRAMES=@HASFRAMES , HASREPORT=@HASREPORT , FRAMESPROGRESS=@FRAMESPROGRESS , REPORTPROGRESS=@REPORTPROGRESS , isTrueAntiStegano=@isTrueAntiStegano , IsExisting=@IsExisting,IsPlugin=@IsPlugin, PluginExternID=@PluginExternID, IsReportPending=@IsReportPending, IsSegmentationPending=@IsSegmentationPending WHERE VIDEOID=@VIDEOID";
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", VideoFile.Id);
                    _sqlite_cmd.Parameters.AddWithValue("@HASFRAMES", Convert.ToInt32(VideoFile.IsHasFrames));
                    _sqlite_cmd.Parameters.AddWithValue("@HASREPORT", Convert.ToInt32(VideoFile.IsHasReport));
                    _sqlite_cmd.Parameters.AddWithValue("@FRAMESPROGRESS", VideoFile.FrameProgressValue);
                    _sqlite_cmd.Parameters.AddWithValue("@REPORTPROGRESS", VideoFile.ReportProgressValue);
                    _sqlite_cmd.Parameters.AddWithValue("@isTrueAntiStegano", Convert.ToInt32(VideoFile.isTrueAntiStegano));
                    _sqlite_cmd.Parameters.AddWithValue("@IsExisting", Convert.ToInt32(VideoFile.IsExisting));
                    _sqlite_cmd.Parameters.AddWithValue("@IsPlugin", Convert.ToInt32(VideoFile.IsPlugin));
                    _sqlite_cmd.Parameters.AddWithValue("@PluginExternID", VideoFile.PluginExternID);
                    _sqlite_cmd.Parameters.AddWithValue("@IsReportPending", Convert.ToInt32(VideoFile.IsReportPending));
                    _sqlite_cmd.Parameters.AddWithValue("@IsSegmentationPending", Convert.ToInt32(VideoFile.IsSegmentationPending));
                    _sqlite_cmd.ExecuteNonQuery();
                    _sqlite_cmd.Dispose();
                    _sqlite_conn.Close();
                }
                catch {

                    _sqlite_conn.Close();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Overwrites only the Evidence text of one video row; a FileId with no row changes nothing
        /// and returns true.
        /// </summary>
        public bool UpdateVideoDB_Evidence(int FileId , string Evidence)
        {
            lock (_locker)
            {
                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));
                try
                {
                    _sqlite_conn.Open();
                }
                catch {
                    return false;
                }

                try
                {
                    // Update video information
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    _sqlite_cmd.CommandText = "UPDATE videorecord SET Evidence=@Evidence WHERE VIDEOID=@VIDEOID";
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileId);
                    _sqlite_cmd.Parameters.AddWithValue("@Evidence", Evidence);
                    _sqlite_cmd.ExecuteNonQuery();
                    _sqlite_cmd.Dispose();

                    _sqlite_conn.Close();
                }
                catch
                {
                    _sqlite_conn.Close();
                    return false;
                }

            }
            return true;
        }
        /// <summary>
        /// Moves every frame of one scene to another scene id within the same video. Only
        /// framerecord changes; the scene rows' bounds and frame totals must be adjusted
        /// separately, for example with UpdateScene_Sceneitems or RemoveSceneDB.
        /// </summary>
        public bool UpdateFramesDB_AllFrames(int FileId, int CurrentSceneID, int NewSceneId)
        {
            lock (_locker)
            {
                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));
                try
                {
                    _sqlite_conn.Open();
                }
                catch
                {
                    return false;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    _sqlite_cmd.CommandText = "UPDATE framerecord SET SCENEID=@NEWSCENEID WHERE (VIDEOID=@VIDEOID AND SCENEID=@CURRENTSCENEID)";
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileId);
                    _sqlite_cmd.Parameters.AddWithValue("@NEWSCENEID", NewSceneId);
                    _sqlite_cmd.Parameters.AddWithValue("@CURRENTSCENEID", CurrentSceneID);
                    _sqlite_cmd.ExecuteNonQuery();
                    _sqlite_cmd.Dispose();
                    _sqlite_conn.Close();
                }
                catch
                {
                    _sqlite_conn.Close();
                    return false;
                }

            }
            return true;
        }
        /// <summary>
        /// Splits a scene by moving its frames at or after timeposition to NewSceneId. For example,
        /// frames at t1 &lt; t2 &lt; t3 in scene 2, with t2 as the split point and 5 as the new id,
        /// leave t1 in scene 2 and move t2 and t3 to scene 5.
        /// </summary>
        public bool UpdateFramesDB_fromTime(int FileId, int CurrentSceneID, int NewSceneId ,long timeposition)
        {
            lock (_locker)
            {
                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));
                try
                {
                    _sqlite_conn.Open();
                }
                catch {
                    return false;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    // timeposition must use the ToBinary encoding stored by InsertFrame_Frame for
                    // the >= comparison to split at the intended frame.
                    _sqlite_cmd.CommandText = "UPDATE framerecord SET SCENEID=@NEWSCENEID WHERE (VIDEOID=@VIDEOID AND SCENEID=@CURRENTSCENEID AND timeposition >= @timeposition)";
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileId);
                    _sqlite_cmd.Parameters.AddWithValue("@NEWSCENEID", NewSceneId);
                    _sqlite_cmd.Parameters.AddWithValue("@CURRENTSCENEID", CurrentSceneID);
                    _sqlite_cmd.Parameters.AddWithValue("@timeposition", timeposition);
                    _sqlite_cmd.ExecuteNonQuery();
                    _sqlite_cmd.Dispose();
                    _sqlite_conn.Close();
                }
                catch
                {
                    _sqlite_conn.Close();
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// Records one more frame for a scene and creates the scene row if needed. The row layout
        /// depends on three cases: the video has no scenes yet, the scene already exists, or the
        /// scene is new for a video that already has scenes. A null Scene does nothing and returns
        /// true. On success the scene's bitmap is disposed on every branch, so the caller must not
        /// use bSceneFrame afterwards.
        /// </summary>
        public bool UpdateSceneDB_Scene(SceneItem Scene, bool SceneNameInsert)
        {
            lock (_locker)
            {
                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));
                try
                {
                    _sqlite_conn.Open();
                }
                catch {
                    return false;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    MemoryStream streambuffer = new MemoryStream();

                    if (Scene != null)
                    {
                        _sqlite_cmd.CommandText = "Select * FROM scenerecord WHERE VIDEOID=@VIDEOID";
                        _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", Scene.VideoID);
                        SQLiteDataReader _sqlite_datareader = _sqlite_cmd.ExecuteReader();

                        // First case split: does the video have any scene row at all? If not, the
                        // else branch further down inserts the first scene with SCENEID forced to
                        // 0.
                        if (_sqlite_datareader.HasRows)
                        {
                            // The reader is closed before the same command is given new text and
                            // run again.
                            _sqlite_datareader.Close();
                            _sqlite_cmd.CommandText = "Select * FROM  scenerecord WHERE (VIDEOID=@VIDEOID AND SCENEID=@SCENEID)";
                            _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", Scene.VideoID);
                            _sqlite_cmd.Parameters.AddWithValue("@SCENEID", Scene.SceneID);
                            _sqlite_datareader = _sqlite_cmd.ExecuteReader();

                            // The scene already exists, so it is extended: framestotal goes up by
                            // one and timestampend moves to the item's end time, while
                            // timestampbegin and the stored image stay as they are.
                            if (_sqlite_datareader.HasRows)
                            {
                                _sqlite_datareader.Read();
                                int i = (int)(Int64)_sqlite_datareader["framestotal"];
                                _sqlite_datareader.Close();
                                // The new total is also written back into the caller's SceneItem.
                                // For example, a stored framestotal of 4 becomes 5 both in the row
                                // and on Scene.FramesTotal.
                                Scene.FramesTotal = i + 1;
                                _sqlite_cmd.CommandText = "UPDATE scenerecord SET timestampend=@timestampend,framestotal=@framestotal  WHERE (VIDEOID=@VIDEOID AND SCENEID=@SCENEID) ";
                                _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", Scene.VideoID);
                                _sqlite_cmd.Parameters.AddWithValue("@SCENEID", Scene.SceneID);
                                // Times are stored as DateTime.ToBinary longs, which is the form
                                // that scene reads sort on and that UpdateScene_Sceneitems expects
                                // from its callers.
                                _sqlite_cmd.Parameters.AddWithValue("@timestampend", Scene.TimeStampEnd.ToBinary());
                                _sqlite_cmd.Parameters.AddWithValue("@framestotal", Scene.FramesTotal);
                                _sqlite_cmd.ExecuteNonQuery();
                                _sqlite_cmd.Dispose();
                            }
                            else
                            {
                                _sqlite_datareader.Close();
                                _sqlite_cmd.CommandText = "INSERT INTO scenerecord (SCENEID, VIDEOID , Name,timestampbegin,timestampend, sceneframe,Comment,framestotal) VALUES(@SCENEID,@VIDEOID,@Name,@timestampbegin,@timestampend,@sceneframe,@Comment,@framestotal)";
                                _sqlite_cmd.Parameters.AddWithValue("@SCENEID", Scene.SceneID);
                                _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", Scene.VideoID);
                                // A new scene after the first is named from the SceneName resource
                                // format filled with SceneID + 1, so SceneID 3 gets 4 in its name.
                                // When SceneNameInsert is false, the SceneNull2 resource is used
                                // instead.
                                if (SceneNameInsert)
                                    _sqlite_cmd.Parameters.AddWithValue("@Name", string.Format(Forensic_Video_Report.Properties.Resources.SceneName, (Scene.SceneID + 1).ToString()));
                                else
                                    _sqlite_cmd.Parameters.AddWithValue("@Name", Forensic_Video_Report.Properties.Resources.SceneNull2);
                                Scene.bSceneFrame.Save(streambuffer, System.Drawing.Imaging.ImageFormat.Jpeg);
                                _sqlite_cmd.Parameters.AddWithValue("@sceneframe", streambuffer.GetBuffer());
                                _sqlite_cmd.Parameters.AddWithValue("@timestampbegin", Scene.TimeStampBegin.ToBinary());
                                _sqlite_cmd.Parameters.AddWithValue("@timestampend", Scene.TimeStampEnd.ToBinary());
                                _sqlite_cmd.Parameters.AddWithValue("@Comment", "");
                                _sqlite_cmd.Parameters.AddWithValue("@framestotal", 1);
                                _sqlite_cmd.ExecuteNonQuery();
                                _sqlite_cmd.Dispose();
                            }
                        }
                        else
                        {
                            // Very first scene of the video. It is always stored with SCENEID 0,
                            // whatever Scene.SceneID holds, and named from SceneNull or SceneNull2
                            // depending on SceneNameInsert.
                            _sqlite_datareader.Close();
                            _sqlite_cmd.CommandText = "INSERT INTO scenerecord (SCENEID, VIDEOID , Name,timestampbegin,timestampend, sceneframe,Comment,framestotal) VALUES(@SCENEID,@VIDEOID,@Name,@timestampbegin,@timestampend,@sceneframe,@Comment,@framestotal)";
                            _sqlite_cmd.Parameters.AddWithValue("@SCENEID", 0);
                            _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", Scene.VideoID);
                            if (SceneNameInsert)
                                _sqlite_cmd.Parameters.AddWithValue("@Name", Forensic_Video_Report.Properties.Resources.SceneNull);
                            else
                                _sqlite_cmd.Parameters.AddWithValue("@Name", Forensic_Video_Report.Properties.Resources.SceneNull2);
                            Scene.bSceneFrame.Save(streambuffer, System.Drawing.Imaging.ImageFormat.Jpeg);
                            _sqlite_cmd.Parameters.AddWithValue("@sceneframe", streambuffer.GetBuffer());
                            _sqlite_cmd.Parameters.AddWithValue("@timestampbegin", Scene.TimeStampBegin.ToBinary());
                            _sqlite_cmd.Parameters.AddWithValue("@timestampend", Scene.TimeStampEnd.ToBinary());
                            _sqlite_cmd.Parameters.AddWithValue("@Comment", "");
                            _sqlite_cmd.Parameters.AddWithValue("@framestotal", 1);
                            _sqlite_cmd.ExecuteNonQuery();
                            _sqlite_cmd.Dispose();
                        }
                        // Disposal runs after the insert or update on every branch. If an
                        // exception occurs first, the catch returns false and the bitmap is left
                        // undisposed.
                        streambuffer.Dispose();
                        Scene.bSceneFrame.Dispose();
                    }

                    _sqlite_conn.Close();
                }
                catch
                {
                    _sqlite_conn.Close();
                    return false;
                }

            }
            return true;
        }
        /// <summary>
        /// Inserts a scene row with the supplied frame total and the SceneNull2 name, without
        /// checking for an existing row. Because scenerecord has no key, repeating the call adds a
        /// duplicate pair. Unlike UpdateSceneDB_Scene, the scene bitmap is not disposed here and
        /// stays with the caller.
        /// </summary>
        public bool InsertScene_Scene(SceneItem Scene , int framestotal)
        {
            lock (_locker)
            {
                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));
                try
                {
                    _sqlite_conn.Open();
                }
                catch
                {
                    return false;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    MemoryStream streambuffer = new MemoryStream();

                    if (Scene != null)
                    {
                        _sqlite_cmd.CommandText = "INSERT INTO scenerecord (SCENEID, VIDEOID , Name,timestampbegin,timestampend, sceneframe,Comment,framestotal) VALUES(@SCENEID,@VIDEOID,@Name,@timestampbegin,@timestampend,@sceneframe,@Comment,@framestotal)";
                        _sqlite_cmd.Parameters.AddWithValue("@SCENEID", Scene.SceneID);
                        _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", Scene.VideoID);
                        _sqlite_cmd.Parameters.AddWithValue("@Name", Forensic_Video_Report.Properties.Resources.SceneNull2);

                        // The scene image is stored as JPEG bytes in sceneframe, which is the same
                        // column UpdateScene_SceneThumbFromFirstFrame later overwrites with a
                        // frame BLOB.
                        Scene.bSceneFrame.Save(streambuffer, System.Drawing.Imaging.ImageFormat.Jpeg);
                        _sqlite_cmd.Parameters.AddWithValue("@sceneframe", streambuffer.GetBuffer());
                        _sqlite_cmd.Parameters.AddWithValue("@timestampbegin", Scene.TimeStampBegin.ToBinary());
                        _sqlite_cmd.Parameters.AddWithValue("@timestampend", Scene.TimeStampEnd.ToBinary());
                        _sqlite_cmd.Parameters.AddWithValue("@Comment", "");
                        _sqlite_cmd.Parameters.AddWithValue("@framestotal", framestotal);
                        _sqlite_cmd.ExecuteNonQuery();
                        _sqlite_cmd.Dispose();
                    }

                    _sqlite_conn.Close();
                }
                catch
                {
                    _sqlite_conn.Close();
                    return false;
                }
                }
             return true;
        }

        /// <summary>
        /// Sets a scene's begin time, end time and frame total directly. The two time values are
        /// stored exactly as given, so callers must pass the ToBinary encoding used elsewhere. No
        /// matching row means no change and a true result.
        /// </summary>
        public bool UpdateScene_Sceneitems(int FileId, int SceneID, long timestampbegin, long timestampend, int framestotal)
        {
            lock (_locker)
            {
                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));
                try
                {
                    _sqlite_conn.Open();
                }
                catch {
                    return false;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);

                    _sqlite_cmd.CommandText = "UPDATE scenerecord SET timestampbegin=@timestampbegin,timestampend=@timestampend,framestotal=@framestotal  WHERE (VIDEOID=@VIDEOID AND SCENEID=@SCENEID) ";
                    _sqlite_cmd.Parameters.AddWithValue("@SCENEID", SceneID);
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileId);
                    _sqlite_cmd.Parameters.AddWithValue("@timestampbegin", timestampbegin);
                    _sqlite_cmd.Parameters.AddWithValue("@timestampend", timestampend);
                    _sqlite_cmd.Parameters.AddWithValue("@framestotal", framestotal);
                    _sqlite_cmd.ExecuteNonQuery();
                    _sqlite_cmd.Dispose();

                    _sqlite_conn.Close();
                }
                catch
                {
                    _sqlite_conn.Close();
                    return false;
                }
                
            }
            return true;
        }
        /// <summary>
        /// Copies the frame BLOB of the scene's earliest frame, by timeposition, into the scene's
        /// sceneframe column. A scene with no frames returns false and keeps its current image.
        /// </summary>
        public bool UpdateScene_SceneThumbFromFirstFrame(int FileId, int SceneID)
        {
            lock (_locker)
            {
                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));
                try
                {
                    _sqlite_conn.Open();
                }
                catch {
                    return false;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    MemoryStream streambuffer = new MemoryStream();

                    _sqlite_cmd.CommandText = "Select * FROM  framerecord WHERE (VIDEOID=@VIDEOID AND SCENEID=@SCENEID) ORDER BY timeposition ASC LIMIT 1";
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileId);
                    _sqlite_cmd.Parameters.AddWithValue("@SCENEID", SceneID);

                    DataTable _FrameTable = new DataTable();
                    SQLiteDataAdapter _DataAdapter = new SQLiteDataAdapter(_sqlite_cmd);
                    _DataAdapter.Fill(_FrameTable);

                    // This early return closes the connection itself, because it leaves the try
                    // block before the normal Close.
                    if (_FrameTable.Rows.Count < 1)
                    {
                        _sqlite_conn.Close();
                        return false;
                    }

                     _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    _sqlite_cmd.CommandText = "UPDATE scenerecord SET sceneframe=@sceneframe  WHERE (VIDEOID=@VIDEOID AND SCENEID=@SCENEID) ";
                    _sqlite_cmd.Parameters.AddWithValue("@SCENEID", SceneID);
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileId);
                    // The stored JPEG bytes are copied as they are, with no decoding or
                    // re-encoding.
                    _sqlite_cmd.Parameters.AddWithValue("@sceneframe", (byte[])_FrameTable.Rows[0]["frame"]);
                    _sqlite_cmd.ExecuteNonQuery();
                    _sqlite_cmd.Dispose();

                    _sqlite_conn.Close();
                }
                catch
                {
                    _sqlite_conn.Close();
                    return false;
                }
                
            }
            return true;
        }
        /// <summary>
        /// Renames one scene; a missing VIDEOID and SCENEID pair updates nothing and returns true.
        /// </summary>
        public bool UpdateScene_SceneSceneName(int FileId, int SceneID, string SceneName)
        {
            lock (_locker)
            {
                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));
                try
                {
                    _sqlite_conn.Open();
                }
                catch {
                    return false;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    _sqlite_cmd = new SQLiteCommand(_sqlite_conn);

                    _sqlite_cmd.CommandText = "UPDATE scenerecord SET Name=@Name  WHERE (VIDEOID=@VIDEOID AND SCENEID=@SCENEID) ";
                    _sqlite_cmd.Parameters.AddWithValue("@SCENEID", SceneID);
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileId);
                    _sqlite_cmd.Parameters.AddWithValue("@Name", SceneName);
                    _sqlite_cmd.ExecuteNonQuery();
                    _sqlite_cmd.Dispose();

                    _sqlite_conn.Close();
                }
                catch
                {
                    _sqlite_conn.Close();
                    return false;
                }
                
            }
            return true;
        }

        /// <summary>
        /// Adds one frame row for a video. Before inserting, the frame's id is raised above any id
        /// already stored for that video that is equal to or greater than it. The item's FrameID is
        /// changed in place. On success the frame bitmap is disposed, so the caller must not use
        /// bFrame afterwards. A null Frame does nothing and returns true.
        /// </summary>
        public bool InsertFrame_Frame(FrameItem Frame)
        {
            lock (_locker)
            {
                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));
                try
                {
                    _sqlite_conn.Open();
                }
                catch {
                    return false;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    MemoryStream streambuffer = new MemoryStream();
                    if (Frame != null)
                    {
                        DataTable _dtResult = new DataTable();
                        // Existing ids are read in ascending FRAMEID order, which the renumbering
                        // loop below relies on.
                        _sqlite_cmd.CommandText = "Select FRAMEID,timeposition FROM  framerecord WHERE (VIDEOID=@VIDEOID) ORDER BY FRAMEID";
                        _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", Frame.VideoID);
                        SQLiteDataAdapter _DataAdapter = new SQLiteDataAdapter(_sqlite_cmd);
                        _DataAdapter.Fill(_dtResult);

                        if (_dtResult.Rows.Count > 0)
                        {
                            foreach (DataRow Row in _dtResult.Rows)
                            {
                                if ((Int64)Row[1] == Frame.TimeStamp.ToBinary())
                                {
                                    DateTime tmp = Frame.TimeStamp;
                                    tmp.AddMilliseconds(1);
                                }
                                // Because rows come in ascending order, each bump can trigger the
                                // next. With existing ids 0, 1 and 2 and a requested id of 1, the
                                // id becomes 2 and then 3. A requested id of 5 stays 5 because no
                                // stored id reaches it.
                                if ((Int64)Row[0] >= Frame.FrameID)
                                {
                                    Frame.FrameID = (int)(Int64)Row[0] + 1;
                                }
                            }
                        }


                        _sqlite_cmd.CommandText = "INSERT INTO framerecord (FRAMEID,SCENEID, VIDEOID, timestamp, frame,Comment, timeposition) VALUES(@FRAMEID,@SCENEID,@VIDEOID,@timestamp,@frame,@Comment,@timeposition)";
                        _sqlite_cmd.Parameters.AddWithValue("@FRAMEID", Frame.FrameID);
                        _sqlite_cmd.Parameters.AddWithValue("@SCENEID", Frame.SceneID);
                        _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", Frame.VideoID);
                        // Human-readable time text. For a TimeStamp at 1:05.250 past midnight this
                        // gives 00:01:05.250; ordering and filtering use timeposition instead.
                        _sqlite_cmd.Parameters.AddWithValue("@timestamp", string.Format("{0:HH:mm:ss.fff}", Frame.TimeStamp));
                        Frame.bFrame.Save(streambuffer, System.Drawing.Imaging.ImageFormat.Jpeg);
                        _sqlite_cmd.Parameters.AddWithValue("@frame", streambuffer.GetBuffer());
                        _sqlite_cmd.Parameters.AddWithValue("@Comment", Frame.PluginDescription);
                        // The ToBinary long that every frame query sorts on and compares against
                        // for the from-time and to-time ranges.
                        _sqlite_cmd.Parameters.AddWithValue("@timeposition", Frame.TimeStamp.ToBinary());

                        _sqlite_cmd.ExecuteNonQuery();
                        _sqlite_cmd.Dispose();
                        streambuffer.Dispose();
                        Frame.bFrame.Dispose();
                    }

                     _sqlite_conn.Close();
                }
                catch
                {
                    _sqlite_conn.Close();
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// Deletes a video's row, then its frames, scenes and cache row, in that order. No foreign
        /// keys or transaction tie these together: if a later delete fails, the earlier ones stay
        /// done and the method returns false. The case row is not touched.
        /// </summary>
        public bool RemoveVideoDB(int FileID)
        {
            lock (_locker)
            {
                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));
                try
                {
                    _sqlite_conn.Open();
                }
                catch {
                    return false;
                }

                try
                {
                    //Remove Videofile
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    _sqlite_cmd.CommandText = "DELETE FROM videorecord WHERE VIDEOID=@VIDEOID;";
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileID);
                    _sqlite_cmd.ExecuteNonQuery();

                    //Remove Frames
                    _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    _sqlite_cmd.CommandText = "DELETE FROM framerecord WHERE VIDEOID=@VIDEOID;";
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileID);
                    _sqlite_cmd.ExecuteNonQuery();

                    //Remove Scenes
                    _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    _sqlite_cmd.CommandText = "DELETE FROM scenerecord WHERE VIDEOID=@VIDEOID;";
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileID);
                    _sqlite_cmd.ExecuteNonQuery();

                    //Remove VideoCache
                    _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    _sqlite_cmd.CommandText = "DELETE FROM videocache WHERE VIDEOID=@VIDEOID;";
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileID);
                    _sqlite_cmd.ExecuteNonQuery();

                    _sqlite_cmd.Dispose();

                    _sqlite_conn.Close();
                }
                catch
                {
                    _sqlite_conn.Close();
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// Deletes all frames and scenes of a video but keeps its videorecord and videocache rows.
        /// The cache flags, such as HASFRAMES, are not reset here and need UpdateVideoDB_Progress.
        /// </summary>
        public bool RemoveFramesDB(VideoItem VideoFile)
        {
            lock (_locker)
            {
                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));
                try
                {
                    _sqlite_conn.Open();
                }
                catch {
                    return false;
                }

                try
                {
                    //Remove Frames
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    _sqlite_cmd.CommandText = "DELETE FROM framerecord WHERE VIDEOID=@VIDEOID;";
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", VideoFile.Id);
                    _sqlite_cmd.ExecuteNonQuery();

                    //Remove Scenes
                    _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    _sqlite_cmd.CommandText = "DELETE FROM scenerecord WHERE VIDEOID=@VIDEOID;";
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", VideoFile.Id);
                    _sqlite_cmd.ExecuteNonQuery();


                    _sqlite_cmd.Dispose();

                    _sqlite_conn.Close();
                }
                catch
                {
                    _sqlite_conn.Close();
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// Deletes one frame by VIDEOID and FRAMEID. The owning scene's framestotal is not
        /// decremented.
        /// </summary>
        public bool RemoveSingleFrameDB(int FileId , int FrameID)
        {
            lock (_locker)
            {
                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));
                try
                {
                    _sqlite_conn.Open();
                }
                catch {
                    return false;
                }

                try
                {
                    //Remove Frames
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    _sqlite_cmd.CommandText = "DELETE FROM framerecord WHERE (VIDEOID=@VIDEOID AND FRAMEID=@FRAMEID );";
                    _sqlite_cmd.Parameters.AddWithValue("@FRAMEID", FrameID);
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileId);
                    _sqlite_cmd.ExecuteNonQuery();

                    _sqlite_cmd.Dispose();

                    _sqlite_conn.Close();
                }
                catch
                {
                    _sqlite_conn.Close();
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// Deletes only the scene row. Frames still carrying this SCENEID remain in framerecord.
        /// </summary>
        public bool RemoveSceneDB(int FileId, int SceneID)
        {
            lock (_locker)
            {
                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));
                try
                {
                    _sqlite_conn.Open();
                }
                catch {
                    return false;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    _sqlite_cmd.CommandText = "DELETE FROM scenerecord WHERE (VIDEOID=@VIDEOID AND SCENEID=@SCENEID );";
                    _sqlite_cmd.Parameters.AddWithValue("@SCENEID", SceneID);
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileId);
                    _sqlite_cmd.ExecuteNonQuery();

                    _sqlite_cmd.Dispose();

                    _sqlite_conn.Close();
                }
                catch
                {
                    _sqlite_conn.Close();
                    return false;
                }

            }
            return true;
        }
        /// <summary>
        /// Deletes a scene's frames first and then the scene row itself. If the second delete
        /// fails, the frames are already gone and the method returns false.
        /// </summary>
        public bool RemoveSceneAndFrameDB(int FileId, int SceneID)
        {
            lock (_locker)
            {
                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));
                try
                {
                    _sqlite_conn.Open();
                }
                catch {
                    return false;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    _sqlite_cmd.CommandText = "DELETE FROM framerecord WHERE (VIDEOID=@VIDEOID AND SCENEID=@SCENEID );";
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileId);
                    _sqlite_cmd.Parameters.AddWithValue("@SCENEID", SceneID);
                    _sqlite_cmd.ExecuteNonQuery();

                    _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    _sqlite_cmd.CommandText = "DELETE FROM scenerecord WHERE (VIDEOID=@VIDEOID AND SCENEID=@SCENEID );";
                    _sqlite_cmd.Parameters.AddWithValue("@SCENEID", SceneID);
                    _sqlite_cmd.Parameters.AddWithValue("@VIDEOID", FileId);
                    _sqlite_cmd.ExecuteNonQuery();

                    _sqlite_cmd.Dispose();

                    _sqlite_conn.Close();
                }
                catch
                {
                    _sqlite_conn.Close();
                    return false;
                }

            }
            return true;
        }



        /// <summary>
        /// Scales an image to fit within a newSize by newSize square while keeping its aspect
        /// ratio; smaller images are enlarged. On any error it shows a message box and returns the
        /// original image object unchanged.
        /// </summary>
        public System.Drawing.Bitmap ResizeImage(System.Drawing.Bitmap image, int newSize)
        {
            try
            {
                int newWidth = newSize;
                int newHeight = newSize;
                // Width over height decides which side gets the full size. For example, 640x480
                // gives a ratio of 1.333, and at size 200 the result is 200x150.
                double imageRatio = (double)image.Width / (double)image.Height;

                // Landscape images keep the full width. Portrait and square images take the else
                // branch: 480x640 gives 150x200, and 500x500 gives 200x200.
                if (imageRatio > 1)
                {
                    newHeight = (int)(newHeight / imageRatio);
                }
                else
                {
                    newWidth = (int)(newWidth * imageRatio);
                }

                // GetThumbnailImage does the scaling, and the result is wrapped in a new Bitmap
                // before being returned.
                return new System.Drawing.Bitmap(image.GetThumbnailImage(newWidth, newHeight, null, IntPtr.Zero));
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("ResizeImage:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return image;
        }

        /// <summary>
        /// Returns one page of videos joined with their cache rows, plus a 1-based ROWNUM rank by
        /// VIDEOID. Rows are appended to the caller's table without clearing. Videos without a
        /// videocache row are left out by the inner join.
        /// </summary>
        public bool ReadDBPage(ref DataTable _readTable , int pageoffset , int countrows)
        {
            lock (_locker)
            {
                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));

                try
                {
                    _sqlite_conn.Open();
                }
                catch
                {
                    return false;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);
                    MemoryStream streambuffer = new MemoryStream();

                    // The page size and offset are int values turned into text, so only digits
                    // reach the SQL. For example, countrows 25 with pageoffset 50 returns rows 51
                    // to 75 of the join.
                    _sqlite_cmd.CommandText = "Select *, ((SELECT COUNT(*) FROM videorecord AS t2 WHERE t2.VIDEOID < t1.VIDEOID) + 1) AS ROWNUM FROM videorecord AS t1 JOIN videocache AS t3 on t1.VIDEOID = t3.VIDEOID LIMIT "+ countrows.ToString() +" OFFSET " + pageoffset.ToString() + "; ";
                    
                    SQLiteDataAdapter _DataAdapter = new SQLiteDataAdapter(_sqlite_cmd);
                    _DataAdapter.Fill(_readTable);

                    _sqlite_conn.Close();
                } catch
                {
                    _sqlite_conn.Close();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Total number of video rows, used alongside ReadDBPage paging. A failure to open or query
        /// returns 0.
        /// </summary>
        public int RowsCountDB()
        {
            lock (_locker)
            {
                int currentcount = 0;

                SQLiteConnection _sqlite_conn = new SQLiteConnection(string.Format("Data Source={0}", TempDatabaseFile));

                try
                {
                    _sqlite_conn.Open();
                }
                catch
                {
                    return currentcount;
                }

                try
                {
                    SQLiteCommand _sqlite_cmd = new SQLiteCommand(_sqlite_conn);


                    _sqlite_cmd.CommandText = "Select count(*), * FROM  videorecord;";
                    currentcount = (int)(Int64)_sqlite_cmd.ExecuteScalar();
                    _sqlite_conn.Close();
                }
                catch
                {
                    _sqlite_conn.Close();
                    return currentcount;
                }
                return currentcount;
            }
        }
    }
}
