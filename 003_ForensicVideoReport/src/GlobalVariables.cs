/*
 * Builds the log file path in a fixed folder under the current user's roaming application data.
 * The folder is created on every read if it does not yet exist, so callers can open the file
 * without checking directories.
 */
using System;

namespace Forensic_Video_Report
{
    public static class GlobalVariables
    {
        public static string LogFile
        {
            get
            {
                string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                path = System.IO.Path.Combine(path, "Contoso Labs");
               path = System.IO.Path.Combine(path, "Forensic Video Report");
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }
                path = path + "\\LOGFILE.log";
                return path;

            }
        }





    }
}
