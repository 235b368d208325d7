/*
 * Holds one case record (case, examiner, notes) and converts it to and from a line-based text
 * form. ToString writes a "CASEITEM" marker line followed by the three values. FromArray reads
 * them back from an array whose index 0 holds that marker and whose indexes 1 to 3 hold the
 * values.
 */
using System.Text;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Windows.Threading;

namespace Forensic_Video_Report
{
    class NewCaseItem
    {
        public string CASE { get; set; }
        public string EXAMINER { get; set; }
        public string NOTES { get; set; }

        public override string ToString()
        {
            StringBuilder sb= new StringBuilder();
            sb.AppendLine("CASEITEM");
            sb.AppendLine(CASE);
            sb.AppendLine(EXAMINER);
            sb.AppendLine(NOTES);
            return sb.ToString();
        }

        public void FromArray(string[] arrString)
        {
            // Index 0, the marker, and any index above 3 match no case and are skipped. A shorter
            // array leaves the later properties unchanged. For example, a two-element array sets
            // only CASE.
            for (int i = 0; i < arrString.Length;i++)
                switch(i)
                {
                        case 1:
                        {
                            CASE = arrString[i];
                            break;
                        }
                        case 2:
                        {
                            EXAMINER = arrString[i];
                            break;
                        }
                        case 3:
                        {
                            NOTES = arrString[i];
                            break;
                        }
                }
        }
    }
}
