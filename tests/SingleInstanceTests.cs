using Forensic_Video_Report.Model;
using Xunit;

namespace ForensicVideoReport.Tests
{
    /// <summary>
    /// App.OnStartup starts only when SingleInstance.Start takes the hold; a second launch is
    /// refused while it is held, and Stop on closing lets the next launch take it again. (Mono
    /// opens a second pipe host on a busy address without complaint, so only the hold is seen.)
    /// </summary>
    public class SingleInstanceTests
    {
        [Fact]
        public void Start_HoldsTheProgramUntilStop()
        {
            Assert.True(SingleInstance.Start());
            try
            {
                Assert.False(SingleInstance.Start());
            }
            finally
            {
                SingleInstance.Stop();
            }
            Assert.True(SingleInstance.Start());
            SingleInstance.Stop();
        }
    }
}
