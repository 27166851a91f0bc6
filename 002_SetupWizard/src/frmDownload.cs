/*
 * Yes disables itself, names a temp-folder file after the url's last segment and starts a
 * DownloadFile that reports back through OnDownloadUpdate. Each report moves the bar and the
 * status text. The last report either shows the error and lets Yes retry, or unpacks the file by
 * its extension, deletes it and closes with DialogResult.Yes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace SetupWizard
{
    /// <summary>
    /// Asks whether to download something. Yes downloads the url, showing its progress, and
    /// unpacks an archive into the folder as FileDownloader does; No closes. The Always Show box
    /// raises OnAlwaysShow when changed.
    /// </summary>
    public class frmDownload : Form
    {
        public delegate void AlwaysShowDelegate(bool value);

        public event AlwaysShowDelegate OnAlwaysShow;

        private IContainer components = null;
        private Label lblText;
        private ProgressBar prgDownload;
        private Label lblStatus;
        private CheckBox chkAlwaysShow;
        private Button butYes;
        private Button butNo;

        private string m_url;
        private string m_folder;
        private string m_fileName;
        private DownloadFile m_downloadFile;

        public frmDownload(string type, string text, string url, string folder, bool alwaysShow)
        {
            InitializeComponent();

            m_url = url;
            m_folder = folder;

            this.Text = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(type);
            this.lblText.Text = text;
            this.chkAlwaysShow.Checked = alwaysShow;
            // Hooked only after Checked is set, so the starting value does not raise OnAlwaysShow.
            this.chkAlwaysShow.CheckedChanged += new EventHandler(this.chkAlwaysShow_CheckedChanged);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Set only once Yes is clicked, so it is null when the dialog closes without a
                // download.
                if (m_downloadFile != null)
                    m_downloadFile.Dispose();

                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblText = new Label();
            this.prgDownload = new ProgressBar();
            this.lblStatus = new Label();
            this.chkAlwaysShow = new CheckBox();
            this.butYes = new Button();
            this.butNo = new Button();
            this.SuspendLayout();
            // 
            // lblText
            // 
            this.lblText.Location = new Point(12, 9);
            this.lblText.Name = "lblText";
            this.lblText.Size = new Size(338, 20);
            this.lblText.TabIndex = 3;
            // 
            // prgDownload
            // 
            this.prgDownload.Location = new Point(12, 34);
            this.prgDownload.Name = "prgDownload";
            this.prgDownload.Size = new Size(338, 20);
            // 
            // lblStatus
            // 
            this.lblStatus.BorderStyle = BorderStyle.Fixed3D;
            this.lblStatus.Location = new Point(12, 60);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new Size(338, 20);
            this.lblStatus.Text = "Idle.";
            // 
            // chkAlwaysShow
            // 
            this.chkAlwaysShow.AutoSize = true;
            this.chkAlwaysShow.Location = new Point(14, 88);
            this.chkAlwaysShow.Name = "chkAlwaysShow";
            this.chkAlwaysShow.TabIndex = 2;
            this.chkAlwaysShow.Text = "Always Show";
            this.chkAlwaysShow.UseVisualStyleBackColor = true;
            // 
            // butYes
            // 
            this.butYes.Location = new Point(12, 114);
            this.butYes.Name = "butYes";
            this.butYes.Size = new Size(107, 27);
            this.butYes.TabIndex = 0;
            this.butYes.Text = "Yes";
            this.butYes.UseVisualStyleBackColor = true;
            this.butYes.Click += new EventHandler(this.butYes_Click);
            // 
            // butNo
            // 
            this.butNo.DialogResult = DialogResult.No;
            this.butNo.Location = new Point(243, 114);
            this.butNo.Name = "butNo";
            this.butNo.Size = new Size(107, 27);
            this.butNo.TabIndex = 1;
            this.butNo.Text = "No";
            this.butNo.UseVisualStyleBackColor = true;
            // 
            // frmDownload
            // 
            this.CancelButton = this.butNo;
            this.ClientSize = new Size(362, 153);
            this.Controls.Add(this.lblText);
            this.Controls.Add(this.prgDownload);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.chkAlwaysShow);
            this.Controls.Add(this.butYes);
            this.Controls.Add(this.butNo);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "frmDownload";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void chkAlwaysShow_CheckedChanged(object sender, EventArgs e)
        {
            if (OnAlwaysShow != null)
                OnAlwaysShow(this.chkAlwaysShow.Checked);
        }

        private void butYes_Click(object sender, EventArgs e)
        {
            this.butYes.Enabled = false;

            // The text after the last "/" is the file name: a url ending in /files/pack.zip gives
            // pack.zip in the temp folder. With no "/" the index -1 becomes 0 and the whole url is
            // used.
            m_fileName = Path.Combine(Path.GetTempPath(), m_url.Substring(m_url.LastIndexOf("/") + 1));

            m_downloadFile = new DownloadFile(this, m_url, m_fileName, 0);
            m_downloadFile.OnDownloadUpdate = new DownloadFile.DownloadUpdateCallback(OnDownloadUpdate);
        }

        /// <summary>
        /// A failed download shows its error and Yes tries again; a finished one is unpacked and
        /// closes the dialog.
        /// </summary>
        private void OnDownloadUpdate(long Position, long BytesRead, long TotalBytes, int Percent, long Speed, bool Complete)
        {
            this.prgDownload.Value = Percent;
            // Integer division truncates: 1,536,500 bytes shows as 1500 KB.
            this.lblStatus.Text = string.Format("Downloading {0}, {1} KB of {2} KB ({3} %)", Path.GetFileName(m_fileName), BytesRead / 1024, TotalBytes / 1024, Percent);

            if (!Complete)
                return;

            if (m_downloadFile.ErrorMessage != null)
            {
                this.lblStatus.Text = m_downloadFile.ErrorMessage;
                // Yes is enabled again only here, so a retry builds a new DownloadFile for the
                // same temp name.
                this.butYes.Enabled = true;
                return;
            }

            // Lower-casing makes PACK.ZIP match, and a name without an extension is unpacked too;
            // any other kind is not unpacked but is still deleted below.
            switch (Path.GetExtension(m_fileName).ToLower())
            {
                case "":
                case ".zip":
                case ".7zip":
                case ".7z":
                case ".rar":
                    this.lblStatus.Text = "UnZipping " + Path.GetFileName(m_fileName);
                    this.lblStatus.Refresh();
                    UnzipFile.Un7ZipFile(m_folder, m_fileName, true);
                    break;
            }

            try
            {
                // A failed delete is ignored, so the dialog still closes.
                File.Delete(m_fileName);
            }
            catch { }

            // Setting DialogResult closes the modal dialog.
            this.DialogResult = DialogResult.Yes;
        }
    }
}
