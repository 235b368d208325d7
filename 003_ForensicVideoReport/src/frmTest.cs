/*
 * Loads the Standard media template once, shows its general, video and audio tables as grids on
 * three tabs, and saves the whole template on Save. The grids are bound straight to the template's
 * tables, so every edit changes _Template in place and Save only persists it.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Forensic_Video_Report.MediaInfoLib;

namespace Forensic_Video_Report
{
    /// <summary>
    /// Editor of the Standard media template: one page per table (container, video, audio) with
    /// the label and the Set flag of each key. Save writes the template to the user's template
    /// file, which the reports use from then on; Cancel keeps the old one.
    /// </summary>
    public class frmTest : Form
    {
        private const string TemplateName = "Standard";

        private MediaInfoDataSet _Template;
        private TabControl tabTables;
        private Button btSave;
        private Button btCancel;

        public frmTest()
        {
            // The template has to be loaded before InitializeComponent, because the tab pages bind
            // to its tables.
            _Template = clMediaInfoTemplate.LoadTemplate(TemplateName);
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.tabTables = new TabControl();
            this.btSave = new Button();
            this.btCancel = new Button();
            this.SuspendLayout();

            this.tabTables.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tabTables.Location = new System.Drawing.Point(8, 8);
            this.tabTables.Size = new System.Drawing.Size(560, 380);
            this.tabTables.TabPages.Add(TablePage("General", _Template.GeneralMediaInfoDataTable));
            this.tabTables.TabPages.Add(TablePage("Video", _Template.VideoMediaInfoDataTable));
            this.tabTables.TabPages.Add(TablePage("Audio", _Template.AudioMediaInfoDataTable));

            this.btSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btSave.Location = new System.Drawing.Point(412, 396);
            this.btSave.Size = new System.Drawing.Size(75, 23);
            this.btSave.Text = "Save";
            this.btSave.Click += new EventHandler(btSave_Click);

            this.btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btCancel.DialogResult = DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(493, 396);
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.Text = "Cancel";

            this.AcceptButton = this.btSave;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(576, 427);
            this.Controls.Add(this.tabTables);
            this.Controls.Add(this.btSave);
            this.Controls.Add(this.btCancel);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Media template: " + TemplateName;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Key shows which MediaInfo parameter the row is; only Name and Set can be changed.
        /// </summary>
        private static TabPage TablePage(string Title, DataTable Table)
        {
            DataGridView grid = new DataGridView();
            grid.Dock = DockStyle.Fill;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.DataSource = Table;
            // Columns are generated from the bound table only once binding finishes, so setting
            // them right after DataSource would find none.
            grid.DataBindingComplete += delegate
            {
                grid.Columns["Key"].ReadOnly = true;
                grid.Columns["Value"].Visible = false;
            };
            TabPage page = new TabPage(Title);
            page.Controls.Add(grid);
            return page;
        }

        private void btSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Validate commits the cell still being edited into the bound table, so the last
                // change is not lost from the save.
                this.Validate();
                clMediaInfoTemplate.SaveTemplate(_Template, TemplateName);
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                // A failed save leaves the dialog open, so the user can retry or cancel.
                MessageBox.Show(ex.Message, Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
