/*
 * Builds a wizard page on Global.MainPanel showing 255 fixed emulator slots, each backed by an ini
 * section Emulator_1 to Emulator_255 in Global.RalveRixIniFile, beside a list of emulator
 * profiles, with a column of buttons between them. The buttons copy a profile into a slot, and
 * swap, clear, sort or export slots. Each multi-slot action fills shared fields in its click
 * handler, then opens a frmProcessing dialog that calls the matching OnUpdateLoop method once per
 * loop value. When slots change position, ReplaceEmulator renumbers the slot references held in
 * the database, the custom menu and the EmulatorGroup sections. After each write the affected rows
 * are reread from the ini file; only the check boxes write the other way, through
 * ListView_ItemCheck.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Windows.Forms;

namespace SetupWizard
{
    /// <summary>
    /// Owns the page's controls and the Database and CustomMenu it opens in the constructor;
    /// Dispose releases the custom menu.
    /// </summary>
    public class EmulatorSelection : IDisposable
    {
        #region Constructor
        /// <summary>
        /// top is the y offset the controls start from, and 16 is added to it before use. Creating
        /// an instance builds a fresh set of controls and adds them to the shared main panel.
        /// </summary>
        public EmulatorSelection(
            int top)
        {
            // The check handler is only stored here and is attached as the constructor's last
            // step, so the Checked values set while GetEmulatorList loads the rows are not written
            // back to the ini file.
            ListView_EventHandler = new ItemCheckEventHandler(ListView_ItemCheck);

            top = top + 16;
            int w = Global.MainPanel.Width;
            int h = Global.MainPanel.Height;

            // Resources
            ResourceManager objResources = new ResourceManager("SetupWizard.SetupWizard", this.GetType().Assembly);

            // Create Database
            m_dataBase = new Database("Data Source=" + Settings.Files.DataMdb + ";Pooling=true;FailIfMissing=true", "Data");

            // CustomMenu
            m_customMenu = new CustomMenu();

            #region ListView - lvwEmulators
            // The ten titles fix the column order: the first holds the slot number beside the
            // check box, and the other nine match the order in which UpdateEmulator adds
            // sub-items.
            string[] columnNames = new string[] {
                    "Enabled",
                    "Name",
                    "System",
                    "Category",
                    "Emulator",
                    "Version",
                    "Rating",
                    "Required Files", 
                    "Website",
                    "Info"};
            ColumnHeader[] columnHeaders = new ColumnHeader[columnNames.Length];
            for (int i = 0; i < columnHeaders.Length; i++)
            {
                // Initialize the column header.
                columnHeaders[i] = new ColumnHeader();
                columnHeaders[i].Text = columnNames[i];
                // Width -2 is the WinForms value that autosizes a column to its header;
                // UpdateEmulator() applies it again after a row changes.
                columnHeaders[i].Width = -2;
            }
            // Set the appearance.
            m_lvwEmulators.SuspendLayout();
            m_lvwEmulators.Columns.AddRange(columnHeaders);
            // The base 8-point size is multiplied by Settings.SetupWizard.FontSize, so that
            // setting acts as a scale factor; both lists use the same formula.
            m_lvwEmulators.Font = new System.Drawing.Font("Verdana", 8F * Settings.SetupWizard.FontSize, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            m_lvwEmulators.Activation = System.Windows.Forms.ItemActivation.Standard;
            m_lvwEmulators.AutoArrange = false;
            m_lvwEmulators.CheckBoxes = true;
            m_lvwEmulators.FullRowSelect = true;
            m_lvwEmulators.GridLines = true;
            m_lvwEmulators.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            m_lvwEmulators.HideSelection = false;
            m_lvwEmulators.Location = new System.Drawing.Point(8, top);
            m_lvwEmulators.MultiSelect = true;
            m_lvwEmulators.Name = "lvwEmulators";
            // Both lists are h - top - 8 high, ending 8 pixels above the panel's bottom. Width
            // example for w = 800: each list is 800 / 2 - 36 = 364 wide, the left one spans x 8 to
            // 372, the buttons sit at 380 to 420, and the right list starts at 428, leaving 8
            // pixels on each side of the button column.
            m_lvwEmulators.Size = new System.Drawing.Size(w / 2 - 36, h - top - 8);
            m_lvwEmulators.View = System.Windows.Forms.View.Details;
            // Subscribed before the initial selection below, so restoring the stored row fires
            // this handler, which writes the same index back.
            m_lvwEmulators.SelectedIndexChanged += new System.EventHandler(this.Emu_SelectedIndexChanged);

            // Load list
            this.GetEmulatorList();

            // Prepare to exit
            m_lvwEmulators.ResumeLayout();

            // Set the selected item
            m_lvwEmulators.Items[Settings.SetupWizard.EmulatorIndex].Selected = true;
            // Select gives the list the focus. The row picked above is looked up directly by
            // Settings.SetupWizard.EmulatorIndex, so that value has to lie in 0 to 254, the rows
            // GetEmulatorList creates.
            m_lvwEmulators.Select();
            #endregion
            #region ListView - lvwProfileEmulators
            // Same columns as the left list without Enabled; the order matches the strings
            // GetProfileEmulatorList gives each row.
            string[] profileColumnNames = new string[] {
                    "Name",
                    "System",
                    "Category",
                    "Emulator",
                    "Version",
                    "Rating",
                    "Required Files", 
                    "Website",
                    "Info"};
            ColumnHeader[] profileColumnHeaders = new ColumnHeader[profileColumnNames.Length];
            for (int i = 0; i < profileColumnHeaders.Length; i++)
            {
                // Initialize the column header.
                profileColumnHeaders[i] = new ColumnHeader();
                profileColumnHeaders[i].Text = profileColumnNames[i];
                profileColumnHeaders[i].Width = -2;
            }
            // Set the appearance.
            m_lvwProfileEmulators.SuspendLayout();
            m_lvwProfileEmulators.Columns.AddRange(profileColumnHeaders);
            m_lvwProfileEmulators.Font = new System.Drawing.Font("Verdana", 8F * Settings.SetupWizard.FontSize, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            m_lvwProfileEmulators.Activation = System.Windows.Forms.ItemActivation.Standard;
            m_lvwProfileEmulators.AutoArrange = false;
            // The profile list has no check boxes and allows one selection, since Add reads only
            // its first selected row.
            m_lvwProfileEmulators.CheckBoxes = false;
            m_lvwProfileEmulators.FullRowSelect = true;
            m_lvwProfileEmulators.GridLines = true;
            m_lvwProfileEmulators.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            m_lvwProfileEmulators.HideSelection = false;
            // Mirrors the left list: same size, starting 28 pixels past the panel's middle.
            m_lvwProfileEmulators.Location = new System.Drawing.Point(w / 2 + 28, top);
            m_lvwProfileEmulators.MultiSelect = false;
            m_lvwProfileEmulators.Name = "lvwProfileEmulators";
            m_lvwProfileEmulators.Size = new System.Drawing.Size(w / 2 - 36, h - top - 8);
            m_lvwProfileEmulators.View = System.Windows.Forms.View.Details;

            // Load list
            this.GetProfileEmulatorList();

            // Prepare to exit
            m_lvwProfileEmulators.ResumeLayout();
            #endregion

            #region Button - butAdd
            // Prepare to add button
            m_butAdd.SuspendLayout();
            // Set the image
            m_butAdd.BackgroundImage = ((System.Drawing.Image)(objResources.GetObject("add")));
            // The six buttons are 40 high and placed at offsets -120, -80, -40, 0, 40 and 80 from
            // the middle of the left list. This forms one unbroken 240-pixel column centred on
            // that middle, in the order Add, Up, Down, Clear, Sort, Export.
            m_butAdd.Location = new System.Drawing.Point(w / 2 - 20, top + (m_lvwEmulators.Height / 2) - 120);
            m_butAdd.Name = "butAdd";
            m_butAdd.Size = new System.Drawing.Size(40, 40);
            m_butAdd.TabIndex = 0;
            m_butAdd.UseVisualStyleBackColor = true;
            m_butAdd.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            m_butAdd.Click += new System.EventHandler(this.butAdd_Click);
            // Prepare to exit
            m_butAdd.ResumeLayout();
            // Add control tool tip
            EmulatorSelection.ControlToolTip.SetToolTip(m_butAdd, "Add Emulator");
            #endregion
            #region Button - butUp
            // Prepare to add button
            m_butUp.SuspendLayout();
            // Set the image
            m_butUp.BackgroundImage = ((System.Drawing.Image)(objResources.GetObject("up")));
            m_butUp.Location = new System.Drawing.Point(w / 2 - 20, top + (m_lvwEmulators.Height / 2) - 80);
            m_butUp.Name = "butUp";
            m_butUp.Size = new System.Drawing.Size(40, 40);
            m_butUp.TabIndex = 0;
            m_butUp.UseVisualStyleBackColor = true;
            m_butUp.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            m_butUp.Click += new System.EventHandler(this.butUp_Click);
            // Prepare to exit
            m_butUp.ResumeLayout();
            // Add control tool tip
            EmulatorSelection.ControlToolTip.SetToolTip(m_butUp, "Move Emulator(s) Up");
            #endregion
            #region Button - butDown
            // Prepare to add button
            m_butDown.SuspendLayout();
            // Set the image
            m_butDown.BackgroundImage = ((System.Drawing.Image)(objResources.GetObject("down")));
            m_butDown.Location = new System.Drawing.Point(w / 2 - 20, top + (m_lvwEmulators.Height / 2) - 40);
            m_butDown.Name = "butDown";
            m_butDown.Size = new System.Drawing.Size(40, 40);
            m_butDown.TabIndex = 0;
            m_butDown.UseVisualStyleBackColor = true;
            m_butDown.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            m_butDown.Click += new System.EventHandler(this.butDown_Click);
            // Prepare to exit
            m_butDown.ResumeLayout();
            // Add control tool tip
            EmulatorSelection.ControlToolTip.SetToolTip(m_butDown, "Move Emulator(s) Down");
            #endregion
            #region Button - butClear
            // Prepare to add button
            m_butClear.SuspendLayout();
            // Set the image
            m_butClear.BackgroundImage = ((System.Drawing.Image)(objResources.GetObject("clear")));
            m_butClear.Location = new System.Drawing.Point(w / 2 - 20, top + (m_lvwEmulators.Height / 2));
            m_butClear.Name = "butClear";
            m_butClear.Size = new System.Drawing.Size(40, 40);
            m_butClear.TabIndex = 0;
            m_butClear.UseVisualStyleBackColor = true;
            m_butClear.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            m_butClear.Click += new System.EventHandler(this.butClear_Click);
            // Prepare to exit
            m_butClear.ResumeLayout();
            // Add control tool tip
            EmulatorSelection.ControlToolTip.SetToolTip(m_butClear, "Clear Emulator(s)");
            #endregion
            #region Button - butSort
            // Prepare to add button
            m_butSort.SuspendLayout();
            // Set the image
            m_butSort.BackgroundImage = ((System.Drawing.Image)(objResources.GetObject("sort")));
            m_butSort.Location = new System.Drawing.Point(w / 2 - 20, top + (m_lvwEmulators.Height / 2) + 40);
            m_butSort.Name = "butSort";
            m_butSort.Size = new System.Drawing.Size(40, 40);
            m_butSort.TabIndex = 0;
            m_butSort.UseVisualStyleBackColor = true;
            m_butSort.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            m_butSort.Click += new System.EventHandler(this.butSort_Click);
            // Prepare to exit
            m_butSort.ResumeLayout();
            // Add control tool tip
            EmulatorSelection.ControlToolTip.SetToolTip(m_butSort, "Sort Emulator(s)");
            #endregion
            #region Button - butExport
            // Prepare to add button
            m_butExport.SuspendLayout();
            // Set the image
            m_butExport.BackgroundImage = ((System.Drawing.Image)(objResources.GetObject("export")));
            m_butExport.Location = new System.Drawing.Point(w / 2 - 20, top + (m_lvwEmulators.Height / 2) + 80);
            m_butExport.Name = "butExport";
            m_butExport.Size = new System.Drawing.Size(40, 40);
            m_butExport.TabIndex = 0;
            m_butExport.UseVisualStyleBackColor = true;
            m_butExport.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            m_butExport.Click += new System.EventHandler(this.butExport_Click);
            // Prepare to exit
            m_butExport.ResumeLayout();
            // Add control tool tip
            EmulatorSelection.ControlToolTip.SetToolTip(m_butExport, "Export Emulator(s)");
            #endregion

            // Update main panel
            Global.MainPanel.Controls.Add(m_lvwEmulators);
            Global.MainPanel.Controls.Add(m_lvwProfileEmulators);
            Global.MainPanel.Controls.Add(m_butAdd);
            Global.MainPanel.Controls.Add(m_butUp);
            Global.MainPanel.Controls.Add(m_butDown);
            Global.MainPanel.Controls.Add(m_butClear);
            Global.MainPanel.Controls.Add(m_butSort);
            Global.MainPanel.Controls.Add(m_butExport);

            // Move event handlers to here
            m_lvwEmulators.ItemCheck += ListView_EventHandler;
        }
        #endregion

        #region Emulator List - Edit Methods
        /// <summary>
        /// Rebuilds the left list as exactly 255 rows, one per slot whether or not its section has
        /// any keys, then fills each row from the ini file. Row n stands for section
        /// Emulator_{n+1}.
        /// </summary>
        private void GetEmulatorList()
        {
            m_lvwEmulators.Items.Clear();
            // Rows are created blank and added in one AddRange before any is filled, because
            // UpdateEmulator addresses rows by index and needs all 255 to exist.
            ListViewItem[] items = new ListViewItem[255];

            // Create items
            for (int n = 0; n < 255; n++)
                items[n] = new ListViewItem(String.Empty, -1);
            // Add items
            m_lvwEmulators.Items.AddRange(items);

            // Update
            for (int n = 0; n < 255; n++)
                UpdateEmulator(n);
        }

        /// <summary>
        /// Rereads one slot's ten keys from section Emulator_{emuIndex+1} and rewrites that row:
        /// the check box from Enabled, then the nine text columns. Values that come back null
        /// appear as empty columns.
        /// </summary>
        private void UpdateEmulator(int emuIndex)
        {
            // Get individual emulator data
            string emuSection = GetIndexEmuSection(emuIndex);
            string strEnabled = Global.RalveRixIniFile.ReadString(emuSection, "Enabled");
            string strStartPageName = Global.RalveRixIniFile.ReadString(emuSection, "StartPageName");
            string strSystem = Global.RalveRixIniFile.ReadString(emuSection, "System");
            string strCategory = Global.RalveRixIniFile.ReadString(emuSection, "Category");
            string strEmulator = Global.RalveRixIniFile.ReadString(emuSection, "Emulator");
            string strVersion = Global.RalveRixIniFile.ReadString(emuSection, "Version");
            string strRating = Global.RalveRixIniFile.ReadString(emuSection, "Rating");
            string strRequiredFiles = Global.RalveRixIniFile.ReadString(emuSection, "RequiredFiles");
            string strWebsite = Global.RalveRixIniFile.ReadString(emuSection, "Website");
            string strInfo = Global.RalveRixIniFile.ReadString(emuSection, "Info");

            // Set Checkbox
            m_lvwEmulators.Items[emuIndex].Checked = Convert.StrToBool(strEnabled);

            // Reset and set items. AddRange skips a null, so a missing key is given as empty to
            // keep the later values in their columns.
            m_lvwEmulators.Items[emuIndex].SubItems.Clear();
            m_lvwEmulators.Items[emuIndex].SubItems.AddRange(Array.ConvertAll(new string[] {
                    strStartPageName, 
                    strSystem, 
                    strCategory, 
                    strEmulator, 
                    strVersion,
                    strRating,
                    strRequiredFiles,
                    strWebsite,
                    strInfo}, s => s ?? String.Empty));
            // The row text is the 1-based slot number, so row 0 shows 1 and matches section
            // Emulator_1.
            m_lvwEmulators.Items[emuIndex].Text = (emuIndex + 1).ToString();
        }

        /// <summary>
        /// Refreshes the first selected row and re-autosizes every column to the new text. A
        /// selection is required because SelectedItems[0] is read without a check; butAdd_Click
        /// checks before calling.
        /// </summary>
        private void UpdateEmulator()
        {
            UpdateEmulator(m_lvwEmulators.SelectedItems[0].Index);
            int count = m_lvwEmulators.Columns.Count;
            for (int n = 0; n < count; n++)
                m_lvwEmulators.Columns[n].Width = -2;
        }
        #endregion
        #region Profile Emulator List - Edit Methods
        private void GetProfileEmulatorList()
        {
            // Each profile becomes one row. The Name column text is what GetProfileEmuIniFileName
            // later turns into the profile's ini file name.
            List<EmuProfile> emulatorProfileArray = EmuProfileManager.GetEmulatorProfiles(false);
            m_lvwProfileEmulators.Items.Clear();

            // The array is sized to the profile count, so an empty profile list leaves the right
            // list empty.
            ListViewItem[] items = new ListViewItem[emulatorProfileArray.Count];

            // Create items
            for (int n = 0; n < emulatorProfileArray.Count; n++)
            {
                // Get profile
                EmuProfile EmuProfile = emulatorProfileArray[n];
                // The nine values follow the order of profileColumnNames, so a new column has to
                // be added in both places.
                items[n] = new ListViewItem(
                    new string[] {
                        EmuProfile.Name,
                        EmuProfile.System,
                        EmuProfile.Category,
                        EmuProfile.Emulator,
                        EmuProfile.Version,
                        EmuProfile.Rating,
                        EmuProfile.RequiredFiles,
                        EmuProfile.Website,
                        EmuProfile.Info}, -1);
            }
            // Add items
            m_lvwProfileEmulators.Items.AddRange(items);
        }

        /// <summary>
        /// Empties a section by deleting each of its keys in turn. The argument is a full section
        /// name such as Emulator_5, not a slot index.
        /// </summary>
        private void ClearEmulator(string EmuName)
        {
            // Remove existing keys
            List<string> sectionKeyArray = Global.RalveRixIniFile.EnumerateSectionKeys(EmuName);
            foreach (string sKey in sectionKeyArray)
                Global.RalveRixIniFile.DeleteKey(EmuName, sKey);
        }

        /// <summary>
        /// Does the same for the first selected slot, so it needs a selection. GetEmuSection is
        /// evaluated again for each key, reading the selection each time.
        /// </summary>
        private void ClearEmulator()
        {
            // Remove existing keys
            List<string> sectionKeyArray = Global.RalveRixIniFile.EnumerateSectionKeys(GetEmuSection());
            foreach (string sKey in sectionKeyArray)
                Global.RalveRixIniFile.DeleteKey(GetEmuSection(), sKey);
        }

        /// <summary>
        /// Maps a zero-based row index to its 1-based section name: index 0 gives Emulator_1 and
        /// index 254 gives Emulator_255.
        /// </summary>
        private string GetIndexEmuSection(int emuIndex)
        { return String.Format("Emulator_{0}", emuIndex + 1); }

        private string GetEmuSection()
        { return GetIndexEmuSection(m_lvwEmulators.SelectedItems[0].Index); }

        /// <summary>
        /// Builds the path of the selected profile's file from the Name column text plus .ini,
        /// inside Settings.Folders.EmulatorConfig. A selected profile row is required.
        /// </summary>
        private string GetProfileEmuIniFileName()
        { return Path.Combine(Settings.Folders.EmulatorConfig, m_lvwProfileEmulators.Items[m_lvwProfileEmulators.SelectedItems[0].Index].Text + ".ini"); }

        private string GetProfileEmuSection()
        {
            // The profile file must hold at least one section, because the first one is returned
            // without a count check; that section is used whatever it is called.
            using (IniFile emuIni = new IniFile(GetProfileEmuIniFileName()))
            {
                // Get profile section
                List<string> emuIniSectionArray = emuIni.EnumerateSections();
                return emuIniSectionArray[0];
            }
        }

        /// <summary>
        /// Lists the keys of the profile file's first section. GetProfileEmuSection opens the same
        /// file again on its own, so each call opens the file twice.
        /// </summary>
        private List<string> GetProfileEmuValues()
        {
            using (IniFile emuIni = new IniFile(GetProfileEmuIniFileName()))
            {
                // Get profile section
                return emuIni.EnumerateSectionKeys(GetProfileEmuSection());
            }
        }

        /// <summary>
        /// Reads StartPageName from the profile file's first section, the same key the slot
        /// sections use for the Name column.
        /// </summary>
        private string GetProfileEmuName()
        {
            using (IniFile emuIni = new IniFile(GetProfileEmuIniFileName()))
            {
                return emuIni.ReadString(GetProfileEmuSection(), "StartPageName");
            }
        }

        /// <summary>
        /// StartPageName of the first selected slot; needs a selection.
        /// </summary>
        private string GetEmuName()
        { return Global.RalveRixIniFile.ReadString(GetEmuSection(), "StartPageName"); }
        #endregion
        #region Event Handlers
        /// <summary>
        /// Keeps a check box unchanged while Control alone or Shift alone is held, by setting the
        /// new value back to the current one. The equality tests mean a combination such as
        /// Control+Shift does not match.
        /// </summary>
        private void Emu_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (Control.ModifierKeys == Keys.Control || Control.ModifierKeys == Keys.Shift)
                e.NewValue = e.CurrentValue;
        }
        /// <summary>
        /// Stores the first selected row in Settings.SetupWizard.EmulatorIndex, which the
        /// constructor uses to restore the selection. A change that leaves nothing selected is
        /// ignored, so the last index is kept.
        /// </summary>
        private void Emu_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Get selected index
            if (((ListView)sender).SelectedItems.Count > 0)
                Settings.SetupWizard.EmulatorIndex = ((ListView)sender).SelectedItems[0].Index;
        }
        /// <summary>
        /// Writes the row's new state to Enabled in section Emulator_{index+1}. The new state is
        /// taken as the opposite of CurrentValue: a row checked now is being unchecked, so False is
        /// written, and any other current state writes True.
        /// </summary>
        private void ListView_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            string emuSection = String.Format("Emulator_{0}", e.Index + 1);
            if (e.CurrentValue == CheckState.Checked)
                Global.RalveRixIniFile.WriteString(emuSection, "Enabled", "False");
            else
                Global.RalveRixIniFile.WriteString(emuSection, "Enabled", "True");
        }
        /// <summary>
        /// Copies the selected profile into the slot at SelectedItems[0], then refreshes that row.
        /// Both lists need a selection; with several slots selected, only that first one receives
        /// the profile.
        /// </summary>
        private void butAdd_Click(object sender, EventArgs e)
        {
            // Check that there are selected emulators
            if (m_lvwEmulators.SelectedItems.Count == 0 || m_lvwProfileEmulators.SelectedItems.Count == 0) return;

            // Add emulator
            EmuProfileManager.AddEmulator(m_lvwEmulators.SelectedItems[0].Index, GetProfileEmuIniFileName(), true, true, true);

            // Update the list
            UpdateEmulator();
        }
        /// <summary>
        /// Moves each selected slot one place up. The sorted indexes go into m_indexArray, which
        /// OnUpdateLoopUp reads by the loop value it is given. The dialog is created with that
        /// count, and nothing happens when no slot is selected.
        /// </summary>
        private void butUp_Click(object sender, EventArgs e)
        {
            // Initialize arrays
            m_sourceEmuArray = new List<IniKeyNode>();
            m_destEmuArray = new List<IniKeyNode>();

            // Get new index array
            m_indexArray = GetIndexArray();
            // Returning here skips the dialog and leaves the cursor unchanged.
            if (m_indexArray.Count == 0) return;

            // Show wait cursor
            Global.MainForm.Cursor = Cursors.WaitCursor;

            // Show progress bar
            using (frmProcessing progress = new frmProcessing(m_indexArray.Count, 0, false))
            {
                // When the loop values run upward, the ascending index order lets adjacent
                // selected slots rise as a block. With rows 3 and 4 selected, 3 swaps with 2, then
                // 4 swaps with 3, which now holds the old row 2, so the pair ends at 2 and 3.
                progress.OnUpdateLoop += new frmProcessing.UpdateLoopDelegate(this.OnUpdateLoopUp);
                progress.ShowDialog(Global.MainForm);
            }
            // Restore cursor
            Global.MainForm.Cursor = Cursors.Default;
        }
        /// <summary>
        /// Moves each selected slot one place down through OnUpdateLoopDown, using the same shared
        /// fields as butUp_Click; the dialog is created with true as its third argument here.
        /// </summary>
        private void butDown_Click(object sender, EventArgs e)
        {
            // Initialize arrays
            m_sourceEmuArray = new List<IniKeyNode>();
            m_destEmuArray = new List<IniKeyNode>();

            // Get new index array
            m_indexArray = GetIndexArray();
            if (m_indexArray.Count == 0) return;

            // Show wait cursor
            Global.MainForm.Cursor = Cursors.WaitCursor;

            // Show progress bar
            using (frmProcessing progress = new frmProcessing(m_indexArray.Count, 0, true))
            {
                progress.OnUpdateLoop += new frmProcessing.UpdateLoopDelegate(this.OnUpdateLoopDown);
                progress.ShowDialog(Global.MainForm);
            }
            // Restore cursor
            Global.MainForm.Cursor = Cursors.Default;
        }
        /// <summary>
        /// Deletes all keys of each selected slot after a Yes/No confirmation that shows the count.
        /// Answering No, or having no selection, changes nothing.
        /// </summary>
        private void butClear_Click(object sender, EventArgs e)
        {
            // Get new index array
            m_indexArray = GetIndexArray();
            if (m_indexArray.Count == 0) return;

            // Confirm clear
            if (MessageBox.Show(String.Format("Clear {0} selected emulators?", m_indexArray.Count), "Clear", MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;

            // Show wait cursor
            Global.MainForm.Cursor = Cursors.WaitCursor;

            // Show progress bar
            using (frmProcessing progress = new frmProcessing(m_indexArray.Count, 0, false))
            {
                progress.OnUpdateLoop += new frmProcessing.UpdateLoopDelegate(this.OnUpdateLoopClear);
                progress.ShowDialog(Global.MainForm);
            }
            // Restore cursor
            Global.MainForm.Cursor = Cursors.Default;
        }
        /// <summary>
        /// Sorting takes three stages in order: the first pass saves and clears the slots with a
        /// sort value or a name, the comparer orders them, and the second pass writes them back
        /// packed from slot 1. Group, database and custom-menu references are renumbered only after
        /// all the ini sections have moved, and the list is then rebuilt from the file.
        /// </summary>
        private void butSort_Click(object sender, EventArgs e)
        {
            //Initialize arrays
            m_srcArray = new int[255];
            m_destArray = new int[255];
            m_emuSortArray = new List<EmuSort>();
            // The buffers are rebuilt on every sort. m_iniArray is indexed by old zero-based slot,
            // and m_srcArray and m_destArray by sorted position.
            m_iniArray = new List<IniKeyNode>[255];

            // Show Emulator Sort Type
            using (frmEmuSort sortForm = new frmEmuSort())
                if (sortForm.ShowDialog(Global.MainForm) == DialogResult.OK)
                    m_emuSortType = sortForm.EmulatorSortType;
                else
                    return;

            // Show wait cursor
            Global.MainForm.Cursor = Cursors.WaitCursor;

            // Show progress bar
            using (frmProcessing progress = new frmProcessing(255, 0, false))
            {
                // Pass 1 visits all 255 slots and fills m_emuSortArray and m_iniArray. Cancelling
                // the type dialog above returns before any slot is touched.
                progress.OnUpdateLoop += new frmProcessing.UpdateLoopDelegate(this.OnUpdateLoopSort1);
                progress.ShowDialog(Global.MainForm);
            }

            // Sort the arrays
            m_emuSortArray.Sort(new EmuSortComparer());

            // Show progress bar
            using (frmProcessing progress = new frmProcessing(m_emuSortArray.Count, 0, false))
            {
                // Pass 2 runs once per saved slot and writes the slots back packed into
                // Emulator_1, Emulator_2 and onward. It records each move as 1-based old and new
                // numbers; entries past the saved count stay 0, so ReplaceEmulator also receives
                // 0-to-0 pairs.
                progress.OnUpdateLoop += new frmProcessing.UpdateLoopDelegate(this.OnUpdateLoopSort2);
                progress.ShowDialog(Global.MainForm);
            }
            // Restore cursor
            Global.MainForm.Cursor = Cursors.Default;

            // Replace emulator
            ReplaceEmulator(m_srcArray, m_destArray);

            // Every row is reread, because slots past the packed count were emptied and the others
            // moved.
            this.GetEmulatorList();
        }

        /// <summary>
        /// Saves each selected slot to its own file, with one save dialog per slot; cancelling
        /// skips only that slot, and File.WriteAllLines replaces an existing file. The file holds
        /// an [Emulator] header followed by the section's key=value lines. The suggested name is
        /// StartPageName plus .ini, or just .ini when the slot has no name.
        /// </summary>
        private void butExport_Click(object sender, EventArgs e)
        {
            // Get index array
            m_indexArray = GetIndexArray();

            string startPageName;
            string emuSection;
            List<IniKeyNode> emuArray;
            List<string> lineArray;

            // Write emulators
            foreach (int index in m_indexArray)
            {
                startPageName = String.Empty;
                // index is zero-based, so the section number is one higher.
                emuSection = String.Format("Emulator_{0}", index + 1);
                emuArray = Global.RalveRixIniFile.EnumerateSectionArray(emuSection);

                // Create emulator array
                lineArray = new List<string>();
                lineArray.Add("[Emulator]");

                // Add formatted lines
                foreach (IniKeyNode iniKey in emuArray)
                {
                    // The key is matched regardless of case; if several keys match, the last one
                    // sets the file name. Every key, this one included, is also written out.
                    if (iniKey.Key.ToLower() == "startpagename")
                        startPageName = iniKey.Value;

                    lineArray.Add(String.Format("{0}={1}", iniKey.Key, iniKey.Value));
                }
                // Show save dialog box
                SaveFileDialog saveDialog = new SaveFileDialog();
                saveDialog.Filter = "Ini files (*.ini)|*.ini|All files (*.*)|*.*";
                saveDialog.FilterIndex = 1;
                saveDialog.FileName = startPageName + ".ini";
                // RestoreDirectory puts the working directory back after the dialog closes.
                saveDialog.RestoreDirectory = true;

                // Save to file
                if (saveDialog.ShowDialog() == DialogResult.OK)
                    File.WriteAllLines(saveDialog.FileName, lineArray.ToArray());
                saveDialog.Dispose();
            }
        }
        #endregion

        #region Callback Methods
        /// <summary>
        /// Swaps one selected slot with the slot above it in the ini file, the list and all
        /// references. Example: an entry of 4 swaps Emulator_5 and Emulator_4, then references to 5
        /// become 4 and references to 4 become 5. Index 0 has no slot above it and is skipped.
        /// </summary>
        private void OnUpdateLoopUp(int loopValue, int loopCount)
        {
            // Check for first item
            if (m_indexArray[loopValue] > 0)
            {
                int srcIndex = m_indexArray[loopValue];
                int destIndex = m_indexArray[loopValue] - 1;

                string srcEmuSection = String.Format("Emulator_{0}", srcIndex + 1);
                string destEmuSection = String.Format("Emulator_{0}", destIndex + 1);

                // Both sections are read in full before either is cleared, so no key is lost in
                // the swap. Clearing both also removes keys that only one side had.
                m_sourceEmuArray = Global.RalveRixIniFile.EnumerateSectionArray(srcEmuSection);
                m_destEmuArray = Global.RalveRixIniFile.EnumerateSectionArray(destEmuSection);

                // Clear destination section
                ClearEmulator(srcEmuSection);
                ClearEmulator(destEmuSection);

                // Update destination
                foreach (IniKeyNode iniKey in m_sourceEmuArray)
                    Global.RalveRixIniFile.WriteString(destEmuSection, iniKey.Key, iniKey.Value);

                // Update source
                foreach (IniKeyNode iniKey in m_destEmuArray)
                    Global.RalveRixIniFile.WriteString(srcEmuSection, iniKey.Key, iniKey.Value);

                // Update list
                UpdateEmulator(srcIndex);
                UpdateEmulator(destIndex);

                // Replace emulator
                int[] srcArray = new int[] { srcIndex + 1, destIndex + 1 };
                int[] destArray = new int[] { destIndex + 1, srcIndex + 1 };
                // The two arrays pair by position, so the 1-based numbers are exchanged both ways.
                // ReplaceEmulator's temporary offset keeps the second pair from undoing the first.
                ReplaceEmulator(srcArray, destArray);

                // Update selection
                m_lvwEmulators.Items[srcIndex].Selected = false;
                // Moving the selection with the slot lets a second press of the button move the
                // same slots again, and updates the stored EmulatorIndex.
                m_lvwEmulators.Items[destIndex].Selected = true;
            }
        }
        /// <summary>
        /// Mirror of OnUpdateLoopUp toward the next slot. The last row, index 254 when all 255 rows
        /// exist, has nothing below it and is skipped.
        /// </summary>
        private void OnUpdateLoopDown(int loopValue, int loopCount)
        {
            // Check for last item
            if (m_indexArray[loopValue] < (m_lvwEmulators.Items.Count - 1))
            {
                int srcIndex = m_indexArray[loopValue];
                int destIndex = m_indexArray[loopValue] + 1;

                string srcEmuSection = String.Format("Emulator_{0}", srcIndex + 1);
                string destEmuSection = String.Format("Emulator_{0}", destIndex + 1);

                m_sourceEmuArray = Global.RalveRixIniFile.EnumerateSectionArray(srcEmuSection);
                m_destEmuArray = Global.RalveRixIniFile.EnumerateSectionArray(destEmuSection);

                // Clear destination
                ClearEmulator(srcEmuSection);
                ClearEmulator(destEmuSection);

                // Update destination
                foreach (IniKeyNode iniKey in m_sourceEmuArray)
                    Global.RalveRixIniFile.WriteString(destEmuSection, iniKey.Key, iniKey.Value);

                // Update source
                foreach (IniKeyNode iniKey in m_destEmuArray)
                    Global.RalveRixIniFile.WriteString(srcEmuSection, iniKey.Key, iniKey.Value);

                // Update list
                UpdateEmulator(srcIndex);
                UpdateEmulator(destIndex);

                // Replace emulator
                int[] srcArray = new int[] { srcIndex + 1, destIndex + 1 };
                int[] destArray = new int[] { destIndex + 1, srcIndex + 1 };
                ReplaceEmulator(srcArray, destArray);

                // Update selection
                m_lvwEmulators.Items[srcIndex].Selected = false ;
                m_lvwEmulators.Items[destIndex].Selected = true;
            }
        }
        /// <summary>
        /// Empties one selected slot and rereads its row, which then shows blank columns.
        /// </summary>
        private void OnUpdateLoopClear(int loopValue, int loopCount)
        {
            int emuIndex = m_indexArray[loopValue];

            string emuSection = String.Format("Emulator_{0}", emuIndex + 1);
            ClearEmulator(emuSection);
            UpdateEmulator(emuIndex);
        }
        /// <summary>
        /// First sort pass over all 255 slots. A slot with a non-empty value for the chosen field,
        /// or with a StartPageName, has its value (empty when missing) and index recorded, its keys
        /// copied into m_iniArray, and its section cleared. Other slots are skipped, and m_iniArray
        /// stays null at that index.
        /// </summary>
        private void OnUpdateLoopSort1(int loopValue, int loopCount)
        {
            string emuSection = String.Format("Emulator_{0}", loopValue + 1);
            string emuValue = null;

            // A sort type outside these four cases leaves emuValue null. Then only named slots are
            // saved, all with an empty sort value.
            switch (m_emuSortType)
            {
                // Sort by Name
                case EmuSortType.Name:
                    emuValue = Global.RalveRixIniFile.ReadString(emuSection, "StartPageName");
                    break;
                // Sort by System
                case EmuSortType.System:
                    emuValue = Global.RalveRixIniFile.ReadString(emuSection, "System"); ;
                    break;
                // Sort by Category
                case EmuSortType.Category:
                    emuValue = Global.RalveRixIniFile.ReadString(emuSection, "Category");
                    break;
                // Sort by Emulator
                case EmuSortType.Emulator:
                    emuValue = Global.RalveRixIniFile.ReadString(emuSection, "Emulator");
                    break;
            }

            // Only slots that were read and saved are cleared here. A named slot without the field
            // is saved too, as OnUpdateLoopSort2 rewrites the slots from the first on.
            if (!String.IsNullOrEmpty(emuValue) || !String.IsNullOrEmpty(Global.RalveRixIniFile.ReadString(emuSection, "StartPageName")))
            {
                // The stored index is the zero-based slot. It is used both to find the slot's keys
                // in m_iniArray and to build its 1-based source number.
                m_emuSortArray.Add(new EmuSort(emuValue ?? String.Empty, loopValue));
                m_iniArray[loopValue] = Global.RalveRixIniFile.EnumerateSectionArray(emuSection);
                ClearEmulator(emuSection);
            }
        }
        /// <summary>
        /// Writes the slot that sorted into position loopValue into Emulator_{loopValue+1}.
        /// Example: names C, A and B in slots 1, 2 and 5 sort to A, B, C. Emulator_2 moves to
        /// Emulator_1, Emulator_5 to Emulator_2 and Emulator_1 to Emulator_3, recorded as the pairs
        /// 2 to 1, 5 to 2 and 1 to 3.
        /// </summary>
        private void OnUpdateLoopSort2(int loopValue, int loopCount)
        {
            int oldPos = m_emuSortArray[loopValue].OldPos;

            m_srcArray[loopValue] = oldPos + 1;
            m_destArray[loopValue] = loopValue + 1;

            string emuSection = String.Format("Emulator_{0}", loopValue + 1);

            // Saved slots were already cleared in pass 1. This clear matters for a target that
            // pass 1 skipped, which may still hold keys without a name or sort value; it keeps
            // those keys from mixing with the written ones.
            ClearEmulator(emuSection);
            foreach (IniKeyNode iniKey in m_iniArray[oldPos])
                Global.RalveRixIniFile.WriteString(emuSection, iniKey.Key, iniKey.Value);

            // The saved copy is emptied once written, since each saved slot appears once in
            // m_emuSortArray.
            m_iniArray[oldPos].Clear();
        }
        #endregion
        #region Helper Methods
        /// <summary>
        /// Collects the zero-based indexes of all selected rows and sorts them ascending; the list
        /// is empty when nothing is selected.
        /// </summary>
        private List<int> GetIndexArray()
        {
            // Initialize index array
            List<int> indexArray = new List<int>(m_lvwEmulators.SelectedItems.Count);
            for (int n = 0; n < m_lvwEmulators.SelectedItems.Count; n++)
                indexArray.Add(m_lvwEmulators.SelectedItems[n].Index);

            // Sort the array
            indexArray.Sort();
            return indexArray;
        }

        /// <summary>
        /// Returns the position of the first element equal to value after both are trimmed and
        /// lowercased, or -1 if none matches. Example: for the elements a and " B " with value b,
        /// it returns 1.
        /// </summary>
        private int GetIndexOfString(string[] s, string value)
        {
            int i = 0;
            // Get own version
            foreach (string t in s)
            {
                if (t.Trim().ToLower() == value.Trim().ToLower())
                    return i;
                i += 1;
            }
            return -1;
        }

        /// <summary>
        /// Applies a set of slot renumberings wherever slots are referenced: the database, the
        /// custom menu, then every emulator group. srcArray[n] becomes destArray[n] for each n, all
        /// as 1-based numbers.
        /// </summary>
        private void ReplaceEmulator(int[] srcArray, int[] destArray)
        {
            // Replace in database
            m_dataBase.ReplaceEmulator(srcArray, destArray);

            // Replace in custom menu
            m_customMenu.ReplaceEmulator(srcArray, destArray);

            // Replace in emulator groups - Temporary
            for (int n = 0; n < srcArray.Length; n++)
            {
                // Replace source temporarily with padded numbers
                ReplaceEmulator(srcArray[n], srcArray[n] + 10000);
            }
            // Groups are renumbered in two rounds through number + 10000, so a number that is both
            // a source and a destination is not replaced twice. Swapping 4 and 5: 5 becomes 10005
            // and 4 becomes 10004, then 10005 becomes 4 and 10004 becomes 5. Replacing 4 with 5
            // and then 5 with 4 directly would turn both into 4.
            for (int n = 0; n < srcArray.Length; n++)
            {
                // Replace padded numbers with destination
                ReplaceEmulator(srcArray[n] + 10000, destArray[n]);
            }
        }

        /// <summary>
        /// Replaces srcNumber with destNumber in the Emulators value of each of the 30 sections
        /// EmulatorGroup_1 to EmulatorGroup_30. Entries are split on semicolons and compared after
        /// Convert.StrToInt. Groups without the key are skipped; every other group is written back
        /// even when nothing changed.
        /// </summary>
        private void ReplaceEmulator(int srcNumber, int destNumber)
        {
            // Replace in emulator groups
            for (int n = 0; n < 30; n++)
            {
                string emuGroupSection = String.Format("EmulatorGroup_{0}", n + 1);
                string emuGroupValue = Global.RalveRixIniFile.ReadString(emuGroupSection, "Emulators");

                if (emuGroupValue != null)
                {
                    string[] emuGroupArray = emuGroupValue.Split(new char[] { ';' });
                    for (int i = 0; i < emuGroupArray.Length; i++)
                    {
                        int emuGroupNumber = Convert.StrToInt(emuGroupArray[i]);
                        if (emuGroupNumber == srcNumber)
                            emuGroupArray[i] = destNumber.ToString();
                    }
                    // Example: with Emulators 3;5;7, replacing 5 with 10005 writes 3;10005;7.
                    emuGroupValue = String.Join(";", emuGroupArray);
                    Global.RalveRixIniFile.WriteString(emuGroupSection, "Emulators", emuGroupValue);
                }
            }
        }
        #endregion

        #region Emulator Sort Classes
        /// <summary>
        /// One slot captured by the first sort pass: the value sorted on and the zero-based slot it
        /// came from.
        /// </summary>
        private class EmuSort
        {
            private string m_emuValue;
            /// <summary>
            /// -1 is overwritten by the only constructor.
            /// </summary>
            private int m_oldPos = -1;

            #region Constructor
            public EmuSort(string emuValue, int oldPos)
            {
                m_emuValue = emuValue;
                m_oldPos = oldPos;
            }
            #endregion

            #region Methods
            public string EmuValue
            { get { return m_emuValue; } set { m_emuValue = value; } }

            public int OldPos
            { get { return m_oldPos; } set { m_oldPos = value; } }
            #endregion
        }
        /// <summary>
        /// Null entries sort first. EmuValue is never null for entries added by OnUpdateLoopSort1;
        /// it is empty for a slot without the field, which sorts before the others.
        /// </summary>
        private class EmuSortComparer : IComparer<EmuSort>
        {
            #region Methods
            /// <summary>
            /// String.CompareTo is culture-sensitive, so the order follows the current culture's
            /// rules. List.Sort is not stable, so slots with equal values, including several empty
            /// ones, may come out in any order relative to each other.
            /// </summary>
            int IComparer<EmuSort>.Compare(EmuSort emuSortX, EmuSort emuSortY)
            {
                // Check for empty
                if (emuSortX == null && emuSortY == null) return 0;
                if (emuSortX == null && emuSortY != null) return -1;
                if (emuSortX != null && emuSortY == null) return 1;

                // Compare
                return (emuSortX.EmuValue.CompareTo(emuSortY.EmuValue));
            }
            #endregion
        }
        #endregion

        #region Tool Tip
        /// <summary>
        /// Static, so one ToolTip serves the buttons of every instance; each SetToolTip call
        /// registers the text for one button.
        /// </summary>
        private static ToolTip ControlToolTip = new ToolTip();
        #endregion

        #region Member Variables
        /// <summary>
        /// Set by the first Dispose so that later calls do nothing.
        /// </summary>
        private bool m_disposed;
        private Database m_dataBase;
        private CustomMenu m_customMenu;
        
        /// <summary>
        /// Selected row indexes, sorted ascending. Each click handler refills this before its
        /// dialog so the callbacks can read it by loop value.
        /// </summary>
        private List<int> m_indexArray;

        /// <summary>
        /// Copies of the two sections being swapped by OnUpdateLoopUp and OnUpdateLoopDown;
        /// replaced on each call.
        /// </summary>
        private List<IniKeyNode> m_sourceEmuArray;
        private List<IniKeyNode> m_destEmuArray;

        /// <summary>
        /// 1-based old and new slot numbers filled by sort pass 2 and handed to ReplaceEmulator as
        /// pairs by position.
        /// </summary>
        private int[] m_srcArray;
        private int[] m_destArray;
        private List<EmuSort> m_emuSortArray;
        /// <summary>
        /// Keys saved by pass 1, indexed by old zero-based slot. Entries for skipped slots stay
        /// null; pass 2 reads only slots listed in m_emuSortArray.
        /// </summary>
        private List<IniKeyNode>[] m_iniArray;

        /// <summary>
        /// Set from frmEmuSort before pass 1, which reads it to pick the key.
        /// </summary>
        private EmuSortType m_emuSortType;

        // ListView event handlers
        private ItemCheckEventHandler ListView_EventHandler;

        // Controls
        private ListView m_lvwEmulators = new ListView();
        private ListView m_lvwProfileEmulators = new ListView();
        private Button m_butAdd = new Button();
        private Button m_butUp = new Button();
        private Button m_butDown = new Button();
        private Button m_butClear = new Button();
        private Button m_butSort = new Button();
        private Button m_butExport = new Button();
        #endregion

        #region Dispose
        public void Dispose()
        {
            // Call GC.SuppressFinalize to take this object off the finalization queue 
            // and prevent finalization code for this object from executing a second time.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the CustomMenu created in the constructor once; the m_disposed flag makes
        /// repeated calls do nothing. With disposing false, only the flag is set.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.m_disposed)
            {
                // If disposing equals true, dispose all managed and unmanaged resources.
                if (disposing)
                {
                    // Dispose managed resources.
                    m_customMenu.Dispose();
                }
                // Note disposing has been done.
                m_disposed = true;
            }
        }
        #endregion
    }
}
