using System;
using System.Drawing;
using System.Windows.Forms;

namespace SetupWizard
{
    /// <summary>
    /// Shows the setting's text when the karaoke program is installed, otherwise a link to the
    /// download page of the "Download" option. The controls are added straight to the main panel.
    /// </summary>
    public class CheckKaraoke : IDisposable
    {
        #region Variable Declarations

        private bool m_disposed;
        private Label m_karaokeLabel;
        private string m_downloadLink;

        #endregion Variable Declarations

        #region Constructor

        public CheckKaraoke(XmlSetting setting, int top)
        {
            int screenWidth = Global.MainPanel.Width;

            if (CheckRegistry.IsKaraokeInstalled())
            {
                m_karaokeLabel = Controls.AddLabel("Installed", setting.Description, "", 0,
                    8, top + 16, screenWidth - 41, 16, ContentAlignment.TopLeft, FontStyle.Regular, false);
            }
            else
            {
                // The link shows the option's text; its tooltip says why the download is needed.
                XmlOption option = setting.GetOption("Download");
                m_downloadLink = option.Url;
                m_karaokeLabel = Controls.AddLink(option, new EventHandler(Control_Click), option.Translation, option.Url, option.Description, 0,
                    8, top + 16, screenWidth - 41, 20, ContentAlignment.TopLeft);
            }

            Global.MainPanel.Controls.Add(m_karaokeLabel);
        }

        #endregion Constructor

        #region Event Handlers

        void Control_Click(object sender, EventArgs e)
        {
            // Opens the download page with the shell's default handler.
            System.Diagnostics.Process.Start(m_downloadLink);
        }

        #endregion Event Handlers

        #region IDisposable Implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only marks the object as disposed; moving on clears the panel of its controls.
        /// </summary>
        private void Dispose(bool disposing)
        {
            m_disposed = true;
        }

        #endregion IDisposable Implementation
    }
}
