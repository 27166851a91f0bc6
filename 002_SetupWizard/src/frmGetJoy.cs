using System.Windows.Forms;

namespace SetupWizard
{
    // Only what compiles for now: the issue "Keys and joysticks: capture dialogs, key names and
    // the DirectInput replacement" makes it real.
    public class frmGetJoy : Form
    {
        public string JoyName = string.Empty;
        public int JoyValue = -1;
        public bool Clear = false;

        public frmGetJoy(string title)
        {
            Text = title;
        }
    }
}
