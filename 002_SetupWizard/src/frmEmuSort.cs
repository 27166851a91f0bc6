/*
 * Modal dialog that asks how the emulator list should be sorted. OK copies the checked radio
 * button into EmulatorSortType and sets DialogResult to OK, which closes a modally shown form.
 * Cancel sets Cancel and leaves the field unchanged, so callers should read EmulatorSortType only
 * after an OK result.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SetupWizard
{
    public class frmEmuSort : Form
    {
        private IContainer components;
        private Button butOK;
        private RadioButton rdoName;
        private GroupBox grpSortBy;
        private RadioButton rdoEmulator;
        private RadioButton rdoCategory;
        private RadioButton rdoSystem;
        private Button butCancel;

        /// <summary>
        /// Only the OK button sets this; before that it keeps its default value.
        /// </summary>
        public EmuSortType EmulatorSortType;

        public frmEmuSort()
        {
            InitializeComponent();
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmEmuSort));
            this.butOK = new Button();
            this.rdoName = new RadioButton();
            this.grpSortBy = new GroupBox();
            this.rdoEmulator = new RadioButton();
            this.rdoCategory = new RadioButton();
            this.rdoSystem = new RadioButton();
            this.butCancel = new Button();
            this.grpSortBy.SuspendLayout();
            this.SuspendLayout();
            // 
            // butOK
            // 
            this.butOK.Location = new Point(7, 114);
            this.butOK.Name = "butOK";
            this.butOK.Size = new Size(126, 23);
            this.butOK.TabIndex = 0;
            this.butOK.Text = "OK";
            this.butOK.UseVisualStyleBackColor = true;
            this.butOK.Click += new EventHandler(this.butOK_Click);
            // 
            // rdoName
            // 
            this.rdoName.AutoSize = true;
            this.rdoName.Location = new Point(13, 19);
            this.rdoName.Name = "rdoName";
            this.rdoName.Size = new Size(53, 17);
            this.rdoName.TabIndex = 1;
            this.rdoName.TabStop = true;
            this.rdoName.Text = "Name";
            this.rdoName.UseVisualStyleBackColor = true;
            // 
            // grpSortBy
            // 
            this.grpSortBy.Controls.Add(this.rdoEmulator);
            this.grpSortBy.Controls.Add(this.rdoCategory);
            this.grpSortBy.Controls.Add(this.rdoSystem);
            this.grpSortBy.Controls.Add(this.rdoName);
            this.grpSortBy.Location = new Point(7, 3);
            this.grpSortBy.Name = "grpSortBy";
            this.grpSortBy.Size = new Size(126, 105);
            this.grpSortBy.TabIndex = 2;
            this.grpSortBy.TabStop = false;
            this.grpSortBy.Text = "Sort By";
            // 
            // rdoEmulator
            // 
            this.rdoEmulator.AutoSize = true;
            this.rdoEmulator.Location = new Point(13, 79);
            this.rdoEmulator.Name = "rdoEmulator";
            this.rdoEmulator.Size = new Size(66, 17);
            this.rdoEmulator.TabIndex = 4;
            this.rdoEmulator.TabStop = true;
            this.rdoEmulator.Text = "Emulator";
            this.rdoEmulator.UseVisualStyleBackColor = true;
            // 
            // rdoCategory
            // 
            this.rdoCategory.AutoSize = true;
            this.rdoCategory.Location = new Point(13, 59);
            this.rdoCategory.Name = "rdoCategory";
            this.rdoCategory.Size = new Size(67, 17);
            this.rdoCategory.TabIndex = 3;
            this.rdoCategory.TabStop = true;
            this.rdoCategory.Text = "Category";
            this.rdoCategory.UseVisualStyleBackColor = true;
            // 
            // rdoSystem
            // 
            this.rdoSystem.AutoSize = true;
            this.rdoSystem.Location = new Point(13, 39);
            this.rdoSystem.Name = "rdoSystem";
            this.rdoSystem.Size = new Size(59, 17);
            this.rdoSystem.TabIndex = 2;
            this.rdoSystem.TabStop = true;
            this.rdoSystem.Text = "System";
            this.rdoSystem.UseVisualStyleBackColor = true;
            // 
            // butCancel
            // 
            this.butCancel.Location = new Point(7, 139);
            this.butCancel.Name = "butCancel";
            this.butCancel.Size = new Size(126, 23);
            this.butCancel.TabIndex = 3;
            this.butCancel.Text = "Cancel";
            this.butCancel.UseVisualStyleBackColor = true;
            this.butCancel.Click += new EventHandler(this.butCancel_Click);
            // 
            // frmEmuSort
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(139, 172);
            this.Controls.Add(this.butCancel);
            this.Controls.Add(this.grpSortBy);
            this.Controls.Add(this.butOK);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "frmEmuSort";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Emulator Sort";
            this.Load += new EventHandler(this.EmuSort_Load);
            this.grpSortBy.ResumeLayout(false);
            this.grpSortBy.PerformLayout();
            this.ResumeLayout(false);
        }

        private void EmuSort_Load(object sender, EventArgs e)
        {
            // Without this no option would be checked, and OK would leave EmulatorSortType at its
            // default.
            rdoName.Checked = true;
        }

        private void butOK_Click(object sender, EventArgs e)
        {
            if (rdoName.Checked)
            {
                EmulatorSortType = EmuSortType.Name;
            }
            else if (rdoSystem.Checked)
            {
                EmulatorSortType = EmuSortType.System;
            }
            else if (rdoCategory.Checked)
            {
                EmulatorSortType = EmuSortType.Category;
            }
            else if (rdoEmulator.Checked)
            {
                EmulatorSortType = EmuSortType.Emulator;
            }
            DialogResult = DialogResult.OK;
        }

        private void butCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
    }
}
