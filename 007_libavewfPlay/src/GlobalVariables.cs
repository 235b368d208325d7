/*
 * Builds the path of the log file under the current user's application data folder and creates its
 * two nested folders if they are missing.
 */
using System;
using System.IO;

namespace libavewfPlay
{
    public static class GlobalVariables
    {
        /// <summary>
        /// The path to  the log file.
        /// </summary>
        public static String LogFile
        {
            get
            {
                String dirPath = Environment.GetFolderPath(
                    Environment.SpecialFolder.ApplicationData);
                dirPath = Path.Combine(dirPath, "Northwind Video Labs");
                dirPath = Path.Combine(dirPath, "Forensic Video Report");
                // This check runs on every read of the property, and CreateDirectory also creates
                // any missing parent folder.
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }

                dirPath = dirPath + "\\LOGFILE.log";

                return dirPath;
            }
        }
    }
}
