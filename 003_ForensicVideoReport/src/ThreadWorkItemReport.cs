/*
 * Builds a PDF report for one video record as a background work item. Perform loads the case and
 * video rows through the database object, then CreateDocument sets up the styles and calls
 * CreatePage, which fills one MigraDoc section. The result is rendered with PdfSharpCore and saved
 * to the given path. CreatePage turns row 0 of the case and video tables into key/value tables
 * through PrepareCaseInfo and PrepareVideoFileInfo, then adds media details, frame pictures in
 * chunks of 24 through InsertTablePictureRows, a summary and an optional log appendix. Progress
 * goes into _reportprogress and is announced through dp at fixed points from 2 to 100, while
 * PictureCounter carries frame numbers across every chunk.
 */
using System;
using System.Data;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Reflection;
using PdfSharpCore.Pdf;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using Forensic_Video_Report.DataAccess;
using Forensic_Video_Report.MediaInfoLib;
using Forensic_Video_Report.PDFLib;
using PluginDescriptionModule;

namespace Forensic_Video_Report {
    /// <summary>
    /// Built with all report options and then run through Perform; the constructor only stores
    /// values and does no database, rendering or file work.
    /// </summary>
    public class ThreadWorkItemReport : WorkItem {
        /// <summary>
        /// When set, the saved PDF gets an owner password and restricted permissions, and the
        /// primary page header carries a large grey Trial Version text frame.
        /// </summary>
        private bool _TrialMode;
        /// <summary>
        /// Progress callback list invoked by ProgressChange; the constructor assigns it directly
        /// and the _ReportProgress accessors combine into or remove from it, so it may hold several
        /// handlers or be null.
        /// </summary>
        private EventHandler dp;
        /// <summary>
        /// Adds the case notes row only when this is true and the notes field is not empty.
        /// </summary>
        private bool _ReportNotes;
        /// <summary>
        /// When true, the video file table stops after the duration row and leaves out creation,
        /// modify and access dates, attributes and NTFSSID.
        /// </summary>
        private bool _ReportShortFileInfo;
        /// <summary>
        /// When true, or when the record has no stored frames, the picture section shows the three
        /// Triple images instead of frame tables, and the summary reports 3 frames.
        /// </summary>
        private bool _ReportShort;
        /// <summary>
        /// After a successful save, starts a Process with the PDF path as its file name.
        /// </summary>
        private bool _ReportOpen;
        private clDatabase _DatabaseClass;
        /// <summary>
        /// Percent value read through ReportProgress; it is set at fixed steps just before each
        /// ProgressChange call, ending at 100 after the save.
        /// </summary>
        private int _reportprogress;
        /// <summary>
        /// Together with at least one frame comment, this enables the plugin log appendix at the
        /// end of the report.
        /// </summary>
        private bool _LogInfo;
        /// <summary>
        /// Set by CreateDocument; DefineStyles, CreatePage and PrepareCaseInfo all write into this
        /// instance, so they must run only after it has been assigned.
        /// </summary>
        private Document document;
        /// <summary>
        /// Private event whose accessors work on dp itself instead of a generated backing field, so
        /// handlers added here and the one passed to the constructor share one invocation list.
        /// </summary>
        private event EventHandler _ReportProgress
        {
            add
            {
                dp = (EventHandler)Delegate.Combine(dp, value);
            }
            remove
            {
                dp = (EventHandler)Delegate.Remove(dp, value);
            }
        }

        /// <summary>
        /// Filled from the XML bytes in the video row's MediaInfoDataSet column when media info is
        /// reported; ReadXml loads into this one shared instance.
        /// </summary>
        private MediaInfoDataSet _MDSSet = new MediaInfoDataSet();
        /// <summary>
        /// Template name handed to clMediaInfoTemplate.ApplyTemplate before the three Set = 1 views
        /// are read.
        /// </summary>
        private string _MediaInfoSetName = "Standard";
        /// <summary>
        /// When true, frames are read per scene from ReadSceneDB with one table per scene; when
        /// false all frames of the record go into a single table.
        /// </summary>
        private bool _ReportFullScenes = true;
        private bool _ReportMediainfo = true;
        /// <summary>
        /// Pictures per table row; the column switches handle only 1, 2 and 3, so any other value
        /// adds no columns to the picture tables.
        /// </summary>
        private int _NumberPictures = 3;
        private DataTable _FrameTable = new DataTable();
        private DataTable _SceneTable = new DataTable();
        /// <summary>
        /// Case and video tables are refilled by ref in both Perform and CreatePage, and every
        /// lookup reads row 0 only.
        /// </summary>
        private DataTable _VideoTable = new DataTable();
        private DataTable _CaseTable = new DataTable();
        private string _SaveFileName = "";
        /// <summary>
        /// Running frame number that starts at 1 and is never reset here, so numbering continues
        /// across every chunk and scene; the log appendix stores the same number for a commented
        /// frame.
        /// </summary>
        private int PictureCounter = 1;
        /// <summary>
        /// Copies every option into fields: ReportPicturesCount becomes _NumberPictures and
        /// ReportProgress becomes the initial content of dp. DataBaseClass is passed by ref, but
        /// only the reference it holds at this moment is stored.
        /// </summary>
        public ThreadWorkItemReport(int ThisFileID, string SaveFileName, bool TrialMode, bool LogInfo, bool ReportOpen, bool ReportNotes, bool ReportShortFileInfo, bool ReportFullScenes,
                                    bool ReportMediainfo, string MediaInfoSetName, bool ReportShort, int ReportPicturesCount, ref clDatabase DataBaseClass, EventHandler ReportProgress) {
            _LogInfo = LogInfo;
            _TrialMode = TrialMode;
            dp = ReportProgress;
            _SaveFileName = SaveFileName;
            ID = ThisFileID;
            _DatabaseClass = DataBaseClass;
            _ReportNotes = ReportNotes;
            _ReportShortFileInfo = ReportShortFileInfo;
            _ReportMediainfo = ReportMediainfo;
            _ReportFullScenes = ReportFullScenes;
            _ReportShort = ReportShort;
            _NumberPictures = ReportPicturesCount;
            _MediaInfoSetName = MediaInfoSetName;
            _ReportOpen = ReportOpen;
        }

        /// <summary>
        /// Returns the record ID set by the constructor, the same value passed to every database
        /// read in this class.
        /// </summary>
        public int FileID()
        {
            return ID;
        }

        public int ReportProgress {
            get {
                return _reportprogress;
            }
        }

        /// <summary>
        /// Runs the whole job: load rows, build the MigraDoc document, render it to PDF, apply
        /// trial restrictions, save, signal 100 and optionally open the file. Any exception is
        /// shown in a message box and not rethrown, so progress then stays at its last value and no
        /// file is written unless Save had already finished.
        /// </summary>
        public override void Perform() {

            try {
                // CreatePage repeats these two reads at its start, so both paths fill the same
                // field tables by ref.
                _DatabaseClass.ReadCaseDB(ref _CaseTable);
                _DatabaseClass.ReadCurrentVideoDB(ref _VideoTable, ID);


                // Create a MigraDoc document.
                Document document = CreateDocument();

                // Create a renderer for PDF that uses Unicode font encoding.
                PdfDocumentRenderer pdfRenderer = new PdfDocumentRenderer(true);

                // Set the MigraDoc document.
                pdfRenderer.Document = document;

                // Create the PDF document.
                pdfRenderer.RenderDocument();

                // Trial settings are applied after RenderDocument, which produces PdfDocument, and
                // before Save, which writes them into the file.
                if (_TrialMode) {
                    // Security options
                    // Setting one of the passwords automatically sets the security level to 
                    // PdfDocumentSecurityLevel.Encrypted128Bit.
                    pdfRenderer.PdfDocument.SecuritySettings.OwnerPassword = DateTime.Now.ToString();

                    // Restrict some rights.
                    pdfRenderer.PdfDocument.SecuritySettings.PermitExtractContent = false;
                    pdfRenderer.PdfDocument.SecuritySettings.PermitAccessibilityExtractContent = false;
                    pdfRenderer.PdfDocument.SecuritySettings.PermitFullQualityPrint = false;
                    pdfRenderer.PdfDocument.SecuritySettings.PermitModifyDocument = false;
                }

                // Saves to the path given to the constructor; a failure here, such as a locked or
                // invalid path, goes to the catch block and the 100 percent signal is never sent.
                pdfRenderer.PdfDocument.Save(_SaveFileName);
                _reportprogress = 100;
                ProgressChange();
                if (_ReportOpen) {
                    // Waits half a second after the 100 percent signal before starting the viewer
                    // process.
                    Thread.Sleep(500);
                    // Open the report with the default viewer.
                    Process x = new Process();
                    x.StartInfo.FileName = _SaveFileName;
                    x.Start();
                }
            } catch (Exception ex) {
                // Reports the message and inner exception text with the Error resource as caption;
                // the work item then returns normally.
                System.Windows.MessageBox.Show(String.Format("ReportWorkItemPerform:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Forensic_Video_Report.Properties.Resources.Error, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Appends case rows in fixed order: case number, description, creation date, report date,
        /// examiner, notes and evidence. Empty fields are skipped, except the report date, which is
        /// always added. Footer gains one CRLF-terminated line each for case number, description
        /// and report date only. Row 0 of both tables is read, so an empty table throws and ends in
        /// Perform's catch.
        /// </summary>
        private void PrepareCaseInfo(ref string Footer, ref KeyValueDataSet KVDS) {
            // General Case Information will be prepared and stored in one prameratized text string with Key/Value
            if (!string.IsNullOrEmpty(_CaseTable.Rows[0]["caseno"].ToString())) {
                DataRow _drFileInfoGroup;
                _drFileInfoGroup = KVDS.KeyValueTable.NewRow();
                _drFileInfoGroup["Key"] = Forensic_Video_Report.Properties.Resources.Case;
                _drFileInfoGroup["Value"] = _CaseTable.Rows[0]["caseno"].ToString();
                KVDS.Tables["KeyValueTable"].Rows.Add(_drFileInfoGroup);

                // Each footer line is a resource label, a space, the value and CRLF; for case
                // number 17 it ends in a space, 17 and a line break.
                Footer += Forensic_Video_Report.Properties.Resources.Casedp + " " + _CaseTable.Rows[0]["caseno"].ToString() + "\r\n";
                // The case number replaces the default Subject set in CreateDocument, so this
                // needs the document field to exist already.
                document.Info.Subject = _CaseTable.Rows[0]["caseno"].ToString();
            }
            if (!string.IsNullOrEmpty(_CaseTable.Rows[0]["casedesc"].ToString())) {
                DataRow _drFileInfoGroup;
                _drFileInfoGroup = KVDS.KeyValueTable.NewRow();
                _drFileInfoGroup["Key"] = Forensic_Video_Report.Properties.Resources.CaseDescription;
                _drFileInfoGroup["Value"] = _CaseTable.Rows[0]["casedesc"].ToString();
                KVDS.Tables["KeyValueTable"].Rows.Add(_drFileInfoGroup);

                Footer += Forensic_Video_Report.Properties.Resources.CaseDescriptiondp + " " + _CaseTable.Rows[0]["casedesc"].ToString() + "\r\n";
            }
            if (!string.IsNullOrEmpty(_CaseTable.Rows[0]["creationdate"].ToString())) {
                DataRow _drFileInfoGroup;
                _drFileInfoGroup = KVDS.KeyValueTable.NewRow();
                _drFileInfoGroup["Key"] = Forensic_Video_Report.Properties.Resources.CaseDate;
                _drFileInfoGroup["Value"] = _CaseTable.Rows[0]["creationdate"].ToString();
                KVDS.Tables["KeyValueTable"].Rows.Add(_drFileInfoGroup);
            }

            // ReportHeader / Reporting Date
            DataRow _drFileInfoGroup_Date;
            _drFileInfoGroup_Date = KVDS.KeyValueTable.NewRow();
            _drFileInfoGroup_Date["Key"] = Forensic_Video_Report.Properties.Resources.ReportDate;
            // The report date is today's short date in the current culture; the footer line below
            // evaluates DateTime.Now again for its own copy.
            _drFileInfoGroup_Date["Value"] = DateTime.Now.ToShortDateString();
            KVDS.Tables["KeyValueTable"].Rows.Add(_drFileInfoGroup_Date);

            Footer += Forensic_Video_Report.Properties.Resources.ReportDatedp + " " + DateTime.Now.ToShortDateString() + "\r\n";


            // Examiner
            if (!string.IsNullOrEmpty(_CaseTable.Rows[0]["examiner"].ToString())) {
                DataRow _drFileInfoGroup;
                _drFileInfoGroup = KVDS.KeyValueTable.NewRow();
                _drFileInfoGroup["Key"] = Forensic_Video_Report.Properties.Resources.Examiner;
                _drFileInfoGroup["Value"] = _CaseTable.Rows[0]["examiner"].ToString();
                KVDS.Tables["KeyValueTable"].Rows.Add(_drFileInfoGroup);

                // The examiner name replaces the default Author; when the field is empty, the
                // Author set in CreateDocument stays.
                document.Info.Author = _CaseTable.Rows[0]["examiner"].ToString();
            }
            // Notes need both the _ReportNotes option and a non-empty notes field.
            if (_ReportNotes && !string.IsNullOrEmpty(_CaseTable.Rows[0]["notes"].ToString())) {
                DataRow _drFileInfoGroup;
                _drFileInfoGroup = KVDS.KeyValueTable.NewRow();
                _drFileInfoGroup["Key"] = Forensic_Video_Report.Properties.Resources.Notes;
                _drFileInfoGroup["Value"] = _CaseTable.Rows[0]["notes"].ToString();
                KVDS.Tables["KeyValueTable"].Rows.Add(_drFileInfoGroup);
            }

            // Evidence
            if (!string.IsNullOrEmpty(_VideoTable.Rows[0]["Evidence"].ToString())) {
                DataRow _drFileInfoGroup;
                _drFileInfoGroup = KVDS.KeyValueTable.NewRow();
                _drFileInfoGroup["Key"] = Forensic_Video_Report.Properties.Resources.Evidence;
                _drFileInfoGroup["Value"] = _VideoTable.Rows[0]["Evidence"].ToString();
                KVDS.Tables["KeyValueTable"].Rows.Add(_drFileInfoGroup);
            }
        }

        /// <summary>
        /// Adds file name, size, MD5 hash and duration rows from video row 0, then, unless
        /// _ReportShortFileInfo is set, creation, modify and access dates, attributes and NTFSSID.
        /// Each row is skipped when its field text is empty, and rows keep this order in the table.
        /// </summary>
        private void PrepareVideoFileInfo(ref KeyValueDataSet KVDS) {

            if (!string.IsNullOrEmpty(_VideoTable.Rows[0]["FileName"].ToString())) {
                DataRow _drFileInfoGroup;
                _drFileInfoGroup = KVDS.KeyValueTable.NewRow();
                _drFileInfoGroup["Key"] = Forensic_Video_Report.Properties.Resources.Filename2;
                _drFileInfoGroup["Value"] = _VideoTable.Rows[0]["FileName"].ToString();
                KVDS.Tables["KeyValueTable"].Rows.Add(_drFileInfoGroup);
            }
            if (!string.IsNullOrEmpty(_VideoTable.Rows[0]["FileSize"].ToString())) {
                DataRow _drFileInfoGroup;
                _drFileInfoGroup = KVDS.KeyValueTable.NewRow();
                _drFileInfoGroup["Key"] = Forensic_Video_Report.Properties.Resources.FileSize;
                _drFileInfoGroup["Value"] = _VideoTable.Rows[0]["FileSize"].ToString();
                KVDS.Tables["KeyValueTable"].Rows.Add(_drFileInfoGroup);
            }
            // The hash row needs exactly 32 characters, the hex length of an MD5 digest; a 31 or
            // 33 character value is left out without notice.
            if (!string.IsNullOrEmpty(_VideoTable.Rows[0]["MD5Hash"].ToString()) && _VideoTable.Rows[0]["MD5Hash"].ToString().Length == 32) {
                DataRow _drFileInfoGroup;
                _drFileInfoGroup = KVDS.KeyValueTable.NewRow();
                _drFileInfoGroup["Key"] = Forensic_Video_Report.Properties.Resources.MD5Hash2;
                _drFileInfoGroup["Value"] = _VideoTable.Rows[0]["MD5Hash"].ToString();
                KVDS.Tables["KeyValueTable"].Rows.Add(_drFileInfoGroup);
            }
            if (!string.IsNullOrEmpty(_VideoTable.Rows[0]["Duration"].ToString())) {
                DataRow _drFileInfoGroup;
                _drFileInfoGroup = KVDS.KeyValueTable.NewRow();
                _drFileInfoGroup["Key"] = Forensic_Video_Report.Properties.Resources.Duration;
                _drFileInfoGroup["Value"] = _VideoTable.Rows[0]["Duration"].ToString();
                KVDS.Tables["KeyValueTable"].Rows.Add(_drFileInfoGroup);
            }
            // Short file info stops here, so the table then has at most four rows.
            if (!_ReportShortFileInfo) {
                if (!string.IsNullOrEmpty(_VideoTable.Rows[0]["CreationDate"].ToString())) {
                    DataRow _drFileInfoGroup;
                    _drFileInfoGroup = KVDS.KeyValueTable.NewRow();
                    _drFileInfoGroup["Key"] = Forensic_Video_Report.Properties.Resources.CreationDate2;
                    _drFileInfoGroup["Value"] = _VideoTable.Rows[0]["CreationDate"].ToString();
                    KVDS.Tables["KeyValueTable"].Rows.Add(_drFileInfoGroup);
                }
                if (!string.IsNullOrEmpty(_VideoTable.Rows[0]["ModifyDate"].ToString())) {
                    DataRow _drFileInfoGroup;
                    _drFileInfoGroup = KVDS.KeyValueTable.NewRow();
                    _drFileInfoGroup["Key"] = Forensic_Video_Report.Properties.Resources.ModifyDate2;
                    _drFileInfoGroup["Value"] = _VideoTable.Rows[0]["ModifyDate"].ToString();
                    KVDS.Tables["KeyValueTable"].Rows.Add(_drFileInfoGroup);
                }
                if (!string.IsNullOrEmpty(_VideoTable.Rows[0]["AccessDate"].ToString())) {
                    DataRow _drFileInfoGroup;
                    _drFileInfoGroup = KVDS.KeyValueTable.NewRow();
                    _drFileInfoGroup["Key"] = Forensic_Video_Report.Properties.Resources.AccessDate2;
                    _drFileInfoGroup["Value"] = _VideoTable.Rows[0]["AccessDate"].ToString();
                    KVDS.Tables["KeyValueTable"].Rows.Add(_drFileInfoGroup);
                }
                if (!string.IsNullOrEmpty(_VideoTable.Rows[0]["FileAttribs"].ToString())) {
                    DataRow _drFileInfoGroup;
                    _drFileInfoGroup = KVDS.KeyValueTable.NewRow();
                    _drFileInfoGroup["Key"] = Forensic_Video_Report.Properties.Resources.FileAttribs2;
                    _drFileInfoGroup["Value"] = _VideoTable.Rows[0]["FileAttribs"].ToString();
                    KVDS.Tables["KeyValueTable"].Rows.Add(_drFileInfoGroup);
                }
                if (!string.IsNullOrEmpty(_VideoTable.Rows[0]["NTFSSID"].ToString())) {
                    DataRow _drFileInfoGroup;
                    _drFileInfoGroup = KVDS.KeyValueTable.NewRow();
                    _drFileInfoGroup["Key"] = Forensic_Video_Report.Properties.Resources.NTFSSID2;
                    _drFileInfoGroup["Value"] = _VideoTable.Rows[0]["NTFSSID"].ToString();
                    KVDS.Tables["KeyValueTable"].Rows.Add(_drFileInfoGroup);
                }
            }
        }

        /// <summary>
        /// Invokes every handler in dp with this work item as sender and empty EventArgs, and does
        /// nothing when there are no handlers. Handlers run synchronously on the thread that calls
        /// Perform.
        /// </summary>
        private void ProgressChange() {
            if (dp != null) {
                dp(this, new EventArgs());
            }
        }

        /// <summary>
        /// Creates the document.
        /// </summary>
        public Document CreateDocument() {
            // Create a new MigraDoc document
            this.document = new Document();


            // Title, Subject and Author here are defaults; PrepareCaseInfo, called later from
            // CreatePage, may replace Subject with the case number and Author with the examiner.
            this.document.Info.Title = "Forensic Video Report";
            this.document.Info.Subject = "Case Record";
            this.document.Info.Author = "Sample Vendor Labs";

            // Set on DefaultPageSetup, so the 3 cm bottom margin applies to the section that
            // CreatePage adds.
            this.document.DefaultPageSetup.BottomMargin = "3cm";

            // Styles must exist before CreatePage, which assigns the Table and Reference styles by
            // name.
            DefineStyles();

            CreatePage();

            return this.document;
        }

        /// <summary>
        /// Defines the styles used in the document.
        /// </summary>
        void DefineStyles() {
            // Normal is the base for the custom Table and Reference styles, so the Arial font set
            // on it is inherited by both.
            Style style;

            // Get the predefined style Normal.
            style = this.document.Styles["Normal"];
            style.Font.Name = "Arial";

            // Get the predefined style Header.
            style = this.document.Styles["Header"];
            // The right tab at 16 cm matches the 16 cm total width of the report tables: 5+11, 8+8
            // and 3+13.
            style.ParagraphFormat.AddTabStop("16cm", TabAlignment.Right);

            // Get the predefined style Footer.
            style = this.document.Styles["Footer"];
            // The footer center tab at 8 cm sits at half of that 16 cm width.
            style.ParagraphFormat.AddTabStop("8cm", TabAlignment.Center);

            // Create custom style Table based on style Normal.
            style = this.document.Styles.AddStyle("Table", "Normal");
            style.Font.Name = "Arial";
            style.Font.Size = 10;

            // Create custom style Reference based on style Normal.
            style = this.document.Styles.AddStyle("Reference", "Normal");
            // Reference is used for every heading and body paragraph in CreatePage, giving 5 mm of
            // space above and 2 mm below each one.
            style.ParagraphFormat.SpaceBefore = "5mm";
            style.ParagraphFormat.SpaceAfter = "2mm";
            style.ParagraphFormat.TabStops.AddTabStop("16cm", TabAlignment.Right);
        }

        /// <summary>
        /// Creates the report page content.
        /// </summary>
        void CreatePage() {
            // Receives the case lines from PrepareCaseInfo and is written once into the primary
            // footer.
            string Footer = "";
            Paragraph Foot;
            Paragraph para;
            DataTable _FrameTablePluginLogInfo;
            Table table;
            Table table2;
            Byte[] pict;
            MemoryStream ms;
            clMediaInfoTemplate cMITemplate;
            DataView dvVideoContainer;
            DataView dvVideoVideo;
            DataView dvVideoAudio;
            MigraDocCore.DocumentObjectModel.Shapes.Image headerpicture;

            // CreatePage reloads the case and video rows itself, so it also works when
            // CreateDocument is called directly without Perform.
            Thread.Sleep(10);
            _DatabaseClass.ReadCaseDB(ref _CaseTable);
            _DatabaseClass.ReadCurrentVideoDB(ref _VideoTable, ID);

            KeyValueDataSet _KVDS;
            _KVDS = new KeyValueDataSet();
            // The first KeyValueDataSet holds the case rows and also produces the Footer text and
            // the document Subject and Author.
            PrepareCaseInfo(ref Footer, ref _KVDS);

            Section section = this.document.AddSection();

            //footer
            Paragraph Edy = section.Footers.Primary.AddParagraph();
            // Each case item already ends in CRLF, so each appears on its own line of the 9 pt
            // footer.
            Edy.AddText(Footer);
            Edy.Format.Font.Size = 9;
            Edy.Format.Alignment = ParagraphAlignment.Left;

            Foot = section.Footers.Primary.AddParagraph();
            // The page and total-pages fields are filled at render time, so each page shows its
            // own number and the total.
            Foot.AddText(Forensic_Video_Report.Properties.Resources.Page1);
            Foot.AddPageField();
            Foot.AddText(Forensic_Video_Report.Properties.Resources.Page2);
            Foot.AddNumPagesField();
            Foot.Format.Font.Size = 9;
            Foot.Format.Alignment = ParagraphAlignment.Right;
            // Only the page number paragraph is cloned into the even page footer; the case text
            // paragraph stays in the primary footer only.
            section.Footers.EvenPage.Add(Foot.Clone());


            para = section.AddParagraph();
            para.AddText(Forensic_Video_Report.Properties.Resources.ReportMainHeader);
            para.Format.Font.Size = 28;
            para.Format.Font.Bold = true;
            // Level1 makes the main title the top outline entry; section headings use Level2 and
            // subheadings use Level3.
            para.Format.OutlineLevel = OutlineLevel.Level1;

            //----------------------------------Header Section----------------------------------------

            //--------------------Version Header--------------------
            para = section.AddParagraph();
            para.AddText(Forensic_Video_Report.Properties.Resources.ReportMainHeader2 +
                         Assembly.GetExecutingAssembly().GetName().Version.Major.ToString() + "." + Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString()
                );
            para.Format.Font.Size = 9;
            para.AddLineBreak();
            Border b = new Border
            {
                Style = BorderStyle.Single,
                Color = Color.FromCmyk(255, 255, 255, 255)
            };
            // Replaces the paragraph's whole format with one whose only set border is the single
            // bottom line, drawing a rule under the version text.
            para.Format = new ParagraphFormat
            {
                Shading = new Shading
                {
                    Visible = false,
                    Color = Color.FromCmyk(0, 0, 0, 0)
                },
                Borders = new Borders
                {
                    Bottom = b,
                    Left = null, // null reference ensures that we stay with the borders defined above
                    Right = null, // no borders are defined for left and right so they remain unchanged
                    Top = null
                }
            };

            //----------------------------------Case Information----------------------------------------

            para = section.AddParagraph();
            para.AddText(Forensic_Video_Report.Properties.Resources.CaseInformation);
            para.Format.Font.Size = 18;
            para.Style = "Reference";
            para.Format.Font.Bold = true;
            para.Format.OutlineLevel = OutlineLevel.Level2;

            // Case table layout: a 5 cm key column and an 11 cm value column, with thin light grey
            // horizontal rules and the left and right borders hidden.
            table = section.AddTable();
            table.Style = "Table";
            table.Borders.Visible = true;
            table.Borders.Color = Color.FromCmyk(0, 0, 0, 10);
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.25;
            table.Borders.Right.Width = 0.25;
            table.Rows.LeftIndent = 0;
            table.Borders.Left.Visible = false;
            table.Borders.Right.Visible = false;

            // Before you can add a row, you must define the columns
            Column column = table.AddColumn("5cm");
            column.Format.Alignment = ParagraphAlignment.Center;

            column = table.AddColumn("11cm");
            column.Format.Alignment = ParagraphAlignment.Center;

            table.LeftPadding = 4;
            table.RightPadding = 4;
            table.TopPadding = 2;
            table.BottomPadding = 2;


            // One table row per KeyValueTable row, in the order PrepareCaseInfo added them; the
            // string casts hold because every Key comes from a resource and every Value from
            // ToString.
            foreach (DataRow _kvdr in _KVDS.KeyValueTable) {
                Row row = table.AddRow();
                row.HeadingFormat = false;
                row.Format.Alignment = ParagraphAlignment.Center;
                row.Format.Font.Bold = false;
                row.Cells[0].AddParagraph((string)_kvdr["Key"]);
                row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[1].AddParagraph((string)_kvdr["Value"]);
                row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            }


            //----------------------------------Video File Information----------------------------------------
            _reportprogress = 2;
            // Progress is 2 after the case table, 4 after the file table, 6 only when the
            // TrueAntiStegano text exists, then 8 after the media XML is loaded and 10 before the
            // pictures.
            ProgressChange();

            // A fresh KeyValueDataSet, so the video file table does not repeat the case rows.
            _KVDS = new KeyValueDataSet();
            PrepareVideoFileInfo(ref _KVDS);

            para = section.AddParagraph();
            para.AddText(Forensic_Video_Report.Properties.Resources.VideoFileInformation);
            para.Format.Font.Size = 18;
            para.Style = "Reference";
            para.Format.Font.Bold = true;
            para.Format.OutlineLevel = OutlineLevel.Level2;

            table = section.AddTable();
            table.Style = "Table";
            table.Borders.Visible = true;
            table.Borders.Color = Color.FromCmyk(0, 0, 0, 10);
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.25;
            table.Borders.Right.Width = 0.25;
            table.Rows.LeftIndent = 0;
            table.Borders.Left.Visible = false;
            table.Borders.Right.Visible = false;

            // Before you can add a row, you must define the columns
            column = table.AddColumn("5cm");
            column.Format.Alignment = ParagraphAlignment.Center;

            column = table.AddColumn("11cm");
            column.Format.Alignment = ParagraphAlignment.Center;

            table.LeftPadding = 4;
            table.RightPadding = 4;
            table.TopPadding = 2;
            table.BottomPadding = 2;


            foreach (DataRow _kvdr in _KVDS.KeyValueTable) {
                Row row = table.AddRow();
                row.HeadingFormat = false;
                row.Format.Alignment = ParagraphAlignment.Center;
                row.Format.Font.Bold = false;
                row.Cells[0].AddParagraph((string)_kvdr["Key"]);
                row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[1].AddParagraph((string)_kvdr["Value"]);
                row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            }

            _reportprogress = 4;
            ProgressChange();


            //----------------------------------Truecrypt Header ----------------------------------------

            if (_VideoTable != null && _VideoTable.Rows.Count > 0 && !string.IsNullOrEmpty(_VideoTable.Rows[0]["TrueAntiStegano"].ToString())) {
                // The field is split on CRLF with empty entries dropped; a value with the lines A,
                // blank and B gives two items, A and B.
                string[] tstring = _VideoTable.Rows[0]["TrueAntiStegano"].ToString().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                // The string array binds as the params object array of string.Format, so item 0
                // fills {0}, item 1 fills {1}, and so on; fewer items than placeholders raises
                // FormatException, which Perform reports.
                string text = string.Format(Forensic_Video_Report.Properties.Resources.TruecryptContainerHeaderBeginAtFileoffset0Truecrypt, tstring);
                para = section.AddParagraph();
                para.AddText(Forensic_Video_Report.Properties.Resources.TruecryptHiddenVideoFileInformation);
                para.Format.Font.Size = 18;
                para.Style = "Reference";
                para.Format.Font.Bold = true;
                para.Format.OutlineLevel = OutlineLevel.Level2;

                para = section.AddParagraph();
                para.AddText(text);
                para.Format.Font.Size = 10;
                para.Style = "Reference";
                para.Format.Font.Bold = false;
                para.Format.OutlineLevel = OutlineLevel.BodyText;


                _reportprogress = 6;
                ProgressChange();
            }
            //----------------------------------Mediainfo Header ----------------------------------------

            if (_ReportMediainfo) {
                // Retrive MediaInfoDataSet
                ms = new MemoryStream((byte[])_VideoTable.Rows[0]["MediaInfoDataSet"]);
                // ReadXml loads the stream built on the line above; a DBNull column makes that
                // byte array cast throw first, ending the report in Perform's catch.
                _MDSSet.ReadXml(ms);
                _reportprogress = 8;
                ProgressChange();
                cMITemplate = new clMediaInfoTemplate();
                // ApplyTemplate receives the data set by ref with the chosen template name; the
                // three views that follow show only rows whose Set column equals 1, in table
                // order.
                cMITemplate.ApplyTemplate(ref _MDSSet, _MediaInfoSetName);
                dvVideoContainer = new DataView(_MDSSet.GeneralMediaInfoDataTable);
                dvVideoContainer.RowFilter = "Set = 1";
                dvVideoVideo = new DataView(_MDSSet.VideoMediaInfoDataTable);
                dvVideoVideo.RowFilter = "Set = 1";
                dvVideoAudio = new DataView(_MDSSet.AudioMediaInfoDataTable);
                dvVideoAudio.RowFilter = "Set = 1";

                para = section.AddParagraph();
                para.AddText(Forensic_Video_Report.Properties.Resources.VideoInformation);
                para.Format.Font.Size = 18;
                para.Style = "Reference";
                para.Format.Font.Bold = true;
                para.Format.OutlineLevel = OutlineLevel.Level2;

                //---------------Container--------------
                para = section.AddParagraph();
                para.AddText(Forensic_Video_Report.Properties.Resources.VideoContainerInformation);
                para.Format.Font.Size = 14;
                para.Style = "Reference";
                para.Format.Font.Bold = true;
                para.Format.OutlineLevel = OutlineLevel.Level3;

                // The container, video and audio tables each use two 8 cm columns, with the name
                // on the left and the value on the right.
                table = section.AddTable();
                table.Style = "Table";
                table.Borders.Color = Color.FromCmyk(0, 0, 0, 10);
                table.Borders.Visible = true;
                table.Borders.Width = 0.25;
                table.Borders.Left.Width = 0.25;
                table.Borders.Right.Width = 0.25;
                table.Rows.LeftIndent = 0;
                table.Borders.Left.Visible = false;
                table.Borders.Right.Visible = false;

                // Before you can add a row, you must define the columns
                column = table.AddColumn("8cm");
                column.Format.Alignment = ParagraphAlignment.Center;

                column = table.AddColumn("8cm");
                column.Format.Alignment = ParagraphAlignment.Center;

                table.LeftPadding = 4;
                table.RightPadding = 4;
                table.TopPadding = 2;
                table.BottomPadding = 2;


                foreach (DataRowView _rvr in dvVideoContainer) {
                    // Each view row is cast back to its typed row so its Name and Value properties
                    // can be read.
                    MediaInfoDataSet.GeneralMediaInfoDataTableRow _dr = (MediaInfoDataSet.GeneralMediaInfoDataTableRow)_rvr.Row;
                    Row row = table.AddRow();
                    row.HeadingFormat = false;
                    row.Format.Alignment = ParagraphAlignment.Center;
                    row.Format.Font.Bold = false;
                    row.Cells[0].AddParagraph(_dr.Name);
                    row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[1].AddParagraph(_dr.Value);
                    row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                }

                //---------------Video Codec--------------
                para = section.AddParagraph();
                para.AddText(Forensic_Video_Report.Properties.Resources.VideoCodecInformation);
                para.Format.Font.Size = 14;
                para.Style = "Reference";
                para.Format.Font.Bold = true;
                para.Format.OutlineLevel = OutlineLevel.Level3;

                table = section.AddTable();
                table.Style = "Table";
                table.Borders.Color = Color.FromCmyk(0, 0, 0, 10);
                table.Borders.Visible = true;
                table.Borders.Width = 0.25;
                table.Borders.Left.Width = 0.25;
                table.Borders.Right.Width = 0.25;
                table.Rows.LeftIndent = 0;
                table.Borders.Left.Visible = false;
                table.Borders.Right.Visible = false;

                // Before you can add a row, you must define the columns
                column = table.AddColumn("8cm");
                column.Format.Alignment = ParagraphAlignment.Center;

                column = table.AddColumn("8cm");
                column.Format.Alignment = ParagraphAlignment.Center;

                table.LeftPadding = 4;
                table.RightPadding = 4;
                table.TopPadding = 2;
                table.BottomPadding = 2;


                foreach (DataRowView _rvr in dvVideoVideo) {
                    MediaInfoDataSet.VideoMediaInfoDataTableRow _dr = (MediaInfoDataSet.VideoMediaInfoDataTableRow)_rvr.Row;
                    Row row = table.AddRow();
                    row.HeadingFormat = false;
                    row.Format.Alignment = ParagraphAlignment.Center;
                    row.Format.Font.Bold = false;
                    row.Cells[0].AddParagraph(_dr.Name);
                    row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[1].AddParagraph(_dr.Value);
                    row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                }


                //---------------Audio Codec--------------
                para = section.AddParagraph();
                para.AddText(Forensic_Video_Report.Properties.Resources.AudioCodecInformation);
                para.Format.Font.Size = 14;
                para.Style = "Reference";
                para.Format.Font.Bold = true;
                para.Format.OutlineLevel = OutlineLevel.Level3;

                table = section.AddTable();
                table.Style = "Table";
                table.Borders.Color = Color.FromCmyk(0, 0, 0, 10);
                table.Borders.Visible = true;
                table.Borders.Width = 0.25;
                table.Borders.Left.Width = 0.25;
                table.Borders.Right.Width = 0.25;
                table.Rows.LeftIndent = 0;
                table.Borders.Left.Visible = false;
                table.Borders.Right.Visible = false;

                // Before you can add a row, you must define the columns
                column = table.AddColumn("8cm");
                column.Format.Alignment = ParagraphAlignment.Center;

                column = table.AddColumn("8cm");
                column.Format.Alignment = ParagraphAlignment.Center;

                table.LeftPadding = 4;
                table.RightPadding = 4;
                table.TopPadding = 2;
                table.BottomPadding = 2;


                foreach (DataRowView _rvr in dvVideoAudio) {
                    MediaInfoDataSet.AudioMediaInfoDataTableRow _dr = (MediaInfoDataSet.AudioMediaInfoDataTableRow)_rvr.Row;
                    Row row = table.AddRow();
                    row.HeadingFormat = false;
                    row.Format.Alignment = ParagraphAlignment.Center;
                    row.Format.Font.Bold = false;
                    row.Cells[0].AddParagraph(_dr.Name);
                    row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[1].AddParagraph(_dr.Value);
                    row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                }
            }


            //----------------------------------Pictures----------------------------------------        
            _reportprogress = 10;
            // The picture section starts at 10 percent, and the frame chunks below move progress
            // toward 80.
            ProgressChange();
            // Collects one frameno and loginfo pair for each frame with a non-empty comment;
            // InsertTablePictureRows fills it, and the appendix prints it.
            _FrameTablePluginLogInfo = new DataTable("PluginLogInfo");
            _FrameTablePluginLogInfo.Columns.Add(new DataColumn("frameno", System.Type.GetType("System.String")));
            _FrameTablePluginLogInfo.Columns.Add(new DataColumn("loginfo", System.Type.GetType("System.String")));


            // The short layout is used when requested or when FramesCountDB reports zero frames;
            // the same condition picks the summary text later.
            if (_ReportShort || _DatabaseClass.FramesCountDB(ID) == 0) {
                para = section.AddParagraph();
                para.AddText(Forensic_Video_Report.Properties.Resources.VideoPictures);
                para.Format.Font.Size = 18;
                para.Style = "Reference";
                para.Format.Font.Bold = true;
                para.Format.OutlineLevel = OutlineLevel.Level2;

                // The count is fixed at 3 to match the three Triple images in this layout.
                _NumberPictures = 3;

                // Grid without borders in three 5,3cm columns: a row numbered 1, 2 and 3, then the
                // three Triple images, then their TripleDuration texts.
                table2 = section.AddTable();
                table2.Style = "Table";
                table2.Borders.Color = Color.FromCmyk(0, 0, 0, 10);
                table2.Borders.Visible = false;
                table2.Rows.LeftIndent = 0;
                table2.LeftPadding = 4;
                table2.RightPadding = 4;
                table2.TopPadding = 0;
                table2.BottomPadding = 4;

                column = table2.AddColumn("5,3cm");
                column.Format.Alignment = ParagraphAlignment.Center;

                column = table2.AddColumn("5,3cm");
                column.Format.Alignment = ParagraphAlignment.Center;

                column = table2.AddColumn("5,3cm");
                column.Format.Alignment = ParagraphAlignment.Center;


                //TableHeader
                Row _htrow = table2.AddRow();
                _htrow.HeadingFormat = false;
                _htrow.Format.Alignment = ParagraphAlignment.Center;
                _htrow.Format.Font.Bold = false;
                _htrow.Cells[0].AddParagraph("1");
                _htrow.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                _htrow.Cells[1].AddParagraph("2");
                _htrow.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                _htrow.Cells[2].AddParagraph("3");
                _htrow.Cells[2].Format.Alignment = ParagraphAlignment.Left;
                // row 2
                Row row = table2.AddRow();
                row.HeadingFormat = false;
                row.Format.Alignment = ParagraphAlignment.Center;
                row.Format.Font.Bold = false;

                // Triple1 to Triple3 hold image bytes on the video row; each goes through a
                // read-only MemoryStream into one cell.
                pict = (byte[])_VideoTable.Rows[0]["Triple1"];
                ms = new MemoryStream(pict, false);
                ms.Position = 0;
                headerpicture = row.Cells[0].AddImage(ms);
                // Unlike the frame tables, these images are always sized by width, to the column
                // width less 14, whatever their orientation.
                headerpicture.Width = (row.Cells[0].Column.Width - 6 - 8);

                pict = (byte[])_VideoTable.Rows[0]["Triple2"];
                ms = new MemoryStream(pict, false);
                ms.Position = 0;
                headerpicture = row.Cells[1].AddImage(ms);
                headerpicture.Width = (row.Cells[1].Column.Width - 6 - 8);

                pict = (byte[])_VideoTable.Rows[0]["Triple3"];
                ms = new MemoryStream(pict, false);
                ms.Position = 0;
                headerpicture = row.Cells[2].AddImage(ms);
                headerpicture.Width = (row.Cells[2].Column.Width - 6 - 8);
                // row3
                row = table2.AddRow();
                row.HeadingFormat = false;
                row.Format.Alignment = ParagraphAlignment.Center;
                row.Format.Font.Bold = false;
                // The duration cells cast the fields straight to string, so a DBNull value throws
                // and is reported by Perform.
                row.Cells[0].AddParagraph((string)_VideoTable.Rows[0]["TripleDuration1"]);
                row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[1].AddParagraph((string)_VideoTable.Rows[0]["TripleDuration2"]);
                row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[2].AddParagraph((string)_VideoTable.Rows[0]["TripleDuration3"]);
                row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
                // The short layout jumps from 10 to 80 percent in a single step.
                _reportprogress = 80;
                ProgressChange();
            } else {

                // _TotalSteps is the frame count plus one and _CurrentStep starts at 1, so 70 *
                // step / total + 10 stays between 10 and 80; multiplying before the integer
                // division keeps fractional steps from collapsing to zero.
                int _TotalSteps = _DatabaseClass.FramesCountDB(ID) + 1;
                int _CurrentStep = 1;
                if (_ReportFullScenes) {
                    _DatabaseClass.ReadSceneDB(ID, ref _SceneTable);

                    // One table per scene row; only the scene whose SCENEID equals the first row's
                    // value gets the VideoPictures heading above its own name.
                    foreach (DataRow _drs in _SceneTable.Rows) {
                        string HeadingText = "";
                        if (_drs["SCENEID"].Equals(_SceneTable.Rows[0]["SCENEID"])) {
                            HeadingText = Forensic_Video_Report.Properties.Resources.VideoPictures;
                        }

                        // SCENEID is unboxed as Int64 and then narrowed to int; unboxing straight
                        // to int would throw InvalidCastException.
                        int FrameTotal = _DatabaseClass.FramesCountDB(ID, (int)(Int64)_drs["SCENEID"]);
                        int InnerChunk = 24;
                        int FrameStep = 0;
                        // Frames are read in chunks of 24: 50 frames give 50/24+1 = 3 passes at
                        // offsets 0, 24 and 48, and 48 frames also give 3, with the last starting
                        // at 48.
                        int NumberOfSteps = (FrameTotal / InnerChunk) + 1;
                        string SceneTitle = (string) _drs["Name"];
                        if (!string.IsNullOrEmpty(HeadingText)) {
                            para = section.AddParagraph();
                            para.AddText(HeadingText);
                            para.Format.Font.Size = 18;
                            para.Style = "Reference";
                            para.Format.Font.Bold = true;
                            para.Format.OutlineLevel = OutlineLevel.Level2;
                        }
                        // The scene name becomes a Level3 heading only when it is not empty.
                        if (!string.IsNullOrEmpty(SceneTitle)) {
                            para = section.AddParagraph();
                            para.AddText(SceneTitle);
                            para.Format.Font.Size = 14;
                            para.Style = "Reference";
                            para.Format.Font.Bold = true;
                            para.Format.OutlineLevel = OutlineLevel.Level3;
                        }

                        table = section.AddTable();
                        table.Style = "Table";
                        table.Borders.Color = Color.FromCmyk(0, 0, 0, 10);
                        table.Borders.Visible = false;
                        table.Rows.LeftIndent = 0;
                        table.LeftPadding = 4;
                        table.RightPadding = 4;
                        table.TopPadding = 2;
                        table.BottomPadding = 2;
                        // Columns match the picture count, one 16 cm column, two 8 cm columns or
                        // three 5,3cm columns, and InsertTablePictureRows fills that many cells
                        // per row.
                        switch (_NumberPictures) {
                            case 1:
                                column = table.AddColumn("16cm");
                                column.Format.Alignment = ParagraphAlignment.Left;
                                break;
                            case 2:
                                column = table.AddColumn("8cm");
                                column.Format.Alignment = ParagraphAlignment.Left;
                                column = table.AddColumn("8cm");
                                column.Format.Alignment = ParagraphAlignment.Left;
                                break;
                            case 3:
                                column = table.AddColumn("5,3cm");
                                column.Format.Alignment = ParagraphAlignment.Left;
                                column = table.AddColumn("5,3cm");
                                column.Format.Alignment = ParagraphAlignment.Left;
                                column = table.AddColumn("5,3cm");
                                column.Format.Alignment = ParagraphAlignment.Left;
                                break;
                        }

                        // Each pass reads up to 24 frames of this scene from offset LC*24, adds
                        // them as picture rows and disposes the chunk table, so only one chunk is
                        // held at a time.
                        for (int LC = 0; LC < NumberOfSteps; LC++) {
                            // Worked example for 50 frames, total 51: the first pass shows
                            // 70*1/51+10 = 11, after 24 rows the step is 25 giving 44, and after
                            // 48 rows it is 49 giving 77.
                            _reportprogress = ((70 * _CurrentStep / _TotalSteps) + 10);
                            ProgressChange();
                            DataTable _FramesTable = new DataTable();
                            FrameStep = LC * InnerChunk;
                            _DatabaseClass.ReadFramesDB(ID, (int)(Int64)_drs["SCENEID"], ref _FramesTable, FrameStep, InnerChunk);
                            InsertTablePictureRows(_NumberPictures, ref _FramesTable, ref table, ref _FrameTablePluginLogInfo);
                            // The step advances by the rows actually read, so an empty final chunk
                            // leaves the next progress value unchanged.
                            _CurrentStep = _CurrentStep + _FramesTable.Rows.Count;
                            _FramesTable.Clear();
                            _FramesTable.Dispose();
                            SceneTitle = "";
                        }
                    }
                } else //Main Scene
                {
                    // Single-table branch: one VideoPictures heading and one table for all frames
                    // of the record, with no scene split.
                    _DatabaseClass.ReadFramesDB(ID, ref _FrameTable);
                    int FrameTotal = _DatabaseClass.FramesCountDB(ID);
                    int InnerChunk = 24;
                    int FrameStep = 0;
                    // Same chunking as the scene branch, with FramesCountDB(ID) counted over the
                    // whole record.
                    int NumberOfSteps = (FrameTotal / InnerChunk) + 1;
                    string HeadingText = Forensic_Video_Report.Properties.Resources.VideoPictures;
                    para = section.AddParagraph();
                    para.AddText(HeadingText);
                    para.Format.Font.Size = 18;
                    para.Style = "Reference";
                    para.Format.Font.Bold = true;
                    para.Format.OutlineLevel = OutlineLevel.Level2;

                    table = section.AddTable();
                    table.Style = "Table";
                    table.Borders.Color = Color.FromCmyk(0, 0, 0, 10);
                    table.Borders.Visible = false;
                    table.Rows.LeftIndent = 0;
                    table.LeftPadding = 4;
                    table.RightPadding = 4;
                    table.TopPadding = 2;
                    table.BottomPadding = 2;
                    switch (_NumberPictures) {
                        case 1:
                            column = table.AddColumn("16cm");
                            column.Format.Alignment = ParagraphAlignment.Left;
                            break;
                        case 2:
                            column = table.AddColumn("8cm");
                            column.Format.Alignment = ParagraphAlignment.Left;
                            column = table.AddColumn("8cm");
                            column.Format.Alignment = ParagraphAlignment.Left;
                            break;
                        case 3:
                            column = table.AddColumn("5,3cm");
                            column.Format.Alignment = ParagraphAlignment.Left;
                            column = table.AddColumn("5,3cm");
                            column.Format.Alignment = ParagraphAlignment.Left;
                            column = table.AddColumn("5,3cm");
                            column.Format.Alignment = ParagraphAlignment.Left;
                            break;
                    }
                    // Reads frames by record only, without a scene filter, using the same offsets,
                    // progress formula and shared PictureCounter.
                    for (int LC = 0; LC < NumberOfSteps; LC++) {
                        _reportprogress = ((70 * _CurrentStep / _TotalSteps) + 10);
                        ProgressChange();
                        DataTable _FramesTable = new DataTable();
                        FrameStep = LC * InnerChunk;
                        _DatabaseClass.ReadFramesDB(ID, ref _FramesTable, FrameStep, InnerChunk);
                        InsertTablePictureRows(_NumberPictures, ref _FramesTable, ref table, ref _FrameTablePluginLogInfo);
                        _CurrentStep = _CurrentStep + _FramesTable.Rows.Count;
                        _FramesTable.Clear();
                        _FramesTable.Dispose();
                        HeadingText = "";
                    }
                }
            }
            // Write Summary
            if (_ReportShort || _DatabaseClass.FramesCountDB(ID) == 0) {
                // Summary heading; the frame count in the text below is 3 in the short layout and
                // FramesCountDB(ID) otherwise.
                para = section.AddParagraph();
                para.AddText(Forensic_Video_Report.Properties.Resources.Summary);
                para.Format.Font.Size = 18;
                para.Style = "Reference";
                para.Format.Font.Bold = true;
                para.Format.OutlineLevel = OutlineLevel.Level2;

                para = section.AddParagraph();
                // The constant 3 matches the three Triple images placed in the short layout.
                para.AddText(String.Format(Forensic_Video_Report.Properties.Resources.AllThingsDoneCorrectly0FramesAreWrittenToReportSign, 3));
                para.Format.Font.Size = 10;
                para.Style = "Reference";
                para.Format.Font.Bold = false;
                para.Format.OutlineLevel = OutlineLevel.BodyText;

            } else {
                para = section.AddParagraph();
                para.AddText(Forensic_Video_Report.Properties.Resources.Summary);
                para.Format.Font.Size = 18;
                para.Style = "Reference";
                para.Format.Font.Bold = true;
                para.Format.OutlineLevel = OutlineLevel.Level2;

                para = section.AddParagraph();
                // The frame count is queried again here, so it reflects the database at this
                // moment.
                para.AddText(String.Format(Forensic_Video_Report.Properties.Resources.AllThingsDoneCorrectly0FramesAreWrittenToReportSign, _DatabaseClass.FramesCountDB(ID)));
                para.Format.Font.Size = 10;
                para.Style = "Reference";
                para.Format.Font.Bold = false;
                para.Format.OutlineLevel = OutlineLevel.BodyText;
            }
            // Progress is 90 after the summary; Perform sends 100 only after the file is saved.
            _reportprogress = 90;
            ProgressChange();
            //Plugin log appendix
            if (_LogInfo && _FrameTablePluginLogInfo.Rows.Count > 0) {
                // The appendix starts on a new page and is added only when _LogInfo is set and at
                // least one frame had a comment.
                section.AddPageBreak();
                string text = Forensic_Video_Report.Properties.Resources.AppendixA;
                para = section.AddParagraph();
                para.AddText(text);
                para.Format.Font.Size = 22;
                para.Style = "Reference";
                para.Format.Font.Bold = true;
                para.Format.OutlineLevel = OutlineLevel.Level2;

                text = Forensic_Video_Report.Properties.Resources.ForensicLog;
                para = section.AddParagraph();
                para.AddText(text);
                para.Format.Font.Size = 18;
                para.Style = "Reference";
                para.Format.Font.Bold = true;
                para.Format.OutlineLevel = OutlineLevel.Level3;
                table = section.AddTable();
                table.Style = "Table";
                table.Borders.Color = Color.FromCmyk(0, 0, 0, 10);
                table.Borders.Visible = true;
                table.Borders.Width = 0.25;
                table.Borders.Left.Width = 0.25;
                table.Borders.Right.Width = 0.25;
                table.Rows.LeftIndent = 0;
                table.Borders.Left.Visible = false;
                table.Borders.Right.Visible = false;
                // A 3 cm frame number column and a 13 cm description column, together the same 16
                // cm width as the other tables.
                column = table.AddColumn("3cm");
                column.Format.Alignment = ParagraphAlignment.Center;
                column = table.AddColumn("13cm");
                column.Format.Alignment = ParagraphAlignment.Center;

                table.LeftPadding = 4;
                table.RightPadding = 4;
                table.TopPadding = 2;
                table.BottomPadding = 2;

                // Create the header of the table
                Row row = table.AddRow();
                // HeadingFormat true marks this as the table's heading row, which MigraDoc repeats
                // at the top of each page the table spans.
                row.HeadingFormat = true;
                row.Format.Alignment = ParagraphAlignment.Center;
                row.Format.Font.Bold = true;
                row.Cells[0].AddParagraph(Forensic_Video_Report.Properties.Resources.FrameLog);
                row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[1].AddParagraph(Forensic_Video_Report.Properties.Resources.FrameDescription);
                row.Cells[1].Format.Alignment = ParagraphAlignment.Left;

                foreach (DataRow _dr in _FrameTablePluginLogInfo.Rows) {
                    row = table.AddRow();
                    row.HeadingFormat = false;
                    row.Format.Alignment = ParagraphAlignment.Center;
                    row.Format.Font.Bold = false;
                    // frameno holds the PictureCounter value printed above that frame, so each
                    // entry points back to a picture number in the report.
                    row.Cells[0].AddParagraph((string)_dr["frameno"]);
                    row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[1].AddParagraph((string)_dr["loginfo"]);
                    row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                }
            }

            //---------------------Trial Version Insert------------------------------------
            if (_TrialMode) {
                // The trial watermark is a text frame in the primary header, so it appears on
                // every page that uses that header; it is placed top and center relative to the
                // margins.
                MigraDocCore.DocumentObjectModel.Shapes.TextFrame TrialText = section.Headers.Primary.AddTextFrame();
                Paragraph txt = TrialText.AddParagraph("Trial\r\nVersion\r\nTrial\r\nVersion");
                txt.Format.Font.Size = 80;
                txt.Format.Font.Bold = true;
                // CMYK 0,0,0,14 gives a light grey for the 80 pt bold text.
                txt.Format.Font.Color = Color.FromCmyk(0, 0, 0, 14);
                txt.Format.Alignment = ParagraphAlignment.Center;
                TrialText.Top = MigraDocCore.DocumentObjectModel.Shapes.ShapePosition.Top;
                TrialText.Left = MigraDocCore.DocumentObjectModel.Shapes.ShapePosition.Center;
                TrialText.RelativeHorizontal = MigraDocCore.DocumentObjectModel.Shapes.RelativeHorizontal.Margin;
                TrialText.RelativeVertical = MigraDocCore.DocumentObjectModel.Shapes.RelativeVertical.Margin;
            }
        }

        /// <summary>
        /// Lays out one chunk of frame rows in tableVideoPictures, NoPictures per table row, from
        /// left to right. Each cell gets the running PictureCounter, the frame image and its
        /// timestamp, and a frame with a non-empty comment also adds a log row. For example, 5
        /// frames with NoPictures 3 give two rows, the second with two filled cells and one empty.
        /// </summary>
        public void InsertTablePictureRows(int NoPictures, ref DataTable FramesPictures, ref Table tableVideoPictures, ref DataTable _FrameTablePluginLogInfo) {
            int pos = 0;

            // pos advances by NoPictures per table row; with zero frame rows the loop never runs
            // and no table row is added.
            while (pos < FramesPictures.Rows.Count) {
                Row row = tableVideoPictures.AddRow();
                row.HeadingFormat = false;
                row.Format.Alignment = ParagraphAlignment.Center;

                row.Format.Font.Bold = false;
                for (int i = 0; i < NoPictures; i++) {
                    // Guards the last row when the chunk size is not a multiple of NoPictures; the
                    // cells past the end stay empty.
                    if (pos + i < FramesPictures.Rows.Count) {
                        int ThetruePos = pos + i;
                        string tst;
                        // The comment is cast to string, so a DBNull comment throws, while an
                        // empty string skips the log entry.
                        if (((string)FramesPictures.Rows[ThetruePos]["comment"] != "")) {

                            tst = Forensic_Video_Report.Properties.Resources.None;
                            // The PluginDescriptionLongString result replaces the None resource
                            // assigned just above and becomes the log text.
                            tst = PluginDetails.PluginDescriptionLongString((string)FramesPictures.Rows[ThetruePos]["comment"]);
                            DataRow _dr = _FrameTablePluginLogInfo.NewRow();
                            _dr["frameno"] = PictureCounter.ToString();
                            _dr["loginfo"] = tst;
                            _FrameTablePluginLogInfo.Rows.Add(_dr);
                        }

                        row.Cells[i].AddParagraph(PictureCounter.ToString());
                        MigraDocCore.DocumentObjectModel.Shapes.Image header;
                        Byte[] pict = (byte[])FramesPictures.Rows[ThetruePos]["frame"];
                        // The same stream feeds MigraDoc's AddImage and then System.Drawing's
                        // Image.FromStream, which is used only to read the width and height.
                        MemoryStream ms = new MemoryStream(pict, false);
                        ms.Position = 0;
                        header = row.Cells[i].AddImage(ms);
                        System.Drawing.Image image = System.Drawing.Image.FromStream(ms);

                        // Landscape frames get a width, and portrait or square frames a height,
                        // equal to the column width less 14.
                        if (image.Width > image.Height) {
                            header.Width = (row.Cells[i].Column.Width - 6 - 8);
                        } else {
                            header.Height = (row.Cells[i].Column.Width - 6 - 8);
                        }
                        // The System.Drawing image is disposed once its size has been compared.
                        image.Dispose();
                        row.Cells[i].AddParagraph((string)FramesPictures.Rows[ThetruePos]["timestamp"]);
                        row.Cells[i].Format.Alignment = ParagraphAlignment.Left;
                        // Incremented only for frames actually placed, so numbers stay contiguous
                        // across chunks and scenes.
                        PictureCounter++;
                    } //If postion not higher then number of rows
                }
                // Moves one full table row ahead; 24 frames with 2 per row give 12 rows.
                pos = pos + NoPictures;
                //row         
            }
        }// Function
    }// Class
} //Namespace
