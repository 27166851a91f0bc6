using System.Windows.Forms;

namespace SetupWizard
{
    // Only what compiles for now: the issue "Keys and joysticks: capture dialogs, key names and
    // the DirectInput replacement" makes it real.
    public class frmGetKey : Form
    {
        public string KeyName = string.Empty;
        public int KeyCode = -1;
        public bool Clear = false;

        public frmGetKey(string title)
        {
            Text = title;
        }
    }
}
