/*
 * Shows the text in a read-only, scrolling box with one OK button that is both the accept and the
 * cancel button, so Enter and Escape also close it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SetupWizard
{
    /// <summary>
    /// The help dialog: a setting's translation as the title and its description as the text.
    /// </summary>
    public class frmInfo : Form
    {
        private IContainer components = null;
        private TextBox txtInfo;
        private Button butOK;

        public frmInfo(string title, string text)
        {
            InitializeComponent();

            this.Text = title;
            // Null becomes empty. "\r\n" is reduced to "\n" first so it is not doubled, then each
            // "\n" becomes Environment.NewLine.
            this.txtInfo.Text = (text == null) ? string.Empty : text.Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
            this.txtInfo.Select(0, 0);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.txtInfo = new TextBox();
            this.butOK = new Button();
            this.SuspendLayout();
            // 
            // txtInfo
            // 
            this.txtInfo.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtInfo.Font = new Font("Verdana", 8.00F * Settings.SetupWizard.FontSize, FontStyle.Regular, GraphicsUnit.Point);
            this.txtInfo.Location = new Point(8, 8);
            this.txtInfo.Multiline = true;
            this.txtInfo.Name = "txtInfo";
            this.txtInfo.ReadOnly = true;
            this.txtInfo.ScrollBars = ScrollBars.Vertical;
            this.txtInfo.Size = new Size(368, 176);
            this.txtInfo.TabIndex = 1;
            // 
            // butOK
            // 
            this.butOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.butOK.DialogResult = DialogResult.OK;
            this.butOK.Location = new Point(296, 192);
            this.butOK.Name = "butOK";
            this.butOK.Size = new Size(80, 23);
            this.butOK.TabIndex = 0;
            this.butOK.Text = "OK";
            this.butOK.UseVisualStyleBackColor = true;
            // 
            // frmInfo
            // 
            this.AcceptButton = this.butOK;
            this.CancelButton = this.butOK;
            this.ClientSize = new Size(384, 223);
            this.Controls.Add(this.txtInfo);
            this.Controls.Add(this.butOK);
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.Name = "frmInfo";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
