/*
 * Supplies a designer-only main window view model and row classes whose properties return constant
 * text, numbers, dates and images, so data-bound lists, grids and labels have content in design
 * mode. MainWindowViewModel hands out freshly built collections of DesignTimeVideoItem,
 * DesignTimePlugin, DesignTimeMetadata, DesignTimeFrameItem and DesignTimeSceneItem objects. Each
 * of those objects answers its bindings from fields set at construction or from literals in its
 * getters. Every image property follows one sequence: encode the embedded strippicdesign resource
 * as JPEG into a memory stream, rewind it, and decode it into a BitmapImage cached on load.
 * Instances share no fields, and every setter on MainWindowViewModel discards what is assigned.
 */
using System.Windows.Media.Imaging;
using System.IO;
using System.Drawing.Imaging;
using Forensic_Video_Report.ViewModel;
using Forensic_Video_Report.ViewModel.DesignTime;
using Forensic_Video_Report.Model;
using libavewfPlay;
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Data;
using System.Windows;

namespace Forensic_Video_Report
{
    namespace ViewModel.DesignTime
    {
        /// <summary>
        /// Class to provide hardcoded strings / demo items to display in design mode
        /// </summary>
        public class MainWindowViewModel : WorkspaceViewModel
        {
            // used for main datagrid data
            private System.Collections.ObjectModel.Collection<VideoItem> _VideoItemCollection = new Collection<VideoItem>();

            /// <summary>
            /// Constructor
            /// </summary>
            public MainWindowViewModel()
            {
            }

            #region design time itemsource list

            public override string DisplayName
            {
                get
                {
                    string _displayName = "MainWindowDisplayNameDesignTime";
                    // Assembly.GetEntryAssembly returns null when no managed entry point started
                    // the process, as can happen inside a designer host. In that case the fallback
                    // text set above is kept.
                    if (Assembly.GetEntryAssembly() != null && Assembly.GetEntryAssembly().GetName() != null)
                    {
                        _displayName = Assembly.GetEntryAssembly().GetName().Name + " - " + Assembly.GetEntryAssembly().GetName().Version; // get assembly name and version and use it as window title
                    }

                    return _displayName;
                }
            }

            /// <summary>
            /// Gives bindings a constant version label regardless of which assembly is running.
            /// </summary>
            public string TitleVersion
            {
                get
                {
                    string.Format("{0}.{1}", Assembly.GetEntryAssembly().GetName().Version.Major,
                        Assembly.GetEntryAssembly().GetName().Version.Minor);
                    return "5.x";
                }
            }

            /// <summary>
            /// Gives bindings a constant window title, independent of the entry assembly's name.
            /// </summary>
            public string WindowTitle
            {
                get
                {
                    string.Format("{0}", Assembly.GetEntryAssembly().GetName().Name);
                    return "Forensic Video Report";
                }
            }

            /// <summary>
            /// Returns a single ballot-box character to whatever element binds to it.
            /// </summary>
            public string MainWindoMaximizeBox
            {
                get { return "☐"; }
            }

            /// <summary>
            /// List with dummy datas. used to bind in design mode. we use it for design for sample data in the datagrid, to allow a WYSIWYG editor.
            /// </summary>
            public Collection<RecentFileItem> RecentFiles
            {
                // Builds a new list of ten entries, all with the same path, each time the getter
                // runs, so a bound list shows ten identical rows.
                get
                {
                    return new Collection<RecentFileItem>
                    {
                      new RecentFileItem("C:\\Windows\\notepad.exe"),
                       new RecentFileItem("C:\\Windows\\notepad.exe"),
                        new RecentFileItem("C:\\Windows\\notepad.exe"),
                         new RecentFileItem("C:\\Windows\\notepad.exe"),
                          new RecentFileItem("C:\\Windows\\notepad.exe"),
                           new RecentFileItem("C:\\Windows\\notepad.exe"),
                            new RecentFileItem("C:\\Windows\\notepad.exe"),
                             new RecentFileItem("C:\\Windows\\notepad.exe"),
                              new RecentFileItem("C:\\Windows\\notepad.exe"),
                               new RecentFileItem("C:\\Windows\\notepad.exe")
                    };
                }
            }

            /// <summary>
            /// The empty setter accepts and throws away assignments from bindings. The getter
            /// returns a new three-item collection on every read, so changes made to a returned
            /// collection never survive the next read.
            /// </summary>
            public Collection<DesignTimeVideoItem> VideoItemCollection
            {
                set { }
                get
                {
                    Collection<DesignTimeVideoItem> testItems = new Collection<DesignTimeVideoItem>();

                    testItems.Add(new DesignTimeVideoItem());
                    testItems.Add(new DesignTimeVideoItem());
                    testItems.Add(new DesignTimeVideoItem());

                    return testItems;
                }
            }

            /// <summary>
            /// Same pattern as VideoItemCollection, with four plugin entries built fresh on each
            /// read.
            /// </summary>
            public Collection<DesignTimePlugin> PluginItems
            {
                set { }
                get
                {
                    Collection<DesignTimePlugin> testItems = new Collection<DesignTimePlugin>();

                    testItems.Add(new DesignTimePlugin());
                    testItems.Add(new DesignTimePlugin());
                    testItems.Add(new DesignTimePlugin());
                    testItems.Add(new DesignTimePlugin());

                    return testItems;
                }
            }

            /// <summary>
            /// Four metadata rows. Like the video and audio variants below, every read makes a new
            /// collection and writes are ignored.
            /// </summary>
            public Collection<DesignTimeMetadata> GetGeneralMediaInfo
            {
                set { }
                get
                {
                    Collection<DesignTimeMetadata> testItems = new Collection<DesignTimeMetadata>();

                    testItems.Add(new DesignTimeMetadata());
                    testItems.Add(new DesignTimeMetadata());
                    testItems.Add(new DesignTimeMetadata());
                    testItems.Add(new DesignTimeMetadata());

                    return testItems;
                }
            }

            /// <summary>
            /// Identical content to GetGeneralMediaInfo: four fresh rows per read.
            /// </summary>
            public Collection<DesignTimeMetadata> GetVideoMediaInfo
            {
                set { }
                get
                {
                    Collection<DesignTimeMetadata> testItems = new Collection<DesignTimeMetadata>();

                    testItems.Add(new DesignTimeMetadata());
                    testItems.Add(new DesignTimeMetadata());
                    testItems.Add(new DesignTimeMetadata());
                    testItems.Add(new DesignTimeMetadata());

                    return testItems;
                }
            }

            /// <summary>
            /// Identical content to the general and video lists: four fresh rows per read.
            /// </summary>
            public Collection<DesignTimeMetadata> GetAudioMediaInfo
            {
                set { }
                get
                {
                    Collection<DesignTimeMetadata> testItems = new Collection<DesignTimeMetadata>();

                    testItems.Add(new DesignTimeMetadata());
                    testItems.Add(new DesignTimeMetadata());
                    testItems.Add(new DesignTimeMetadata());
                    testItems.Add(new DesignTimeMetadata());

                    return testItems;
                }
            }

            /// <summary>
            /// Always zero, which points at the first of the three rows VideoItemCollection
            /// returns. There is no setter, so a selection made in the designer has nowhere to be
            /// stored.
            /// </summary>
            public int SelectedVideoIndex
            {
                get
                {

                    int iLIndex = 0;

                    return iLIndex;
                }
            }

            /// <summary>
            /// Always zero, meaning the first of the eleven rows SceneTable returns.
            /// </summary>
            public int SelectedSceneIndex
            {
                get
                {

                    int iLIndex = 0;

                    return iLIndex;
                }
            }

            /// <summary>
            /// Each read yields a new default DesignTimeVideoItem, so two reads never return the
            /// same instance, and assignments are dropped.
            /// </summary>
            public DesignTimeVideoItem SelectedVideoItemTable { set { } get { return new DesignTimeVideoItem(); } }

            /// <summary>
            /// Eleven frame rows, rebuilt on every read. Each row decodes its own image whenever
            /// its frame property is read.
            /// </summary>
            public Collection<DesignTimeFrameItem> FrameTable
            {
                get
                {
                    Collection<DesignTimeFrameItem> testItems = new Collection<DesignTimeFrameItem>();

                    testItems.Add(new DesignTimeFrameItem());
                    testItems.Add(new DesignTimeFrameItem());
                    testItems.Add(new DesignTimeFrameItem());
                    testItems.Add(new DesignTimeFrameItem());
                    testItems.Add(new DesignTimeFrameItem());
                    testItems.Add(new DesignTimeFrameItem());
                    testItems.Add(new DesignTimeFrameItem());
                    testItems.Add(new DesignTimeFrameItem());
                    testItems.Add(new DesignTimeFrameItem());
                    testItems.Add(new DesignTimeFrameItem());
                    testItems.Add(new DesignTimeFrameItem());

                    return testItems;
                }
            }

            /// <summary>
            /// Eleven scene rows, rebuilt on every read, mirroring FrameTable.
            /// </summary>
            public Collection<DesignTimeSceneItem> SceneTable
            {
                get
                {
                    Collection<DesignTimeSceneItem> testItems = new Collection<DesignTimeSceneItem>();

                    testItems.Add(new DesignTimeSceneItem());
                    testItems.Add(new DesignTimeSceneItem());
                    testItems.Add(new DesignTimeSceneItem());
                    testItems.Add(new DesignTimeSceneItem());
                    testItems.Add(new DesignTimeSceneItem());
                    testItems.Add(new DesignTimeSceneItem());
                    testItems.Add(new DesignTimeSceneItem());
                    testItems.Add(new DesignTimeSceneItem());
                    testItems.Add(new DesignTimeSceneItem());
                    testItems.Add(new DesignTimeSceneItem());
                    testItems.Add(new DesignTimeSceneItem());

                    return testItems;
                }
            }

            /// <summary>
            /// Fixed to Collapsed, so any element bound to it takes no layout space in design view.
            /// </summary>
            public Visibility NabletVisibility { get { return Visibility.Collapsed; } }

            #endregion design time itemsource list

        }

    /// <summary>
    /// One image plus a timestamp of zero in hours:minutes:seconds.milliseconds form. The class has
    /// no fields, so every instance reports the same values.
    /// </summary>
    public class DesignTimeFrameItem
    {

        public DesignTimeFrameItem()
        {

        }

        /// <summary>
        /// Decodes a new BitmapImage on every read instead of keeping one. Each bound cell
        /// therefore gets its own object, at the cost of one encode and one decode per access.
        /// </summary>
        public BitmapImage frame
        {
            get
            {
                BitmapImage frame = new BitmapImage();

                // create memory stream to temporarily save cached picture
                using (MemoryStream memory = new MemoryStream())
                {
                    // Re-encodes the embedded bitmap resource as JPEG into the stream, so the
                    // image displayed is a JPEG copy of the resource.
                    Properties.Resources.strippicdesign.Save(memory, ImageFormat.Jpeg);
                    // Saving leaves the position at the end of the written bytes. Without
                    // rewinding, the decoder would start at the end of the stream and find nothing
                    // to read.
                    memory.Position = 0;

                    frame.BeginInit();
                    frame.StreamSource = memory;
                    // OnLoad makes EndInit read and decode the whole stream at once, which lets
                    // the using block dispose the stream right afterwards. With deferred loading,
                    // the image could later try to read from a closed stream.
                    frame.CacheOption = BitmapCacheOption.OnLoad;
                    frame.EndInit();
                }

                // Returned after the stream is disposed; the decoded pixels already live in the
                // BitmapImage.
                return frame;
            }
        }

        public string timestamp
        {
            get
            {
                return "00:00:00.000";
            }
        }
    }

    /// <summary>
    /// Same image as the frame row, plus a fixed name and a frame count given as text.
    /// </summary>
    public class DesignTimeSceneItem
    {

        public DesignTimeSceneItem()
        {

        }

        public BitmapImage sceneframe
        {
            get
            {
                // Like the frame row, a new image is encoded and decoded on each read.
                BitmapImage frame = new BitmapImage();

                // create memory stream to temporarily save cached picture
                using (MemoryStream memory = new MemoryStream())
                {
                    // JPEG encoding of the shared embedded resource, written into the temporary
                    // stream.
                    Properties.Resources.strippicdesign.Save(memory, ImageFormat.Jpeg);
                    // Rewind so decoding starts at the first written byte.
                    memory.Position = 0;

                    frame.BeginInit();
                    frame.StreamSource = memory;
                    // Decode fully during EndInit, so disposing the stream at the end of the using
                    // block is harmless.
                    frame.CacheOption = BitmapCacheOption.OnLoad;
                    frame.EndInit();
                }

                return frame;
            }
        }

        public string Name
        {
            get
            {
                string sTimestamp = "SceneName";

                return sTimestamp;
            }
        }

        /// <summary>
        /// Returned as text rather than a number, so bindings display it unchanged.
        /// </summary>
        public string framestotal
        {
            get
            {
                return "23";
            }
        }
    }

    /// <summary>
    /// Exposes file, codec, duration, hash, progress and visibility properties, all read from the
    /// fields initialized below. Most of these properties are read-only. The three flags, Id,
    /// FilePath and the progress values have working get/set pairs, while Position's setter stores
    /// nothing.
    /// </summary>
    public class DesignTimeVideoItem
    {
        private string sFileName = "This is a sample videoitem with many text in filename to prove support of long term filenames.mp4";
        private string sFullName = "C:\\Videos\\This is a sample videoitem.mpeg";
        private int _Position = 10;
        private bool _existing = true;
        private bool _gotframes = true;
        private bool _gotreport = true;
        /// <summary>
        /// Left at the enum default, which for Visibility is Visible, so FrameProgressVisibility
        /// starts as Visible.
        /// </summary>
        private Visibility _framesinprogress;
        private int _framesinprogressvalue = 25;
        /// <summary>
        /// Also the Visibility default, Visible, until ReportProgressVisibility is assigned.
        /// </summary>
        private Visibility _reportinprogress;
        private int _reportinprogressvalue = 40;
        /// <summary>
        /// Each of the three dates is captured once when the item is constructed. Every item
        /// therefore carries its own construction moment, and the values do not change afterwards.
        /// </summary>
        private DateTime _ModifyDate = DateTime.Now;
        private DateTime _AccessDate = DateTime.Now;
        private DateTime _CreationDate = DateTime.Now;
        private string _FileSize = "20 MByte";
        private string _MD5Hash = "abcdef7463847563652348943";
        private string _width = "720 px";
        private string _height = "776 px";
        private string _FileAttribs = "HIDDEN";
        private string _NTFSSID = "1000-123456789-12345-134-1001";

        /// <summary>
        /// Assigned only when the matching Get...MediaInfo property is read; each read replaces the
        /// field with a new empty view.
        /// </summary>
        private DataView DVG;
        private DataView DVV;
        private DataView DVA;
        /// <summary>
        /// information about base file and media type
        /// </summary>
        private string BaseInfo = "MPEG STREAM, M2V, MP3";

        private string sCodecContainer = "MPEG";
        private string sCodecVideo = "MPEG II";
        private string sCodecAudio = "MP3";
        /// <summary>
        /// Treated as milliseconds by DurationDateTime and by the fallback in Duration, so 12 here
        /// means 12 ms.
        /// </summary>
        private long lDuration = 12;
        private int iFramesCount = 20;
        /// <summary>
        /// Because this is set, Duration returns this text as-is.
        /// </summary>
        private string sDuration = "00:01:20.120";

        /// <summary>
        /// Captured at construction, like the file date fields above.
        /// </summary>
        private DateTime lTripleDuration1 = DateTime.Now;
        private DateTime lTripleDuration2 = DateTime.Now;
        private DateTime lTripleDuration3 = DateTime.Now;

        public DesignTimeVideoItem()
        {

        }

        public bool IsExisting
        {
            get
            {
                return _existing;
            }
            set
            {
                _existing = value;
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
            }
        }

        public bool IsHasReport
        {
            get
            {
                return _gotreport;
            }
            set
            {
                _gotreport = value;
            }
        }

        public string BaseVideoInfo
        {
            get
            {
                return BaseInfo;
            }
        }

        public string FileName
        {
            get
            {
                return sFileName;
            }
        }

        public string FullName
        {
            get
            {
                return sFullName;
            }
        }

        public string FileSize
        {
            get
            {
                return _FileSize;
            }
        }

        /// <summary>
        /// Builds its text from the same width and height strings that Width and Height return.
        /// </summary>
        public string Resolution
        {
            get
            {
                return String.Format("{0} px * {1} px", _width, _height);

            }
        }

        public string Width
        {
            get
            {
                return _width;

            }
        }

        public string Height
        {
            get
            {
                return _height;

            }
        }

        public string ModifyDate
        {
            get
            {
                // DateTime.ToString with no format uses the current culture's date and time
                // patterns, so the text differs between machines set to different cultures.
                return _ModifyDate.ToString();
            }
        }

        public string AccessDate
        {
            get
            {
                return _AccessDate.ToString();
            }
        }

        public string CreationDate
        {
            get
            {
                return _CreationDate.ToString();
            }
        }

        public string MD5Hash
        {
            get
            {
                return _MD5Hash;
            }
        }

        public string FileAttribs
        {
            get
            {
                return _FileAttribs;
            }
        }

        public string NTFSSID
        {
            get
            {
                return _NTFSSID;
            }
        }

        /// <summary>
        /// Auto-property that defaults to zero; nothing in this class assigns it.
        /// </summary>
        public int Id
        {
            get;
            set;
        }

        /// <summary>
        /// The setter body is empty, so assignments are dropped and reads always return the initial
        /// 10.
        /// </summary>
        public int Position
        {
            set
            {

            }
            get
            {
                return _Position;
            }
        }

        /// <summary>
        /// Auto-property that starts null. FullName is a separate fixed value and is not derived
        /// from it.
        /// </summary>
        public string FilePath { get; set; }

        public string CodecContainer
        {
            get
            {
                return sCodecContainer;
            }
        }

        public string CodecVideo
        {
            get
            {
                return sCodecVideo;
            }
        }

        public string CodecAudio
        {
            get
            {
                return sCodecAudio;
            }
        }

        /// <summary>
        /// Adds lDuration milliseconds to DateTime's default value, midnight of 1 January in year
        /// 1. With 12, the result's time part is 00:00:00.012.
        /// </summary>
        public DateTime DurationDateTime
        {
            get
            {
                DateTime lLocalTime = new DateTime();

                lLocalTime = new DateTime().AddMilliseconds(lDuration);

                return lLocalTime;
            }
        }

        public long DurationLong
        {
            get
            {
                return lDuration;
            }

        }

        /// <summary>
        /// Returns the stored text when it is not null. Otherwise it formats the millisecond count
        /// as a time of day, which drops the milliseconds and wraps once the count reaches 24
        /// hours. For example, 12 ms would print as midnight in the current culture's long time
        /// pattern.
        /// </summary>
        public string Duration
        {
            get
            {
                if (sDuration != null) return sDuration;

                DateTime lLocalTime = new DateTime();

                lLocalTime = new DateTime().AddMilliseconds(lDuration);

                return lLocalTime.ToLongTimeString();
            }
        }

        /// <summary>
        /// Zero-pads the count to eight digits, so 20 becomes "00000020". Larger counts print with
        /// more digits instead of being cut.
        /// </summary>
        public string FramesCount
        {
            get
            {
                return String.Format("{0:00000000}", iFramesCount);
            }
        }

        /// <summary>
        /// Raw count for numeric bindings, alongside the padded text form above.
        /// </summary>
        public int FramesCountInt
        {
            get
            {
                return iFramesCount;
            }
        }

        /// <summary>
        /// Returns a fresh DataView with no table behind it on each read, so a bound grid receives
        /// an empty view. The view previously held in DVA is replaced.
        /// </summary>
        public DataView GetAudioMediaInfo
        {
            get
            {
                DVA = new DataView();

                return DVA;
            }
        }

        /// <summary>
        /// Same as the audio variant, but stored in DVV.
        /// </summary>
        public DataView GetVideoMediaInfo
        {
            get
            {
                DVV = new DataView();

                return DVV;
            }
        }

        /// <summary>
        /// Same as the audio variant, but stored in DVG.
        /// </summary>
        public DataView GetGeneralMediaInfo
        {
            get
            {
                DVG = new DataView();

                return DVG;
            }
        }

        /// <summary>
        /// Built on every read through the same encode, rewind and cache-on-load sequence as the
        /// frame rows.
        /// </summary>
        public BitmapImage Thumbnail
        {
            get
            {
                BitmapImage frame = new BitmapImage();

                // create memory stream to temporarily save cached picture
                using (MemoryStream memory = new MemoryStream())
                {

                    // The resource is saved as JPEG, so the thumbnail is a re-encoded copy.
                    Properties.Resources.strippicdesign.Save(memory, ImageFormat.Jpeg);
                    // Rewind before decoding, since saving leaves the position at the end.
                    memory.Position = 0;

                    frame.BeginInit();
                    frame.StreamSource = memory;
                    // Forces a full decode in EndInit so the stream can be disposed immediately.
                    frame.CacheOption = BitmapCacheOption.OnLoad;
                    frame.EndInit();
                }

                return frame;
            }
        }

        /// <summary>
        /// Triple1, Triple2 and Triple3 decode the same resource as Thumbnail, so all three show
        /// identical images.
        /// </summary>
        public BitmapImage Triple1
        {
            get
            {
                BitmapImage frame = new BitmapImage();

                // create memory stream to temporarily save cached picture
                using (MemoryStream memory = new MemoryStream())
                {

                    Properties.Resources.strippicdesign.Save(memory, ImageFormat.Jpeg);
                    memory.Position = 0;

                    frame.BeginInit();
                    frame.StreamSource = memory;
                    frame.CacheOption = BitmapCacheOption.OnLoad;
                    frame.EndInit();
                }

                return frame;
            }
        }

        public BitmapImage Triple2
        {
            get
            {
                BitmapImage frame = new BitmapImage();

                // create memory stream to temporarily save cached picture
                using (MemoryStream memory = new MemoryStream())
                {

                    Properties.Resources.strippicdesign.Save(memory, ImageFormat.Jpeg);
                    memory.Position = 0;

                    frame.BeginInit();
                    frame.StreamSource = memory;
                    frame.CacheOption = BitmapCacheOption.OnLoad;
                    frame.EndInit();
                }

                return frame;
            }
        }

        public BitmapImage Triple3
        {
            get
            {
                BitmapImage frame = new BitmapImage();

                // create memory stream to temporarily save cached picture
                using (MemoryStream memory = new MemoryStream())
                {

                    Properties.Resources.strippicdesign.Save(memory, ImageFormat.Jpeg);
                    memory.Position = 0;

                    frame.BeginInit();
                    frame.StreamSource = memory;
                    frame.CacheOption = BitmapCacheOption.OnLoad;
                    frame.EndInit();
                }

                return frame;
            }
        }

        /// <summary>
        /// Returns the moment captured when this item was created, not a span of time.
        /// </summary>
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

        /// <summary>
        /// Maps the stored frames flag to Visible or Collapsed. Hidden is never returned, so a
        /// false flag also frees the element's layout space.
        /// </summary>
        public Visibility HasFramesVisibility
        {
            get
            {
                if (_gotframes)
                {
                    return Visibility.Visible;
                }
                else return Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Stores whatever Visibility is assigned. Nothing here links it to IsHasFrames or
        /// HasFramesVisibility.
        /// </summary>
        public Visibility FrameProgressVisibility
        {
            get
            {
                return _framesinprogress;
            }
            set
            {
                _framesinprogress = value;
            }
        }

        /// <summary>
        /// Starts at 25 and keeps any assigned integer without a range check.
        /// </summary>
        public int FrameProgressValue
        {
            get
            {
                return _framesinprogressvalue;
            }
            set
            {
                _framesinprogressvalue = value;
            }
        }

        /// <summary>
        /// Same mapping as HasFramesVisibility, driven by the report flag.
        /// </summary>
        public Visibility HasReportVisibility
        {
            get
            {
                if (_gotreport)
                {
                    return Visibility.Visible;
                }
                else return Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Independent of IsHasReport; it holds only what was last assigned.
        /// </summary>
        public Visibility ReportProgressVisibility
        {
            get
            {
                return _reportinprogress;
            }
            set
            {
                _reportinprogress = value;
            }
        }

        /// <summary>
        /// Starts at 40 and keeps any assigned integer without a range check.
        /// </summary>
        public int ReportProgressValue
        {
            get
            {
                return _reportinprogressvalue;
            }
            set
            {
                _reportinprogressvalue = value;
            }
        }
    }

    public class DesignTimePlugin
    {
        private string _Name = null;
        private string _Description = null;
        private string _Copyright = null;
        private string _Thumb = null;
        private string _Excuter = null;
        private bool _SingleMode = false;
        private VideoItem _SelectedVideoItem;
        private System.Windows.Media.Imaging.BitmapImage _WindowThumb;

        public DesignTimePlugin()
        {

        }

        public string Name
        {
            get
            {
                return "Plugin Name for Design Support";
            }
        }

        public string Description
        {
            get
            {
                return "Lorem ipsum dolor sit amet, consetetur sadipscing elitr, sed diam nonumy eirmod tempor invidunt ut labore et dolore magna aliquyam erat, sed diam voluptua. At vero eos et accusam et justo duo dolores et ea rebum. Stet clita kasd gubergren, no sea takimata sanctus est Lorem ipsum dolor sit amet.";
            }
        }

        public string Copyright
        {
            get
            {
                return "(c)2008-2015 Example Software Vendor";
            }
        }

        /// <summary>
        /// Reads _Thumb, which is initialized to null and not reassigned in this class.
        /// </summary>
        public string Thumb
        {
            get
            {
                return _Thumb;
            }
        }

        public string Excuter
        {
            get
            {
                return "tester.exe";
            }
        }

        /// <summary>
        /// Always true for these rows.
        /// </summary>
        public bool SingleMode
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Plain stored reference of the application's VideoItem type; it starts null.
        /// </summary>
        public VideoItem SelectedVideoItem
        {
            get
            {
                return _SelectedVideoItem;
            }
            set
            {
                _SelectedVideoItem = value;
            }
        }

        /// <summary>
        /// Decodes a new image on each read with the same sequence as the other image properties in
        /// this namespace.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage ThumbImage
        {
            get
            {
                BitmapImage frame = new BitmapImage();

                // create memory stream to temporarily save cached picture
                using (MemoryStream memory = new MemoryStream())
                {

                    // The embedded resource is encoded as JPEG into the temporary stream.
                    Properties.Resources.strippicdesign.Save(memory, ImageFormat.Jpeg);
                    // Rewind so the decoder reads from the first byte.
                    memory.Position = 0;

                    frame.BeginInit();
                    frame.StreamSource = memory;
                    // Decodes everything during EndInit, so disposing the stream afterwards leaves
                    // the image intact.
                    frame.CacheOption = BitmapCacheOption.OnLoad;
                    frame.EndInit();
                }

                return frame;
            }
        }
    }

    /// <summary>
    /// Name and value pair with fixed text, used for each of the general, video and audio media
    /// info lists on MainWindowViewModel.
    /// </summary>
    public class DesignTimeMetadata
    {
        public DesignTimeMetadata()
        {

        }

        public string Name
        {
            get
            {
                return "Meta Name for Design Support";
            }
        }

        /// <summary>
        /// Every instance returns the same value text, so all rows in a bound list look alike.
        /// </summary>
        public string Value
        {
            get
            {
                return "Meta Values for Design Support in Place";
            }
        }
    }
}
}
