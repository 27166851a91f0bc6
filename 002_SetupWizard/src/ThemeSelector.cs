using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SetupWizard
{
    /// <summary>
    /// Lists the theme folders of THEMES on Global.MainPanel with the one in [General] Theme
    /// selected. Choosing a theme writes its folder name there at once.
    /// </summary>
    public class ThemeSelector : IDisposable
    {
        private bool m_disposed = false;
        private ListBox m_lstThemes;

        #region ThemeSelector

        public ThemeSelector(int top)
        {
            int w = Global.MainPanel.Width;
            int h = Global.MainPanel.Height;

            m_lstThemes = new ListBox();
            m_lstThemes.Font = new Font("Verdana", 8 * Settings.SetupWizard.FontSize, FontStyle.Regular, GraphicsUnit.Point);
            m_lstThemes.Location = new Point(16, top);
            m_lstThemes.Name = "lstThemes";
            m_lstThemes.Size = new Size(w - 32, h - top - 8);
            m_lstThemes.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);

            // A missing THEMES folder gives an empty list.
            if (Directory.Exists(Settings.Folders.Themes))
            {
                string[] folders = Directory.GetDirectories(Settings.Folders.Themes);
                Array.Sort(folders);
                foreach (string folder in folders)
                    m_lstThemes.Items.Add(Path.GetFileName(folder));
            }

            // The stored theme is selected before the handler is hooked, so showing it writes
            // nothing. A theme that is not installed leaves nothing selected.
            m_lstThemes.SelectedIndex = m_lstThemes.Items.IndexOf(Global.RalveRixIniFile.ReadString("General", "Theme") ?? "");
            m_lstThemes.SelectedIndexChanged += new EventHandler(lstThemes_SelectedIndexChanged);

            Global.MainPanel.Controls.Add(m_lstThemes);
        }

        #endregion

        #region Events

        void lstThemes_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_lstThemes.SelectedIndex != -1)
                Global.RalveRixIniFile.WriteString("General", "Theme", m_lstThemes.SelectedItem.ToString());
        }

        #endregion

        #region IDisposable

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

        #endregion
    }
}
