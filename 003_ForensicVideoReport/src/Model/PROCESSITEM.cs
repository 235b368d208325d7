using System.Text;

namespace Forensic_Video_Report.Model
{
    /// <summary>
    /// One item an examination tool (X-Ways, UFED) hands over through the pipe, and the answers
    /// sent back about it. Like NewCaseItem it travels as lines: a marker line and then the six
    /// fields. A field must never be empty (the receiver drops empty lines), so unused fields
    /// are sent as a single space.
    /// </summary>
    public class PROCESSITEM
    {
        public string ITEMID { get; set; }
        public string ITEMYPE { get; set; }
        public string ITEMVOLUME { get; set; }
        public string ITEMNAME { get; set; }
        public string ITEMFULLNAME { get; set; }
        /// <summary>
        /// The file to work on: the video handed over, or the frame picture sent back.
        /// </summary>
        public string ITEMFILE { get; set; }

        public override string ToString()
        {
            return ToItemString("PROCESSITEM");
        }

        /// <summary>
        /// A frame picture written for the item.
        /// </summary>
        public string ToFrameString()
        {
            return ToItemString("FRAMEITEM");
        }

        /// <summary>
        /// The item has frames now.
        /// </summary>
        public string ToHasFramesItemString()
        {
            return ToItemString("HASFRAMESITEM");
        }

        /// <summary>
        /// The item holds an encrypted container (anti-stegano check).
        /// </summary>
        public string ToEncryptedItemString()
        {
            return ToItemString("ENCRYPTEDITEM");
        }

        private string ToItemString(string Marker)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(Marker);
            sb.AppendLine(ITEMID);
            sb.AppendLine(ITEMYPE);
            sb.AppendLine(ITEMVOLUME);
            sb.AppendLine(ITEMNAME);
            sb.AppendLine(ITEMFULLNAME);
            sb.AppendLine(ITEMFILE);
            return sb.ToString();
        }

        /// <summary>
        /// Index 0 is the marker line and is skipped; entries beyond index 6 are ignored, and
        /// fields missing from a short array stay unchanged.
        /// </summary>
        public void FromArray(string[] arrString)
        {
            for (int i = 0; i < arrString.Length; i++)
                switch (i)
                {
                    case 1: ITEMID = arrString[i]; break;
                    case 2: ITEMYPE = arrString[i]; break;
                    case 3: ITEMVOLUME = arrString[i]; break;
                    case 4: ITEMNAME = arrString[i]; break;
                    case 5: ITEMFULLNAME = arrString[i]; break;
                    case 6: ITEMFILE = arrString[i]; break;
                }
        }
    }
}
