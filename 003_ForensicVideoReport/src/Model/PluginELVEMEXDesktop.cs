using System;

namespace Forensic_Video_Report.Model
{
    /// <summary>
    /// The desktop window plug-in (FensaRix). It needs no video and takes no file.
    /// </summary>
    public class PluginELVEMEXDesktop : Plugin
    {
        public override void Execute()
        {
        }

        public override void ExecuteExecuteCommand(Object SelectedVideoItem)
        {
            StartExcuter();
        }
    }
}
