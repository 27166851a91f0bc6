/*
 * A dialog that edits three default folders (emulator, asset and rom paths) and an "Always Show"
 * flag kept in Settings.SetupWizard. On Load it rereads the settings file and fills the fields. OK
 * writes all four values back, creates any folder that does not exist yet and saves. Cancel saves
 * only the flag. Each "..." button replaces its text box with the result of FileIO.SelectFolder,
 * which is given the current text.
 */
namespace SetupWizard
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    public class frmDefaultPaths : Form
    {
        private IContainer components;
        private Label lblEmuPath1;
        private Button butEmuPath1;
        private TextBox txtEmuPath1;
        private Label lblText;
        private Button butCancel;
        private Button butOK;
        private Label lblAssetPath1;
        private Button butAssetPath1;
        private TextBox txtAssetPath1;
        private Label lblRomPath1;
        private Button butRomPath1;
        private TextBox txtRomPath1;
        private CheckBox chkAlwaysShow;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the controls, each browse button beside its text box, and hooks the click and
        /// Load handlers.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmDefaultPaths));
            this.lblEmuPath1 = new Label();
            this.butEmuPath1 = new Button();
            this.txtEmuPath1 = new TextBox();
            this.lblText = new Label();
            this.butCancel = new Button();
            this.butOK = new Button();
            this.lblAssetPath1 = new Label();
            this.butAssetPath1 = new Button();
            this.txtAssetPath1 = new TextBox();
            this.lblRomPath1 = new Label();
            this.butRomPath1 = new Button();
            this.txtRomPath1 = new TextBox();
            this.chkAlwaysShow = new CheckBox();
            base.SuspendLayout();
            this.lblEmuPath1.AutoSize = true;
            this.lblEmuPath1.Location = new Point(12, 0x22);
            this.lblEmuPath1.Name = "lblEmuPath1";
            this.lblEmuPath1.Size = new Size(0x4c, 13);
            this.lblEmuPath1.TabIndex = 8;
            this.lblEmuPath1.Text = "Emulator Path:";
            this.butEmuPath1.Location = new Point(0x13a, 50);
            this.butEmuPath1.Name = "butEmuPath1";
            this.butEmuPath1.Size = new Size(0x24, 20);
            this.butEmuPath1.TabIndex = 7;
            this.butEmuPath1.Text = "...";
            this.butEmuPath1.UseVisualStyleBackColor = true;
            this.butEmuPath1.Click += new EventHandler(this.butEmuPath1_Click);
            this.txtEmuPath1.Location = new Point(12, 50);
            this.txtEmuPath1.Name = "txtEmuPath1";
            this.txtEmuPath1.Size = new Size(0x128, 20);
            this.txtEmuPath1.TabIndex = 6;
            this.lblText.Location = new Point(12, 9);
            this.lblText.Name = "lblText";
            this.lblText.Size = new Size(0x152, 20);
            this.lblText.TabIndex = 5;
            this.lblText.Text = "Select your default paths for importing and downloading:";
            this.butCancel.Location = new Point(0xf3, 0xb6);
            this.butCancel.Name = "butCancel";
            this.butCancel.Size = new Size(0x6b, 0x1b);
            this.butCancel.TabIndex = 10;
            this.butCancel.Text = "Cancel";
            this.butCancel.UseVisualStyleBackColor = true;
            this.butCancel.Click += new EventHandler(this.butCancel_Click);
            this.butOK.Location = new Point(12, 0xb6);
            this.butOK.Name = "butOK";
            this.butOK.Size = new Size(0x6b, 0x1b);
            this.butOK.TabIndex = 9;
            this.butOK.Text = "OK";
            this.butOK.UseVisualStyleBackColor = true;
            this.butOK.Click += new EventHandler(this.butOK_Click);
            this.lblAssetPath1.AutoSize = true;
            this.lblAssetPath1.Location = new Point(12, 0x49);
            this.lblAssetPath1.Name = "lblAssetPath1";
            this.lblAssetPath1.Size = new Size(0x3d, 13);
            this.lblAssetPath1.TabIndex = 13;
            this.lblAssetPath1.Text = "Asset Path:";
            this.butAssetPath1.Location = new Point(0x13a, 0x59);
            this.butAssetPath1.Name = "butAssetPath1";
            this.butAssetPath1.Size = new Size(0x24, 20);
            this.butAssetPath1.TabIndex = 12;
            this.butAssetPath1.Text = "...";
            this.butAssetPath1.UseVisualStyleBackColor = true;
            this.butAssetPath1.Click += new EventHandler(this.butAssetPath1_Click);
            this.txtAssetPath1.Location = new Point(12, 0x59);
            this.txtAssetPath1.Name = "txtAssetPath1";
            this.txtAssetPath1.Size = new Size(0x128, 20);
            this.txtAssetPath1.TabIndex = 11;
            this.lblRomPath1.AutoSize = true;
            this.lblRomPath1.Location = new Point(12, 0x70);
            this.lblRomPath1.Name = "lblRomPath1";
            this.lblRomPath1.Size = new Size(0x39, 13);
            this.lblRomPath1.TabIndex = 0x10;
            this.lblRomPath1.Text = "Rom Path:";
            this.butRomPath1.Location = new Point(0x13a, 0x80);
            this.butRomPath1.Name = "butRomPath1";
            this.butRomPath1.Size = new Size(0x24, 20);
            this.butRomPath1.TabIndex = 15;
            this.butRomPath1.Text = "...";
            this.butRomPath1.UseVisualStyleBackColor = true;
            this.butRomPath1.Click += new EventHandler(this.butRomPath1_Click);
            this.txtRomPath1.Location = new Point(12, 0x80);
            this.txtRomPath1.Name = "txtRomPath1";
            this.txtRomPath1.Size = new Size(0x128, 20);
            this.txtRomPath1.TabIndex = 14;
            this.chkAlwaysShow.AutoSize = true;
            this.chkAlwaysShow.Location = new Point(14, 0x9e);
            this.chkAlwaysShow.Name = "chkAlwaysShow";
            this.chkAlwaysShow.Size = new Size(0x59, 0x11);
            this.chkAlwaysShow.TabIndex = 0x11;
            this.chkAlwaysShow.Text = "Always Show";
            this.chkAlwaysShow.UseVisualStyleBackColor = true;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x16a, 0xe1);
            base.Controls.Add(this.chkAlwaysShow);
            base.Controls.Add(this.lblRomPath1);
            base.Controls.Add(this.butRomPath1);
            base.Controls.Add(this.txtRomPath1);
            base.Controls.Add(this.lblAssetPath1);
            base.Controls.Add(this.butAssetPath1);
            base.Controls.Add(this.txtAssetPath1);
            base.Controls.Add(this.butCancel);
            base.Controls.Add(this.butOK);
            base.Controls.Add(this.lblEmuPath1);
            base.Controls.Add(this.butEmuPath1);
            base.Controls.Add(this.txtEmuPath1);
            base.Controls.Add(this.lblText);
            base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            base.Icon = (Icon)resources.GetObject("$this.Icon");
            base.Name = "frmDefaultPaths";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Default Paths";
            base.Load += new EventHandler(this.frmDefaultPaths_Load);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public frmDefaultPaths()
        {
            this.InitializeComponent();
        }

        private void butAssetPath1_Click(object sender, EventArgs e)
        {
            this.txtAssetPath1.Text = FileIO.SelectFolder(this.txtAssetPath1.Text);
        }

        /// <summary>
        /// The Always Show choice is saved even on Cancel, while the three path boxes are
        /// discarded.
        /// </summary>
        private void butCancel_Click(object sender, EventArgs e)
        {
            Settings.SetupWizard.DefaultPathPrompt = this.chkAlwaysShow.Checked;
            FileIO.WriteSettings();
            base.DialogResult = DialogResult.Cancel;
        }

        private void butEmuPath1_Click(object sender, EventArgs e)
        {
            this.txtEmuPath1.Text = FileIO.SelectFolder(this.txtEmuPath1.Text);
        }

        /// <summary>
        /// Copies all fields into the settings before creating any folder. The three creations
        /// share one try block, so the first failure shows its message and skips the later folders.
        /// For example, an empty emulator box makes CreateDirectory throw and leaves the asset and
        /// rom folders uncreated. The settings are still written and the dialog still returns OK.
        /// </summary>
        private void butOK_Click(object sender, EventArgs e)
        {
            Settings.SetupWizard.EmuPath1 = this.txtEmuPath1.Text;
            Settings.SetupWizard.AssetPath1 = this.txtAssetPath1.Text;
            Settings.SetupWizard.RomPath1 = this.txtRomPath1.Text;
            Settings.SetupWizard.DefaultPathPrompt = this.chkAlwaysShow.Checked;
            try
            {
                if (!Directory.Exists(Settings.SetupWizard.EmuPath1))
                {
                    Directory.CreateDirectory(Settings.SetupWizard.EmuPath1);
                }
                if (!Directory.Exists(Settings.SetupWizard.AssetPath1))
                {
                    Directory.CreateDirectory(Settings.SetupWizard.AssetPath1);
                }
                if (!Directory.Exists(Settings.SetupWizard.RomPath1))
                {
                    Directory.CreateDirectory(Settings.SetupWizard.RomPath1);
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
            FileIO.WriteSettings();
            base.DialogResult = DialogResult.OK;
        }

        private void butRomPath1_Click(object sender, EventArgs e)
        {
            this.txtRomPath1.Text = FileIO.SelectFolder(this.txtRomPath1.Text);
        }

        /// <summary>
        /// Reads the settings file first so the fields show the stored values rather than whatever
        /// is already in memory.
        /// </summary>
        private void frmDefaultPaths_Load(object sender, EventArgs e)
        {
            FileIO.ReadSettings();
            this.txtEmuPath1.Text = Settings.SetupWizard.EmuPath1;
            this.txtAssetPath1.Text = Settings.SetupWizard.AssetPath1;
            this.txtRomPath1.Text = Settings.SetupWizard.RomPath1;
            this.chkAlwaysShow.Checked = Settings.SetupWizard.DefaultPathPrompt;
        }
    }
}
