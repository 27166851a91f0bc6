using System;
using System.Drawing;
using System.Windows.Forms;

namespace SetupWizard
{
    /// <summary>
    /// Asks for one key. The key pressed sets KeyCode (its virtual key) and KeyName and closes the
    /// dialog; Clear closes it with Clear set; closed otherwise, KeyCode stays -1.
    /// </summary>
    public class frmGetKey : Form
    {
        public string KeyName = string.Empty;
        public int KeyCode = -1;
        public bool Clear = false;

        private Label lblPress;
        private Button butClear;

        public frmGetKey(string title)
        {
            InitializeComponent();

            this.Text = title;
        }

        private void InitializeComponent()
        {
            this.lblPress = new Label();
            this.butClear = new Button();
            this.SuspendLayout();
            // 
            // lblPress
            // 
            this.lblPress.Font = new Font("Verdana", 8.00F * Settings.SetupWizard.FontSize, FontStyle.Regular, GraphicsUnit.Point);
            this.lblPress.Location = new Point(8, 8);
            this.lblPress.Name = "lblPress";
            this.lblPress.Size = new Size(208, 40);
            this.lblPress.Text = "Press a key.";
            this.lblPress.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // butClear
            // 
            this.butClear.Location = new Point(72, 56);
            this.butClear.Name = "butClear";
            this.butClear.Size = new Size(80, 23);
            this.butClear.TabIndex = 0;
            this.butClear.Text = "Clear";
            this.butClear.UseVisualStyleBackColor = true;
            this.butClear.Click += new EventHandler(this.butClear_Click);
            this.butClear.PreviewKeyDown += new PreviewKeyDownEventHandler(this.butClear_PreviewKeyDown);
            // 
            // frmGetKey
            // 
            this.ClientSize = new Size(224, 87);
            this.Controls.Add(this.lblPress);
            this.Controls.Add(this.butClear);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.Name = "frmGetKey";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.KeyDown += new KeyEventHandler(this.frmGetKey_KeyDown);
            this.ResumeLayout(false);
        }

        private void frmGetKey_KeyDown(object sender, KeyEventArgs e)
        {
            // A key that is not on a standard keyboard is passed over.
            if (KeyCodes.KeyToDIK((int)e.KeyCode) == 0)
                return;

            KeyCode = (int)e.KeyCode;
            KeyName = KeyCodes.KeyToString(KeyCode);
            e.Handled = true;
            Close();
        }

        private void butClear_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Tab, the arrows and Enter reach KeyDown too, instead of moving the focus or clicking.
            e.IsInputKey = true;
        }

        private void butClear_Click(object sender, EventArgs e)
        {
            Clear = true;
            Close();
        }
    }
}
