using Microsoft.Win32;
using Xunit;

namespace ForensicVideoReport.Tests
{
    public class FenreVikRegisterTests
    {
        // The plug-in's constructor shuts it down unless one of these passes. On a machine where
        // nothing is registered and the main program's trial was never started, both refuse, and
        // the check itself leaves no key behind.
        [Fact]
        public void RefusesWhenNothingRegisteredAndTrialNotStarted()
        {
            const string keyName = "Software\\Contoso Imaging\\Forensic Video Report 5.0";
            bool keyBefore;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName))
            {
                keyBefore = key != null;
                Assert.True(key == null || key.GetValue("TrialStart") == null, "precondition: the trial was started on this machine");
            }

            FenreVik.Model.Register reg = new FenreVik.Model.Register();

            Assert.False(reg.AlwaysRegistered());
            Assert.False(reg.CheckTrial());
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName))
                Assert.Equal(keyBefore, key != null);
        }
    }
}
