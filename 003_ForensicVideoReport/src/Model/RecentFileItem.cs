using System.IO;

namespace Forensic_Video_Report.Model
{
    /// <summary>
    /// One entry of the recent case files list; the list is kept in the registry by full path.
    /// </summary>
    public class RecentFileItem
    {
        public RecentFileItem(string FullName)
        {
            this.FullName = FullName;
        }

        public string FullName { get; private set; }

        public string FileName
        {
            get { return Path.GetFileName(FullName); }
        }
    }
}
