/*
 * Gathers what the UI shows about one video file: file times, size and attributes, the NTFS owner,
 * the MD5 hash, container and stream metadata, duration, frame count and thumbnails. The
 * four-argument constructor does the full scan: it reads FileInfo, runs the anti-steganography
 * check, reads the owner SID unless in plugin mode, and calls MediaInfoReader, which merges
 * MediaInfo, libavsave and ExifTool results into the MediaInfoDataSet. The other constructors only
 * take values the caller already has, such as a stored duration and size. Hashing starts later,
 * through CalculateHash, on a background thread that reports back through an event. Many setters
 * raise PropertyChanged, and the Update methods re-raise groups of notifications so bound progress
 * bars and icons refresh.
 */
using System;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.Data;
using System.IO;
using System.Data.SqlClient;
using System.Windows.Threading;
using System.Threading;
using Forensic_Video_Report.Properties;
using MigraDocCore.DocumentObjectModel;
using System.Windows.Media.Imaging;
using System.Security.Cryptography;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Globalization;

using ExifDoc = MigraDocCore.DocumentObjectModel;
using MigraDocCore.Rendering;
using Forensic_Video_Report.MediaInfoLib;
using Forensic_Video_Report.ViewModel;
using libavewfPlay;
using System.Windows;
using System.IO.Pipes;

namespace Forensic_Video_Report
{
    /// <summary>
    /// Exposes one video's file facts, metadata and processing state as bindable properties. The
    /// Visibility getters compute their result from the flags and progress values on each read.
    /// </summary>
    public class VideoItem : WorkspaceViewModel
    {
        private string sFileName;
        private string sFullName;
        private int _Position;
        private bool _existing;
        private bool _gotframes;
        private bool _gotreport;
        private bool _gotmd5;
        private bool _IsSegmentationPending;
        private bool _IsReportPending;
        private Visibility _framesinprogress = Visibility.Hidden;
        private int _framesinprogressvalue = 0;
        private Visibility _reportinprogress = Visibility.Hidden;
        private int _reportinprogressvalue = 0;
        private DateTime _ModifyDate;
        private DateTime _AccessDate;
        private DateTime _CreationDate;
        /// <summary>
        /// Shown until the full constructor formats the real length.
        /// </summary>
        private string _FileSize = "0 Byte";
        /// <summary>
        /// Stays at the "calculating" resource text until MD5Hasher succeeds. A failed hash leaves
        /// it unchanged.
        /// </summary>
        private string _MD5Hash = Resources.CALCULATING;
        private string _width = "";
        private string _height = "";
        private string _FileAttribs = "";
        /// <summary>
        /// Also kept when the owner lookup throws or is skipped in plugin mode.
        /// </summary>
        private string _NTFSSID = Resources.NONTFSFILESYSTEM;
        private string BaseInfo = "";
        private string _TrueAntiStegano = "";
        private string sDuration;
        private System.Drawing.Image ThumbNailImage;


        #region DLL Function and Structures

        /// <summary>
        /// Converts a Windows FILETIME, a 64-bit count of 100-nanosecond intervals, into calendar
        /// fields. The ulong passed by ref stands in for the FILETIME pointer. Its bool result is
        /// ignored by the date setters.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern bool FileTimeToSystemTime(ref UInt64 lpFileTime, ref SYSTEMTIME lpSystemTime);

        /// <summary>
        /// Field order and the sequential layout must match the Win32 SYSTEMTIME structure, because
        /// the native call fills it by position.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SYSTEMTIME
        {
            public UInt16 wYear;
            public UInt16 wMonth;
            public UInt16 wDayOfWeek;
            public UInt16 wDay;
            public UInt16 wHour;
            public UInt16 wMinute;
            public UInt16 wSecond;
            public UInt16 wMilliseconds;
        }
        #endregion DLL Function and Structures

        public VideoItem()
        {
        }
        /// <summary>
        /// Only records identity and whether the file exists. FileName, size, dates and metadata
        /// stay at their defaults.
        /// </summary>
        public VideoItem(int VideoID, int PositionNo, string FullName)
        {
            Id = VideoID;
            Position = PositionNo;
            sFullName = FullName;

            if (File.Exists(sFullName))
                _existing = true;
            else
                _existing = false;
        }

        /// <summary>
        /// Rebuilds an item from stored values without touching the file beyond the existence
        /// check.
        /// </summary>
        public VideoItem(int VideoID, int PositionNo, string FullName, string FileName, string _Duration, string Width, string Height)
        {
            Id = VideoID;
            Position = PositionNo;
            sFullName = FullName;
            sFileName = FileName;
            sDuration = _Duration;
            _width = Width;
            _height = Height;

            if (File.Exists(sFullName))
                _existing = true;
            else
                _existing = false;

            // The duration string must be TimeSpan-parsable, or the constructor throws. For
            // example, "00:01:30.5" gives 90500 milliseconds.
            lDuration = (long)TimeSpan.Parse(_Duration).TotalMilliseconds;
        }
        public VideoItem(int VideoID, int PositionNo, string FullName, string FileName, string _Duration, System.Drawing.Image Thumb, string Width, string Height)
        {
            Id = VideoID;
            Position = PositionNo;
            sFullName = FullName;
            sFileName = FileName;
            sDuration = _Duration;
            _width = Width;
            _height = Height;
            ThumbNailImage = Thumb;

            if (File.Exists(sFullName))
                _existing = true;
            else
                _existing = false;

            lDuration = (long)TimeSpan.Parse(_Duration).TotalMilliseconds;
        }
        /// <summary>
        /// Full scan of a file. The last argument sets plugin mode, which skips the owner lookup
        /// and makes ListEvidence return Evidence instead of the path.
        /// </summary>
        public VideoItem(string stFileName, int PositionNo, int VideoID, bool xWays)
        {
            _IsPlugin = xWays;
            Id = VideoID;
            Position = PositionNo;
            sFullName = stFileName;

            if (File.Exists(stFileName))
            {
                // File facts are read only when the file exists. Otherwise FileName stays null and
                // the dates keep DateTime.MinValue.
                _existing = true;
                FileInfo fileInfo = new FileInfo(stFileName);
                _FileSize = string.Format(new FileSizeFormatProvider(), "{0:fs}", fileInfo.Length);
                sFileName = fileInfo.Name;
                OnPropertyChanged("FileSize");
                _FileAttribs = fileInfo.Attributes.ToString();
                OnPropertyChanged("FileAttribs");
                // All three timestamps are taken in UTC.
                _AccessDate = fileInfo.LastAccessTimeUtc;
                OnPropertyChanged("AccessDate");
                _ModifyDate = fileInfo.LastWriteTimeUtc;
                OnPropertyChanged("ModifyDate");
                _CreationDate = fileInfo.CreationTimeUtc;
                OnPropertyChanged("CreationDate");
            }
            // Runs whether or not the file exists. Its own catch keeps any failure from stopping
            // construction.
            TrueAntiSteganoCheck();


            if (!_IsPlugin)
            {
                try
                {
                    // Reads the owner as a SecurityIdentifier, so the text is a SID string rather
                    // than an account name. Any exception falls back to the resource text.
                    FileSecurity fileSecurity = File.GetAccessControl(stFileName);
                    IdentityReference identityReference = fileSecurity.GetOwner(typeof(SecurityIdentifier));
                    _NTFSSID = identityReference.ToString();
                }
                catch
                {
                    _NTFSSID = Resources.NONTFSFILESYSTEM;
                }

                OnPropertyChanged("NTFSSID");
            }
            // A failure inside MediaInfoReader stops at the failing step and only appends an error
            // line to BaseInfo. The codec notifications are still raised afterwards.
            try
            {
                MediaInfoReader(stFileName);
            }
            catch { BaseInfo+="Error Getting Media Information"; }
            OnPropertyChanged("CodecContainer");
            OnPropertyChanged("CodecVideo");
            OnPropertyChanged("CodecAudio");
        }

        // properties

        private bool _IsPlugin = false;
        public bool IsPlugin { get { return _IsPlugin; } set { _IsPlugin = value; } }

        public bool IsExisting
        {
            get
            {
                return _existing;
            }
            set
            {
                _existing = value;
                OnPropertyChanged("IsExisting");
            }
        }

        public bool IsHasFrames
        {
            get
            {
                return _gotframes;
            }
            set
            {
                _gotframes = value;
                OnPropertyChanged("IsHasFrames");
                OnPropertyChanged("HasFramesVisibility");
            }
        }

        /// <summary>
        /// Collapsed rather than Hidden, so an unset flag takes no layout space.
        /// </summary>
        public Visibility HasFramesVisibility
        {
            get
            {
                if (_gotframes)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public Visibility isTrueAntiSteganoVisibility
        {
            get
            {
                if (_isTrueAntiStegano)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public Visibility FrameProgressVisibility
        {
            get
            {
                // Visible only while the value is from 1 to 99. For example, 0 before work starts
                // and 100 when done both collapse the bar.
                if ((_framesinprogressvalue <= 99) && (_framesinprogressvalue > 0))
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
            set
            {
                _framesinprogress = value;
            }

        }
        public int FrameProgressValue
        {
            get
            {
                return _framesinprogressvalue;
            }
            set
            {
                _framesinprogressvalue = value;
                // Setting the value raises the visibility notification too, so the bar appears and
                // disappears without a separate call.
                UpdateFrameProgress();
            }
        }


        public void UpdateFrameProgress()
        {
            OnPropertyChanged("FrameProgressVisibility");
            OnPropertyChanged("FrameProgressValue");
            OnPropertyChanged("HasFramesVisibility");
        }
        /// <summary>
        /// Raises the same three notifications as UpdateFrameProgress.
        /// </summary>
        public void UpdateFrameFinished()
        {
            OnPropertyChanged("FrameProgressVisibility");
            OnPropertyChanged("FrameProgressValue");
            OnPropertyChanged("HasFramesVisibility");
        }

        /// <summary>
        /// Re-announces both pending flags, for when their fields changed without going through the
        /// setters.
        /// </summary>
        public void UpdatePending()
        {
            OnPropertyChanged("IsReportPending");
            OnPropertyChanged("IsSegmentationPending");
        }

        public void UpdateTrueAntiStegano()
        {
            OnPropertyChanged("isTrueAntiSteganoVisibility");
        }


        public bool IsHasMD5 { get { return _gotmd5; } set { _gotmd5 = value; } }

        private bool _isTrueAntiStegano = false;
        public bool isTrueAntiStegano { get { return _isTrueAntiStegano; } set { _isTrueAntiStegano = value; OnPropertyChanged("isTrueAntiStegano"); OnPropertyChanged("isTrueAntiSteganoVisibility"); } }

        public bool IsHasReport
        {
            get
            {
                return _gotreport;
            }
            set
            {
                _gotreport = value;
                OnPropertyChanged("IsHasReport");
                OnPropertyChanged("HasReportVisibility");
            }
        }
        public bool IsSegmentationPending
        {
            get
            {
                return _IsSegmentationPending;
            }
            set
            {
                _IsSegmentationPending = value;
                OnPropertyChanged("IsSegmentationPending");
            }
        }
        public bool IsReportPending
        {
            get
            {
                return _IsReportPending;
            }
            set
            {
                _IsReportPending = value;
                OnPropertyChanged("IsReportPending");
            }
        }

        public Visibility HasReportVisibility
        {
            get
            {
                if (_gotreport == true)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }

        }

        public Visibility ReportProgressVisibility
        {
            get
            {
                // Same 1 to 99 window as the frame progress: 0 and 100 hide the bar.
                if ((_reportinprogressvalue <= 99) && (_reportinprogressvalue > 0))
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
            set
            {
                _reportinprogress = value;
            }

        }
        public int ReportProgressValue
        {
            get
            {
                return _reportinprogressvalue;
            }
            set
            {
                _reportinprogressvalue = value;
                UpdateReportProgress();
            }
        }
        public void UpdateReportProgress()
        {
            OnPropertyChanged("ReportProgressVisibility");
            OnPropertyChanged("ReportProgressValue");
            OnPropertyChanged("HasReportVisibility");
        }
        public void UpdateReportFinished()
        {
            OnPropertyChanged("ReportProgressVisibility");
            OnPropertyChanged("ReportProgressValue");
            OnPropertyChanged("HasReportVisibility");
        }
        public string BaseVideoInfo { get { return BaseInfo; } }

        public string FileName { get { return sFileName; } }
        public string FullName { get { return sFullName; } }
        public string FileSize { get { return _FileSize; } }
        /// <summary>
        /// Fills the resource format string with the raw width and height strings. Before metadata
        /// is read, both are empty.
        /// </summary>
        public string Resolution { get { return string.Format(Resources.PxPx, _width, _height); } }
        public string Width { get { return _width; } }
        public string Height { get { return _height; } }

        public string TrueAntiStegano { get { return _TrueAntiStegano; }  set { _TrueAntiStegano = value;  OnPropertyChanged("TrueAntiStegano"); } }

        /// <summary>
        /// Returns the stored time in the current culture's format. It reads DateTime.MinValue when
        /// no time was ever set.
        /// </summary>
        public string ModifyDate
        {
            get
            {
                return _ModifyDate.ToString();
            }
            set
            {
                // A single space means no value, and the stored date is kept.
                if (value == " ") return;
                try
                {
                    // Culture-dependent parse of a date text. If it throws, the text is tried as a
                    // FILETIME number instead.
                    DateTime _ModDate = DateTime.Parse(value);
                    _ModifyDate = _ModDate;
                }
                catch
                {
                    try
                    {
                        // A non-numeric or negative text throws here. The inner catch then leaves
                        // the date unchanged.
                        ulong i = System.Convert.ToUInt64(value);

                        // Accepts 1 up to 2^63 − 1, the positive range of a signed 64-bit
                        // FILETIME. Zero is treated as no date.
                        if ((i > 0) && (i < 9223372036854775808))
                        {
                            SYSTEMTIME st = new SYSTEMTIME();
                            FileTimeToSystemTime(ref i, ref st);
                            // Milliseconds from SYSTEMTIME are dropped. If the native call failed,
                            // the zeroed fields make this constructor throw, which the inner catch
                            // absorbs.
                            DateTime _Mod = new DateTime(st.wYear, st.wMonth, st.wDay, st.wHour, st.wMinute, st.wSecond);
                            _ModifyDate = _Mod;
                        }
                    }
                    catch { }
                    return;
                }
            }
        }
        /// <summary>
        /// Follows the same parsing rules as ModifyDate: a space is ignored, then a date text is
        /// tried, then a FILETIME number.
        /// </summary>
        public string AccessDate
        {
            get
            {
                return _AccessDate.ToString();
            }
            set
            {
                if (value == " ") return;
                try
                {
                    DateTime _AccDate = DateTime.Parse(value);
                    _AccessDate = _AccDate;
                }
                catch
                {
                    try
                    {
                        ulong i = System.Convert.ToUInt64(value);

                        if ((i > 0) && (i < 9223372036854775808))
                        {
                            SYSTEMTIME st = new SYSTEMTIME();
                            FileTimeToSystemTime(ref i, ref st);
                            DateTime _Acc = new DateTime(st.wYear, st.wMonth, st.wDay, st.wHour, st.wMinute, st.wSecond);
                            _AccessDate = _Acc;
                        }

                    }
                    catch { }
                    return;
                }
            }
        }
        /// <summary>
        /// Same rules as ModifyDate and AccessDate, applied to the creation time.
        /// </summary>
        public string CreationDate
        {
            get { return _CreationDate.ToString(); }
            set
            {
                if (value == " ") return;
                try
                {
                    DateTime _CreDate = DateTime.Parse(value);
                    _CreationDate = _CreDate;

                }
                catch
                {
                    try
                    {
                        ulong i = System.Convert.ToUInt64(value);

                        if ((i > 0) && (i < 9223372036854775808))
                        {
                            SYSTEMTIME st = new SYSTEMTIME();
                            FileTimeToSystemTime(ref i, ref st);
                            DateTime _Cre = new DateTime(st.wYear, st.wMonth, st.wDay, st.wHour, st.wMinute, st.wSecond); ;
                            _CreationDate = _Cre;
                        }

                    }
                    catch { }
                    return;
                }
            }
        }

        public string MD5Hash
        {
            get
            {
                return _MD5Hash;
            }
            set
            {
                _MD5Hash = value;
                OnPropertyChanged("MD5Hash");
            }
        }

        /// <summary>
        /// The getter returns the FileAttributes enum name list, for example "Archive, ReadOnly".
        /// </summary>
        public string FileAttribs
        {
            get
            {
                return _FileAttribs;
            }
            set
            {
                // Other texts must be decimal integers. Convert.ToInt32 throws FormatException on
                // anything else, and no catch surrounds it here.
                if (value == " ") return;
                FileAttributes _FileAttribs = new System.IO.FileAttributes();
                Int32 i = System.Convert.ToInt32(value);
                // The left shift followed by the arithmetic right shift keeps the low 20 bits and
                // copies bit 19 into the upper bits. For example, "33" stays 33, which is ReadOnly
                // plus Archive.
                i = i << 12;
                i = i >> 12;
                _FileAttribs = (FileAttributes)i;
                // Stores the enum name text, so a later getter returns names rather than the
                // number passed in.
                this._FileAttribs = _FileAttribs.ToString();
            }

        }

        public string NTFSSID { get { return _NTFSSID; } }

        public int Id { get; set; }
        public int Position { get { return _Position; } set { _Position = value; OnPropertyChanged("Position"); } }
        public string FilePath { get; set; }

        private string sCodecContainer;
        public string CodecContainer { get { return sCodecContainer; } set { sCodecContainer = value; } }
        private string sCodecVideo;
        public string CodecVideo { get { return sCodecVideo; } set { sCodecVideo = value; } }
        private string sCodecAudio;
        public string CodecAudio { get { return sCodecAudio; } set { sCodecAudio = value; } }

        private double lDuration;
        private int iFramesCount;
        public DateTime DurationDateTime
        {
            get
            {
                DateTime lD;
                DateTime dt = new DateTime();
                lD = dt.AddMilliseconds(lDuration);
                return lD;
            }
        }
        public double DurationLong
        {
            get
            {
                return lDuration;
            }
        }
        /// <summary>
        /// A duration string given to a constructor wins. Otherwise the text is built from the
        /// millisecond count.
        /// </summary>
        public string Duration
        {
            get
            {
                if (sDuration != null)
                {
                    return sDuration;
                }
                DateTime lD;
                DateTime dt = new DateTime();
                lD = dt.AddMilliseconds(lDuration);
                // Uses only the time-of-day part of DateTime.MinValue plus the duration. For
                // example, 3723456 ms gives "01:02:03.456", and 25 hours shows as "01:00:00.000".
                String sD = String.Format("{0:00}:{1:00}:{2:00}.{3:000}", lD.Hour, lD.Minute, lD.Second, lD.Millisecond);

                return sD;
            }
        }
        public string FramesCount
        {
            get
            {
                // Pads to eight digits: 1234 frames gives "00001234".
                return String.Format("{0:00000000}", iFramesCount);
            }
        }
        public int FramesCountInt
        {
            get
            {
                return iFramesCount;
            }
        }

        public MediaInfoDataSet GetMediaInfo
        {
            get { return MDS; }
        }

        /// <summary>
        /// Filled by MediaInfoReader. It holds General, Video and Audio tables whose rows carry a
        /// Key, a Value and a Set flag.
        /// </summary>
        MediaInfoDataSet MDS = new MediaInfoDataSet();

        /// <summary>
        /// Each read builds a new view over the table that keeps only rows whose Set flag is on,
        /// and replaces the cached DVA.
        /// </summary>
        public DataView GetAudioMediaInfo
        {
            get
            {
                DVA = new DataView((DataTable)MDS.AudioMediaInfoDataTable);
                DVA.RowFilter = "Set = 1"; return DVA;
            }
        }

        public DataView GetVideoMediaInfo
        {
            get { DVV = new DataView((DataTable)MDS.VideoMediaInfoDataTable); DVV.RowFilter = "Set = 1"; return DVV; }
        }

        public DataView GetGeneralMediaInfo
        {
            get { DVG = new DataView((DataTable)MDS.GeneralMediaInfoDataTable); DVG.RowFilter = "Set = 1"; return DVG; }
        }



        public int WidthInt
        {
            get
            {
                // Returns 580 when no width is known. A non-numeric width text makes
                // Convert.ToInt32 throw.
                if (String.IsNullOrEmpty(_width))
                    return 580;
                return System.Convert.ToInt32(_width);
            }
        }
        public int HeightInt
        {
            get
            {
                // Returns 470 when no height is known. Otherwise it follows the same conversion as
                // WidthInt.
                if (String.IsNullOrEmpty(_height))
                    return 470;
                return System.Convert.ToInt32(_height);
            }
        }
        /// <summary>
        /// Builds a fresh WPF BitmapImage on every read. It uses the packaged placeholder when no
        /// thumbnail is set, and otherwise re-encodes the System.Drawing image as JPEG into memory.
        /// </summary>
        public BitmapImage Thumbnail
        {
            get
            {
                BitmapImage i = new BitmapImage();
                using (var memory = new MemoryStream())
                {

                    if (ThumbNailImage == null)
                    {
                        i.BeginInit();
                        i.UriSource = new Uri("pack://application:,,,/Resources/askmark.png");
                        // OnLoad makes EndInit read the whole image, so the bitmap stays usable
                        // after the using block disposes the stream.
                        i.CacheOption = BitmapCacheOption.OnLoad;
                        i.EndInit();
                    }
                    else
                    {
                        i.BeginInit();
                        ((System.Drawing.Image)new System.Drawing.Bitmap(ThumbNailImage)).Save(memory, System.Drawing.Imaging.ImageFormat.Jpeg);
                        // Rewinds the stream after Save, so decoding starts at the first JPEG
                        // byte.
                        memory.Position = 0;
                        i.StreamSource = memory;
                        i.CacheOption = BitmapCacheOption.OnLoad;
                        i.EndInit();

                    }
                }
                return i;
            }
        }

        /// <summary>
        /// Write-only. It does not notify, so UpdateVideoitem must be called for a bound Thumbnail
        /// to refresh.
        /// </summary>
        public System.Drawing.Bitmap bThumbnail
        {
            set
            {
                ThumbNailImage = value;
            }
        }

        System.Drawing.Image TripleImage1 = null;
        System.Drawing.Image TripleImage2 = null;
        System.Drawing.Image TripleImage3 = null;

        /// <summary>
        /// Same conversion as Thumbnail, but it saves TripleImage1 directly, without first copying
        /// it into a new Bitmap.
        /// </summary>
        public BitmapImage TripleThumb1
        {
            get
            {
                BitmapImage i = new BitmapImage();
                using (var memory = new MemoryStream())
                {
                    if (TripleImage1 == null)
                    {
                        i.BeginInit();
                        i.UriSource = new Uri("pack://application:,,,/Resources/askmark.png");
                        i.CacheOption = BitmapCacheOption.OnLoad;
                        i.EndInit();

                    }
                    else
                    {
                        i.BeginInit();
                        TripleImage1.Save(memory, System.Drawing.Imaging.ImageFormat.Jpeg);
                        memory.Position = 0;
                        i.StreamSource = memory;
                        i.CacheOption = BitmapCacheOption.OnLoad;
                        i.EndInit();

                    }
                }
                return i;
            }

        }
        /// <summary>
        /// Setting the source image raises the notification for TripleThumb1, so the bound image is
        /// rebuilt.
        /// </summary>
        public System.Drawing.Image bTripleThumb1
        {
            get { return TripleImage1; }
            set
            {
                TripleImage1 = value;
                OnPropertyChanged("TripleThumb1");
            }
        }
        /// <summary>
        /// Converts TripleImage2 the same way as TripleThumb1.
        /// </summary>
        public BitmapImage TripleThumb2
        {
            get
            {
                BitmapImage i = new BitmapImage();
                using (var memory = new MemoryStream())
                {
                    if (TripleImage2 == null)
                    {
                        i.BeginInit();
                        i.UriSource = new Uri("pack://application:,,,/Resources/askmark.png");
                        i.CacheOption = BitmapCacheOption.OnLoad;
                        i.EndInit();

                    }
                    else
                    {
                        i.BeginInit();
                        TripleImage2.Save(memory, System.Drawing.Imaging.ImageFormat.Jpeg);
                        memory.Position = 0;
                        i.StreamSource = memory;
                        i.CacheOption = BitmapCacheOption.OnLoad;
                        i.EndInit();

                    }
                }
                return i;
            }

        }
        public System.Drawing.Image bTripleThumb2
        {
            get { return TripleImage2; }
            set
            {
                TripleImage2 = value;
                OnPropertyChanged("TripleThumb2");
            }
        }
        /// <summary>
        /// Converts TripleImage3 the same way as TripleThumb1.
        /// </summary>
        public BitmapImage TripleThumb3
        {
            get
            {
                BitmapImage i = new BitmapImage();
                using (var memory = new MemoryStream())
                {
                    if (TripleImage3 == null)
                    {
                        i.BeginInit();
                        i.UriSource = new Uri("pack://application:,,,/Resources/askmark.png");
                        i.CacheOption = BitmapCacheOption.OnLoad;
                        i.EndInit();

                    }
                    else
                    {
                        i.BeginInit();
                        TripleImage3.Save(memory, System.Drawing.Imaging.ImageFormat.Jpeg);
                        memory.Position = 0;
                        i.StreamSource = memory;
                        i.CacheOption = BitmapCacheOption.OnLoad;
                        i.EndInit();

                    }
                }
                return i;
            }

        }
        public System.Drawing.Image bTripleThumb3
        {
            get { return TripleImage3; }
            set
            {
                TripleImage3 = value;
                OnPropertyChanged("TripleThumb3");
            }
        }
        /// <summary>
        /// Stored only through the write-only longTripleDuration setters, and read back through
        /// TripleDuration1 to 3. Neither side raises notifications.
        /// </summary>
        DateTime lTripleDuration1;
        DateTime lTripleDuration2;
        DateTime lTripleDuration3;
        public DateTime TripleDuration1
        {
            get
            {
                return lTripleDuration1;
            }
        }
        public DateTime TripleDuration2
        {
            get
            {
                return lTripleDuration2;
            }
        }
        public DateTime TripleDuration3
        {
            get
            {
                return lTripleDuration3;
            }
        }
        public DateTime longTripleDuration1
        {
            set
            {
                lTripleDuration1 = value;
            }
        }
        public DateTime longTripleDuration2
        {
            set
            {
                lTripleDuration2 = value;
            }
        }
        public DateTime longTripleDuration3
        {
            set
            {
                lTripleDuration3 = value;
            }

        }

        /// <summary>
        /// Cached filtered views, rebuilt at the end of MediaInfoReader and again on each
        /// Get…MediaInfo read.
        /// </summary>
        DataView DVG;
        DataView DVV;
        DataView DVA;

        /// <summary>
        /// Internal event raised by MD5Hasher. MD5Ready is attached only for the duration of one
        /// hashing run.
        /// </summary>
        private EventHandler MD5ReadyEvent;

        private string _Evidence = "";
        public string Evidence { get { return _Evidence; } set { _Evidence = value; } }

        /// <summary>
        /// In plugin mode the evidence name replaces the file path in lists.
        /// </summary>
        public string ListEvidence
        {
            get
            {
                if (_IsPlugin)
                    return _Evidence;
                else
                    return sFullName;
            }
        
        }

        private int _PluginExternID = -1;
        public int PluginExternID { get { return _PluginExternID; } set { _PluginExternID = value; } }

        /// <summary>
        /// Caller's callback from CalculateHash. MD5Ready forwards the finished-hash event to it.
        /// </summary>
        private EventHandler VideoitemMD5Ready;
        /// <summary>
        /// Call after bThumbnail changes, because that setter raises no notification itself.
        /// </summary>
        public void UpdateVideoitem()
        {
            OnPropertyChanged("Thumbnail");
        }

        /// <summary>
        /// Stores the callback, then hashes on a background thread so the UI is not blocked. The
        /// callback runs on that worker thread, not the UI thread.
        /// </summary>
        public void CalculateHash(EventHandler VideoItemIsMD5Ready)
        {
            VideoitemMD5Ready = VideoItemIsMD5Ready;
            try
            {
                // A background thread does not keep the process alive. The name carries the item
                // Id.
                new Thread(() => MD5Hasher()) { IsBackground = true, Name = "MD5Hasher" + Id.ToString() }.Start();
            }
            catch { BaseInfo += "Error Getting MD5Hash"; }
        }


        /// <summary>
        /// Fills the three MediaInfo tables and builds the BaseInfo summary text. ExifTool values
        /// take precedence for the General keys it lists, and libavsave supplies the duration when
        /// MediaInfo has none. It also sets the codec names, frame count, width, height and
        /// duration, then rebuilds the filtered views.
        /// </summary>
        private String MediaInfoReader(string stFileName)
        {
            StringReader sr = new StringReader(Resources.Standard);
            CultureInfo ci = Thread.CurrentThread.CurrentUICulture;
            // Only the first two letters of the UI language tag are checked, so "de-DE" and
            // "de-AT" both load the German row set.
            if (ci.IetfLanguageTag.Substring(0, 2) == "de")
                sr = new StringReader(Resources.Standard_de);

            // Loads the rows to fill. Each row's Key names the field asked from MediaInfo in the
            // loops below.
            MDS.ReadXml(sr);

            MediaInfo MI;
            MI = new MediaInfo();

            MI.Option("Internet", "No");
            MI.Option("Language", "No");
            MI.Open(stFileName);
            MI.Open_Buffer_Finalize();

            libavewfsave.libavsave libavsave = new libavewfsave.libavsave();
            try
            {
                // Called only for its own effects. An exception is swallowed so the MediaInfo and
                // ExifTool steps still run.
                libavsave.GetMetaData(stFileName, Id, Position);
            }
            catch
            {
            }

            // get meta data from external tool
            // using EXIFTOOL
            ExiftoolReader.ExifToolReader er = new ExiftoolReader.ExifToolReader();
            ExiftoolReader.ExifFileJson exifDataTree = new ExiftoolReader.ExifFileJson();
            try
            {
                // On failure the freshly constructed ExifFileJson stays in place. The loop below
                // uses an ExifTool field only when it is non-null and longer than three
                // characters, and otherwise asks MediaInfo.
                exifDataTree = er.GetExifImageExifTool(stFileName);
            }
            catch
            {
            }

            // default metadata line
            foreach (MediaInfoDataSet.GeneralMediaInfoDataTableRow c in MDS.GeneralMediaInfoDataTable)
            {

                // exiftool meta data
                // Author
                if ((c.Key == "Author") && (exifDataTree.Author != null) && (exifDataTree.Author.Length > 3))
                    c.Value = exifDataTree.Author;
                else
                // Copyright
                    if ((c.Key == "Copyright") && (exifDataTree.Copyright != null) && (exifDataTree.Copyright.Length > 3))
                        c.Value = exifDataTree.Copyright;
                else
                // Description
                    if ((c.Key == "Description") && (exifDataTree.Description != null) && (exifDataTree.Description.Length > 3))
                        c.Value = exifDataTree.Description;
                else
                // Encoder
                    if ((c.Key == "Encoder") && (exifDataTree.Encoder != null) && (exifDataTree.Encoder.Length > 3))
                        c.Value = exifDataTree.Encoder;
                else
                // GPSAltitude
                    if ((c.Key == "GPSAltitude") && (exifDataTree.GPSAltitude != null) && (exifDataTree.GPSAltitude.Length > 3))
                        c.Value = exifDataTree.GPSAltitude;
                else
                // GPSLatitude
                    if ((c.Key == "GPSLatitude") && (exifDataTree.GPSLatitude != null) && (exifDataTree.GPSLatitude.Length > 3))
                        c.Value = exifDataTree.GPSLatitude;
                else
                // GPSLongitude
                    if ((c.Key == "GPSLongitude") && (exifDataTree.GPSLongitude != null) && (exifDataTree.GPSLongitude.Length > 3))
                        c.Value = exifDataTree.GPSLongitude;
                else
                // GPSPosition
                    if ((c.Key == "GPSPosition") && (exifDataTree.GPSPosition != null) && (exifDataTree.GPSPosition.Length > 3))
                        c.Value = exifDataTree.GPSPosition;
                else
                // HandlerVendorID
                    if ((c.Key == "HandlerVendorID") && (exifDataTree.HandlerVendorID != null) && (exifDataTree.HandlerVendorID.Length > 3))
                        c.Value = exifDataTree.HandlerVendorID;
                else
                // Make
                    if ((c.Key == "Make") && (exifDataTree.Make != null) && (exifDataTree.Make.Length > 3))
                        c.Value = exifDataTree.Make;
                else
                // Model
                    if ((c.Key == "Model") && (exifDataTree.Model != null) && (exifDataTree.Model.Length > 3))
                        c.Value = exifDataTree.Model;
                else
                // MuxingApp
                    if ((c.Key == "MuxingApp") && (exifDataTree.MuxingApp != null) && (exifDataTree.MuxingApp.Length > 3))
                        c.Value = exifDataTree.MuxingApp;
                else
                // SoftwareVersion
                    if ((c.Key == "SoftwareVersion") && (exifDataTree.SoftwareVersion != null) && (exifDataTree.SoftwareVersion.Length > 3))
                        c.Value = exifDataTree.SoftwareVersion;
                else
                // TextJunk
                    if ((c.Key == "TextJunk") && (exifDataTree.TextJunk != null) && (exifDataTree.TextJunk.Length > 3))
                        c.Value = exifDataTree.TextJunk;
                else
                // Title
                    if ((c.Key == "Title") && (exifDataTree.Title != null) && (exifDataTree.Title.Length > 3))
                        c.Value = exifDataTree.Title;
                else
                // WritingApp
                    if ((c.Key == "WritingApp") && (exifDataTree.WritingApp != null) && (exifDataTree.WritingApp.Length > 3))
                        c.Value = exifDataTree.WritingApp;
                else
                // XMPToolkit
                    if ((c.Key == "XMPToolkit") && (exifDataTree.XMPToolkit != null) && (exifDataTree.XMPToolkit.Length > 3))
                        c.Value = exifDataTree.XMPToolkit;
                else
                {
                    // Reached for every key without a usable ExifTool value, including listed keys
                    // whose ExifTool text is null or at most three characters. Rows filled from
                    // ExifTool keep their Set flag as loaded.
                    c.Value = MI.Get(StreamKind.General, 0, c.Key);
                    // An empty MediaInfo answer turns Set off, so the row drops out of the views
                    // filtered on Set.
                    if (c.Value == "")
                        c.Set = false;
                    else
                    {
                        // The container name goes both into the summary text and into
                        // CodecContainer.
                        if (c.Key == "Codec/String")
                        {
                            BaseInfo += string.Format("Media Base Format (Container Format): {0}\r\n", c.Value);
                            sCodecContainer = c.Value;
                        }
                        // The General Duration value is used as milliseconds elsewhere, for
                        // example by AddMilliseconds.
                        if (c.Key == "Duration")
                        {
                            String sD = c.Value;
                            // MediaInfo reports durations with a dot, so under German culture the
                            // dot is swapped for a comma before parsing. Other cultures parse
                            // it with the invariant culture.
                            if (ci.IetfLanguageTag.Substring(0, 2) == "de")
                            {
                                // For example, "12345.678" becomes "12345,678" and parses as
                                // 12345.678.
                                lDuration = double.Parse(sD.Replace(".", ","));
                            }
                            else
                            {
                                lDuration = double.Parse(sD, CultureInfo.InvariantCulture);
                            }
                        }
                    }
                }
            }

            // Index 0 is passed for every field, so only the first video stream is described.
            foreach (MediaInfoDataSet.VideoMediaInfoDataTableRow c in MDS.VideoMediaInfoDataTable)
            {

                c.Value = MI.Get(StreamKind.Video, 0, c.Key);
                if (c.Value == "")
                    c.Set = false;
                else
                {
                    if (c.Key == "Format_Commercial")
                    {
                        BaseInfo += string.Format("Video Codec: {0}\r\n", c.Value);
                        sCodecVideo = c.Value;
                    }
                    if (c.Key == "FrameCount")
                    {
                        // A non-integer frame count throws here. The exception reaches the
                        // constructor's catch, so the remaining rows and the view setup are
                        // skipped.
                        iFramesCount = int.Parse(c.Value);
                    }
                    if (c.Key == "Width")
                    {
                        // Width and height are kept as text. WidthInt and HeightInt convert them
                        // on demand.
                        _width = c.Value;
                    }
                    if (c.Key == "Height")
                    {
                        _height = c.Value;
                    }
                }

            }

            // Only the first audio stream is read. Only its commercial format name feeds the
            // summary.
            foreach (MediaInfoDataSet.AudioMediaInfoDataTableRow c in MDS.AudioMediaInfoDataTable)
            {

                c.Value = MI.Get(StreamKind.Audio, 0, c.Key);
                if (c.Value == "")
                    c.Set = false;
                else if (c.Key == "Format_Commercial")
                {
                    BaseInfo += string.Format("Audio Codec: {0}\r\n", c.Value);
                    sCodecAudio = c.Value;

                }

            }

            DateTime lD;
            DateTime dt = new DateTime();
            lD = dt.AddMilliseconds(0);
            // Fallback when MediaInfo gave no positive duration. The libavsave result is
            // multiplied by 1000, so it is taken as seconds: 90 becomes 90000 ms. Errors and
            // negative results give 0.
            if (lDuration <= 0)
            {
                try
                {
                    lDuration = libavsave.GetDuration(stFileName) * 1000L;
                    if (lDuration < 0)
                        lDuration = 0;
                }
                catch { lDuration = 0; }
            }
            DateTime lDui = new DateTime();
            lD = lDui.AddMilliseconds(lDuration);
            // ToLongTimeString follows the current culture and shows only the time of day.
            BaseInfo += string.Format("Duration: {0}", lD.ToLongTimeString());

            // Views are rebuilt after the loops so that the Set flags for this file are already
            // final.
            DVG = new DataView((DataTable)MDS.GeneralMediaInfoDataTable);
            DVG.RowFilter = "Set = 1";
            DVV = new DataView((DataTable)MDS.VideoMediaInfoDataTable);
            DVV.RowFilter = "Set = 1";
            DVA = new DataView((DataTable)MDS.AudioMediaInfoDataTable);
            DVA.RowFilter = "Set = 1";

            MI.Close();

            return BaseInfo;
        }

        /// <summary>
        /// Runs on the thread started by CalculateHash. It reads the whole file, stores the hash
        /// text directly in the field, and then raises MD5ReadyEvent. If opening or reading fails,
        /// no event fires and the hash text stays at its initial value.
        /// </summary>
        private void MD5Hasher()
        {
            try
            {
                // The handler is attached just before hashing and removed afterwards, so each
                // completed run fires MD5Ready once.
                MD5ReadyEvent += MD5Ready;
                try
                {
                    FileStream fileStream = File.OpenRead(sFullName);
                    MD5 md5 = new MD5CryptoServiceProvider();
                    byte[] _md5 = md5.ComputeHash(fileStream);
                    fileStream.Close();
                    // The hex text is lowercase without separators. For example, bytes 0xAB, 0x0C
                    // give "AB-0C" from BitConverter, then "ab0c".
                    _MD5Hash = BitConverter.ToString(_md5).Replace("-", "").ToLower();

                    // MD5Ready and the caller's callback both run on this worker thread.
                    if (MD5ReadyEvent != null) MD5ReadyEvent(this, new EventArgs());
                }
                catch { }
                MD5ReadyEvent -= MD5Ready;

            }
            catch { }
        }

        /// <summary>
        /// Asks libavsave to scan the file. A non-empty result marks the item and stores the text,
        /// and both setters notify the UI. Any exception leaves the flag false.
        /// </summary>
        void TrueAntiSteganoCheck()
        {
            try
            {
                Thread.Sleep(10);
                libavewfsave.libavsave libavsave = new libavewfsave.libavsave(true);
                string tastegano = libavsave.CheckAntiSteganoCrypt(sFullName,Id,Position);
                if (!String.IsNullOrEmpty(tastegano))
                {
                    isTrueAntiStegano = true;
                    TrueAntiStegano = tastegano;
                }
            }
            catch { }
        }
        /// <summary>
        /// Announces the new hash, then forwards the same sender and arguments to the callback
        /// given to CalculateHash, if any.
        /// </summary>
        void MD5Ready(object sender, EventArgs e)
        {
            OnPropertyChanged("MD5Hash");


            if (VideoitemMD5Ready != null) VideoitemMD5Ready(sender, e);
        }
    }
}
