/*
 * Checks a wizard's saved configuration and lists the results in a rich text box on the shared
 * main panel, with a Print button and a Verify button below it. Verify walks every section of the
 * supplied section array, skips the overview modes and any name containing "?", and sends each
 * section to a type-specific checker or straight to ProcessSetting. The per-item checkers
 * (emulators, emulator groups, HTML and external applications) loop over numbered slots in the INI
 * file and re-run the section's settings once for each enabled slot. ProcessSetting reads each
 * setting's INI value and hands it to file, folder, multi-folder or logo checks, which append red
 * lines for problems under blue headings. The box's RTF is copied to Global.VerifyText on every
 * change and loaded back from it when the page is built, so the log survives leaving and
 * revisiting the page.
 */
namespace SetupWizard
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using System.Drawing;

    public class VerifySetup : IDisposable
    {
        private bool m_disposed;
        /// <summary>
        /// Line break appended after every log line.
        /// </summary>
        private string m_newLine = Environment.NewLine;
        /// <summary>
        /// Sections walked by butVerify_Click; kept from the constructor.
        /// </summary>
        private XmlSectionArray m_sectionArray;
        private RichTextBox m_rtbVerify;
        private Button m_butPrint;
        private Button m_butVerify;

        /// <summary>
        /// Builds the box and both buttons and adds them to Global.MainPanel; top is the y position
        /// of the box. The box fills the panel width less 16 px on each side. Its height leaves
        /// room for one button row plus margins: with a panel height of 400, top 50 and a button
        /// height of 23, the box is 311 high, the buttons sit at y 369 and end at 392, leaving 8 px
        /// below.
        /// </summary>
        public VerifySetup(XmlSectionArray section, int top)
        {
            // Form global variables.
            this.m_sectionArray = section;

            // Utility variables.
            int panelWidth = Global.MainPanel.Width;
            int panelHeight = Global.MainPanel.Height;
            Size butPrintSize = Controls.GetDefaultTextSize("Print...");
            Size butVerifySize = Controls.GetDefaultTextSize("Verify");

            // Create 'Verify Setup' RichTextBox.
            m_rtbVerify = new RichTextBox();
            m_rtbVerify.Font = new Font("Courier", 10 * Settings.SetupWizard.FontSize, FontStyle.Regular, GraphicsUnit.Point);
            m_rtbVerify.Location = new Point(16, top);
            m_rtbVerify.Multiline = true;
            m_rtbVerify.WordWrap = false;
            m_rtbVerify.AcceptsTab = true;
            m_rtbVerify.ScrollBars = RichTextBoxScrollBars.ForcedBoth;
            m_rtbVerify.Size = new Size(panelWidth - 32, panelHeight - top - butPrintSize.Height - 16);
            m_rtbVerify.SelectionFont = new Font("Courier", 10 * Settings.SetupWizard.FontSize, FontStyle.Regular);
            m_rtbVerify.SelectionColor = Color.Black;
            // Restores the log kept from an earlier visit. The TextChanged handler is attached
            // only afterwards, so this assignment does not write the text straight back to
            // Global.VerifyText.
            m_rtbVerify.Rtf = Global.VerifyText;
            m_rtbVerify.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            m_rtbVerify.TextChanged += new EventHandler(rtbVerify_TextChanged);

            // Create 'Print...' button.
            m_butPrint = new Button();
            m_butPrint.Font = new Font("Verdana", 8 * Settings.SetupWizard.FontSize, FontStyle.Regular, GraphicsUnit.Point);
            m_butPrint.FlatStyle = FlatStyle.System;
            m_butPrint.Location = new Point(16, m_rtbVerify.Top + m_rtbVerify.Height + 8);
            m_butPrint.Name = "butPrint";
            m_butPrint.Size = new Size(butPrintSize.Width, butPrintSize.Height);
            m_butPrint.Text = "Print...";
            m_butPrint.Click += new EventHandler(butPrint_Click);

            // Create 'Verify' button.
            m_butVerify = new Button();
            m_butVerify.Font = new Font("Verdana", 8 * Settings.SetupWizard.FontSize, FontStyle.Regular, GraphicsUnit.Point);
            m_butVerify.FlatStyle = FlatStyle.System;
            // Placed at butPrintSize.Width + 16, which is exactly where the Print button ends, so
            // the two buttons touch.
            m_butVerify.Location = new Point(butPrintSize.Width + 16, m_rtbVerify.Top + m_rtbVerify.Height + 8);
            m_butVerify.Name = "butVerify";
            m_butVerify.Size = new Size(butVerifySize.Width, butVerifySize.Height);
            m_butVerify.Text = "Verify";
            m_butVerify.Click += new EventHandler(butVerify_Click);

            // Set controls back to default font.
            m_rtbVerify.SelectAll();
            m_rtbVerify.SelectionFont = m_rtbVerify.Font;

            // Add controls
            Global.MainPanel.Controls.Add(m_rtbVerify);
            Global.MainPanel.Controls.Add(m_butPrint);
            Global.MainPanel.Controls.Add(m_butVerify);
        }

        /// <summary>
        /// Runs after every append and after Clear. It saves the RTF for the next visit, then moves
        /// the caret to the end with the default font. That way the next SelectionColor and
        /// AppendText pair colours only the new line, and the view scrolls to the latest output.
        /// </summary>
        void rtbVerify_TextChanged(object sender, EventArgs e)
        {
            Global.VerifyText = this.m_rtbVerify.Rtf;
            m_rtbVerify.SelectionLength = 0;
            m_rtbVerify.SelectionStart = m_rtbVerify.Text.Length;
            m_rtbVerify.SelectionFont = m_rtbVerify.Font;
            m_rtbVerify.ScrollToCaret();
        }

        /// <summary>
        /// Prints the plain text (no colours) only when SetPrinterSettings returns true.
        /// </summary>
        private void butPrint_Click(object sender, EventArgs e)
        {
            PrintTextBox printVerify = new PrintTextBox();
            if (printVerify.SetPrinterSettings() == true)
            {
                printVerify.Print(this.m_rtbVerify.Text);
            }
        }

        /// <summary>
        /// Clears the log and rebuilds it from scratch. A section is checked only when its Mode is
        /// not All, Basic, Custom or Search and its Name has no "?". For example, a section with
        /// Mode "Custom" is skipped, and so is one named "Paths?". A null Type is handled like an
        /// unknown one: each setting goes through ProcessSetting on its own.
        /// </summary>
        void butVerify_Click(object sender, EventArgs e)
        {
            m_rtbVerify.Clear();
            foreach (XmlSection section in m_sectionArray.SectionArray)
            {
                if (section.Mode != "All" && section.Mode != "Basic" && 
                    section.Mode != "Custom" && section.Mode != "Search" &&
                    section.Name.LastIndexOf("?") == -1)
                {
                    // The colour is set before each append so that the heading line is blue;
                    // problem lines set red the same way.
                    m_rtbVerify.SelectionColor = Color.Blue;
                    m_rtbVerify.AppendText("Verifying " + section.Translation + "..." + m_newLine);
                    if (section.Type != null)
                    {
                        switch (section.Type.ToLower())
                        {
                            case "emusetup":
                                CheckEmulators(section);
                                break;
                            case "emugroups":
                                CheckEmulatorGroups(section);
                                break;
                            case "htmlapps":
                                CheckHTMLApps(section);
                                break;
                            case "daphne":
                                CheckDaphne(section);
                                break;
                            case "extapps":
                                CheckExternalApps(section);
                                break;
                            case "radiostations":
                                CheckRadioStations(section);
                                break;
                            case "newsfeeds":
                                CheckNewsFeeds(section);
                                break;
                            default:
                                foreach (XmlSetting setting in section.SettingArray)
                                {
                                    ProcessSetting(setting);
                                }
                                break;
                        }
                    }
                    else
                    {
                        foreach (XmlSetting setting in section.SettingArray)
                        {
                            ProcessSetting(setting);
                        }
                    }
                }
            }
            m_rtbVerify.SelectionColor = Color.Blue;
            m_rtbVerify.AppendText("Finished!" + m_newLine);
        }

        /// <summary>
        /// Reads the setting's value from the INI file using its IniSection and IniName, then
        /// checks it by Type, ignoring case. "folder" and "mamefolder" are both checked for
        /// existence and for containing at least one file. "multifolder" runs the same two checks
        /// on each ';'-separated part. "filepath" must name an existing file. "logos" must match a
        /// known logo. Any other type produces no output.
        /// </summary>
        private void ProcessSetting(XmlSetting setting)
        {
            string path;
            switch (setting.Type.ToLower())
            {
                case "filepath":
                    path = Global.RalveRixIniFile.ReadString(setting.IniSection, setting.IniName);
                    CheckFileExists(setting.Name, path);
                    break;
                case "mamefolder":
                case "folder":
                    path = Global.RalveRixIniFile.ReadString(setting.IniSection, setting.IniName);
                    CheckPathExists(setting.Name, path);
                    CheckFileCount(setting.Name, path, "*.*");
                    break;
                case "multifolder":
                    path = Global.RalveRixIniFile.ReadString(setting.IniSection, setting.IniName);
                    CheckMultiPathExists(setting.Name, path);
                    CheckMultiFileCount(setting.Name, path, "*.*");
                    break;
                case "logos":
                    string logoName = Global.RalveRixIniFile.ReadString(setting.IniSection, setting.IniName);
                    CheckLogoExists(setting.Name, logoName);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Tries slots Emulator_1 to Emulator_255. Only slots whose Enabled value reads true get a
        /// heading with their STARTPAGENAME and a run of the section's settings. Before each
        /// setting is processed, RalveRix.FixSectionNames is given the zero-based index i (slot
        /// Emulator_3 passes 2).
        /// </summary>
        private void CheckEmulators(XmlSection section)
        {
            for (int i = 0; i < 255; i++) // max emulators
            {
                string sectionName = string.Format("Emulator_{0}", i + 1);

                // Called for each slot's section name before that slot's values are read.
                Global.RalveRixIniFile.EnumerateSectionArray(sectionName);

                bool enabled = Global.RalveRixIniFile.ReadBoolean(sectionName, "Enabled");
                string startPageName = Global.RalveRixIniFile.ReadString(sectionName, "STARTPAGENAME");

                if (enabled == true)
                {
                    m_rtbVerify.SelectionColor = Color.Blue;
                    m_rtbVerify.AppendText(string.Format("Verifying Emulator {0}: {1}...", i + 1, startPageName) + m_newLine);

                    foreach (XmlSetting setting in section.SettingArray)
                    {
                        RalveRix.FixSectionNames(setting, i);
                        ProcessSetting(setting);
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as CheckEmulators, over EmulatorGroup_1 to EmulatorGroup_30, with no
        /// per-group name in the heading.
        /// </summary>
        private void CheckEmulatorGroups(XmlSection section)
        {
            for (int i = 0; i < 30; i++) // max emulator groups
            {
                string sectionName = string.Format("EmulatorGroup_{0}", i + 1);

                Global.RalveRixIniFile.EnumerateSectionArray(sectionName);

                bool enabled = Global.RalveRixIniFile.ReadBoolean(sectionName, "Enabled");

                if (enabled == true)
                {
                    m_rtbVerify.SelectionColor = Color.Blue;
                    m_rtbVerify.AppendText(string.Format("Verifying Emulator Group {0}...", i + 1) + m_newLine);

                    foreach (XmlSetting setting in section.SettingArray)
                    {
                        RalveRix.FixSectionNames(setting, i);
                        ProcessSetting(setting);
                    }
                }
            }
        }

        /// <summary>
        /// Six slots are held as numbered keys inside one HTMLApplications section
        /// (Enabled_1/Name_1 to Enabled_6/Name_6), not as separate sections. Each enabled slot runs
        /// the section's settings with the zero-based index i passed to FixSectionNames.
        /// </summary>
        private void CheckHTMLApps(XmlSection section)
        {
            for (int i = 0; i < 6; i++) // max html apps
            {
                bool enabled = Global.RalveRixIniFile.ReadBoolean("HTMLApplications", "Enabled_" + (i + 1));
                string name;

                if (enabled == true)
                {
                    name = Global.RalveRixIniFile.ReadString("HTMLApplications", "Name_" + (i + 1));
                    m_rtbVerify.SelectionColor = Color.Blue;
                    m_rtbVerify.AppendText(string.Format("Verifying HTML Application {0}: {1}...", i + 1, name) + m_newLine);

                    foreach (XmlSetting setting in section.SettingArray)
                    {
                        RalveRix.FixSectionNames(setting, i);
                        ProcessSetting(setting);
                    }
                }
            }
        }

        /// <summary>
        /// Has a single configuration, so the settings are processed once with no slot loop.
        /// </summary>
        private void CheckDaphne(XmlSection section)
        {
            foreach (XmlSetting setting in section.SettingArray)
            {
                ProcessSetting(setting);
            }
        }

        /// <summary>
        /// Same as CheckHTMLApps, for 25 slots in the ExternalApplications section.
        /// </summary>
        private void CheckExternalApps(XmlSection section)
        {
            for (int i = 0; i < 25; i++) // max external apps
            {
                bool enabled = Global.RalveRixIniFile.ReadBoolean("ExternalApplications", "Enabled_" + (i + 1));
                string name;

                if (enabled == true)
                {
                    name = Global.RalveRixIniFile.ReadString("ExternalApplications", "Name_" + (i + 1));
                    m_rtbVerify.SelectionColor = Color.Blue;
                    m_rtbVerify.AppendText(string.Format("Verifying External Application {0}: {1}...", i + 1, name) + m_newLine);

                    foreach (XmlSetting setting in section.SettingArray)
                    {
                        RalveRix.FixSectionNames(setting, i);
                        ProcessSetting(setting);
                    }
                }
            }
        }

        private void CheckRadioStations(XmlSection section)
        {
        }

        private void CheckNewsFeeds(XmlSection section)
        {
        }

        /// <summary>
        /// Unlike the path checks, an empty value is reported here ("no logo specified"). The name
        /// matches a logo from RalveRix.GetLogos when both have the same file name, ignoring case,
        /// folder and extension. For example, "C:\Logos\Mame.PNG" matches "mame.jpg".
        /// </summary>
        private void CheckLogoExists(string name, string logoName)
        {
            if (string.IsNullOrEmpty(logoName))
            {
                m_rtbVerify.SelectionColor = Color.Red;
                m_rtbVerify.AppendText(string.Format("         {0}: no logo specified.", name) + m_newLine);
                return;
            }

            string[] logos = RalveRix.GetLogos();
            bool found = false;

            for (int i = 0; i < logos.Length; i++)
            {
                if (Path.GetFileNameWithoutExtension(logos[i].ToLower()) == Path.GetFileNameWithoutExtension(logoName.ToLower()))
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                m_rtbVerify.SelectionColor = Color.Red;
                m_rtbVerify.AppendText(string.Format("         {0}: \"{1}\" does not exist.", name, logoName) + m_newLine);
            }
        }

        private bool ContainsPath(string path)
        {
            if (Path.GetFileName(path) == path)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// An empty path is skipped silently. Otherwise the path is passed through
        /// RalveRix.FixFileName, and a red line is written only when FileIO.GetFileCount returns 0
        /// for the pattern. A null or empty pattern becomes "*.*".
        /// </summary>
        private void CheckFileCount(string name, string path, string searchPattern)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            path = RalveRix.FixFileName(path);

            // set default wildcard
            if (string.IsNullOrEmpty(searchPattern))
            {
                searchPattern = "*.*";
            }

            int fileCount = FileIO.GetFileCount(path, searchPattern, true);
            
            if (fileCount == 0)
            {
                m_rtbVerify.SelectionColor = Color.Red;
                m_rtbVerify.AppendText(string.Format("         {0} ({1}): No files found in \"{2}\".", name, searchPattern, path) + m_newLine);
            }
        }

        private void CheckPathExists(string name, string path)
        {
            // Unset paths are not reported. Set ones are normalised as CheckFileCount does.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            path = RalveRix.FixFileName(path);

            if (!Directory.Exists(path))
            {
                m_rtbVerify.SelectionColor = Color.Red;
                m_rtbVerify.AppendText(string.Format("         {0}: \"{1}\" does not exist.", name, path) + m_newLine);
            }
        }

        /// <summary>
        /// An empty path is skipped. A set path is passed through FixFileName and must exist as a
        /// file; a folder of that name is reported as missing.
        /// </summary>
        private void CheckFileExists(string name, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            path = RalveRix.FixFileName(path);

            if (!File.Exists(path))
            {
                m_rtbVerify.SelectionColor = Color.Red;
                m_rtbVerify.AppendText(string.Format("         {0}: \"{1}\" does not exist.", name, path) + m_newLine);
            }
        }

        /// <summary>
        /// Splits a ';'-separated list and reports each missing folder under the same setting name.
        /// For example, "C:\Roms;D:\Roms;" checks two folders. The empty piece after the trailing
        /// ';' is skipped by CheckPathExists.
        /// </summary>
        private void CheckMultiPathExists(string name, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            path = RalveRix.FixFileName(path);

            if (path.IndexOf(";") == -1) // isn't multi-path
            {
                CheckPathExists(name, path);
                return;
            }

            string[] paths = path.Split(';');

            foreach (string multiPath in paths)
            {
                CheckPathExists(name, multiPath);
            }
        }

        /// <summary>
        /// Splits the raw value on ';' and checks each piece. FixFileName is applied to each piece
        /// inside CheckFileCount.
        /// </summary>
        private void CheckMultiFileCount(string name, string path, string wildcard)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            if (path.IndexOf(";") == -1) // isn't multi-path
            {
                CheckFileCount(name, path, wildcard);
                return;
            }

            string[] paths = path.Split(';');
            foreach (string multiPath in paths)
            {
                CheckFileCount(name, multiPath, wildcard);
            }
        }

        private void CheckFileCountMultiWildcard(string name, string path, string wildcard)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            if (string.IsNullOrEmpty(wildcard) || wildcard.IndexOf(";") == -1) // isn't multi-wildcard
            {
                CheckFileCount(name, path, wildcard);
                return;
            }

            string[] wildcards = wildcard.Split(';');
            foreach (string multiWildcard in wildcards)
            {
                CheckFileCount(name, path, multiWildcard);
            }
        }

        /// <summary>
        /// Calls Dispose(true) and then GC.SuppressFinalize.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
            }
            m_disposed = true;
        }
    }
}
