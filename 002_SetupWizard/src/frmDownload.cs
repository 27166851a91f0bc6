using System;
using System.Windows.Forms;

namespace SetupWizard
{
    // Only what compiles for now: the issue "Downloads: emulators, themes, and the download
    // prompts" makes it real.
    public class frmDownload : Form
    {
        public delegate void AlwaysShowDelegate(bool value);

        public event AlwaysShowDelegate OnAlwaysShow;

        public frmDownload(string type, string text, string url, string folder, bool alwaysShow)
        {
        }
    }
}
