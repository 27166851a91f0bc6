/*
 * Builds a search page on Global.MainPanel with a text box, a Search button and a checked list of
 * the sections found. A search compares the trimmed text, ignoring case, with the translations and
 * descriptions of each listable section and of its settings. ShowFound then lists the hits, all
 * ticked, and copies them into sections.SearchArray. Later tick changes rebuild SearchArray from
 * the ticked boxes. m_foundList and the list's items stay in the same order, so an item's index
 * names its section.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace SetupWizard
{
    /// <summary>
    /// Shows a search box and the sections found, ticked, on Global.MainPanel. The ticked entries
    /// form sections.SearchArray, so the pages found follow this one.
    /// </summary>
    public class SearchSelect : IDisposable
    {
        private bool m_disposed = false;
        private TextBox m_txtSearch;
        private Button m_butSearch;
        private CheckedListBox m_chkListBoxSection;
        private XmlSectionArray m_sectionArray;
        /// <summary>
        /// ShowFound takes a section's shown text from m_translationArray at that section's index
        /// in this list.
        /// </summary>
        private List<string> m_sectionList;
        private List<string> m_translationArray;
        /// <summary>
        /// The sections listed, in the list box's order: item i always stands for m_foundList[i].
        /// </summary>
        private List<string> m_foundList = new List<string>();

        #region SearchSelect

        public SearchSelect(XmlSectionArray sections, int top)
        {
            m_sectionArray = sections;
            // The sections the custom page would list; a search picks from these.
            m_sectionList = CustomSelect.GetSectionArray(sections, out m_translationArray);

            int w = Global.MainPanel.Width;
            int h = Global.MainPanel.Height;
            Size szSearch = Controls.GetDefaultTextSize("Search");

            // txtSearch
            m_txtSearch = new TextBox();
            // The size scales with the FontSize setting; for example, 1.5 gives 12 points.
            m_txtSearch.Font = new Font("Verdana", 8 * Settings.SetupWizard.FontSize, FontStyle.Regular, GraphicsUnit.Point);
            m_txtSearch.Location = new Point(16, top);
            m_txtSearch.Name = "txtSearch";
            // This leaves 16 pixels at each side and 8 before the button; for example, w = 400 and
            // a button 60 wide give a box 300 wide at x = 16, ending at 316, with the button at
            // 324.
            m_txtSearch.Size = new Size(w - 32 - szSearch.Width - 8, szSearch.Height);
            m_txtSearch.Text = Settings.SetupWizard.SearchText;
            m_txtSearch.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            m_txtSearch.TextChanged += new EventHandler(txtSearch_TextChanged);

            // butSearch
            m_butSearch = new Button();
            m_butSearch.Font = new Font("Verdana", 8 * Settings.SetupWizard.FontSize, FontStyle.Regular, GraphicsUnit.Point);
            m_butSearch.FlatStyle = FlatStyle.System;
            m_butSearch.Location = new Point(w - 16 - szSearch.Width, top);
            m_butSearch.Name = "butSearch";
            m_butSearch.Size = new Size(szSearch.Width, szSearch.Height);
            m_butSearch.Text = "Search";
            m_butSearch.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            m_butSearch.Click += new EventHandler(butSearch_Click);

            // chkListBoxSection
            m_chkListBoxSection = new CheckedListBox();
            m_chkListBoxSection.Font = new Font("Verdana", 8 * Settings.SetupWizard.FontSize, FontStyle.Regular, GraphicsUnit.Point);
            m_chkListBoxSection.Location = new Point(16, top + szSearch.Height + 8);
            m_chkListBoxSection.Name = "chkListBoxSection";
            // The list starts 8 below the box, and this height puts its bottom at h - 8.
            m_chkListBoxSection.Size = new Size(w - 32, h - top - szSearch.Height - 16);
            m_chkListBoxSection.CheckOnClick = true;
            m_chkListBoxSection.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            m_chkListBoxSection.SelectedIndexChanged += new EventHandler(CheckedListBox_SelectedIndexChanged);

            // add all controls
            Global.MainPanel.Controls.Add(m_txtSearch);
            Global.MainPanel.Controls.Add(m_butSearch);
            Global.MainPanel.Controls.Add(m_chkListBoxSection);

            // Coming back shows the sections chosen before, ticked.
            foreach (string section in sections.SearchArray)
                if (m_sectionList.Contains(section))
                    m_foundList.Add(section);
            // ShowFound also clears SearchArray and refills it with these, dropping chosen
            // sections the page no longer lists.
            ShowFound();
            // This is attached after ShowFound, so the ticks set during construction post no
            // deferred rebuild.
            m_chkListBoxSection.ItemCheck += new ItemCheckEventHandler(CheckedListBox_ItemCheck);
        }

        #endregion

        #region Methods

        /// <summary>
        /// True when the text stands in the section's translation or description, or in one of its
        /// settings' translation or description, ignoring case.
        /// </summary>
        private static bool HoldsText(XmlSection section, string text)
        {
            if (Holds(section.Translation, text) || Holds(section.Description, text))
                return true;

            foreach (XmlSetting setting in section.SettingArray)
            {
                if (Holds(setting.Translation, text) || Holds(setting.Description, text))
                    return true;
            }
            return false;
        }

        private static bool Holds(string str, string text)
        {
            // Null text never matches. An empty text would match anything, since IndexOf finds it
            // at 0, but butSearch_Click searches only for non-blank text.
            return str != null && str.IndexOf(text, StringComparison.OrdinalIgnoreCase) != -1;
        }

        /// <summary>
        /// Lists the found sections, all ticked, and makes them the search array.
        /// </summary>
        private void ShowFound()
        {
            m_chkListBoxSection.Items.Clear();
            // SearchArray is refilled below from m_foundList, so it matches the fully ticked list.
            m_sectionArray.SearchArray.Clear();

            foreach (string section in m_foundList)
            {
                // Add returns the new item's index, which the next line uses to tick that item.
                int i = m_chkListBoxSection.Items.Add(m_translationArray[m_sectionList.IndexOf(section)]);
                m_chkListBoxSection.SetItemChecked(i, true);
                m_sectionArray.SearchArray.Add(section);
            }
        }

        #endregion

        #region Events

        void txtSearch_TextChanged(object sender, EventArgs e)
        {
            // The text is kept in the settings so that the constructor shows it again when the
            // page is rebuilt.
            Settings.SetupWizard.SearchText = m_txtSearch.Text;
        }

        void butSearch_Click(object sender, EventArgs e)
        {
            // A blank search leaves the list empty and, through ShowFound, clears SearchArray.
            m_foundList.Clear();

            if (m_txtSearch.Text.Trim() != string.Empty)
            {
                foreach (XmlSection xc in m_sectionArray.SectionArray)
                {
                    string section = Convert.RemoveBrackets(xc.Name);
                    // A section is found at most once, and only if m_sectionList holds it. For
                    // example, searching "sound" finds a section whose setting description
                    // contains "Sound".
                    if (m_sectionList.Contains(section) && !m_foundList.Contains(section) && HoldsText(xc, m_txtSearch.Text.Trim()))
                        m_foundList.Add(section);
                }
            }
            ShowFound();
        }

        void CheckedListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Rebuilt from the ticked boxes, as CustomSelect does.
            m_sectionArray.SearchArray.Clear();
            // Item i maps to m_foundList[i] because ShowFound adds items in that order.
            for (int i = 0; i < m_chkListBoxSection.Items.Count; i++)
                if (m_chkListBoxSection.GetItemChecked(i))
                    m_sectionArray.SearchArray.Add(m_foundList[i]);
        }

        /// <summary>
        /// ItemCheck fires before the box's new state is stored, so the rebuild is posted with
        /// BeginInvoke and runs after the change.
        /// </summary>
        void CheckedListBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // A tick changed without SelectedIndexChanged (the space key), as CustomSelect does.
            m_chkListBoxSection.BeginInvoke(new EventHandler(CheckedListBox_SelectedIndexChanged), sender, e);
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This only sets the flag; the controls stay on Global.MainPanel.
        /// </summary>
        private void Dispose(bool disposing)
        {
            m_disposed = true;
        }

        #endregion
    }
}
