namespace Forensic_Video_Report.Model
{
    /// <summary>
    /// A video that could not be added, listed on the skipped videos tab with the reason.
    /// FullName holds the folder of the file.
    /// </summary>
    public class SkipItem
    {
        public string FileName { get; set; }
        public string FullName { get; set; }
        public string Reason { get; set; }
    }
}
