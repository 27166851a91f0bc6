/*
 * Builds one page of a setup wizard from a list of XmlSetting entries and keeps each entry's value
 * in step with the ini files or the registry. ShowSettings first reads stored values, then lays
 * out one row of controls for each setting from top to bottom according to its Type. It collects
 * the controls in a list and adds them to the main panel in a single batch. Each control carries
 * its XmlSetting or XmlOption in Tag, and the event handlers use that Tag, through the GetControl
 * lookups, to find and update the value. Edits go into IniValue, and SaveIniValues later writes
 * back only the values that changed, while a section-level Type can also create a helper panel
 * that DisposeClasses later releases.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace SetupWizard
{
    /// <summary>
    /// Owns one wizard section: its settings, the controls drawn for them, and any helper panel
    /// that its Type or a setting type creates. Dispose releases the helpers first and then the
    /// drawn controls.
    /// </summary>
    public class XmlSection : IDisposable
    {
        /// <summary>
        /// Settings in display order. ShowSettings draws them in this order, and the load and save
        /// methods walk the list in the same order. The list is public and nothing in this class
        /// adds to it, so its entries come from outside.
        /// </summary>
        public List<XmlSetting> SettingArray = new List<XmlSetting>();
        /// <summary>
        /// Every control this section creates, help icons included. ShowControls adds each one to
        /// the main panel, the GetControl lookups search only this list, and RemoveControls
        /// disposes and then empties it.
        /// </summary>
        private List<Control> m_controlArray = new List<Control>();

        private string m_name;
        private string m_translation;
        private string m_type;
        private string m_mode;
        private string m_description;

        /// <summary>
        /// The owning section list. Question rows set its SectionJump, and it is passed to the
        /// custom, search and verify helper panels.
        /// </summary>
        private XmlSectionArray m_parent;

        /// <summary>
        /// Both images are reloaded on each ShowSettings call. DrawHelp shows lockImage instead of
        /// helpImage for a RegOnly setting while CheckRegistry reports no registration.
        /// </summary>
        private Image helpImage;
        private Image lockImage;

        /// <summary>
        /// One flag for each index-driven selector combo. A flag stays false until that combo's
        /// first selection change has been handled. As a result, the first change only loads values
        /// and writes nothing back for the previous entry.
        /// </summary>
        private bool m_emulatorLoaded = false;
        private bool m_emulatorGroupLoaded = false;
        private bool m_daphneLoaded = false;
        private bool m_htmlAppsLoaded = false;
        private bool m_externalAppsLoaded = false;
        private bool m_radioStationsLoaded = false;
        private bool m_newsFeedsLoaded = false;

        /// <summary>
        /// Helper panels created by the type switches in ShowSettings. Each stays null unless its
        /// type occurs, and DisposeClasses disposes each non-null one and sets it back to null.
        /// </summary>
        private EmulatorSelection m_emuSelection = null;
        private FileDownloader m_emuDownload = null;
        private FileDownloader m_themeDownload = null;
        private ThemeSelector m_themeSelect = null;
        private Thankyou m_thankYou = null;
        private CheckKaraoke m_checkKaraoke = null;
        private CustomSelect m_customSelect = null;
        private SearchSelect m_searchSelect = null;
        private VerifySetup m_verifySetup = null;

        /// <summary>
        /// Stored by OnDownloadComplete for the OnUpdateImportProfiles callbacks, which index both
        /// collections by the same loop value, so the two must line up entry for entry.
        /// </summary>
        private List<EmuProfile> m_emuProfileList;
        private bool[] m_checkList;

        /// <summary>
        /// Signature used to queue the combo refresh onto the UI thread with BeginInvoke.
        /// </summary>
        private delegate void UpdateEmuConfigComboBoxDelegate();
        /// <summary>
        /// Static, so it is shared by all XmlSection instances. EditConfig_Click stores the combo
        /// whose config file is being edited, and UpdateEmuConfigComboBox refreshes that combo
        /// after the editor exits.
        /// </summary>
        private static ComboBox configComboBox = null;

        /// <summary>
        /// This no-argument signature serves both RefreshIniFiles and UpdateLaunchFileTextBox when
        /// they are queued onto the UI thread.
        /// </summary>
        private delegate void LaunchFileTextBoxDelegate();
        /// <summary>
        /// Static and shared across instances. LaunchFile_Click sets it, and
        /// UpdateLaunchFileTextBox reads it after the launched process exits, so it holds the
        /// setting from the most recent launch click.
        /// </summary>
        private static XmlSetting launchFileSetting = null;

        /// <summary>
        /// Stores the section's descriptive fields and its parent. A null translation falls back to
        /// the name, so the section's label shows the name instead of nothing.
        /// </summary>
        public XmlSection(XmlSectionArray parent, string name, string translation, string type, string mode, string description)
        {
            m_parent = parent;
            m_name = name;
            // For example, name "Paths" with translation null gives a Translation of "Paths".
            m_translation = (translation == null) ? name : translation;
            m_type = type;
            m_mode = mode;
            m_description = description;
        }

        /// <summary>
        /// Draws the section starting at vertical offset top and returns the y position just below
        /// the last row. tab holds the running y coordinate and tabIndex the running tab order;
        /// each Draw helper advances both by reference. LoadIniValues runs before any control is
        /// built, so each setting's IniDefault has already been read from its ini file.
        /// </summary>
        public int ShowSettings(int top)
        {
            helpImage = Global.GetResource("help") as Image;
            lockImage = Global.GetResource("regonly") as Image;

            // Rows start 16 pixels below the given offset. For example, top = 100 places the first
            // row at 116. A title row then adds 8 above itself and its own height plus 8 below.
            int tab = top + 16;
            int tabIndex = 0;

            LoadIniValues();

            foreach (XmlSetting command in SettingArray)
            {
                // Type is lower-cased, so matching ignores case. An unrecognised type draws
                // nothing and leaves tab and tabIndex unchanged.
                switch (command.Type.ToLower())
                {
                    case "title":
                        tab += 8;
                        int labelHeight;
                        // AddTitle returns the controls it built and reports their height through
                        // labelHeight, and that height moves tab down.
                        m_controlArray.AddRange(Controls.AddTitle(tab, command.Translation, command.Description, true, out labelHeight));
                        tab += labelHeight + 8;
                        break;
                    //----------------------------------
                    case "label":
                        DrawLabel(command, ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "file":
                        // The file, filepath, folder and multifolder rows share one layout: a text
                        // box with a "..." button. Only the button handler differs, so each type
                        // picks or combines paths in its own way.
                        DrawFolder(new EventHandler(TextBox_TextChanged), new EventHandler(File_Click), command, ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "filepath":
                        DrawFolder(new EventHandler(TextBox_TextChanged), new EventHandler(FilePath_Click), command, ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "folder":
                        DrawFolder(new EventHandler(TextBox_TextChanged), new EventHandler(Folder_Click), command, ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "multifolder":
                        DrawFolder(new EventHandler(TextBox_TextChanged), new EventHandler(MultiFolder_Click), command, ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "textbox":
                        // Plain text and password rows share DrawTextBox. The last argument asks
                        // for hidden text, so a password value is masked on screen.
                        DrawTextBox(new EventHandler(TextBox_TextChanged), command, ref tabIndex, ref tab, false);
                        break;
                    //----------------------------------
                    case "password":
                        DrawTextBox(new EventHandler(TextBox_TextChanged), command, ref tabIndex, ref tab, true);
                        break;
                    //----------------------------------
                    case "dikey":
                        // Key and joystick rows show a readable name converted from the stored
                        // code, not the raw value. The button opens a capture dialog, and the
                        // multi variants append further captures.
                        DrawKeyboard(new EventHandler(DIKey_Click), command, RalveRix.GetDIKString(command.IniValue), ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "vkkey":
                        DrawKeyboard(new EventHandler(VKKey_Click), command, RalveRix.GetKeyString(command.IniValue), ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "joybutton":
                        DrawKeyboard(new EventHandler(JoyButton_Click), command, RalveRix.GetJoyString(command.IniValue), ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "multidikey":
                        DrawKeyboard(new EventHandler(MultiDIKey_Click), command, RalveRix.GetDIKString(command.IniValue), ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "multivkkey":
                        DrawKeyboard(new EventHandler(MultiVKKey_Click), command, RalveRix.GetKeyString(command.IniValue), ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "multijoybutton":
                        DrawKeyboard(new EventHandler(MultiJoyButton_Click), command, RalveRix.GetJoyString(command.IniValue), ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "combobox":
                        // The combo items are the option translations. GetComboBoxSelect chooses
                        // the starting item from the stored ini value, or from Default when
                        // nothing is stored.
                        DrawComboBox(new EventHandler(ComboBox_SelectedIndexChanged), command, GetOptionArray(command.OptionArray), GetComboBoxSelect(command), ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "radiobutton":
                        DrawRadioButton(new EventHandler(RadioButton_CheckedChanged), command, ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "links":
                        DrawLinks(new EventHandler(Link_Click), command, ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "mamefolder":
                        DrawFolder(new EventHandler(MameFolder_TextChanged), new EventHandler(Folder_Click), command, ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "wizardmode":
                        // Default is forced to the option at the position of the current
                        // WizardMode, so the enum's numeric value must be a valid index into
                        // OptionArray. For example, a mode value of 1 makes the second option the
                        // default, and WizardMode_CheckedChanged maps a position back to the enum.
                        command.Default = command.OptionArray[(int)Settings.SetupWizard.WizardMode].Name;
                        DrawRadioButton(new EventHandler(WizardMode_CheckedChanged), command, ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "language":
                        DrawRadioButton(new EventHandler(Language_CheckedChanged), command, ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "question":
                        // SetJumpDefault sets the parent's jump target from the default option
                        // before drawing. The jump is therefore set even when the user never
                        // touches the choice.
                        SetJumpDefault(command);
                        DrawRadioButton(new EventHandler(Question_CheckedChanged), command, ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "dvdcodec":
                        // The codec combo is selected by index, not by text, and
                        // DVDCodec_SelectedIndexChanged stores the chosen index as text.
                        DrawComboBox(new EventHandler(DVDCodec_SelectedIndexChanged), command, RalveRix.GetDVDCodecs(), RalveRix.GetComboBoxIndex(command.IniSection, command.IniName), ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "classesroot":
                    case "currentconfig":
                    case "currentuser":
                    case "dyndata":
                    case "localmachine":
                    case "performancedata":
                    case "users":
                        // These types read their value from the registry, using Type, IniSection
                        // and IniName, not from an ini file. The text box hides its text when
                        // IniName starts with "pass", ignoring case. Every ini load and save
                        // method in this class skips these types.
                        command.IniValue = Convert.ReadRegistryValue(command.Type, command.IniSection, command.IniName);
                        DrawTextBox(new EventHandler(Registry_TextChanged), command, ref tabIndex, ref tab, command.IniName.ToLower().StartsWith("pass"));
                        break;
                    //----------------------------------
                    case "joy":
                        // When no joystick is stored, the combo opens on the "-all attached
                        // devices-" entry. Joy_SelectedIndexChanged maps that entry back to an
                        // empty ini value.
                        String joyName = RalveRix.GetComboBoxValue(command.IniSection, command.IniName);
                        if (joyName == null)
                            joyName = "-all attached devices-";
                        DrawComboBox(new EventHandler(Joy_SelectedIndexChanged), command, RalveRix.GetJoysticks(), joyName, ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "database":
                        // The database, customback, logos, font and "255" rows all use
                        // EmuConfig_SelectedIndexChanged, which stores the selected text itself
                        // rather than an option IniName.
                        DrawComboBox(new EventHandler(EmuConfig_SelectedIndexChanged), command, RalveRix.GetDatabases(), RalveRix.GetComboBoxValue(command.IniSection, command.IniName), ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "customback":
                        DrawComboBox(new EventHandler(EmuConfig_SelectedIndexChanged), command, RalveRix.GetCustomBack(), RalveRix.GetComboBoxValue(command.IniSection, command.IniName), ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "logos":
                        DrawComboBox(new EventHandler(EmuConfig_SelectedIndexChanged), command, RalveRix.GetLogos(), RalveRix.GetComboBoxValue(command.IniSection, command.IniName), ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "ip":
                        DrawComboBox(new EventHandler(IPAddress_SelectedIndexChanged), command, RalveRix.GetIPAddress(), RalveRix.GetComboBoxValue(command.IniSection, command.IniName), ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "emuconfig":
                        // Same combo as above, plus a "..." button that opens the stored config in
                        // an external editor.
                        DrawComboBoxButton(new EventHandler(EmuConfig_SelectedIndexChanged), new EventHandler(EditConfig_Click), command, RalveRix.GetEmuConfig(), RalveRix.GetComboBoxValue(command.IniSection, command.IniName), ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "font":
                        DrawComboBox(new EventHandler(EmuConfig_SelectedIndexChanged), command, RalveRix.GetFonts(), RalveRix.GetComboBoxValue(command.IniSection, command.IniName), ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "255":
                        DrawComboBox(new EventHandler(EmuConfig_SelectedIndexChanged), command, RalveRix.Get255(), RalveRix.GetComboBoxValue(command.IniSection, command.IniName), ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "launchfile":
                        DrawTextBoxButton(new EventHandler(TextBox_TextChanged), new EventHandler(LaunchFile_Click), command, ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "themedownload":
                        string[] themeDownloadHeader;
                        // The downloader receives the option rows and their header and downloads
                        // into the themes folder. It is placed at top, not at the running tab, and
                        // tab does not advance for it.
                        string[][] themeDownloadOptions = RalveRix.GetOptionDownloadArray(command, out themeDownloadHeader);
                        m_themeDownload = new FileDownloader(new string[] { "Select", "Name", "Author" }, themeDownloadOptions, themeDownloadHeader, null, Settings.Folders.Themes, top);
                        break;
                    //----------------------------------
                    case "karaokecheck":
                        // Placed at the running tab. Like the thank-you panel, it does not advance
                        // tab, so any rows drawn after it start at the same y.
                        m_checkKaraoke = new CheckKaraoke(command, tab);
                        break;
                    //----------------------------------
                    case "thankyou":
                        m_thankYou = new Thankyou(command, tab);
                        break;
                    //----------------------------------
                    case "emusetup":
                        // Selector combos start with no selection (-1). The section-Type switch
                        // below then sets the saved index, which normally raises the change
                        // handler and loads the values for that entry.
                        DrawComboBox(new EventHandler(EmulatorSetup_SelectedIndexChanged), command, RalveRix.GetEmulators(), -1, ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "emugroups":
                        DrawComboBox(new EventHandler(EmulatorGroups_SelectedIndexChanged), command, RalveRix.GetEmulatorGroups(), -1, ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "htmlapps":
                        DrawComboBox(new EventHandler(HTMLAppsSetup_SelectedIndexChanged), command, RalveRix.GetHTMLApps(), -1, ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "daphne":
                        DrawComboBox(new EventHandler(DaphneSetup_SelectedIndexChanged), command, RalveRix.GetDaphneGames(), -1, ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "extapps":
                        DrawComboBox(new EventHandler(ExternalAppsSetup_SelectedIndexChanged), command, RalveRix.GetExternalApps(), -1, ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "radiostations":
                        DrawComboBox(new EventHandler(RadioStationsSetup_SelectedIndexChanged), command, RalveRix.GetRadioStations(), -1, ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                    case "newsfeeds":
                        DrawComboBox(new EventHandler(NewsFeedsSetup_SelectedIndexChanged), command, RalveRix.GetNewsFeeds(), -1, ref tabIndex, ref tab);
                        break;
                    //----------------------------------
                }
            }

            // Section-level behaviour runs after all rows are built. Helper panels therefore start
            // below the last row, and the selector combos already exist when the lookups below
            // search for them.
            if (m_type != null)
            {
                switch (m_type.ToLower())
                {
                    case "themeselect":
                        m_themeSelect = new ThemeSelector(tab);
                        break;
                    //----------------------------------
                    case "emudownload":
                        // The downloader gets the emulator profiles and the saved download path.
                        // Its folder and completion events are wired so that the chosen folder is
                        // persisted and the user is offered a profile import.
                        List<EmuProfile> emuProfileList = EmuProfileManager.GetEmulatorProfiles(true);
                        m_emuDownload = new FileDownloader(tab, emuProfileList, Settings.SetupWizard.EmuPath1);
                        m_emuDownload.OnDownloadFolder += new FileDownloader.DownloadFolderDelegate(OnDownloadFolder);
                        m_emuDownload.OnDownloadComplete += new FileDownloader.DownloadCompleteDelegate(OnDownloadComplete);
                        break;
                    //----------------------------------
                    case "emuselect":
                        // The emulator selection panel is placed at top, not at the running tab.
                        m_emuSelection = new EmulatorSelection(top);
                        break;
                    //----------------------------------
                    case "custom":
                        m_customSelect = new CustomSelect(m_parent, tab);
                        break;
                    //----------------------------------
                    case "search":
                        m_searchSelect = new SearchSelect(m_parent, tab);
                        break;
                    //----------------------------------
                    case "verifysetup":
                        m_verifySetup = new VerifySetup(m_parent, tab);
                        break;
                    //----------------------------------
                    case "emusetup":
                        (GetControlByType("EmuSetup") as ComboBox).SelectedIndex = Settings.SetupWizard.EmulatorIndex;
                        // The lookup before this break finds the setting whose Type equals the
                        // given text exactly. GetSettingByType compares with case, unlike the
                        // lower-cased switch here, so the text must match the stored Type's
                        // spelling.
                        break;
                    //----------------------------------
                    case "emugroups":
                        (GetControlByType("EmuGroups") as ComboBox).SelectedIndex = Settings.SetupWizard.EmulatorGroupIndex;
                        break;
                    //----------------------------------
                    case "htmlapps":
                        (GetControlByType("HtmlApps") as ComboBox).SelectedIndex = Settings.SetupWizard.HTMLAppsIndex;
                        break;
                    //----------------------------------
                    case "daphne":
                        (GetControlByType("Daphne") as ComboBox).SelectedIndex = Settings.SetupWizard.DaphneIndex;
                        break;
                    //----------------------------------
                    case "extapps":
                        (GetControlByType("ExtApps") as ComboBox).SelectedIndex = Settings.SetupWizard.ExternalAppsIndex;
                        break;
                    //----------------------------------
                    case "radiostations":
                        (GetControlByType("RadioStations") as ComboBox).SelectedIndex = Settings.SetupWizard.RadioStationsIndex;
                        break;
                    //----------------------------------
                    case "newsfeeds":
                        (GetControlByType("NewsFeeds") as ComboBox).SelectedIndex = Settings.SetupWizard.NewsFeedsIndex;
                        break;
                    //----------------------------------
                }
            }

            // The controls are added to the panel only now, after every row and helper has been
            // created.
            ShowControls();

            return tab;
        }

        /// <summary>
        /// Suspending layout while adding avoids the panel re-laying itself out once for each
        /// control. Controls are added in creation order.
        /// </summary>
        private void ShowControls()
        {
            Global.MainPanel.SuspendLayout();
            foreach (Control ctrl in m_controlArray)
            {
                Global.MainPanel.Controls.Add(ctrl);
            }
            Global.MainPanel.ResumeLayout();
        }

        /// <summary>
        /// Writes each setting's Default to its ini entry, whatever is currently stored. Settings
        /// with no Default or no IniSection are skipped, and so are registry types.
        /// </summary>
        public void SaveIniDefaults()
        {
            foreach (XmlSetting setting in SettingArray)
            {
                if (IsRegistryKey(setting))
                    continue;  // no defaults

                string iniDefault = null;
                if (setting.Default != null)
                    iniDefault = setting.Default;

                if (iniDefault != null)
                {
                    // if this is an option translate the options ini name
                    foreach (XmlOption option in setting.OptionArray)
                    {
                        // If Default matches an option Name, ignoring case, that option's IniName
                        // is written instead. For example, Default "Yes" with an option named
                        // "yes" whose IniName is "1" writes "1". There is no break, so when
                        // several options match, the last one wins.
                        if (setting.Default.ToLower() == option.Name.ToLower())
                            iniDefault = option.IniName;
                    }

                    if (setting.IniSection != null)
                    {
                        // The section name is fixed with this section's index before use, the same
                        // way ProcessIndexedSetting fixes it with the selector index.
                        RalveRix.FixSectionNames(setting, RalveRix.GetSectionIndex(this));

                        // Keyboard and joystick sections are kept in a separate ini file.
                        // IsKeyboardInput chooses the file from the section name alone.
                        if (IsKeyboardInput(setting))
                            Global.KeyboardIniFile.WriteString(setting.IniSection, setting.IniName, iniDefault);
                        else
                            Global.RalveRixIniFile.WriteString(setting.IniSection, setting.IniName, iniDefault);
                    }
                }
            }
        }

        /// <summary>
        /// Fills IniDefault for each non-registry setting. When the setting has an IniSection, the
        /// value is read from the keyboard or the main ini file after FixSectionNames. Otherwise it
        /// is copied from the setting's own Default.
        /// </summary>
        public void LoadIniValues()
        {
            foreach (XmlSetting setting in SettingArray)
            {
                if (IsRegistryKey(setting))
                    continue;  // no ini reading

                //***********************************************************
                // Load the Default Value from the ini file
                //***********************************************************
                if (setting.IniSection != null)
                {
                    // Runs before the read so that the section name used for reading matches the
                    // one SaveIniDefaults uses for writing.
                    RalveRix.FixSectionNames(setting, RalveRix.GetSectionIndex(this));

                    if (IsKeyboardInput(setting))
                        setting.IniDefault = Global.KeyboardIniFile.ReadString(setting.IniSection, setting.IniName);
                    else
                        setting.IniDefault = Global.RalveRixIniFile.ReadString(setting.IniSection, setting.IniName);
                }
                else
                {
                    setting.IniDefault = setting.Default;
                }
            }
        }

        /// <summary>
        /// Writes back only the settings whose IniValueChanged reports a change, each to the same
        /// file LoadIniValues read it from. Settings with no IniSection and registry types are
        /// skipped. FixSectionNames is not called here, so the section names are the ones last
        /// fixed during loading or index switching.
        /// </summary>
        public void SaveIniValues()
        {
            foreach (XmlSetting setting in SettingArray)
            {
                if (IsRegistryKey(setting))
                    continue;  // no ini writing

                //***********************************************************
                // Save the Value to the ini file
                //***********************************************************

                if (setting.IniSection != null)
                {
                    if (IsKeyboardInput(setting))
                    {
                        if (setting.IniValueChanged())
                            Global.KeyboardIniFile.WriteString(setting.IniSection, setting.IniName, setting.IniValue);
                    }
                    else
                    {
                        if (setting.IniValueChanged())
                            Global.RalveRixIniFile.WriteString(setting.IniSection, setting.IniName, setting.IniValue);
                    }
                }
            }
        }

        /// <summary>
        /// Decides which ini file holds a setting, using a case-insensitive match on its section
        /// name. A null section counts as the main file.
        /// </summary>
        private bool IsKeyboardInput(XmlSetting setting)
        {
            if (setting.IniSection == null)
                return false;

            switch (setting.IniSection.ToLower())
            {
                case "globalescapekeycombo":
                case "keyboard":
                case "joystick":
                case "advkeyboard":
                case "joystickexit":
                case "keyboardshutdown":
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// True for the registry hive types that ShowSettings reads directly from the registry. A
        /// null Type counts as not registry.
        /// </summary>
        public bool IsRegistryKey(XmlSetting setting)
        {
            if (setting.Type == null)
                return false;

            switch (setting.Type.ToLower())
            {
                case "classesroot":
                case "currentconfig":
                case "currentuser":
                case "dyndata":
                case "localmachine":
                case "performancedata":
                case "users":
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Sets the parent's SectionJump from the option whose Name matches Default, ignoring case.
        /// With a null Default, or no matching option, the jump is left unchanged.
        /// </summary>
        private void SetJumpDefault(XmlSetting setting)
        {
            foreach (XmlOption option in setting.OptionArray)
            {
                if (setting.Default != null && setting.Default.ToLower() == option.Name.ToLower())
                    m_parent.SectionJump = option.Jump;
            }
        }

        /// <summary>
        /// Places a square help icon whose side is size at the right edge of the panel (x - size -
        /// 8), two pixels above the row. For example, on a 500-pixel panel with size 16 it sits at
        /// x = 476. It uses one tab index, and a click shows the setting's description.
        /// </summary>
        private void DrawHelp(XmlSetting setting, int size, ref int tab, ref int top)
        {
            int x = Global.MainPanel.Width;

            if (!CheckRegistry.IsRegistered() && setting.RegOnly)
                m_controlArray.Add(Controls.AddPictureBox(setting, new EventHandler(Help_Click), lockImage, setting.Name, setting.Description, tab++, x - size - 8, top - 2, size, size));
            else
                m_controlArray.Add(Controls.AddPictureBox(setting, new EventHandler(Help_Click), helpImage, setting.Name, setting.Description, tab++, x - size - 8, top - 2, size, size));
        }

        /// <summary>
        /// Draws a full-width text row whose text is the setting's Description, indented 8 pixels,
        /// then moves top down by the label height plus 10.
        /// </summary>
        private void DrawLabel(XmlSetting setting, ref int tab, ref int top)
        {
            int x = Global.MainPanel.Width;

            Label lbl = Controls.AddLabel(setting.Name, setting.Description, "", tab++, 8, top + 2,
                x - 17, 16,
                ContentAlignment.TopLeft, FontStyle.Regular, false);

            m_controlArray.Add(lbl);

            top += lbl.Height + 10;
        }

        /// <summary>
        /// Row layout: a right-aligned label 24 "X" characters wide at x = 8, the text box right
        /// after it, and a help icon sized to the text height at the far right. The box width is
        /// panel width - label width - icon size - 24; for example, 500 - 180 - 16 - 24 = 280. The
        /// row then takes the label height plus 10.
        /// </summary>
        private void DrawTextBox(EventHandler evnt, XmlSetting setting, ref int tab, ref int top, bool hiddenText)
        {
            int x = Global.MainPanel.Width;

            Size lbltxtsize = Controls.GetDefaultTextSize('X', 24);

            Label lbl = Controls.AddLabel(setting.Name, setting.Translation, setting.Description, tab++, 8, top + 2, lbltxtsize.Width, 16, ContentAlignment.TopRight, FontStyle.Regular, true);
            TextBox textbox = Controls.AddTextBox(setting, evnt, setting.Name, setting.IniValue, setting.Description, tab++, lbltxtsize.Width + 8, top, x - lbltxtsize.Width - lbltxtsize.Height - 24, 20, false, hiddenText);

            m_controlArray.Add(lbl);
            m_controlArray.Add(textbox);

            DrawHelp(setting, lbltxtsize.Height, ref tab, ref top);

            top += lbl.Height + 10;
        }

        /// <summary>
        /// Same layout as DrawTextBox, with a "..." button placed between the box and the help
        /// icon. The box shrinks by the button text width, and the button sits at panel width -
        /// icon size - button width - 15.
        /// </summary>
        private void DrawTextBoxButton(EventHandler evnt_tb, EventHandler evnt_but, XmlSetting setting, ref int tab, ref int top)
        {
            int x = Global.MainPanel.Width;

            Size lbltxtsize = Controls.GetDefaultTextSize('X', 24);
            Size btntxtsize = Controls.GetDefaultTextSize("...");

            Label lbl = Controls.AddLabel(setting.Name, setting.Translation, setting.Description, tab++, 8, top + 2, lbltxtsize.Width, 16, ContentAlignment.TopRight, FontStyle.Regular, true);
            TextBox textbox = Controls.AddTextBox(setting, evnt_tb, setting.Name, setting.IniValue, setting.Description, tab++, lbltxtsize.Width + 8, top, x - lbltxtsize.Width - lbltxtsize.Height - btntxtsize.Width - 24, 20, false, false);
            Button button = Controls.AddButton(setting, evnt_but, setting.Name, "...", setting.Description, tab++, x - lbltxtsize.Height - btntxtsize.Width - 15, top - 2, btntxtsize.Width, 24);

            m_controlArray.Add(lbl);
            m_controlArray.Add(textbox);
            m_controlArray.Add(button);

            DrawHelp(setting, lbltxtsize.Height, ref tab, ref top);

            top += lbl.Height + 10;
        }

        /// <summary>
        /// Like DrawTextBoxButton, except the button is at least 20 pixels wide. For example, if
        /// "..." measures 14 pixels, the button is still 20 and the box shrinks by 20.
        /// </summary>
        private void DrawFolder(EventHandler evnt_tb, EventHandler evnt_but, XmlSetting setting, ref int tab, ref int top)
        {
            int x = Global.MainPanel.Width;

            Size lbltxtsize = Controls.GetDefaultTextSize('X', 24);
            Size btntxtsize = Controls.GetDefaultTextSize("...");

            // Keeps the button clickable when the measured "..." text is narrow.
            int folderBtnWidth = Math.Max(btntxtsize.Width, 20);

            Label lbl = Controls.AddLabel(setting.Name, setting.Translation, setting.Description, tab++, 8, top + 2, lbltxtsize.Width, 16, ContentAlignment.TopRight, FontStyle.Regular, true);
            TextBox textbox = Controls.AddTextBox(setting, evnt_tb, setting.Name, setting.IniValue, setting.Description, tab++, lbltxtsize.Width + 8, top, x - lbltxtsize.Width - lbltxtsize.Height - folderBtnWidth - 24, 20, false, false);
            Button button = Controls.AddButton(setting, evnt_but, setting.Name, "...", setting.Description, tab++, x - lbltxtsize.Height - folderBtnWidth - 15, top - 2, folderBtnWidth, 24);

            m_controlArray.Add(lbl);
            m_controlArray.Add(textbox);
            m_controlArray.Add(button);

            DrawHelp(setting, lbltxtsize.Height, ref tab, ref top);

            top += lbl.Height + 10;
        }

        /// <summary>
        /// text is the readable display form, not the stored code. The text box gets no change
        /// handler, so only the capture dialog behind the button changes IniValue.
        /// </summary>
        private void DrawKeyboard(EventHandler evnt, XmlSetting setting, string text, ref int tab, ref int top)
        {
            int x = Global.MainPanel.Width;

            Size lbltxtsize = Controls.GetDefaultTextSize('X', 24);
            Size btntxtsize = Controls.GetDefaultTextSize("...");

            int folderBtnWidth = Math.Max(btntxtsize.Width, 20);

            Label lbl = Controls.AddLabel(setting.Name, setting.Translation, setting.Description, tab++, 8, top + 2, lbltxtsize.Width, 16, ContentAlignment.TopRight, FontStyle.Regular, true);
            TextBox textbox = Controls.AddTextBox(setting, null, setting.Name, text, setting.Description, tab++, lbltxtsize.Width + 8, top, x - lbltxtsize.Width - lbltxtsize.Height - folderBtnWidth - 24, 20, true, false);
            Button button = Controls.AddButton(setting, evnt, setting.Name, "...", setting.Description, tab++, x  - lbltxtsize.Height - folderBtnWidth - 15, top - 2, folderBtnWidth, 24);

            m_controlArray.Add(lbl);
            m_controlArray.Add(textbox);
            m_controlArray.Add(button);

            DrawHelp(setting, lbltxtsize.Height, ref tab, ref top);

            top += lbl.Height + 10;
        }

        /// <summary>
        /// A combo with a "..." button, laid out like DrawFolder. The combo starts on the item
        /// whose text is select.
        /// </summary>
        private void DrawComboBoxButton(EventHandler evnt_cb, EventHandler evnt_but, XmlSetting setting, string[] list, string select, ref int tab, ref int top)
        {
            int x = Global.MainPanel.Width;

            Size lbltxtsize = Controls.GetDefaultTextSize('X', 24);
            Size btntxtsize = Controls.GetDefaultTextSize("...");

            int folderBtnWidth = Math.Max(btntxtsize.Width, 20);

            Label lbl = Controls.AddLabel(setting.Name, setting.Translation, setting.Description, tab++, 8, top + 2, lbltxtsize.Width, 16, ContentAlignment.TopRight, FontStyle.Regular, true);
            ComboBox combobox = Controls.AddComboBox(setting, evnt_cb, setting.Name, list, setting.Description, select, tab++, lbltxtsize.Width + 8, top, x - lbltxtsize.Width - lbltxtsize.Height - folderBtnWidth - 24, 20);
            Button button = Controls.AddButton(setting, evnt_but, setting.Name, "...", setting.Description, tab++, x  - lbltxtsize.Height - folderBtnWidth - 15, top - 2, folderBtnWidth, 24);

            m_controlArray.Add(lbl);
            m_controlArray.Add(combobox);
            m_controlArray.Add(button);

            DrawHelp(setting, lbltxtsize.Height, ref tab, ref top);

            top += lbl.Height + 10;
        }

        /// <summary>
        /// The label is created with an empty name, so a search by name that targets this row finds
        /// the combo rather than the label. The combo starts on the item whose text is select.
        /// </summary>
        private void DrawComboBox(EventHandler evnt, XmlSetting setting, string[] list, string select, ref int tab, ref int top)
        {
            int x = Global.MainPanel.Width;

            Size lbltxtsize = Controls.GetDefaultTextSize('X', 24);

            Label lbl = Controls.AddLabel("", setting.Translation, setting.Description, tab++, 8, top + 2, lbltxtsize.Width, 16, ContentAlignment.TopRight, FontStyle.Regular, true);
            ComboBox combobox = Controls.AddComboBox(setting, evnt, setting.Name, list, setting.Description, select, tab++, lbltxtsize.Width + 8, top, x - lbltxtsize.Width - lbltxtsize.Height - 24, 20);

            m_controlArray.Add(lbl);
            m_controlArray.Add(combobox);

            DrawHelp(setting, lbltxtsize.Height, ref tab, ref top);

            top += lbl.Height + 10;
        }

        /// <summary>
        /// Same as the text overload, except the combo starts at index select; -1 leaves it without
        /// a selection.
        /// </summary>
        private void DrawComboBox(EventHandler evnt, XmlSetting setting, string[] list, int select, ref int tab, ref int top)
        {
            int x = Global.MainPanel.Width;

            Size lbltxtsize = Controls.GetDefaultTextSize('X', 24);

            Label lbl = Controls.AddLabel("", setting.Translation, setting.Description, tab++, 8, top + 2, lbltxtsize.Width, 16, ContentAlignment.TopRight, FontStyle.Regular, true);
            ComboBox combobox = Controls.AddComboBox(setting, evnt, setting.Name, list, setting.Description, select, tab++, lbltxtsize.Width + 8, top, x - lbltxtsize.Width - lbltxtsize.Height - 24, 20);

            m_controlArray.Add(lbl);
            m_controlArray.Add(combobox);

            DrawHelp(setting, lbltxtsize.Height, ref tab, ref top);

            top += lbl.Height + 10;
        }

        /// <summary>
        /// Draws a heading, then one radio button per option, both indented to x = 64. An option is
        /// checked when its IniName equals the stored IniValue, provided the setting has an ini
        /// section and a value; otherwise it is checked when its Name equals Default. Both
        /// comparisons ignore case. The group ends with 24 extra pixels.
        /// </summary>
        private void DrawRadioButton(EventHandler evnt, XmlSetting setting, ref int tab, ref int top)
        {
            int x = Global.MainPanel.Width;

            Label h1 = Controls.AddLabel(setting.Name, setting.Description, setting.Description, tab++, 64, top + 2,
                x - 37,
                16, ContentAlignment.TopLeft, FontStyle.Regular, false);

            m_controlArray.Add(h1);

            top += h1.Height + 16;

            foreach (XmlOption option in setting.OptionArray)
            {
                bool check = false;
                // A stored ini value takes precedence over Default, so Default is only consulted
                // when nothing has been stored or the setting has no ini section.
                if (setting.IniSection != null && setting.IniValue != null)
                {
                    if (option.IniName.ToLower() == setting.IniValue.ToLower())
                        check = true;
                }
                else if (setting.Default != null && setting.Default.ToLower() == option.Name.ToLower())
                    check = true;

                RadioButton rb = Controls.AddRadioButton(option, evnt, option.Name, option.Translation, tab++,
                    64, top,
                    x - 37,
                    20, check);

                m_controlArray.Add(rb);

                top += rb.Height + 4;
            }

            top += 24;
        }

        /// <summary>
        /// Draws a bold heading, a horizontal rule and one link per option, after leaving 16 pixels
        /// of space above. Each link shows the option's translation and carries its Url. Nothing is
        /// added after the last link.
        /// </summary>
        private void DrawLinks(EventHandler evnt, XmlSetting setting, ref int tab, ref int top)
        {
            int x = Global.MainPanel.Width;

            top += 16;

            Label h1 = Controls.AddLabel(setting.Name, setting.Description, setting.Description, tab++, 8, top + 2, x - 41, 16,
                ContentAlignment.TopLeft, FontStyle.Bold, false);

            top += h1.Height + 4;

            int hrHeight;
            Label hr = Controls.AddHr(top, out hrHeight);

            m_controlArray.Add(h1);
            m_controlArray.Add(hr);

            top += hrHeight + 4;

            foreach (XmlOption option in setting.OptionArray)
            {
                Label link = Controls.AddLink(option, evnt, option.Translation, option.Url, option.Url, tab++,
                    8, top,
                    x - 41,
                    20, ContentAlignment.TopLeft);

                m_controlArray.Add(link);

                top += link.Height + 4;
            }
        }

        /// <summary>
        /// Shows the setting's translation and description in a modal info box. It does nothing
        /// when the sender's Tag is not a setting or the description is empty.
        /// </summary>
        private void Help_Click(object sender, EventArgs e)
        {
            Control ctrl = sender as Control;
            XmlSetting setting = ctrl.Tag as XmlSetting;

            if (setting == null)
                return;

            if (setting.Description != "")
            {
                using (frmInfo frm = new frmInfo(setting.Translation, setting.Description))
                {
                    frm.ShowDialog(Global.MainForm);
                }
            }
        }

        /// <summary>
        /// Returns the translation of the option to show first in a combo. It uses the same rule as
        /// DrawRadioButton: match the stored IniValue when present, else match Default. Without a
        /// break, the last match wins, and the result is null when nothing matches.
        /// </summary>
        private string GetComboBoxSelect(XmlSetting setting)
        {
            string select = null;

            foreach (XmlOption option in setting.OptionArray)
            {
                if (setting.IniSection != null && setting.IniValue != null)
                {
                    if (option.IniName.ToLower() == setting.IniValue.ToLower())
                        select = option.Translation;
                }
                else if (setting.Default != null && setting.Default.ToLower() == option.Name.ToLower())
                    select = option.Translation;
            }

            return select;
        }

        /// <summary>
        /// Opens the advanced config editor on "&lt;combo text&gt;.ini" in the advanced emulator
        /// config folder. The path is quoted, so spaces survive as a single argument; for example,
        /// text "MAME" opens MAME.ini there. Process.Exited is raised on a worker thread, so the
        /// refresh it triggers is queued to the UI thread.
        /// </summary>
        private void EditConfig_Click(object sender, EventArgs e)
        {
            Control ctrl = sender as Control;
            XmlSetting setting = ctrl.Tag as XmlSetting;

            // Stored in the static field so that the exit handler can find the same combo later.
            configComboBox = (ComboBox)GetControl(setting, typeof(System.Windows.Forms.ComboBox));
            string configFileName = configComboBox.Text + ".ini";
            string configPath = Path.Combine(Settings.Folders.AdvancedEmulatorConfig, configFileName);

            try
            {
                Process p = new Process();
                p.StartInfo.FileName = Settings.Files.AdvancedConfigEditorExe;
                p.StartInfo.Arguments = string.Format("\"{0}\"", configPath);
                p.EnableRaisingEvents = true;
                p.Exited += new EventHandler(AdvancedConfigEditor_Exited);
                p.Start();
            }
            catch
            {
                // most likely the process didn't launch correctly
            }
        }

        /// <summary>
        /// Re-reads the config list while keeping the typed or selected text. Clearing the items
        /// would otherwise lose what the combo showed.
        /// </summary>
        private void UpdateEmuConfigComboBox()
        {
            if (configComboBox != null)
            {
                string text = configComboBox.Text;
                configComboBox.Items.Clear();
                configComboBox.Items.AddRange(RalveRix.GetEmuConfig());
                configComboBox.Text = text;
            }
        }

        /// <summary>
        /// Runs on a worker thread when the editor exits, so it only queues the combo refresh onto
        /// the UI thread.
        /// </summary>
        private void AdvancedConfigEditor_Exited(object sender, EventArgs e)
        {
            Global.MainForm.BeginInvoke(new UpdateEmuConfigComboBoxDelegate(UpdateEmuConfigComboBox));
        }

        /// <summary>
        /// Stores only the file name of the chosen file, not its folder. Setting the text raises
        /// the box's change handler, which updates IniValue.
        /// </summary>
        private void File_Click(object sender, EventArgs e)
        {
            Control ctrl = sender as Control;
            XmlSetting setting = ctrl.Tag as XmlSetting;

            string file = FileIO.SelectFile("", setting.Filter);

            if (file != null)
                (GetControl(setting, typeof(System.Windows.Forms.TextBox)) as TextBox).Text = Path.GetFileName(file);
        }

        /// <summary>
        /// The dialog opens in the folder of the current path when the current text is a valid
        /// path. A chosen file in the application folder is stored as its bare name, and any other
        /// file as its full path.
        /// </summary>
        private void FilePath_Click(object sender, EventArgs e)
        {
            Control ctrl = sender as Control;
            XmlSetting setting = ctrl.Tag as XmlSetting;

            string text = (GetControl(setting, typeof(System.Windows.Forms.TextBox)) as TextBox).Text;
            string path = "";
            if (FileIO.IsValidPath(text))
                path = Path.GetDirectoryName(text);

            string file = FileIO.SelectFile(path, setting.Filter);

            if (file != null)
            {
                if (Path.GetDirectoryName(file) == Settings.Folders.App)
                    (GetControl(setting, typeof(System.Windows.Forms.TextBox)) as TextBox).Text = Path.GetFileName(file);
                else
                    (GetControl(setting, typeof(System.Windows.Forms.TextBox)) as TextBox).Text = file;
            }
        }

        /// <summary>
        /// Appends the chosen folder to any existing text with a ";" separator. For example, "C:\a"
        /// plus "D:\b" gives "C:\a;D:\b", while an empty box simply takes the folder.
        /// </summary>
        private void MultiFolder_Click(object sender, EventArgs e)
        {
            Control ctrl = sender as Control;
            XmlSetting setting = ctrl.Tag as XmlSetting;

            string folder = FileIO.SelectFolder((GetControl(setting, typeof(System.Windows.Forms.TextBox)) as TextBox).Text);

            if (folder != null)
            {
                TextBox textbox = (GetControl(setting, typeof(System.Windows.Forms.TextBox)) as TextBox);

                if (textbox.Text.Length > 0)
                    textbox.Text = textbox.Text + ";" + folder;
                else
                    textbox.Text = folder;
            }
        }

        /// <summary>
        /// Replaces the text with the chosen folder. The dialog starts from the current text.
        /// </summary>
        private void Folder_Click(object sender, EventArgs e)
        {
            Control ctrl = sender as Control;
            XmlSetting setting = ctrl.Tag as XmlSetting;

            string folder = FileIO.SelectFolder((GetControl(setting, typeof(System.Windows.Forms.TextBox)) as TextBox).Text);

            if (folder != null)
                (GetControl(setting, typeof(System.Windows.Forms.TextBox)) as TextBox).Text = folder;
        }

        /// <summary>
        /// Stores the typed folder, then fills in related settings from it. The last file from the
        /// mame*.exe list that GetFilesByDate returns goes into the text box named "MAME EXE". Each
        /// known path setting whose standard subfolder exists under this folder gets that
        /// subfolder.
        /// </summary>
        private void MameFolder_TextChanged(object sender, EventArgs e)
        {
            Control ctrl = sender as Control;
            XmlSetting setting = ctrl.Tag as XmlSetting;

            setting.IniValue = (sender as TextBox).Text;

            List<string> files = FileIO.GetFilesByDate(setting.IniValue, "mame*.exe");

            if (files.Count > 0)
                GetControl("MAME EXE", typeof(System.Windows.Forms.TextBox)).Text = files[files.Count - 1].ToString();

            // Matches on IniName, ignoring case. For example, folder "C:\mame" with an existing
            // "C:\mame\roms" sets the rompath box to that path. A subfolder that does not exist
            // leaves its box untouched.
            foreach (XmlSetting s in SettingArray)
            {
                if (s.IniName != null)
                {
                    switch (s.IniName.ToLower())
                    {
                        case "rompath":
                            if (Directory.Exists(Path.Combine(setting.IniValue, "roms")))
                                GetControl(s, typeof(System.Windows.Forms.TextBox)).Text = Path.Combine(setting.IniValue, "roms");
                            break;
                        case "snappath":
                            if (Directory.Exists(Path.Combine(setting.IniValue, "snap")))
                                GetControl(s, typeof(System.Windows.Forms.TextBox)).Text = Path.Combine(setting.IniValue, "snap");
                            break;
                        case "avisnappath":
                            if (Directory.Exists(Path.Combine(setting.IniValue, "avisnap")))
                                GetControl(s, typeof(System.Windows.Forms.TextBox)).Text = Path.Combine(setting.IniValue, "avisnap");
                            break;
                        case "flyerpath":
                            if (Directory.Exists(Path.Combine(setting.IniValue, "flyers")))
                                GetControl(s, typeof(System.Windows.Forms.TextBox)).Text = Path.Combine(setting.IniValue, "flyers");
                            break;
                        case "cabinetpath":
                            if (Directory.Exists(Path.Combine(setting.IniValue, "cabinets")))
                                GetControl(s, typeof(System.Windows.Forms.TextBox)).Text = Path.Combine(setting.IniValue, "cabinets");
                            break;
                        case "marqueepath":
                            if (Directory.Exists(Path.Combine(setting.IniValue, "marquees")))
                                GetControl(s, typeof(System.Windows.Forms.TextBox)).Text = Path.Combine(setting.IniValue, "marquees");
                            break;
                        case "panelpath":
                            if (Directory.Exists(Path.Combine(setting.IniValue, "cpanel")))
                                GetControl(s, typeof(System.Windows.Forms.TextBox)).Text = Path.Combine(setting.IniValue, "cpanel");
                            break;
                        case "titlepath":
                            if (Directory.Exists(Path.Combine(setting.IniValue, "titles")))
                                GetControl(s, typeof(System.Windows.Forms.TextBox)).Text = Path.Combine(setting.IniValue, "titles");
                            break;
                        case "iconpath":
                            if (Directory.Exists(Path.Combine(setting.IniValue, "icons")))
                                GetControl(s, typeof(System.Windows.Forms.TextBox)).Text = Path.Combine(setting.IniValue, "icons");
                            break;
                        case "manualpath":
                            if (Directory.Exists(Path.Combine(setting.IniValue, "manuals")))
                                GetControl(s, typeof(System.Windows.Forms.TextBox)).Text = Path.Combine(setting.IniValue, "manuals");
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the option's Url with Process.Start, which hands it to the shell.
        /// </summary>
        private void Link_Click(object sender, EventArgs e)
        {
            Control ctrl = sender as Control;
            XmlOption option = ctrl.Tag as XmlOption;

            Process.Start(option.Url);
        }

        /// <summary>
        /// Copies the box text into IniValue on every change. The ini file is written only later,
        /// by SaveIniValues or an index switch.
        /// </summary>
        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            TextBox textbox = sender as TextBox;
            XmlSetting setting = textbox.Tag as XmlSetting;

            setting.IniValue = textbox.Text;
        }

        /// <summary>
        /// Unlike ini-backed values, a registry value is written straight away on every change,
        /// using the same Type, IniSection and IniName it was read with.
        /// </summary>
        private void Registry_TextChanged(object sender, EventArgs e)
        {
            TextBox textbox = sender as TextBox;
            XmlSetting setting = textbox.Tag as XmlSetting;

            setting.IniValue = textbox.Text;
            Convert.WriteRegistryValue(setting.Type, setting.IniSection, setting.IniName, textbox.Text);
        }

        /// <summary>
        /// Shows the key capture dialog and returns its results through the ref parameters.
        /// </summary>
        private void GetKey(string Key, ref string KeyName, ref int KeyCode, ref bool Clear)
        {
            using (frmGetKey frm = new frmGetKey(Key))
            {
                frm.ShowDialog(Global.MainForm);
                KeyName = frm.KeyName;
                KeyCode = frm.KeyCode;
                Clear = frm.Clear;
            }
        }

        /// <summary>
        /// Shows the joystick capture dialog and returns its results through the ref parameters.
        /// </summary>
        private void GetJoyValue(string CurrentJoyValue, ref string JoyName, ref int JoyValue, ref bool Clear)
        {
            using (frmGetJoy frm = new frmGetJoy(CurrentJoyValue))
            {
                frm.ShowDialog(Global.MainForm);
                JoyName = frm.JoyName;
                JoyValue = frm.JoyValue;
                Clear = frm.Clear;
            }
        }

        /// <summary>
        /// Captures a key and applies it to the setting and its text box. Clear empties both. A
        /// KeyCode of -1 means nothing was captured and changes nothing. With dikKey, the code is
        /// converted with KeyCodes.KeyToDIK before it is stored. A multi key appends both the code
        /// and the name after "|", while a single key replaces them; for example, stored "30" plus
        /// a new code 48 in multi mode gives "30|48".
        /// </summary>
        private void GetKey(Control ctrl, bool dikKey, bool multiKey)
        {
            XmlSetting setting = ctrl.Tag as XmlSetting;
            TextBox textbox = (TextBox)GetControl(setting, typeof(System.Windows.Forms.TextBox));

            string Key = "";
            int KeyCode = -1;
            bool Clear = false;

            GetKey(setting.Translation, ref Key, ref KeyCode, ref Clear);

            if (Clear)
            {
                setting.IniValue = string.Empty;
                textbox.Text = string.Empty;
            }
            else if (KeyCode != -1)
            {
                string keyValue = (dikKey) ? KeyCodes.KeyToDIK(KeyCode).ToString() : KeyCode.ToString();

                // An empty value never gets a leading "|", because the first capture is stored on
                // its own.
                if (string.IsNullOrEmpty(setting.IniValue))
                {
                    setting.IniValue = keyValue;
                    textbox.Text = Key;
                }
                else
                {
                    if (multiKey)
                    {
                        setting.IniValue = setting.IniValue + "|" + keyValue;
                        textbox.Text = textbox.Text + "|" + Key;
                    }
                    else
                    {
                        setting.IniValue = keyValue;
                        textbox.Text = Key;
                    }
                }
            }
        }

        /// <summary>
        /// Joystick counterpart of GetKey. Clear empties the value, -1 means nothing was captured,
        /// and the multi variant joins values with "|"; for example, "2" followed by button 5 gives
        /// "2|5".
        /// </summary>
        private void GetJoy(Control ctrl, bool multiJoy)
        {
            XmlSetting setting = ctrl.Tag as XmlSetting;
            TextBox textbox = (TextBox)GetControl(setting, typeof(System.Windows.Forms.TextBox));

            string Joy = "";
            int JoyValue = -1;
            bool Clear = false;

            GetJoyValue(setting.Translation, ref Joy, ref JoyValue, ref Clear);

            if (Clear)
            {
                setting.IniValue = string.Empty;
                textbox.Text = string.Empty;
            }
            else if (JoyValue != -1)
            {
                if (string.IsNullOrEmpty(setting.IniValue))
                {
                    setting.IniValue = JoyValue.ToString();
                    textbox.Text = Joy;
                }
                else
                {
                    if (multiJoy)
                    {
                        setting.IniValue = setting.IniValue + "|" + JoyValue.ToString();
                        textbox.Text = textbox.Text + "|" + Joy;
                    }
                    else
                    {
                        setting.IniValue = JoyValue.ToString();
                        textbox.Text = Joy;
                    }
                }
            }
        }

        /// <summary>
        /// The six capture handlers differ only in whether DIK conversion applies and whether
        /// repeated captures are appended.
        /// </summary>
        private void DIKey_Click(object sender, EventArgs e)
        {
            GetKey(sender as Control, true, false);
        }

        private void VKKey_Click(object sender, EventArgs e)
        {
            GetKey(sender as Control, false, false);
        }

        private void JoyButton_Click(object sender, EventArgs e)
        {
            GetJoy(sender as Control, false);
        }

        private void MultiDIKey_Click(object sender, EventArgs e)
        {
            GetKey(sender as Control, true, true);
        }

        private void MultiVKKey_Click(object sender, EventArgs e)
        {
            GetKey(sender as Control, false, true);
        }

        private void MultiJoyButton_Click(object sender, EventArgs e)
        {
            GetJoy(sender as Control, true);
        }

        /// <summary>
        /// Maps the shown translation back to its option's IniName, ignoring case. Text that
        /// matches no option leaves IniValue unchanged.
        /// </summary>
        private void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Control ctrl = sender as Control;
            XmlSetting setting = ctrl.Tag as XmlSetting;
            ComboBox c = (ComboBox)GetControl(setting, typeof(System.Windows.Forms.ComboBox));

            foreach (XmlOption option in setting.OptionArray)
            {
                if (option.Translation.ToLower() == c.Text.ToLower())
                    setting.IniValue = option.IniName;
            }
        }

        /// <summary>
        /// The seven selector handlers differ only in their loaded flag and the Settings index
        /// field they update.
        /// </summary>
        private void DaphneSetup_SelectedIndexChanged(object sender, EventArgs e)
        {
            ProcessIndexedSetting(sender, ref m_daphneLoaded, ref Settings.SetupWizard.DaphneIndex);
        }

        private void HTMLAppsSetup_SelectedIndexChanged(object sender, EventArgs e)
        {
            ProcessIndexedSetting(sender, ref m_htmlAppsLoaded, ref Settings.SetupWizard.HTMLAppsIndex);
        }

        private void ExternalAppsSetup_SelectedIndexChanged(object sender, EventArgs e)
        {
            ProcessIndexedSetting(sender, ref m_externalAppsLoaded, ref Settings.SetupWizard.ExternalAppsIndex);
        }

        private void RadioStationsSetup_SelectedIndexChanged(object sender, EventArgs e)
        {
            ProcessIndexedSetting(sender, ref m_radioStationsLoaded, ref Settings.SetupWizard.RadioStationsIndex);
        }

        private void NewsFeedsSetup_SelectedIndexChanged(object sender, EventArgs e)
        {
            ProcessIndexedSetting(sender, ref m_newsFeedsLoaded, ref Settings.SetupWizard.NewsFeedsIndex);
        }

        private void EmulatorSetup_SelectedIndexChanged(object sender, EventArgs e)
        {
             ProcessIndexedSetting(sender, ref m_emulatorLoaded, ref Settings.SetupWizard.EmulatorIndex);
        }

        private void EmulatorGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
            ProcessIndexedSetting(sender, ref m_emulatorGroupLoaded, ref Settings.SetupWizard.EmulatorGroupIndex);
        }

        /// <summary>
        /// Switches every other setting in the section to the entry chosen in a selector combo.
        /// After the first load, changed values are written first under their current section
        /// names. The new index is then stored through the ref parameter, and each ini-backed
        /// setting's section is fixed for that index before its IniDefault is read again.
        /// ProcessCustomSetting then refreshes its control. For example, moving from entry 2 to 5
        /// saves the edits made for 2 and then shows the values for 5.
        /// </summary>
        private void ProcessIndexedSetting(object sender, ref bool loaded, ref int index)
        {
            ComboBox combobox = (ComboBox)sender;

            if (loaded)
            {
                foreach (XmlSetting setting in SettingArray)
                {
                    // The selector combo's own setting is excluded. Its value is the index itself,
                    // not an ini entry. The others are written as SaveIniValues writes them.
                    if (setting != combobox.Tag && setting.IniSection != null && !IsRegistryKey(setting) && setting.IniValueChanged())
                        (IsKeyboardInput(setting) ? Global.KeyboardIniFile : Global.RalveRixIniFile).WriteString(setting.IniSection, setting.IniName, setting.IniValue);
                }
            }

            // The index is stored before the reload loop because FixSectionNames receives it.
            index = combobox.SelectedIndex;

            foreach (XmlSetting setting in SettingArray)
            {
                if (setting != combobox.Tag)
                {
                    if (setting.IniSection != null && setting.IniName != null && !IsRegistryKey(setting))
                    {
                        RalveRix.FixSectionNames(setting, index);
                        setting.IniDefault = (IsKeyboardInput(setting) ? Global.KeyboardIniFile : Global.RalveRixIniFile).ReadString(setting.IniSection, setting.IniName);
                    }

                    // Runs for settings without an ini section too, so their controls are
                    // refreshed from whatever IniDefault they already hold.
                    ProcessCustomSetting(setting);

                }

            }

                // Set only after the first full pass, so that the next change saves the values
                // loaded here.
                loaded = true;
        }

        /// <summary>
        /// Pushes a setting's freshly loaded value into its control, chosen by Type. Path and text
        /// types show IniDefault and adopt it as Default only when Default is null. Key types show
        /// IniValue converted to readable names. Combo types select the matching item, and any type
        /// not listed, the selectors included, is left as it is.
        /// </summary>
        private void ProcessCustomSetting(XmlSetting setting)
        {
            Control ctrl;
            ComboBox combobox;

            switch (setting.Type.ToLower())
            {
                case "label":
                    //-----------------------------------------------------------------------
                    // No control
                    //-----------------------------------------------------------------------
                    break;
                //----------------------------------
                case "file":
                case "filepath":
                case "folder":
                case "mapfile":
                case "oldatzip":
                case "multifolder":
                    //-----------------------------------------------------------------------
                    // Emulator Path Setup
                    //-----------------------------------------------------------------------
                    ctrl = GetControl(setting, typeof(System.Windows.Forms.TextBox));
                    ctrl.Text = setting.IniDefault;
                    setting.Default = (setting.Default == null) ? setting.IniDefault : setting.Default;
                    break;
                //----------------------------------
                case "textbox":
                    //-----------------------------------------------------------------------
                    // Single Line Text Box
                    //-----------------------------------------------------------------------
                    ctrl = GetControl(setting, typeof(System.Windows.Forms.TextBox));
                    ctrl.Text = setting.IniDefault;
                    setting.Default = (setting.Default == null) ? setting.IniDefault : setting.Default;
                    break;
                //----------------------------------
                case "dikey":
                case "multidikey":
                    //-----------------------------------------------------------------------
                    // DIKey Control
                    //-----------------------------------------------------------------------
                    ctrl = GetControl(setting, typeof(System.Windows.Forms.TextBox));
                    ctrl.Text = RalveRix.GetDIKString(setting.IniValue);
                    break;
                //----------------------------------
                case "vkkey":
                case "multivkkey":
                    //-----------------------------------------------------------------------
                    // VKKey Control
                    //-----------------------------------------------------------------------
                    ctrl = GetControl(setting, typeof(System.Windows.Forms.TextBox));
                    ctrl.Text = RalveRix.GetKeyString(setting.IniValue);
                    break;
                //----------------------------------
                case "joybutton":
                case "multijoybutton":
                    //-----------------------------------------------------------------------
                    // Joystick Button Control
                    //-----------------------------------------------------------------------
                    ctrl = GetControl(setting, typeof(System.Windows.Forms.TextBox));
                    ctrl.Text = RalveRix.GetJoyString(setting.IniValue);
                    break;
                //----------------------------------
                case "logos":
                    //-----------------------------------------------------------------------
                    // Small or Big Logo Setup
                    //-----------------------------------------------------------------------
                    combobox = (ComboBox)GetControl(setting, typeof(System.Windows.Forms.ComboBox));
                    Controls.SelectComboBoxItem(combobox, RalveRix.GetComboBoxValue(setting.IniSection, setting.IniName));
                    break;
                //----------------------------------
                case "combobox":
                    //-----------------------------------------------------------------------
                    // Generic ComboBox Control
                    //-----------------------------------------------------------------------
                    combobox = (ComboBox)GetControl(setting, typeof(System.Windows.Forms.ComboBox));

                    foreach (XmlOption option in setting.OptionArray)
                    {
                        // Selects the option whose IniName equals IniDefault, ignoring case, and
                        // makes that option's Name the Default. For example, stored "1" with an
                        // option whose IniName is "1" and translation "On" shows "On".
                        if (setting.IniDefault != null && option.IniName.ToLower() == setting.IniDefault.ToLower())
                        {
                            Controls.SelectComboBoxItem(combobox, option.Translation);
                            setting.Default = option.Name;
                        }
                    }

                    // With nothing stored, the combo is cleared and Default is dropped rather than
                    // keeping the previous entry's value.
                    if (setting.IniDefault == null)
                    {
                        combobox.SelectedIndex = -1;
                        setting.Default = null;
                    }

                    break;

                //----------------------------------
                case "database":
                case "customback":
                case "emuconfig":
                    //-----------------------------------------------------------------------
                    // Emulator ComboBox Controls
                    //-----------------------------------------------------------------------
                    combobox = (ComboBox)GetControl(setting, typeof(System.Windows.Forms.ComboBox));
                    // These combos hold the stored text directly, so the text is selected as it
                    // stands and also becomes Default.
                    Controls.SelectComboBoxItem(combobox, setting.IniDefault);
                    setting.Default = setting.IniDefault;
                    break;
            }
        }

        /// <summary>
        /// Stores the selected position as text; for example, the third item gives "2". -1 is
        /// stored as "-1".
        /// </summary>
        private void DVDCodec_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox combobox = sender as ComboBox;
            XmlSetting setting = combobox.Tag as XmlSetting;

            setting.IniValue = combobox.SelectedIndex.ToString();
        }

        /// <summary>
        /// Stores the combo's text directly. Several combo types share this handler, since their
        /// items are the stored values themselves.
        /// </summary>
        private void EmuConfig_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox combobox = sender as ComboBox;
            XmlSetting setting = combobox.Tag as XmlSetting;

            setting.IniValue = combobox.Text;
        }

        private void IPAddress_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox combobox = sender as ComboBox;
            XmlSetting setting = combobox.Tag as XmlSetting;

            setting.IniValue = combobox.Text;
        }

        /// <summary>
        /// The "-all attached devices-" entry is stored as an empty value, and any other entry as
        /// its own text.
        /// </summary>
        private void Joy_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox combobox = sender as ComboBox;
            XmlSetting setting = combobox.Tag as XmlSetting;

            if (combobox.Text == "-all attached devices-")
                setting.IniValue = "";
            else
                setting.IniValue = combobox.Text;
        }

        /// <summary>
        /// The inverse of the wizardmode default in ShowSettings: the position of the checked
        /// option becomes the WizardMode value. For example, checking the third option sets mode 2.
        /// </summary>
        private void WizardMode_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;
            XmlOption option = radioButton.Tag as XmlOption;
            XmlSetting setting = option.Setting;

            if (radioButton.Checked)
            {
                Settings.SetupWizard.WizardMode = (WizardModes)setting.OptionArray.IndexOf(option);
                setting.Default = option.Name;
            }
        }

        private void Language_CheckedChanged(object sender, EventArgs e)
        {
            // The button being unchecked raises this too, before the new language is set.
            if (!((RadioButton)sender).Checked)
                return;
            // The choice is stored, and then all values are saved before LoadSetupWizardXml is
            // called, so the edits on this page are written first.
            RadioButton_CheckedChanged(sender, e);
            SaveIniValues();
            Global.MainForm.LoadSetupWizardXml();
        }

        /// <summary>
        /// Records the chosen option as Default and sets the parent's jump to that option's Jump.
        /// Both steps also run when a button is unchecked.
        /// </summary>
        private void Question_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton_CheckedChanged(sender, e);
            Control ctrl = sender as Control;
            XmlOption option = ctrl.Tag as XmlOption;
            XmlSetting setting = option.Setting;
            setting.Default = option.Name;

            m_parent.SectionJump = option.Jump;
        }

        /// <summary>
        /// Ignores the uncheck event. For a checked button, the button text is mapped back to its
        /// option's IniName, ignoring case. Each entry in the option's DefaultArray then selects an
        /// item in another combo: the combo whose Name is the entry's Name shows the translation of
        /// its option whose Name equals the entry's Value.
        /// </summary>
        private void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;
            XmlOption option = radioButton.Tag as XmlOption;
            XmlSetting setting = option.Setting;

            if (!radioButton.Checked)
                return;

            foreach (XmlOption o in setting.OptionArray)
            {
                if (o.Translation.ToLower() == radioButton.Text.ToLower())
                    setting.IniValue = o.IniName;
            }

            foreach (XmlDefault def in option.DefaultArray)
            {
                ComboBox c = (ComboBox)GetControl(def.Name, typeof(System.Windows.Forms.ComboBox));
                XmlSetting s = (XmlSetting)c.Tag;

                foreach (XmlOption o in s.OptionArray)
                {
                    // Name and Value are compared exactly, so the case must match the option Name.
                    if (o.Name == def.Value)
                        c.Text = o.Translation;
                }
            }
        }

        /// <summary>
        /// Finds the first control in creation order whose Tag is this option and whose type is
        /// exactly type; subclasses do not match. Returns null when there is none.
        /// </summary>
        public Control GetControl(XmlOption option, Type type)
        {
            foreach (Control c in m_controlArray)
            {
                if (c.Tag == option && c.GetType() == type)
                    return c;
            }

            return null;
        }

        /// <summary>
        /// Several controls in a row share the same setting in Tag, such as the text box, the
        /// button and the help icon, so the exact type chooses among them. Returns the first match,
        /// or null when there is none.
        /// </summary>
        public Control GetControl(XmlSetting setting, Type type)
        {
            foreach (Control c in m_controlArray)
            {
                if (c.Tag == setting && c.GetType() == type)
                    return c;
            }

            return null;
        }

        //Gets the control of the setting with the given type
        public Control GetControlByType(string type)
        {
            // Returns the first control, in creation order and of any type, whose Name equals the
            // Name of the setting with this Type. The combo rows leave the label's name empty, so
            // for them the combo comes first.
            XmlSetting setting = GetSettingByType(type);

            foreach (Control c in m_controlArray)
            {
                if (c.Name == setting.Name)
                    return c;
            }

            return null;
        }

        //Gets a XmlSetting by type
        private XmlSetting GetSettingByType(string type)
        {
            // Compares Type exactly, including case. Returns the first match, or null when no
            // setting has that Type.
            foreach (XmlSetting setting in SettingArray)
            {
                if (setting.Type == type)
                    return setting;
            }

            return null;
        }

        /// <summary>
        /// Finds the first control with this Name and exactly this type, or null when there is
        /// none.
        /// </summary>
        public Control GetControl(string name, Type type)
        {
            foreach (Control c in m_controlArray)
            {
                if (c.Name == name && c.GetType() == type)
                    return c;
            }

            return null;
        }

        /// <summary>
        /// Returns the option translations in option order. An empty list gives an empty array.
        /// </summary>
        private string[] GetOptionArray(List<XmlOption> optionarray)
        {
            List<string> list = new List<string>();

            foreach (XmlOption option in optionarray)
                list.Add(option.Translation);

            return list.ToArray();
        }

        /// <summary>
        /// Returns the translation of the option whose Name equals Default, compared exactly. When
        /// no option matches, Default itself is returned, so values that are not options pass
        /// through unchanged.
        /// </summary>
        private string GetTranslatedDefault(XmlSetting setting)
        {
            foreach (XmlOption option in setting.OptionArray)
            {
                if (option.Name == setting.Default)
                    return option.Translation;
            }

            return setting.Default;
        }

        /// <summary>
        /// Persists the folder the downloader reports, and writes the settings file at once.
        /// </summary>
        private void OnDownloadFolder(string destinationFolder)
        {
            Settings.SetupWizard.EmuPath1 = destinationFolder;
            FileIO.WriteSettings();
        }

        /// <summary>
        /// If the user agrees, keeps the profiles and their check flags for the callback, shows the
        /// default path dialog, and runs a processing dialog sized to the profile count. That
        /// dialog calls OnUpdateImportProfiles for each step. The wait cursor covers the whole
        /// import.
        /// </summary>
        private void OnDownloadComplete(List<EmuProfile> emuProfileList, bool[] checkList)
        {
            if (MessageBox.Show("Do you want to import and create default Emulator Profile(s) for the download(s)?", "Import", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                m_emuProfileList = emuProfileList;
                m_checkList = checkList;

                EmuProfileManager.ShowDefaultPathDialog();

                Global.MainForm.Cursor = Cursors.WaitCursor;

                using (frmProcessing processing = new frmProcessing(emuProfileList.Count, 0, false))
                {
                    processing.OnUpdateLoop += new frmProcessing.UpdateLoopDelegate(OnUpdateImportProfiles);
                    processing.ShowDialog(Global.MainForm);
                }

                Global.MainForm.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Imports the checked profile at loopValue and skips unchecked ones. If the emulator
        /// already exists, the user chooses: No skips the entry, and Yes deletes the existing one
        /// first. The profile is then added in the first empty slot with its config at
        /// EmulatorConfig\&lt;Name&gt;.ini.
        /// </summary>
        private void OnUpdateImportProfiles(int loopValue, int loopCount)
        {
            if (m_checkList[loopValue])
            {
                int emuIndex = 0;
                if (EmuProfileManager.EmulatorExists(m_emuProfileList[loopValue], out emuIndex))
                {
                    if (MessageBox.Show(string.Format("The {0} Profile Already Exists\nOverwrite?", m_emuProfileList[loopValue].Name), "Overwrite", MessageBoxButtons.YesNo) == DialogResult.Yes)
                        EmuProfileManager.DeleteEmu(emuIndex);
                    else
                        return;
                }

                emuIndex = EmuProfileManager.GetEmptyEmuSlot();
                string emuConfigPath = Path.Combine(Settings.Folders.EmulatorConfig, m_emuProfileList[loopValue].Name + ".ini");
                EmuProfileManager.AddEmulator(emuIndex, emuConfigPath, false, false, false);
            }
        }

        /// <summary>
        /// Runs the program named by the Description of the setting's "FileName" option, after
        /// FixFileName. When the program exits, the ini files are reloaded and the text box is read
        /// again, to pick up anything the program wrote. If the start fails, nothing is reloaded.
        /// </summary>
        private void LaunchFile_Click(object sender, EventArgs e)
        {
            Control ctrl = sender as Control;
            launchFileSetting = ctrl.Tag as XmlSetting;

            string FileName = launchFileSetting.GetOption("FileName").Description;
            FileName = RalveRix.FixFileName(FileName);

            try
            {
                Process p = new Process();
                p.StartInfo.FileName = FileName;
                p.StartInfo.Arguments = "";
                p.EnableRaisingEvents = true;
                p.Exited += new EventHandler(LaunchFile_Exited);
                p.Start();
            }
            catch
            {
                // most likely the process didn't launch correctly
            }
        }

        /// <summary>
        /// Reads the value from the main ini file only. Setting the text raises the box's change
        /// handler, which copies the value into IniValue.
        /// </summary>
        private void UpdateLaunchFileTextBox()
        {
            TextBox textbox = (TextBox)GetControl(launchFileSetting, typeof(System.Windows.Forms.TextBox));

            if (textbox != null)
                textbox.Text = Global.RalveRixIniFile.ReadString(launchFileSetting.IniSection, launchFileSetting.IniName);
        }

        /// <summary>
        /// Ini files are reloaded before the text box is refreshed, so values the launched program
        /// wrote are picked up. Both are marshalled to the UI thread, which also uses the files.
        /// </summary>
        private void LaunchFile_Exited(object sender, EventArgs e)
        {
            // Calls queued with BeginInvoke run in the order they were queued, so the reload
            // finishes before the text box reads.
            Global.MainForm.BeginInvoke(new LaunchFileTextBoxDelegate(RefreshIniFiles));
            Global.MainForm.BeginInvoke(new LaunchFileTextBoxDelegate(UpdateLaunchFileTextBox));
        }

        /// <summary>
        /// Disposes every control this section created and empties the list, so later GetControl
        /// calls find nothing.
        /// </summary>
        public void RemoveControls()
        {
            foreach (Control ctrl in m_controlArray)
                ctrl.Dispose();

            m_controlArray.Clear();
        }

        /// <summary>
        /// After the user confirms, resets the on-screen value of each setting that has a Default.
        /// Path and text types set the text, and their change handlers update IniValue. Key types
        /// also set IniValue directly, because their boxes have no change handler. Combos select
        /// the translated default, and radios check the matching button, which raises their
        /// handlers.
        /// </summary>
        public void SetDefaults()
        {
            if (MessageBox.Show("Are you sure you want to set options to default?", "Set Defaults?", MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;

            foreach (XmlSetting s in SettingArray)
            {
                if (s.Default != null)
                {
                    switch (s.Type.ToLower())
                    {
                        case "label":
                            //-----------------------------------------------------------------------
                            // No control
                            //-----------------------------------------------------------------------
                            break;
                        //----------------------------------
                        case "file":
                        case "filepath":
                        case "folder":
                        case "multifolder":
                        case "mamefolder":
                            //-----------------------------------------------------------------------
                            // Emulator Path Setup
                            //-----------------------------------------------------------------------
                            Control ctrl = GetControl(s, typeof(System.Windows.Forms.TextBox));
                            ctrl.Text = s.Default;
                            break;
                        //----------------------------------
                        case "textbox":
                            //-----------------------------------------------------------------------
                            // Single Line Text Box
                            //-----------------------------------------------------------------------
                            ctrl = GetControl(s, typeof(System.Windows.Forms.TextBox));
                            ctrl.Text = s.Default;
                            break;
                        //----------------------------------
                        case "dikey":
                        case "multidikey":
                            //-----------------------------------------------------------------------
                            // DIKey Control
                            //-----------------------------------------------------------------------
                            ctrl = GetControl(s, typeof(System.Windows.Forms.TextBox));
                            ctrl.Text = RalveRix.GetDIKString(s.Default);
                            s.IniValue = s.Default;
                            break;
                        //----------------------------------
                        case "vkkey":
                        case "multivkkey":
                            //-----------------------------------------------------------------------
                            // VKKey Control
                            //-----------------------------------------------------------------------
                            ctrl = GetControl(s, typeof(System.Windows.Forms.TextBox));
                            ctrl.Text = RalveRix.GetKeyString(s.Default);
                            s.IniValue = s.Default;
                            break;
                        //----------------------------------
                        case "joybutton":
                        case "multijoybutton":
                            //-----------------------------------------------------------------------
                            // Joystick Button Control
                            //-----------------------------------------------------------------------
                            ctrl = GetControl(s, typeof(System.Windows.Forms.TextBox));
                            ctrl.Text = RalveRix.GetJoyString(s.Default);
                            s.IniValue = s.Default;
                            break;
                        //----------------------------------
                        case "combobox":
                        case "ip":
                            //-----------------------------------------------------------------------
                            // Generic ComboBox Controls
                            //-----------------------------------------------------------------------
                            ComboBox combobox = (ComboBox)GetControl(s, typeof(System.Windows.Forms.ComboBox));
                            Controls.SelectComboBoxItem(combobox, GetTranslatedDefault(s));
                            break;
                        //----------------------------------
                        case "radiobutton":
                            //-----------------------------------------------------------------------
                            // RadioButton Controls
                            //-----------------------------------------------------------------------
                            foreach (XmlOption o in s.OptionArray)
                            {
                                ctrl = GetControl(o, typeof(System.Windows.Forms.RadioButton));
                                // Compares the button text with the translated default, ignoring
                                // case, so the default may be an option Name or already a shown
                                // text.
                                if (ctrl.Text.ToLower() == GetTranslatedDefault(s).ToLower())
                                {
                                    ((RadioButton)ctrl).Checked = true;
                                }
                            }
                            break;
                        //----------------------------------
                        case "dvdcodec":
                        case "joy":
                            //-----------------------------------------------------------------------
                            // DVDCodec ComboBox
                            //-----------------------------------------------------------------------
                            combobox = (ComboBox)GetControl(s, typeof(System.Windows.Forms.ComboBox));
                            // Default is treated as an index and applied only when it is an
                            // integer below the item count. For example, "3" with 5 items selects
                            // index 3, while "7" leaves the combo unchanged.
                            if (Convert.IsInteger(s.Default) && System.Convert.ToInt32(s.Default) < combobox.Items.Count)
                                combobox.SelectedIndex = System.Convert.ToInt32(s.Default);
                            break;
                        //----------------------------------
                        case "links":
                            //-----------------------------------------------------------------------
                            // Link
                            //-----------------------------------------------------------------------
                            // do nothing
                            break;
                        //----------------------------------
                    }
                }
            }
        }

        /// <summary>
        /// Re-reads both ini files, so that values written outside this class become visible to
        /// later reads.
        /// </summary>
        public void RefreshIniFiles()
        {
            Global.RalveRixIniFile.Reload();
            Global.KeyboardIniFile.Reload();
        }

        /// <summary>
        /// Disposes each helper panel that exists and resets its field to null, so a second call
        /// does nothing.
        /// </summary>
        public void DisposeClasses()
        {
            if (m_emuSelection != null)
            {
                m_emuSelection.Dispose();
                m_emuSelection = null;
            }

            if (m_emuDownload != null)
            {
                m_emuDownload.Dispose();
                m_emuDownload = null;
            }

            if (m_themeDownload != null)
            {
                m_themeDownload.Dispose();
                m_themeDownload = null;
            }

            if (m_themeSelect != null)
            {
                m_themeSelect.Dispose();
                m_themeSelect = null;
            }

            if (m_checkKaraoke != null)
            {
                m_checkKaraoke.Dispose();
                m_checkKaraoke = null;
            }

            if (m_thankYou != null)
            {
                m_thankYou.Dispose();
                m_thankYou = null;
            }

            if (m_customSelect != null)
            {
                m_customSelect.Dispose();
                m_customSelect = null;
            }

            if (m_searchSelect != null)
            {
                m_searchSelect.Dispose();
                m_searchSelect = null;
            }

            if (m_verifySetup != null)
            {
                m_verifySetup.Dispose();
                m_verifySetup = null;
            }
        }

        /// <summary>
        /// Releases the helper panels first and then the drawn controls.
        /// </summary>
        public void Dispose()
        {
            DisposeClasses();
            RemoveControls();
        }

        #region Parameters

        /// <summary>
        /// Plain accessors over the constructor's fields. Setting Translation here does not apply
        /// the constructor's fallback to the name.
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public string Translation
        {
            get { return m_translation; }
            set { m_translation = value; }
        }

        public string Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        public string Mode
        {
            get { return m_mode; }
            set { m_mode = value; }
        }

        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        #endregion
    }
}
