using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX.DirectInput;

namespace SetupWizard
{
    /// <summary>
    /// Asks for one joystick input. It polls the attached game controllers through DirectInput;
    /// the first button pressed, axis pushed or POV direction sets JoyValue as
    /// RalveRix.GetJoyString reads it (a button's number from 1; 200-203 an axis left, right, up,
    /// down; 300-303 the POV) and JoyName, and closes the dialog; Clear closes it with Clear set;
    /// closed otherwise, JoyValue stays -1.
    /// </summary>
    public class frmGetJoy : Form
    {
        public string JoyName = string.Empty;
        public int JoyValue = -1;
        public bool Clear = false;

        private IContainer components = null;
        private Label lblPress;
        private Button butClear;
        private Timer tmrPoll;
        private List<Device> m_devices = new List<Device>();

        public frmGetJoy(string title)
        {
            InitializeComponent();

            this.Text = title;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (Device device in m_devices)
                    device.Dispose();
                m_devices.Clear();

                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.lblPress = new Label();
            this.butClear = new Button();
            this.tmrPoll = new Timer(this.components);
            this.SuspendLayout();
            // 
            // lblPress
            // 
            this.lblPress.Font = new Font("Verdana", 8.00F * Settings.SetupWizard.FontSize, FontStyle.Regular, GraphicsUnit.Point);
            this.lblPress.Location = new Point(8, 8);
            this.lblPress.Name = "lblPress";
            this.lblPress.Size = new Size(208, 40);
            this.lblPress.Text = "Press a button or push the stick.";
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
            // 
            // tmrPoll
            // 
            this.tmrPoll.Interval = 50;
            this.tmrPoll.Tick += new EventHandler(this.tmrPoll_Tick);
            // 
            // frmGetJoy
            // 
            this.ClientSize = new Size(224, 87);
            this.Controls.Add(this.lblPress);
            this.Controls.Add(this.butClear);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.Name = "frmGetJoy";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Load += new EventHandler(this.frmGetJoy_Load);
            this.ResumeLayout(false);
        }

        private void frmGetJoy_Load(object sender, EventArgs e)
        {
            foreach (DeviceInstance instance in Manager.GetDevices(DeviceClass.GameControl, EnumDevicesFlags.AttachedOnly))
            {
                try
                {
                    Device device = new Device(instance.InstanceGuid);
                    device.SetDataFormat(DeviceDataFormat.Joystick);
                    device.Acquire();
                    m_devices.Add(device);
                }
                catch
                {
                    // A controller that cannot be opened is left out.
                }
            }

            if (m_devices.Count == 0)
                lblPress.Text = "No game controller is attached.";
            else
                tmrPoll.Enabled = true;
        }

        private void tmrPoll_Tick(object sender, EventArgs e)
        {
            foreach (Device device in m_devices)
            {
                device.Poll();
                int joyValue = GetJoyValue(device.CurrentJoystickState);

                if (joyValue != -1)
                {
                    tmrPoll.Enabled = false;
                    JoyValue = joyValue;
                    JoyName = RalveRix.GetJoyString(joyValue.ToString());
                    Close();
                    return;
                }
            }
        }

        /// <summary>
        /// -1 while nothing is pressed. An axis counts as pushed in the outer quarter of its
        /// range (0 to 65535); a POV diagonal counts as the direction anticlockwise of it (up-right as up).
        /// </summary>
        private static int GetJoyValue(JoystickState state)
        {
            byte[] buttons = state.GetButtons();
            for (int i = 0; i < buttons.Length; i++)
            {
                if ((buttons[i] & 0x80) != 0)
                    return i + 1;
            }

            if (state.X < 16384)
                return 200;
            if (state.X > 49151)
                return 201;
            if (state.Y < 16384)
                return 202;
            if (state.Y > 49151)
                return 203;

            int pov = state.GetPointOfView()[0];
            if (pov != -1)
            {
                // Up, right, down, left in hundredths of a degree clockwise from up.
                int[] povValues = { 302, 301, 303, 300 };
                return povValues[(pov % 36000) / 9000];
            }
            return -1;
        }

        private void butClear_Click(object sender, EventArgs e)
        {
            Clear = true;
            Close();
        }
    }
}
