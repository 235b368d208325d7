// Licence and trial check of the plug-in. It keeps the main program's registration and trial
// (Forensic_Video_Report.Model.Reg): it reads the same key
//   HKEY_CURRENT_USER\Software\Contoso Imaging\Forensic Video Report 5.0
// and value "TrialStart" (yyyy-MM-dd, the day the user started the trial in the main program),
// with the same trial length. It only reads: no key or value is ever written here. No
// registration is stored by the main program, so none counts here either.
using System;
using System.Globalization;
using Microsoft.Win32;

namespace FenreVik.Model
{
    public class Register
    {
        private const string RegistryKeyName = "Software\\Contoso Imaging\\Forensic Video Report 5.0";
        private const string TrialStartValueName = "TrialStart";
        private const int TrialDays = 30;

        /// <summary>
        /// True for a registered installation; the main program accepts no key, so never.
        /// </summary>
        public bool AlwaysRegistered()
        {
            return false;
        }

        /// <summary>
        /// True while a trial started in the main program is running: started, not in the future,
        /// and fewer than TrialDays days ago.
        /// </summary>
        public bool CheckTrial()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryKeyName))
            {
                DateTime start;
                if (key == null || !DateTime.TryParseExact(key.GetValue(TrialStartValueName) as string, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out start))
                    return false;
                if (start > DateTime.Today)
                    return false;
                return (DateTime.Today - start).TotalDays < TrialDays;
            }
        }
    }
}
