namespace Forensic_Video_Report.Model
{
    /// <summary>
    /// The tabs of MainTab in mainwindow.xaml, in their order there.
    /// </summary>
    public enum MainTabItems
    {
        StartScreen = 0,
        NewCase = 1,
        EditCase = 2,
        VideoView = 3,
        CaseOverview = VideoView,
        SegmentScreen = 4,
        ReportScreen = 5,
        SettingScreen = 6,
        AboutScreen = 7,
        RegisterScreen = 8,
        OpenCase = 9,
        ImportVideo = 10,
        XWaysConnector = 11,
        VideoListView = 12,
        SkippedVideoList = 13,
        RunPlugins = 14
    }

    /// <summary>
    /// What the program was started with: nothing, a video file or a folder of videos.
    /// </summary>
    public enum AutomaticWorker
    {
        None,
        File,
        Directory
    }

    /// <summary>
    /// Segmentation mode; stored as its number in the registry value "Segmenttoggle".
    /// </summary>
    public enum SegmentToogle
    {
        Fixed,
        Time,
        Content,
        ContentNablet
    }

    /// <summary>
    /// Report form; stored as its number in the registry value "Reporttoggle".
    /// </summary>
    public enum ReportToogle
    {
        Short,
        Full
    }

    /// <summary>
    /// Whether segmentation runs for the selected video or for all videos of the case.
    /// </summary>
    public enum SegmentWorkItemToggle
    {
        SingleFile,
        AllFiles
    }
}
