/*
 * Lays out a fixed 640x202 strip of three side-by-side zoomed picture boxes, each with a "Time:"
 * label beneath it, between two full-width image bars loaded from resources. The boxes and labels
 * are public so outside code can fill them.
 */
namespace Forensic_Video_Report {

    public class ScanUserControl : System.Windows.Forms.UserControl {
        
        private System.ComponentModel.IContainer components = null;
        
        public ScanUserControl() {
            InitializeComponent();
        }
        
        protected override void Dispose(bool disposing) {
            if ((disposing && (this.components != null))) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScanUserControl));
            this.PanelVideo = new System.Windows.Forms.Panel();
            this.PictureBox5 = new System.Windows.Forms.PictureBox();
            this.PictureBoxVideo3 = new System.Windows.Forms.PictureBox();
            this.PictureBoxVideo2 = new System.Windows.Forms.PictureBox();
            this.PictureBoxVideo1 = new System.Windows.Forms.PictureBox();
            this.lblTime3 = new System.Windows.Forms.Label();
            this.lblTime2 = new System.Windows.Forms.Label();
            this.lblTime1 = new System.Windows.Forms.Label();
            this.PictureBox6 = new System.Windows.Forms.PictureBox();
            this.PanelVideo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxVideo3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxVideo2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxVideo1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox6)).BeginInit();
            this.SuspendLayout();

            this.PanelVideo.BackColor = System.Drawing.Color.White;
            this.PanelVideo.Controls.Add(this.PictureBox5);
            this.PanelVideo.Controls.Add(this.PictureBoxVideo3);
            this.PanelVideo.Controls.Add(this.PictureBoxVideo2);
            this.PanelVideo.Controls.Add(this.PictureBoxVideo1);
            this.PanelVideo.Controls.Add(this.lblTime3);
            this.PanelVideo.Controls.Add(this.lblTime2);
            this.PanelVideo.Controls.Add(this.lblTime1);
            this.PanelVideo.Controls.Add(this.PictureBox6);
            this.PanelVideo.Location = new System.Drawing.Point(0, 0);
            this.PanelVideo.Name = "PanelVideo";
            this.PanelVideo.Size = new System.Drawing.Size(640, 201);
            this.PanelVideo.TabIndex = 13;

            this.PictureBox5.Image = ((System.Drawing.Image)(resources.GetObject("PictureBox5.Image")));
            this.PictureBox5.Location = new System.Drawing.Point(0, 162);
            this.PictureBox5.Name = "PictureBox5";
            this.PictureBox5.Size = new System.Drawing.Size(640, 20);
            this.PictureBox5.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.PictureBox5.TabIndex = 23;
            this.PictureBox5.TabStop = false;

            this.PictureBoxVideo3.Location = new System.Drawing.Point(428, 18);
            this.PictureBoxVideo3.Name = "PictureBoxVideo3";
            this.PictureBoxVideo3.Size = new System.Drawing.Size(200, 145);
            this.PictureBoxVideo3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.PictureBoxVideo3.TabIndex = 8;
            this.PictureBoxVideo3.TabStop = false;

            this.PictureBoxVideo2.Location = new System.Drawing.Point(219, 18);
            this.PictureBoxVideo2.Name = "PictureBoxVideo2";
            this.PictureBoxVideo2.Size = new System.Drawing.Size(200, 145);
            this.PictureBoxVideo2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.PictureBoxVideo2.TabIndex = 7;
            this.PictureBoxVideo2.TabStop = false;

            this.PictureBoxVideo1.Location = new System.Drawing.Point(10, 18);
            this.PictureBoxVideo1.Name = "PictureBoxVideo1";
            this.PictureBoxVideo1.Size = new System.Drawing.Size(200, 145);
            this.PictureBoxVideo1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.PictureBoxVideo1.TabIndex = 0;
            this.PictureBoxVideo1.TabStop = false;

            this.lblTime3.AutoSize = true;
            this.lblTime3.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTime3.Location = new System.Drawing.Point(427, 183);
            this.lblTime3.MaximumSize = new System.Drawing.Size(200, 15);
            this.lblTime3.MinimumSize = new System.Drawing.Size(200, 15);
            this.lblTime3.Name = "lblTime3";
            this.lblTime3.Size = new System.Drawing.Size(200, 15);
            this.lblTime3.TabIndex = 15;
            this.lblTime3.Text = "Time:";
            this.lblTime3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            this.lblTime2.AutoSize = true;
            this.lblTime2.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTime2.Location = new System.Drawing.Point(218, 183);
            this.lblTime2.MaximumSize = new System.Drawing.Size(200, 15);
            this.lblTime2.MinimumSize = new System.Drawing.Size(200, 15);
            this.lblTime2.Name = "lblTime2";
            this.lblTime2.Size = new System.Drawing.Size(200, 15);
            this.lblTime2.TabIndex = 14;
            this.lblTime2.Text = "Time:";
            this.lblTime2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            this.lblTime1.AutoSize = true;
            this.lblTime1.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTime1.Location = new System.Drawing.Point(9, 183);
            this.lblTime1.MaximumSize = new System.Drawing.Size(200, 15);
            this.lblTime1.MinimumSize = new System.Drawing.Size(200, 15);
            this.lblTime1.Name = "lblTime1";
            this.lblTime1.Size = new System.Drawing.Size(200, 15);
            this.lblTime1.TabIndex = 13;
            this.lblTime1.Text = "Time:";
            this.lblTime1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            this.PictureBox6.Image = ((System.Drawing.Image)(resources.GetObject("PictureBox6.Image")));
            this.PictureBox6.Location = new System.Drawing.Point(0, -1);
            this.PictureBox6.Name = "PictureBox6";
            this.PictureBox6.Size = new System.Drawing.Size(640, 20);
            this.PictureBox6.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.PictureBox6.TabIndex = 21;
            this.PictureBox6.TabStop = false;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.PanelVideo);
            this.Name = "ScanUserControl";
            this.Size = new System.Drawing.Size(640, 202);
            this.PanelVideo.ResumeLayout(false);
            this.PanelVideo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxVideo3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxVideo2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxVideo1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox6)).EndInit();
            this.ResumeLayout(false);
        }
        public System.Windows.Forms.Panel PanelVideo;
        internal System.Windows.Forms.PictureBox PictureBox5;
        public System.Windows.Forms.PictureBox PictureBoxVideo3;
        public System.Windows.Forms.PictureBox PictureBoxVideo2;
        public System.Windows.Forms.PictureBox PictureBoxVideo1;
        /// <summary>
        /// Equal minimum and maximum sizes pin each label at 200x15, so AutoSize cannot resize it
        /// whatever text it gets.
        /// </summary>
        public System.Windows.Forms.Label lblTime3;
        public System.Windows.Forms.Label lblTime2;
        public System.Windows.Forms.Label lblTime1;
        internal System.Windows.Forms.PictureBox PictureBox6;
    }
}
