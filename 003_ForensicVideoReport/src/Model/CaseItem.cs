namespace Forensic_Video_Report.Model
{
    /// <summary>
    /// The case record of a case file (caserecord, ID 1). The creation date is kept as the text
    /// it was entered with.
    /// </summary>
    public class CaseItem
    {
        public CaseItem()
        {
            CaseNo = "";
            CaseDesc = "";
            CreationDate = "";
            Examiner = "";
            Notes = "";
        }

        public CaseItem(string CaseNo, string CaseDesc, string CreationDate, string Examiner, string Notes)
        {
            this.CaseNo = CaseNo;
            this.CaseDesc = CaseDesc;
            this.CreationDate = CreationDate;
            this.Examiner = Examiner;
            this.Notes = Notes;
        }

        public string CaseNo { get; set; }
        public string CaseDesc { get; set; }
        public string CreationDate { get; set; }
        public string Examiner { get; set; }
        public string Notes { get; set; }
    }
}
