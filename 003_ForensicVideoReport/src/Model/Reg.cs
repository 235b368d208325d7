// Licence and trial of Forensic Video Report. Kept under the program's own key
//   HKEY_CURRENT_USER\Software\Contoso Imaging\Forensic Video Report 5.0
// with the value
//   "TrialStart"  REG_SZ  the day the user started the trial, written as yyyy-MM-dd
// FenreVik's Register reads the same key and value, so a trial started in either program
// counts for both. The trial lasts TrialDays days from that day. Nothing is ever written for a
// registration: the maker's key check is not known, so SetRegistration accepts no key and no
// installation counts as registered.
using System;
using System.Globalization;
using Microsoft.Win32;

namespace Forensic_Video_Report.Model
{
    public static class Reg
    {
        public const string RegistryKeyName = "Software\\Contoso Imaging\\Forensic Video Report 5.0";
        public const string TrialStartValueName = "TrialStart";
        public const int TrialDays = 30;

        private static string _ExaminerString = "";
        private static string _ExaminerEmailString = "";

        /// <summary>
        /// Owner name and e-mail of a registration; they stay empty, since no registration is
        /// accepted.
        /// </summary>
        public static string ExaminerString { get { return _ExaminerString; } }
        public static string ExaminerEmailString { get { return _ExaminerEmailString; } }

        /// <summary>
        /// True for a registered installation. No key check is known, so this is never the case.
        /// </summary>
        public static bool AlwaysRegistered()
        {
            return false;
        }

        /// <summary>
        /// The key check of the maker is not known, so every key is refused and nothing is
        /// stored; the caller shows its registration warning.
        /// </summary>
        public static bool SetRegistration(string LicenseKey)
        {
            return false;
        }

        /// <summary>
        /// Starts the trial on the first call; a trial already started keeps its first day.
        /// </summary>
        public static void TrialStart()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryKeyName))
            {
                if (key.GetValue(TrialStartValueName) == null)
                    key.SetValue(TrialStartValueName, DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), RegistryValueKind.String);
            }
        }

        /// <summary>
        /// The day the trial was started, or null while the user has not started it (or the
        /// value cannot be read).
        /// </summary>
        public static DateTime? TrialStartDate
        {
            get
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryKeyName))
                {
                    DateTime start;
                    if (key != null && DateTime.TryParseExact(key.GetValue(TrialStartValueName) as string, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out start))
                        return start;
                }
                return null;
            }
        }

        /// <summary>
        /// Days left of a started trial, counting today; 0 when it has not been started or has
        /// run out. A start day in the future (clock set back) counts as run out.
        /// </summary>
        public static int TrialDaysLeft
        {
            get
            {
                DateTime? start = TrialStartDate;
                if (start == null || start.Value > DateTime.Today)
                    return 0;
                int left = TrialDays - (int)(DateTime.Today - start.Value).TotalDays;
                return left > 0 ? left : 0;
            }
        }

        /// <summary>
        /// True while a trial the user started is running.
        /// </summary>
        public static bool CheckTrial()
        {
            return TrialDaysLeft > 0;
        }
    }
}
