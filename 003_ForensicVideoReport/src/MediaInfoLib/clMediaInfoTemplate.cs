using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using Forensic_Video_Report.Properties;

namespace Forensic_Video_Report.MediaInfoLib
{
    /// <summary>
    /// Media templates choose which media information rows a report lists. A template is a
    /// MediaInfoDataSet whose rows carry the label and the Set flag for each key. The user's
    /// templates are kept as XML in the program's folder under the roaming application data
    /// (frmTest edits them); a name with no file there means the built-in Standard template in
    /// the program's language.
    /// </summary>
    public class clMediaInfoTemplate
    {
        public static string TemplateFolder
        {
            get
            {
                string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                path = Path.Combine(path, "Contoso Labs");
                path = Path.Combine(path, "Forensic Video Report");
                return Path.Combine(path, "MediaTemplates");
            }
        }

        public static string TemplateFile(string TemplateName)
        {
            return Path.Combine(TemplateFolder, TemplateName + ".xml");
        }

        public static MediaInfoDataSet LoadTemplate(string TemplateName)
        {
            MediaInfoDataSet template = new MediaInfoDataSet();
            string file = TemplateFile(TemplateName);
            if (File.Exists(file))
                template.ReadXml(file);
            else if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "de")
                template.ReadXml(new StringReader(Resources.Standard_de));
            else
                template.ReadXml(new StringReader(Resources.Standard));
            return template;
        }

        public static void SaveTemplate(MediaInfoDataSet Template, string TemplateName)
        {
            Directory.CreateDirectory(TemplateFolder);
            Template.WriteXml(TemplateFile(TemplateName));
        }

        /// <summary>
        /// A row stays shown only if the template shows its key, and takes the template's label.
        /// Rows the template does not know are left as they are; rows already hidden (no value)
        /// stay hidden.
        /// </summary>
        public void ApplyTemplate(ref MediaInfoDataSet MDS, string TemplateName)
        {
            MediaInfoDataSet template = LoadTemplate(TemplateName);
            Apply(MDS.GeneralMediaInfoDataTable, template.GeneralMediaInfoDataTable);
            Apply(MDS.VideoMediaInfoDataTable, template.VideoMediaInfoDataTable);
            Apply(MDS.AudioMediaInfoDataTable, template.AudioMediaInfoDataTable);
        }

        private static void Apply(DataTable Rows, DataTable TemplateRows)
        {
            foreach (MediaInfoDataSet.MediaInfoRow row in Rows.Rows)
            {
                MediaInfoDataSet.MediaInfoRow templateRow = TemplateRows.Rows.Cast<MediaInfoDataSet.MediaInfoRow>().FirstOrDefault(x => x.Key == row.Key);
                if (templateRow == null)
                    continue;
                row.Set = row.Set && templateRow.Set;
                row.Name = templateRow.Name;
            }
        }
    }
}
