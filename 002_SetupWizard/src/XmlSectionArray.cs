/*
 * Reads the wizard's page definitions from an XML file into XmlSection objects with their
 * settings, options and defaults, and can write the same tree back in the format it reads. From
 * all pages it picks those that the wizard mode and the custom and search name lists allow, then
 * moves between them on the shared Global.MainPanel, saving each page's ini values before its
 * controls are removed. The two ini files are opened into Global fields by the constructor and
 * released in Dispose, and Settings.SetupWizard carries the page index and the name lists between
 * sessions. The expected order is construction, ReadXmlFile, GetSections, then ShowSection, after
 * which the GoTo methods close one page before showing the next.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace SetupWizard
{
    /// <summary>
    /// The wizard's pages as CONFIG\SetupWizard_[code].xml defines them, and the moving between the
    /// ones the wizard mode shows. It opens RalveRix.ini and custominput.ini for the pages and
    /// releases them in Dispose.
    /// </summary>
    public class XmlSectionArray : IDisposable
    {
        /// <summary>
        /// Every section in file order, whatever the mode. CustomArray and SearchArray hold names
        /// that are compared with each section's Name after Convert.RemoveBrackets.
        /// </summary>
        public List<XmlSection> SectionArray = new List<XmlSection>();
        public List<string> CustomArray = new List<string>();
        public List<string> SearchArray = new List<string>();
        /// <summary>
        /// A section Name that the page being shown may set; only a forward move reads it, and it
        /// is compared with Name as it stands.
        /// </summary>
        public string SectionJump = null;

        /// <summary>
        /// The pages the current mode shows; m_sectionIndex indexes this list, not SectionArray.
        /// </summary>
        private List<XmlSection> m_shownArray = new List<XmlSection>();
        private int m_sectionIndex = 0;
        private XmlSection m_currentSection = null;
        /// <summary>
        /// Set only by ShowCustom and read only in custom mode.
        /// </summary>
        private bool m_hideExtras = false;

        public XmlSectionArray()
        {
            // Both ini files are opened here, before ReadXmlFile(), which reads the language from
            // RalveRix.ini.
            Global.RalveRixIniFile = new IniFile(Settings.Files.RalveRixIni);
            Global.KeyboardIniFile = new IniFile(Settings.Files.CustomInputIni);

            // The custom list starts from the one saved by the last session.
            if (Settings.SetupWizard.CustomArray != null)
                CustomArray.AddRange(Settings.SetupWizard.CustomArray);
        }

        #region Read / Write XML

        /// <summary>
        /// Reads the definition in the language that [General] Language of RalveRix.ini names.
        /// </summary>
        public bool ReadXmlFile()
        {
            string code = Global.LanguageIniNameToCode(Global.RalveRixIniFile.ReadString("General", "Language"));

            // A language that LanguageIniNameToCode cannot map (null) falls back to English.
            return ReadXmlFile((code == null) ? "en" : code);
        }

        /// <summary>
        /// Reads CONFIG\SetupWizard_[code].xml, or the English one when that is missing. False when
        /// no definition can be read.
        /// </summary>
        public bool ReadXmlFile(string code)
        {
            // Cleared first, so a read that fails leaves no pages rather than the old ones.
            SectionArray.Clear();

            string fileName = Path.Combine(Settings.Folders.Config, string.Format("SetupWizard_{0}.xml", code));
            // With code "de", CONFIG\SetupWizard_de.xml is tried first, then
            // CONFIG\SetupWizard_en.xml; if neither exists the result is false with SectionArray
            // empty.
            if (!File.Exists(fileName))
                fileName = Path.Combine(Settings.Folders.Config, "SetupWizard_en.xml");
            if (!File.Exists(fileName))
                return false;

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(fileName);

                // GetElementsByTagName matches descendants at any depth, not only direct children.
                foreach (XmlElement xmlSection in doc.DocumentElement.GetElementsByTagName("Section"))
                {
                    // Absent attributes arrive as null.
                    XmlSection section = new XmlSection(this, GetAttribute(xmlSection, "Name"), GetAttribute(xmlSection, "Translation"),
                        GetAttribute(xmlSection, "Type"), GetAttribute(xmlSection, "Mode"), GetAttribute(xmlSection, "Description"));

                    foreach (XmlElement xmlSetting in xmlSection.GetElementsByTagName("Setting"))
                        section.SettingArray.Add(ReadSetting(xmlSetting));

                    SectionArray.Add(section);
                }
            }
            catch (XmlException)
            {
                // Only malformed XML is caught; the partly filled list is cleared again.
                SectionArray.Clear();
                return false;
            }

            return true;
        }

        private XmlSetting ReadSetting(XmlElement xmlSetting)
        {
            XmlSetting setting = new XmlSetting();
            setting.Name = GetAttribute(xmlSetting, "Name");
            // A missing Translation falls back to Name, and an option's missing IniName does the
            // same.
            setting.Translation = GetAttribute(xmlSetting, "Translation") ?? setting.Name;
            setting.Type = GetAttribute(xmlSetting, "Type");
            setting.Description = GetAttribute(xmlSetting, "Description");
            setting.Default = GetAttribute(xmlSetting, "Default");
            setting.IniSection = GetAttribute(xmlSetting, "IniSection");
            setting.IniName = GetAttribute(xmlSetting, "IniName");
            setting.RegOnly = Convert.StrToBool(GetAttribute(xmlSetting, "RegOnly"));
            setting.Filter = GetAttribute(xmlSetting, "Filter");

            foreach (XmlElement xmlOption in xmlSetting.GetElementsByTagName("Option"))
            {
                XmlOption option = new XmlOption();
                option.Name = GetAttribute(xmlOption, "Name");
                option.Translation = GetAttribute(xmlOption, "Translation") ?? option.Name;
                option.IniName = GetAttribute(xmlOption, "IniName") ?? option.Name;
                option.Url = GetAttribute(xmlOption, "Url");
                option.Description = GetAttribute(xmlOption, "Description");
                option.Jump = GetAttribute(xmlOption, "Jump");
                // The back-reference lets code holding an option reach its setting.
                option.Setting = setting;

                foreach (XmlElement xmlDefault in xmlOption.GetElementsByTagName("Default"))
                {
                    XmlDefault def = new XmlDefault();
                    def.Name = GetAttribute(xmlDefault, "Name");
                    def.Value = GetAttribute(xmlDefault, "Value");
                    option.DefaultArray.Add(def);
                }

                setting.OptionArray.Add(option);
            }

            return setting;
        }

        private static string GetAttribute(XmlElement element, string name)
        {
            // Null rather than an empty string for an absent attribute, so the ?? fallbacks above
            // apply and WriteAttribute leaves the attribute out; an attribute written as empty
            // stays empty.
            return element.HasAttribute(name) ? element.GetAttribute(name) : null;
        }

        /// <summary>
        /// Writes the whole definition, with the defaults as they are now, in the format
        /// ReadXmlFile reads.
        /// </summary>
        public void WriteXmlFile(string fileName, string code)
        {
            XmlWriterSettings writerSettings = new XmlWriterSettings();
            writerSettings.Indent = true;
            // UTF8Encoding(false) writes no byte order mark.
            writerSettings.Encoding = new UTF8Encoding(false);

            using (XmlWriter writer = XmlWriter.Create(fileName, writerSettings))
            {
                writer.WriteStartElement("SetupWizard");
                // ReadXmlFile does not read this attribute; it takes the Section elements under
                // whatever root it finds.
                writer.WriteAttributeString("Language", code);

                foreach (XmlSection section in SectionArray)
                {
                    writer.WriteStartElement("Section");
                    WriteAttribute(writer, "Name", section.Name);
                    WriteAttribute(writer, "Translation", section.Translation);
                    WriteAttribute(writer, "Type", section.Type);
                    WriteAttribute(writer, "Mode", section.Mode);
                    WriteAttribute(writer, "Description", section.Description);

                    foreach (XmlSetting setting in section.SettingArray)
                    {
                        writer.WriteStartElement("Setting");
                        WriteAttribute(writer, "Name", setting.Name);
                        // Translations filled in from Name on reading are written out explicitly,
                        // so a setting with only Name="X" comes back with Translation="X".
                        WriteAttribute(writer, "Translation", setting.Translation);
                        WriteAttribute(writer, "Type", setting.Type);
                        WriteAttribute(writer, "Description", setting.Description);
                        WriteAttribute(writer, "Default", setting.Default);
                        WriteAttribute(writer, "IniSection", setting.IniSection);
                        WriteAttribute(writer, "IniName", setting.IniName);
                        // RegOnly is written only when true; a false value leaves the attribute
                        // out.
                        if (setting.RegOnly)
                            WriteAttribute(writer, "RegOnly", "True");
                        WriteAttribute(writer, "Filter", setting.Filter);

                        foreach (XmlOption option in setting.OptionArray)
                        {
                            writer.WriteStartElement("Option");
                            WriteAttribute(writer, "Name", option.Name);
                            WriteAttribute(writer, "Translation", option.Translation);
                            WriteAttribute(writer, "IniName", option.IniName);
                            WriteAttribute(writer, "Url", option.Url);
                            WriteAttribute(writer, "Description", option.Description);
                            WriteAttribute(writer, "Jump", option.Jump);

                            foreach (XmlDefault def in option.DefaultArray)
                            {
                                writer.WriteStartElement("Default");
                                WriteAttribute(writer, "Name", def.Name);
                                WriteAttribute(writer, "Value", def.Value);
                                writer.WriteEndElement();
                            }
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        private static void WriteAttribute(XmlWriter writer, string name, string value)
        {
            // Null values are left out, so reading the file back gives null for them again.
            if (value != null)
                writer.WriteAttributeString(name, value);
        }

        #endregion

        #region Modes

        /// <summary>
        /// Custom mode with the given section names. hideExtras leaves out the pages of Mode All
        /// and Custom.
        /// </summary>
        public void ShowCustom(string[] customArray, bool hideExtras)
        {
            // The list and flag are replaced, but the shown pages change only when GetSections or
            // a move rebuilds them; the mode itself comes from Settings.
            CustomArray.Clear();
            if (customArray != null)
                CustomArray.AddRange(customArray);
            m_hideExtras = hideExtras;
        }

        /// <summary>
        /// Builds the list of pages shown and starts at the saved index.
        /// </summary>
        public void GetSections()
        {
            m_shownArray = GetShownSections();
            // The saved index is clamped to the list: saved 7 with 5 pages gives 4; with no pages
            // Min gives -1 and Max turns it into 0.
            m_sectionIndex = Math.Max(0, Math.Min(Settings.SetupWizard.SectionIndex, m_shownArray.Count - 1));
        }

        private static bool IsOrdinary(XmlSection section)
        {
            // Any other Mode, null included, is an ordinary page.
            return section.Mode != "All" && section.Mode != "Basic" && section.Mode != "Custom" && section.Mode != "Search";
        }

        /// <summary>
        /// The pages that the wizard mode and the custom and search lists show now, in file order.
        /// </summary>
        private List<XmlSection> GetShownSections()
        {
            List<XmlSection> shownArray = new List<XmlSection>();

            foreach (XmlSection section in SectionArray)
            {
                bool show;
                // Basic shows All and Basic pages; Advanced shows All and ordinary pages but not
                // Basic ones; Custom shows All and Custom pages unless hideExtras, plus ordinary
                // pages named in CustomArray; any other mode shows All and Search pages plus
                // ordinary pages named in SearchArray.
                switch (Settings.SetupWizard.WizardMode)
                {
                    case WizardModes.Basic:
                        show = section.Mode == "All" || section.Mode == "Basic";
                        break;
                    case WizardModes.Advanced:
                        show = section.Mode == "All" || IsOrdinary(section);
                        break;
                    case WizardModes.Custom:
                        show = (!m_hideExtras && (section.Mode == "All" || section.Mode == "Custom")) ||
                            (IsOrdinary(section) && CustomArray.Contains(Convert.RemoveBrackets(section.Name)));
                        break;
                    default:
                        show = section.Mode == "All" || section.Mode == "Search" ||
                            (IsOrdinary(section) && SearchArray.Contains(Convert.RemoveBrackets(section.Name)));
                        break;
                }

                if (show)
                    shownArray.Add(section);
            }

            return shownArray;
        }

        #endregion

        #region Moving

        /// <summary>
        /// Shows the current page: its title and description, then its settings.
        /// </summary>
        public void ShowSection()
        {
            // With no pages nothing is drawn and m_currentSection is left as it was.
            if (m_shownArray.Count == 0)
                return;

            // Clamped again because the index may come from a move past either end.
            m_sectionIndex = Math.Max(0, Math.Min(m_sectionIndex, m_shownArray.Count - 1));
            m_currentSection = m_shownArray[m_sectionIndex];

            // A question page sets the jump again while it draws its options.
            SectionJump = null;
            // The panel is scrolled to the top so the page is drawn from there.
            Global.MainPanel.AutoScrollPosition = new Point(0, 0);

            int height;
            foreach (Control ctrl in Controls.AddTitle(8, m_currentSection.Translation, m_currentSection.Description, true, out height))
                Global.MainPanel.Controls.Add(ctrl);

            // Settings start below the title, 8 pixels down plus the height AddTitle reports.
            m_currentSection.ShowSettings(8 + height);
        }

        /// <summary>
        /// Saves the current page's values and removes it from the panel.
        /// </summary>
        private void CloseSection(bool save)
        {
            // Calls with no page shown do nothing, so the callers need no check.
            if (m_currentSection == null)
                return;

            // Only Dispose passes false, after SaveSettings has already saved.
            if (save)
                m_currentSection.SaveIniValues();

            m_currentSection.Dispose();
            m_currentSection = null;

            // The title and the controls that the page's helper classes added go too.
            while (Global.MainPanel.Controls.Count > 0)
                Global.MainPanel.Controls[0].Dispose();
        }

        private void GoToSection(int offset, bool fromStart)
        {
            // Both are taken before closing, since CloseSection clears m_currentSection and
            // ShowSection clears SectionJump.
            XmlSection current = m_currentSection;
            string jump = SectionJump;

            CloseSection(true);
            // Rebuilt so that changes the page made to the mode or the custom and search lists
            // take effect on this move.
            m_shownArray = GetShownSections();

            // The page is found again in the new list; if it no longer appears, the old index is
            // used instead.
            int index = m_shownArray.IndexOf(current);
            if (index == -1)
                index = m_sectionIndex;

            // The result may lie outside the list; ShowSection clamps it, so Next on the last of 5
            // pages (4 + 1 = 5) stays on 4 and Back on page 0 stays on 0.
            m_sectionIndex = fromStart ? 0 : index + offset;

            // A jump applies only on forward moves; if the named page is not shown the move is a
            // plain next, and with repeated names the last match wins.
            if (offset > 0 && !string.IsNullOrEmpty(jump))
            {
                for (int i = 0; i < m_shownArray.Count; i++)
                {
                    if (m_shownArray[i].Name == jump)
                        m_sectionIndex = i;
                }
            }

            ShowSection();
        }

        public void GoToNextSection()
        {
            GoToSection(1, false);
        }

        public void GoToPreviousSection()
        {
            GoToSection(-1, false);
        }

        public void GoToStartSection()
        {
            GoToSection(0, true);
        }

        public void ShowButtons(ToolStripButton butBack, ToolStripButton butDefault, ToolStripButton butNext)
        {
            // Based on the index, so it is meant to be called after each move.
            butBack.Enabled = m_sectionIndex > 0;
            butDefault.Enabled = m_currentSection != null;
            butNext.Enabled = m_sectionIndex < m_shownArray.Count - 1;
        }

        /// <summary>
        /// Draws the current page again, keeping its values.
        /// </summary>
        public void RefreshSection()
        {
            if (m_currentSection == null)
                return;

            // Closing saves the entered values before the page is drawn again.
            CloseSection(true);
            ShowSection();
        }

        #endregion

        #region Settings

        public void SaveSettings()
        {
            // The page's values go to the ini before the index and lists are stored; the stored
            // index is into the shown list and is clamped by GetSections.
            if (m_currentSection != null)
                m_currentSection.SaveIniValues();

            Settings.SetupWizard.CustomArray = CustomArray.ToArray();
            Settings.SetupWizard.SearchArray = SearchArray.ToArray();
            Settings.SetupWizard.SectionIndex = m_sectionIndex;
        }

        public void SetSectionDefaults()
        {
            // Only the page on screen; the ini is not written until the page is saved.
            if (m_currentSection != null)
                m_currentSection.SetDefaults();
        }

        public void SetAllSectionDefaults()
        {
            // Every section, shown or not, writes its defaults.
            foreach (XmlSection section in SectionArray)
                section.SaveIniDefaults();
        }

        #endregion

        #region HTML

        /// <summary>
        /// Writes a page for each shown section, with a snapshot of the panel showing it, and an
        /// index.html linking them in order; then shows the page it started on again.
        /// </summary>
        public void GenerateHTML(string folder)
        {
            // The page on screen is remembered and shown again at the end; each step saves the
            // page it leaves.
            int startIndex = m_sectionIndex;
            StringBuilder index = new StringBuilder("<html><head><title>Setup Wizard</title></head><body><h1>Setup Wizard</h1><ol>\n");

            for (int i = 0; i < m_shownArray.Count; i++)
            {
                CloseSection(true);
                m_sectionIndex = i;
                ShowSection();
                Global.MainPanel.Refresh();
                // The panel is painted and pending messages run before the capture, so the new
                // page's controls are on screen.
                Application.DoEvents();

                // The panel as the screen shows it, with the page's controls.
                string name = string.Format("section{0}", i + 1);
                // CopyFromScreen copies screen pixels, so the panel must be visible and only its
                // visible area is captured; for i = 0 the files are section1.png and
                // section1.html.
                using (Bitmap bitmap = new Bitmap(Global.MainPanel.Width, Global.MainPanel.Height))
                {
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                        graphics.CopyFromScreen(Global.MainPanel.PointToScreen(Point.Empty), Point.Empty, bitmap.Size);
                    bitmap.Save(Path.Combine(folder, name + ".png"), ImageFormat.Png);
                }

                StringBuilder page = new StringBuilder();
                page.AppendFormat("<html><head><title>{0}</title></head><body>\n", WebUtility.HtmlEncode(m_currentSection.Translation));
                page.AppendFormat("<h1>{0}</h1>\n<p>{1}</p>\n", WebUtility.HtmlEncode(m_currentSection.Translation), WebUtility.HtmlEncode(m_currentSection.Description));
                page.AppendFormat("<img src=\"{0}.png\" alt=\"{1}\">\n<dl>\n", name, WebUtility.HtmlEncode(m_currentSection.Translation));
                foreach (XmlSetting setting in m_currentSection.SettingArray)
                    page.AppendFormat("<dt>{0}</dt><dd>{1}</dd>\n", WebUtility.HtmlEncode(setting.Translation), WebUtility.HtmlEncode(setting.Description));
                page.Append("</dl>\n<p><a href=\"index.html\">Index</a></p></body></html>\n");
                File.WriteAllText(Path.Combine(folder, name + ".html"), page.ToString());

                // Index entries are added in shown order, matching the page numbers.
                index.AppendFormat("<li><a href=\"{0}.html\">{1}</a></li>\n", name, WebUtility.HtmlEncode(m_currentSection.Translation));
            }

            index.Append("</ol></body></html>\n");
            File.WriteAllText(Path.Combine(folder, "index.html"), index.ToString());

            // The last generated page is saved and closed before the starting page is shown again.
            CloseSection(true);
            m_sectionIndex = startIndex;
            ShowSection();
        }

        #endregion

        /// <summary>
        /// Saves as SaveSettings does, so pages built anew (a language change) start from what
        /// this session did; then removes the shown page and releases RalveRix.ini and
        /// custominput.ini.
        /// </summary>
        public void Dispose()
        {
            // Settings are saved only when a page is shown, so a wizard that showed none leaves
            // the stored index and lists unchanged.
            if (m_currentSection != null)
                SaveSettings();

            CloseSection(false);

            // Every section is disposed, not only the shown ones.
            foreach (XmlSection section in SectionArray)
                section.Dispose();

            if (Global.RalveRixIniFile != null)
                Global.RalveRixIniFile.Dispose();
            if (Global.KeyboardIniFile != null)
                Global.KeyboardIniFile.Dispose();

            // Cleared so that the next XmlSectionArray opens the ini files anew.
            Global.RalveRixIniFile = null;
            Global.KeyboardIniFile = null;
        }
    }
}
