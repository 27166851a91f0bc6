/*
 * Builds the custom-selection page on the main panel: a checked list of section translations, with
 * Select All and Clear All buttons under it. The page keeps the shared CustomArray of the section
 * array in step with the ticks. The constructor turns the XML sections into two parallel lists,
 * one of section names and one of display text, so item i in the box always stands for
 * m_sectionList[i]. Saved ticks are read from CustomArray first. After that, every click, key
 * press or button rebuilds CustomArray from the ticks, storing section names rather than
 * translations.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace SetupWizard
{
    public class CustomSelect : IDisposable
    {
        private bool m_disposed = false;
        private CheckedListBox m_chkListBoxSection;
        private Button m_butClearAll;
        private Button m_butSelectAll;
        /// <summary>
        /// Shared with the caller. Its CustomArray is cleared and refilled in place, so the caller
        /// sees the current selection without any hand-off.
        /// </summary>
        private XmlSectionArray m_sectionArray;
        /// <summary>
        /// Section names in the same order as the list box items. m_translationArray holds the text
        /// actually shown.
        /// </summary>
        private List<string> m_sectionList;
        private List<string> m_translationArray;

        #region CustomSelect

        /// <summary>
        /// top is the y position on the main panel where the list starts; the page uses everything
        /// below it down to the panel's bottom edge.
        /// </summary>
        public CustomSelect(XmlSectionArray sections, int top)
        {           
            m_sectionArray = sections;
            m_sectionList = GetSectionArray(sections, out m_translationArray);                

            int w = Global.MainPanel.Width;
            int h = Global.MainPanel.Height;
            Size szSelectAll = Controls.GetDefaultTextSize("Select All");
            Size szClearAll = Controls.GetDefaultTextSize("Clear All");

            // chkListBoxSection        
            m_chkListBoxSection = new CheckedListBox();
            // Base size of 8 points scaled by the setting, e.g. FontSize 1.25 gives 10 point text;
            // both buttons use the same scaling.
            m_chkListBoxSection.Font = new Font("Verdana", 8 * Settings.SetupWizard.FontSize, FontStyle.Regular, GraphicsUnit.Point);        
            m_chkListBoxSection.Location = new System.Drawing.Point(16, top);
            m_chkListBoxSection.Name = "chkListBoxSection";
            // Leaves a 16 pixel margin on each side and room below for the button row plus 8
            // pixels. Example: panel 500x400, top 60 and button height 23 give a 468x309 list, so
            // the buttons sit at y 369.
            m_chkListBoxSection.Size = new System.Drawing.Size(w - 32, h - top - szSelectAll.Height - 8);       
            m_chkListBoxSection.Items.AddRange(m_translationArray.ToArray());
            m_chkListBoxSection.CheckOnClick = true;
            // Not anchored to the bottom, so the height set here stays fixed when the panel grows,
            // and the buttons below keep their place.
            m_chkListBoxSection.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            m_chkListBoxSection.SelectedIndexChanged += new EventHandler(CheckedListBox_SelectedIndexChanged);

            // butSelectAll
            m_butSelectAll = new Button();
            m_butSelectAll.Font = new Font("Verdana", 8 * Settings.SetupWizard.FontSize, FontStyle.Regular, GraphicsUnit.Point);
            m_butSelectAll.FlatStyle = FlatStyle.System;
            m_butSelectAll.Location = new Point(16, m_chkListBoxSection.Top + m_chkListBoxSection.Height);
            m_butSelectAll.Name = "butSelectAll";
            m_butSelectAll.Size = new Size(szSelectAll.Width, szSelectAll.Height);
            m_butSelectAll.Text = "Select All";
            m_butSelectAll.Click += new EventHandler(butSelectAll_Click);

            // butClearAll
            m_butClearAll = new Button();
            m_butClearAll.Font = new Font("Verdana", 8 * Settings.SetupWizard.FontSize, FontStyle.Regular, GraphicsUnit.Point);
            m_butClearAll.FlatStyle = FlatStyle.System;
            // Sits 8 pixels right of Select All, on the same row directly under the list.
            m_butClearAll.Location = new Point(16 + m_butSelectAll.Width + 8, m_chkListBoxSection.Top + m_chkListBoxSection.Height);
            m_butClearAll.Name = "butClearAll";
            m_butClearAll.Size = new Size(szClearAll.Width, szClearAll.Height);
            m_butClearAll.Text = "Clear All";
            m_butClearAll.Click += new EventHandler(butClearAll_Click);           

            // add all controls
            Global.MainPanel.Controls.Add(m_chkListBoxSection);
            Global.MainPanel.Controls.Add(m_butClearAll);
            Global.MainPanel.Controls.Add(m_butSelectAll);                   

            // Restores the saved ticks by matching section names, not translations, against
            // CustomArray.
            for (int i = 0; i < m_sectionList.Count; i++)
                if (IsInCustomArray(m_sectionList[i]))
                    m_chkListBoxSection.SetItemChecked(i, true);
                else
                    m_chkListBoxSection.SetItemChecked(i, false);            
            // Added after the saved ticks are shown, for the same reason.
            m_chkListBoxSection.ItemCheck += new ItemCheckEventHandler(CheckedListBox_ItemCheck);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Static, so other code can build the same two lists without creating the page. Entries
        /// whose Mode is exactly All, Basic, Custom or Search are left out, as are names containing
        /// '?'. Only adjacent repeats are merged: consecutive entries that reduce to X, X, Y, X
        /// give X, Y, X, each paired with the translation of the first entry in its run.
        /// </summary>
        public static List<string> GetSectionArray(XmlSectionArray sections, out List<string> translationArray)
        {
            List<string> sectionList = new List<string>();
            translationArray = new List<string>();

            string section = null;
            string prevSection = null;
           
            foreach (XmlSection xc in sections.SectionArray)
            {
                if (xc.Mode != "All" &&
                    xc.Mode != "Basic" &&
                    xc.Mode != "Custom" &&
                    xc.Mode != "Search")
                {
                    // The skip comes before prevSection is updated, so a '?' entry between two X
                    // entries does not break their run.
                    if (xc.Name.LastIndexOf("?") != -1)
                        continue;
                    section = Convert.RemoveBrackets(xc.Name);
                    // prevSection is null only before the first kept entry, and that entry is
                    // always added.
                    if (prevSection != null)
                    {
                        if (section != prevSection)
                        {
                            sectionList.Add(section);
                            translationArray.Add(xc.Translation);
                        }
                    }
                    else
                    {
                        sectionList.Add(section);
                        translationArray.Add(xc.Translation);
                    }
                    prevSection = section;
                }
            }
            return sectionList;
        }

        /// <summary>
        /// Linear search with exact, case-sensitive string comparison against the saved names.
        /// </summary>
        bool IsInCustomArray(string item)
        {
            foreach (string str in m_sectionArray.CustomArray)
                if (str == item)
                    return true;
            return false;
        }

        #endregion

        #region Events

        /// <summary>
        /// Empties CustomArray first. ItemCheck queues a rebuild for each tick that changes, and
        /// those later rebuilds find nothing ticked, so CustomArray stays empty.
        /// </summary>
        void butClearAll_Click(object sender, EventArgs e)
        {
            m_sectionArray.CustomArray.Clear();
            for (int i = 0; i < m_chkListBoxSection.Items.Count; i++)
                m_chkListBoxSection.SetItemChecked(i, false);
        }

        /// <summary>
        /// Fills CustomArray directly in list order, so it holds every section name at once. The
        /// rebuilds that ItemCheck queues afterwards produce the same list.
        /// </summary>
        void butSelectAll_Click(object sender, EventArgs e)
        {
            m_sectionArray.CustomArray.Clear();
            for (int i = 0; i < m_chkListBoxSection.Items.Count; i++)
            {
                m_chkListBoxSection.SetItemChecked(i, true);
                m_sectionArray.CustomArray.Add(m_sectionList[i]);
            }       
        }

        /// <summary>
        /// Rebuilds rather than patches, so CustomArray always equals the ticked items in list
        /// order, and repeated clicks cannot leave duplicates in it.
        /// </summary>
        void CheckedListBox_SelectedIndexChanged(object sender, EventArgs e)
        {       
            m_sectionArray.CustomArray.Clear();
            for (int i = 0; i < m_chkListBoxSection.Items.Count; i++)
                if (m_chkListBoxSection.GetItemChecked(i))                    
                    m_sectionArray.CustomArray.Add(m_sectionList[i]);            
        }

        /// <summary>
        /// sender and e are passed on only to fit the EventHandler signature; the rebuild ignores
        /// them.
        /// </summary>
        void CheckedListBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // A tick changed from the keyboard (the space key) raises no SelectedIndexChanged.
            // ItemCheck comes before the box changes, so the list is rebuilt once it has.
            m_chkListBoxSection.BeginInvoke(new EventHandler(CheckedListBox_SelectedIndexChanged), sender, e);
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }       

        private void Dispose(bool disposing)
        {
            m_disposed = true;
        }

        #endregion        
    }
}
