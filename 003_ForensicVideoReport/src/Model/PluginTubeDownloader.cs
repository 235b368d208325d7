using System;

namespace Forensic_Video_Report.Model
{
    /// <summary>
    /// A video download program listed as plug-in ("TubeVideoDownloader" in the plug-in XML).
    /// It is started on its own and takes no file.
    /// </summary>
    public class PluginTubeDownloader : Plugin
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
