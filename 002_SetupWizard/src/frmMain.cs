/*
 * Hosts the setup wizard's main window and its program entry point. Main derives every folder and
 * file path from the startup folder, loads the saved settings, then handles command-line switches.
 * Three of those switches (-setdefaults, -importlanguage, -exportlanguage) do a one-off job on the
 * XML section data and exit before any window opens. Otherwise the form starts, and
 * LoadSetupWizardXml builds a fresh XmlSectionArray to show sections in pnlMain. The toolbar
 * buttons, language menu and resize handlers then act on that shared SectionArray, and closing the
 * form saves its settings.
 */
#region --- Using directives ---

using System;
using System.Data.SQLite;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using System.ComponentModel;
using System.Drawing;


#endregion

namespace SetupWizard
{
    #region class frmMain

    public class frmMain : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Panel pnlMain;
        private System.Windows.Forms.Panel pnlLeft;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel1;
        private ToolStrip toolStrip1;
        private ToolStripButton butHome;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton butDefault;
        private ToolStripButton butShowPanel;
        private ToolStripButton butFontLess;
        private ToolStripButton butFontMore;
        private ToolStripButton butNext;
        private ToolStripButton butBack;
        private ToolStripButton butExit;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Static so that Main's command-line jobs and the running form share one section array; it
        /// is replaced whenever LoadSetupWizardXml runs.
        /// </summary>
        private static XmlSectionArray SectionArray;
        /// <summary>
        /// Set when SizeChanged sees the window maximized, so that the later return to Normal
        /// triggers exactly one extra refresh.
        /// </summary>
        private bool m_isMaximized = false;
        /// <summary>
        /// Raised by Resize and cleared by ResizeEnd, so ResizeEnd refreshes only after a real size
        /// change and not after a plain move.
        /// </summary>
        private bool m_isResizing = false;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton butGenerateHTML;
        private ToolStripDropDownButton butLanguage;
        private ToolStripSeparator toolStripSeparator5;

        #region cosnstructors / destructors

        public frmMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The standard dispose pattern: designer components are released only on an explicit
        /// dispose, never from the finalizer path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region #InitializeComponent
        /// <summary>
        /// pnlMain is added to Controls before pnlLeft and toolStrip1, so WinForms docks it last
        /// and it fills the space those two leave. Right-aligned toolbar items are placed from the
        /// right edge in list order: Exit sits outermost, then a separator, then Next, then Back,
        /// so Back ends up to the left of Next.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.pnlLeft = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.pnlMain = new System.Windows.Forms.Panel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.butHome = new System.Windows.Forms.ToolStripButton();
            this.butExit = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.butNext = new System.Windows.Forms.ToolStripButton();
            this.butBack = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.butDefault = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.butShowPanel = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.butFontLess = new System.Windows.Forms.ToolStripButton();
            this.butFontMore = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.butLanguage = new System.Windows.Forms.ToolStripDropDownButton();
            this.butGenerateHTML = new System.Windows.Forms.ToolStripButton();
            this.pnlLeft.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlLeft
            // 
            this.pnlLeft.BackColor = System.Drawing.Color.White;
            this.pnlLeft.Controls.Add(this.panel2);
            this.pnlLeft.Controls.Add(this.panel1);
            this.pnlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlLeft.Location = new System.Drawing.Point(0, 0);
            this.pnlLeft.Name = "pnlLeft";
            this.pnlLeft.Size = new System.Drawing.Size(160, 385);
            this.pnlLeft.TabIndex = 1;
            // 
            // panel2
            // 
            this.panel2.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel2.BackgroundImage")));
            this.panel2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(160, 199);
            this.panel2.TabIndex = 1;
            this.panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.panel2_Paint);
            // 
            // panel1
            // 
            this.panel1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel1.BackgroundImage")));
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 199);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(160, 186);
            this.panel1.TabIndex = 0;
            // 
            // pnlMain
            // 
            this.pnlMain.AutoScroll = true;
            this.pnlMain.BackColor = System.Drawing.Color.White;
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(160, 0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(474, 385);
            this.pnlMain.TabIndex = 3;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.butHome,
            this.butExit,
            this.toolStripSeparator4,
            this.butNext,
            this.butBack,
            this.toolStripSeparator1,
            this.butDefault,
            this.toolStripSeparator3,
            this.butShowPanel,
            this.toolStripSeparator2,
            this.butFontLess,
            this.butFontMore,
            this.toolStripSeparator5,
            this.butLanguage,
            this.butGenerateHTML});
            this.toolStrip1.Location = new System.Drawing.Point(0, 385);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(634, 55);
            this.toolStrip1.TabIndex = 4;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // butHome
            // 
            this.butHome.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.butHome.Image = ((System.Drawing.Image)(resources.GetObject("butHome.Image")));
            this.butHome.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.butHome.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.butHome.Name = "butHome";
            this.butHome.Size = new System.Drawing.Size(52, 52);
            this.butHome.Text = "Home";
            this.butHome.Click += new System.EventHandler(this.butHome_Click);
            // 
            // butExit
            // 
            this.butExit.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.butExit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.butExit.Image = ((System.Drawing.Image)(resources.GetObject("butExit.Image")));
            this.butExit.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.butExit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.butExit.Name = "butExit";
            this.butExit.Size = new System.Drawing.Size(52, 52);
            this.butExit.Text = "Exit";
            this.butExit.Click += new System.EventHandler(this.butExit_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSeparator4.AutoSize = false;
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(16, 55);
            // 
            // butNext
            // 
            this.butNext.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.butNext.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.butNext.Image = ((System.Drawing.Image)(resources.GetObject("butNext.Image")));
            this.butNext.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.butNext.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.butNext.Name = "butNext";
            this.butNext.Size = new System.Drawing.Size(52, 52);
            this.butNext.Text = "Next";
            this.butNext.Click += new System.EventHandler(this.butNext_Click);
            // 
            // butBack
            // 
            this.butBack.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.butBack.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.butBack.Image = ((System.Drawing.Image)(resources.GetObject("butBack.Image")));
            this.butBack.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.butBack.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.butBack.Name = "butBack";
            this.butBack.Size = new System.Drawing.Size(52, 52);
            this.butBack.Text = "Back";
            this.butBack.Click += new System.EventHandler(this.butBack_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.AutoSize = false;
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(16, 55);
            // 
            // butDefault
            // 
            this.butDefault.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.butDefault.Image = ((System.Drawing.Image)(resources.GetObject("butDefault.Image")));
            this.butDefault.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.butDefault.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.butDefault.Name = "butDefault";
            this.butDefault.Size = new System.Drawing.Size(52, 52);
            this.butDefault.Text = "Defaults";
            this.butDefault.Click += new System.EventHandler(this.butDefault_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.AutoSize = false;
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(16, 55);
            // 
            // butShowPanel
            // 
            this.butShowPanel.Checked = true;
            this.butShowPanel.CheckOnClick = true;
            this.butShowPanel.CheckState = System.Windows.Forms.CheckState.Checked;
            this.butShowPanel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.butShowPanel.Image = ((System.Drawing.Image)(resources.GetObject("butShowPanel.Image")));
            this.butShowPanel.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.butShowPanel.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.butShowPanel.Name = "butShowPanel";
            this.butShowPanel.Size = new System.Drawing.Size(52, 52);
            this.butShowPanel.Text = "Show Panel";
            this.butShowPanel.Click += new System.EventHandler(this.butShowPanel_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.AutoSize = false;
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(16, 55);
            // 
            // butFontLess
            // 
            this.butFontLess.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.butFontLess.Image = ((System.Drawing.Image)(resources.GetObject("butFontLess.Image")));
            this.butFontLess.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.butFontLess.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.butFontLess.Name = "butFontLess";
            this.butFontLess.Size = new System.Drawing.Size(52, 52);
            this.butFontLess.Text = "Font Less";
            this.butFontLess.Click += new System.EventHandler(this.butFontLess_Click);
            // 
            // butFontMore
            // 
            this.butFontMore.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.butFontMore.Image = ((System.Drawing.Image)(resources.GetObject("butFontMore.Image")));
            this.butFontMore.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.butFontMore.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.butFontMore.Name = "butFontMore";
            this.butFontMore.Size = new System.Drawing.Size(52, 52);
            this.butFontMore.Text = "Font More";
            this.butFontMore.Click += new System.EventHandler(this.butFontMore_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.AutoSize = false;
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(16, 55);
            // 
            // butLanguage
            // 
            this.butLanguage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.butLanguage.Image = ((System.Drawing.Image)(resources.GetObject("butLanguage.Image")));
            this.butLanguage.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.butLanguage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.butLanguage.Name = "butLanguage";
            this.butLanguage.Size = new System.Drawing.Size(61, 52);
            this.butLanguage.Text = "Language";
            this.butLanguage.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.butLanguage_DropDownItemClicked);
            // 
            // butGenerateHTML
            // 
            this.butGenerateHTML.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.butGenerateHTML.Image = ((System.Drawing.Image)(resources.GetObject("butGenerateHTML.Image")));
            this.butGenerateHTML.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.butGenerateHTML.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.butGenerateHTML.Name = "butGenerateHTML";
            this.butGenerateHTML.Size = new System.Drawing.Size(52, 52);
            this.butGenerateHTML.Text = "Snapshot";
            this.butGenerateHTML.Visible = false;
            this.butGenerateHTML.Click += new System.EventHandler(this.butGenerateHTML_Click);
            // 
            // frmMain
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(634, 440);
            this.Controls.Add(this.pnlMain);
            this.Controls.Add(this.pnlLeft);
            this.Controls.Add(this.toolStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(650, 478);
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "RalveRix Setup Wizard [VERSION] - By Jordan Hale";
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.SizeChanged += new System.EventHandler(this.frmMain_SizeChanged);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.Resize += new System.EventHandler(this.frmMain_Resize);
            this.ResizeEnd += new System.EventHandler(this.frmMain_ResizeEnd);
            this.pnlLeft.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region #Main (program entry point)

        /// <summary>
        /// WinForms needs a single-threaded apartment thread for its dialogs, including the folder
        /// browser used here.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            //Initialise global settings
            Settings.Folders.App = Application.StartupPath;
            // Every path hangs off the startup folder; for example, a startup folder of C:\App
            // gives Config C:\App\CONFIG and EmulatorConfig C:\App\CONFIG\EMULATORS\IMPORT-EXPORT.
            Settings.Folders.Config = Path.Combine(Application.StartupPath, "CONFIG");
            Settings.Folders.Themes = Path.Combine(Application.StartupPath, "THEMES");
            Settings.Folders.Data = Path.Combine(Application.StartupPath, "DATA");
            Settings.Folders.AdvancedEmulatorConfig = Path.Combine(Settings.Folders.Config, "EMULATORS");
            Settings.Folders.EmulatorConfig = Path.Combine(Settings.Folders.AdvancedEmulatorConfig, "IMPORT-EXPORT");
            Settings.Folders.EmulatorData = Path.Combine(Settings.Folders.Data, "EMULATORS");
            Settings.Folders.Languages = Path.Combine(Settings.Folders.Config, "LANGUAGES");

            Settings.Files.RalveRixIni = Path.Combine(Settings.Folders.Config, "RalveRix.ini");
            Settings.Files.DataMdb = Path.Combine(Settings.Folders.Data, "Data.db3");
            Settings.Files.CustomInputIni = Path.Combine(Settings.Folders.Config, "custominput.ini");
            Settings.Files.AdvancedConfigEditorExe = Path.Combine(Settings.Folders.App, "AdvancedConfigEditor.exe");
            Settings.Files.ZipExe = Path.Combine(Settings.Folders.App, "7za.exe");

            // Called only after every folder and file path above is assigned, so any of those
            // paths it reads is already set.
            FileIO.ReadSettings();

            //Process any startup switches
            for (int i = 0; i < args.Length; i++)
            {
                // Switches are matched case-insensitively and by prefix, so "-HTML" or "-htmlx"
                // also enable HTML. Several switches can be combined, but the ones that exit end
                // the loop, so switches after them are ignored.
                string sArg = args[i].ToLower();

                //Enables entry of HTML details
                if (sArg.StartsWith("-html"))
                    Settings.SetupWizard.EnableHTML = true;

                //Enables/disables arcade screen mode
                if (sArg.StartsWith("-arcademode"))
                    Settings.SetupWizard.ArcadeMode = true;

                //Hides extra options
                if (sArg.StartsWith("-hideextras"))
                    Settings.SetupWizard.HideExtras = true;

                //Shows only specified sections
                if (sArg.StartsWith("-sections"))
                {
                    // The original-case argument is split rather than sArg, so section names keep
                    // their case. "-sections=A|B" gives two parts; a value that itself contains
                    // '=' gives three parts and the switch is ignored.
                    string[] sArray = args[i].Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                    if (sArray.Length == 2)
                    {
                        //Seempath issue with "
                        sArray[1] = sArray[1].Replace("\"", "");

                        // "A|B" becomes the array {A, B}, and the custom wizard mode later passes
                        // this array to ShowCustom.
                        Settings.SetupWizard.CustomArray = sArray[1].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                        Settings.SetupWizard.WizardMode = WizardModes.Custom;
                    }
                }

                //Reset settings to defaults
                if (args[i].ToLower() == "-setdefaults")
                {
                    //Create an XML array object
                    SectionArray = new XmlSectionArray();

                    //Populate with defaults
                    if (SectionArray.ReadXmlFile())
                    {
                        // Defaults are applied only when the XML loads; the default settings file
                        // is written and the program exits either way.
                        SectionArray.SetAllSectionDefaults();
                        RalveRix.ClearEmulators();
                        SectionArray.Dispose();
                    }
                    FileIO.WriteDefaultSettings();
                    Application.Exit();
                    return;
                }

                //Import language into config XML (useful for developing language files)
                if (sArg.StartsWith("-importlanguage"))
                {
                    string[] sArray = args[i].Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                    if (sArray.Length == 2)
                    {
                        //Get the specified language node
                        LanguageNode language = Global.GetLanguageNodeFromCode(sArray[1]);

                        //Create an XML array object
                        SectionArray = new XmlSectionArray();
                        if (language == null) return;
                        IniFile iniFile = new IniFile(Path.Combine(Settings.Folders.Languages, language.IniName + ".ini"));

                        //Populate with defaults - so keys not in language file keep defaults
                        if (SectionArray.ReadXmlFile(language.Code))
                        {
                            foreach (XmlSection xmlSection in SectionArray.SectionArray)
                            {
                                // Only the "Text / Language" section is touched, and within it
                                // only TEXT keys. A key missing from the language ini keeps its
                                // current XML default, because that default is passed as the
                                // fallback.
                                if (xmlSection.Name == "Text / Language")
                                {
                                    foreach (XmlSetting xmlSetting in xmlSection.SettingArray)
                                        if (xmlSetting.IniSection == "TEXT") //Make sure no RANKS / CREDITS etc.
                                            xmlSetting.Default = iniFile.ReadStringDefault(xmlSetting.IniSection, xmlSetting.IniName, xmlSetting.Default);
                                }
                            }
                        }
                        //Write out the new XML - ready to save and commit
                        SectionArray.WriteXmlFile(Path.Combine(Settings.Folders.Config, string.Format("SetupWizard_{0}.xml", language.Code)), language.Code);
                        // The rewritten XML is saved as SetupWizard_<code>.xml in the config
                        // folder before disposal, so the result persists even though the program
                        // exits without showing a window.
                        SectionArray.Dispose();
                    }
                    Application.Exit();
                    return;
                }

                //Export language key defaults to ini file (useful for developing language files)
                if (sArg.StartsWith("-exportlanguage"))
                {
                    string[] sArray = args[i].Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                    if (sArray.Length == 2)
                    {
                        //Get the specified language node
                        LanguageNode language = Global.GetLanguageNodeFromCode(sArray[1]);
                        List<string> entries = new List<string>();

                        //Create an XML array object
                        SectionArray = new XmlSectionArray();
                        if (language == null) return;

                        //Populate with defaults
                        entries.Add("[TEXT]");
                        // If the XML fails to load, the ini file is still written, holding only
                        // the "[TEXT]" header line.
                        if (SectionArray.ReadXmlFile(language.Code))
                        {
                            foreach (XmlSection xmlSection in SectionArray.SectionArray)
                            {
                                if (xmlSection.Name == "Text / Language")
                                {
                                    foreach (XmlSetting xmlSetting in xmlSection.SettingArray)
                                        if (xmlSetting.IniSection == "TEXT") //Make sure no RANKS / CREDITS etc.
                                            entries.Add(string.Format("{0}={1}", xmlSetting.IniName, xmlSetting.Default));
                                }
                            }
                        }
                        // This overwrites the language's existing ini file with one
                        // "IniName=Default" line per TEXT key.
                        File.WriteAllLines(Path.Combine(Settings.Folders.Languages, language.IniName + ".ini"), entries.ToArray());
                        SectionArray.Dispose();
                    }
                    Application.Exit();
                    return;
                }
            }

            //Start application
            Application.Run(Global.MainForm = new frmMain());

        }
        #endregion

        #region #Form & Button Events

        /// <summary>
        /// Runs before the first section is built, so display settings such as font size, colours
        /// and panel visibility are in place when LoadSetupWizardXml lays out the page.
        /// </summary>
        private void frmMain_Load(object sender, System.EventArgs e)
        {
            //Set arcade theme settings
            if (Settings.SetupWizard.ArcadeMode)
            {
                // A FontSize of 2.0 makes the language menu font 8 × 2.0 = 16 points in
                // UpdateLanguageDropDown.
                Settings.SetupWizard.FontSize = 2.0f;
                Settings.SetupWizard.ShowPanel = false;

                Settings.SetupWizard.TextColor = Color.White;
                Settings.SetupWizard.LinkColor = Color.Orange;

                pnlMain.BackColor = Color.Black;
                toolStrip1.BackColor = Color.Black;

                // Arcade mode always maximizes and never restores a saved window position;
                // FormClosing likewise skips saving the position in this mode.
                WindowState = FormWindowState.Maximized;
            }
            else
                FileIO.LoadWindowPosition();

            if (Settings.SetupWizard.EnableHTML)
                butGenerateHTML.Visible = true;

            // The button's checked state and the panel's visibility are both taken from the
            // setting, so they start out in step.
            butShowPanel.Checked = Settings.SetupWizard.ShowPanel;
            pnlLeft.Visible = Settings.SetupWizard.ShowPanel;

            //Load languages into dropdown menu
            butLanguage.DropDownItems.AddRange(Global.GetLanguageToolStripItems());

            // make sure the form pops to the very top on load.
            Show();
            // Setting TopMost to true and straight back to false pulls the window to the front
            // without leaving it pinned above other windows.
            Activate();
            TopMost = true;
            TopMost = false;

            // Replaces the [VERSION] placeholder in the title set by InitializeComponent with a
            // fixed version string.
            this.Text = this.Text.Replace("[VERSION]", "2.5.6");
            Global.MainPanel = pnlMain;

            //Load / show Setup Wizard XML
            LoadSetupWizardXml();
        }

        private void butBack_Click(object sender, System.EventArgs e)
        {
            // An empty section array, for example when no section was loaded, turns the navigation
            // buttons into no-ops.
            if (SectionArray.SectionArray.Count == 0) return;
            SectionArray.GoToPreviousSection();
            SectionArray.ShowButtons(butBack, butDefault, butNext);
        }

        private void butHome_Click(object sender, System.EventArgs e)
        {
            if (SectionArray.SectionArray.Count == 0) return;
            SectionArray.GoToStartSection();
            SectionArray.ShowButtons(butBack, butDefault, butNext);
        }

        private void butNext_Click(object sender, System.EventArgs e)
        {
            if (SectionArray.SectionArray.Count == 0) return;

            SectionArray.GoToNextSection();
            SectionArray.ShowButtons(butBack, butDefault, butNext);
        }

        private void butDefault_Click(object sender, System.EventArgs e)
        {
            // Only the section now on screen is reset, unlike the -setdefaults switch, which
            // resets every section.
            if (SectionArray.SectionArray.Count == 0) return;
            SectionArray.SetSectionDefaults();
        }

        private void butExit_Click(object sender, System.EventArgs e)
        {
            Application.Exit();
        }

        private void butShowPanel_Click(object sender, System.EventArgs e)
        {
            // CheckOnClick has already flipped Checked by the time Click fires, so the setting
            // takes the new state.
            Settings.SetupWizard.ShowPanel = butShowPanel.Checked;
            pnlLeft.Visible = Settings.SetupWizard.ShowPanel;

            // The section is refreshed because hiding or showing the left panel changes the width
            // pnlMain has for its layout.
            if (SectionArray != null) SectionArray.RefreshSection();
        }

        private void butFontLess_Click(object sender, System.EventArgs e)
        {
            // FontSize moves in 0.5 steps and stays within 1.0 to 3.0. At 1.5 one click gives 1.0,
            // and a further click does nothing.
            if (Settings.SetupWizard.FontSize > 1.0f)
            {
                Settings.SetupWizard.FontSize -= 0.5f;
                // This rescales the language menu font too, and the new size is saved straight
                // away rather than only at exit.
                UpdateLanguageDropDown();
                FileIO.WriteSettings();

                if (SectionArray != null) SectionArray.RefreshSection();
            }
        }

        private void butFontMore_Click(object sender, System.EventArgs e)
        {
            if (Settings.SetupWizard.FontSize < 3.0f)
            {
                Settings.SetupWizard.FontSize += 0.5f;
                UpdateLanguageDropDown();
                FileIO.WriteSettings();

                if (SectionArray != null) SectionArray.RefreshSection();
            }
        }

        private void butLanguage_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Items are matched by display text: the clicked one is ticked and the others are
            // unticked.
            foreach (ToolStripMenuItem item in butLanguage.DropDown.Items)
            {
                if (item.Text == e.ClickedItem.Text)
                {
                    item.Checked = true;
                    // The ini name of the chosen language is stored under General/Language before
                    // the reload, so that UpdateLanguageDropDown and ReadXmlFile pick up the new
                    // choice.
                    Global.RalveRixIniFile.WriteString("General", "Language", Global.LanguageNameToIniName(e.ClickedItem.Text));
                    //Reload language text from Setup Wizard XML
                    LoadSetupWizardXml();
                }
                else
                    item.Checked = false;
            }
        }
        private void butGenerateHTML_Click(object sender, System.EventArgs e)
        {
            // The snapshot is written only if the user confirms a folder; the dialog is disposed
            // either way.
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                    SectionArray.GenerateHTML(folderBrowserDialog.SelectedPath);
            folderBrowserDialog.Dispose();

        }
        #endregion

        #region #Language Menus

        public void UpdateLanguageDropDown()
        {
            // The menu font scales from a base of 8 points; for example, FontSize 1.5 gives 12
            // points.
            butLanguage.DropDown.Font = new Font("Verdana", 8.0f * Settings.SetupWizard.FontSize, FontStyle.Regular, GraphicsUnit.Point);
            foreach (ToolStripMenuItem item in butLanguage.DropDown.Items)
            {
                // An item is ticked only when its ini name equals the stored language, so at most
                // the matching entries stay checked.
                string language = Global.RalveRixIniFile.ReadString("General", "Language");
                item.Checked = Global.LanguageNameToIniName(item.Text) == language;
            }
        }
        #endregion

        #region #Load Setup Wizard

        //Everything that needs to be done when language is changed
        public void LoadSetupWizardXml()
        {
            //Dispose of any existing settings - so we can re-read XML
            if (SectionArray != null)
            {
                // The old array is disposed before a new one is built, so a language change
                // re-reads the XML from scratch.
                SectionArray.Dispose();
                SectionArray = null;
            }

            //Create an XML array object - to use in the language menu events
            SectionArray = new XmlSectionArray();

            //Update language menu tick
            UpdateLanguageDropDown();

            // If the XML cannot be read, no section is shown and the Back, Defaults and Next
            // buttons keep their current state.
            if (SectionArray.ReadXmlFile())
            {
                switch (Settings.SetupWizard.WizardMode)
                {
                    // ShowCustom receives the -sections list and the HideExtras flag before
                    // GetSections runs, so the section list is built after the custom filter is
                    // applied.
                    case WizardModes.Custom:
                        SectionArray.ShowCustom(Settings.SetupWizard.CustomArray, Settings.SetupWizard.HideExtras);
                        SectionArray.GetSections();
                        SectionArray.ShowSection();
                        break;
                    // The saved search terms are copied into the array's own SearchArray before
                    // GetSections runs.
                    case WizardModes.Search:
                        foreach (string name in Settings.SetupWizard.SearchArray)
                            SectionArray.SearchArray.Add(name);

                        SectionArray.GetSections();
                        SectionArray.ShowSection();
                        break;
                    default:
                        //Get sections and create tabs, start position is 1st Tab - no need index select
                        SectionArray.GetSections();

                        //Builds the first layout in the GUI
                        SectionArray.ShowSection();
                        break;
                }
                // Back, Defaults and Next are updated last, once the first section is on screen.
                SectionArray.ShowButtons(butBack, butDefault, butNext);
            }
        }

        /// <summary>
        /// Public so that callers outside the form can switch the three navigation buttons on and
        /// off as a group.
        /// </summary>
        public void EnableButtons()
        {
            butBack.Enabled = true;
            butDefault.Enabled = true;
            butNext.Enabled = true;
        }

        public void DisableButtons()
        {
            butBack.Enabled = false;
            butDefault.Enabled = false;
            butNext.Enabled = false;
        }

        #endregion

        #region #Resizing
        private void frmMain_SizeChanged(object sender, System.EventArgs e)
        {
            // A window that is already maximized is refreshed on each SizeChanged, not only on the
            // first one.
            if (this.WindowState == FormWindowState.Maximized)
            {
                if (SectionArray != null) SectionArray.RefreshSection();
                m_isMaximized = true;
            }
            else if (this.WindowState == FormWindowState.Normal && m_isMaximized)
            {
                // Restoring from maximized refreshes once and clears the flag, so later
                // Normal-state size changes are left to ResizeEnd.
                if (SectionArray != null) SectionArray.RefreshSection();
                m_isMaximized = false;
            }
        }
        //Stops some resize bugs, ideally this event should work
        private void frmMain_ResizeEnd(object sender, System.EventArgs e)
        {
            // ResizeEnd also fires when the window is only moved; the flag keeps a move from
            // rebuilding the section.
            if (m_isResizing)
            {
                if (SectionArray != null) SectionArray.RefreshSection();
                m_isResizing = false;
            }
        }

        private void frmMain_Resize(object sender, System.EventArgs e)
        {
            // Only marks that a resize happened; the rebuild waits for ResizeEnd so dragging an
            // edge does not relayout on every step.
            m_isResizing = true;
        }
        #endregion

        #region #Exiting
        private void frmMain_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Section settings are saved only when sections were loaded; general settings are
            // written in every case.
            if (SectionArray.SectionArray.Count != 0)
            {
                SectionArray.SaveSettings();
                SectionArray.Dispose();
            }
            FileIO.WriteSettings();
            // The window position is not saved in arcade mode, where the window is always
            // maximized.
            if (!Settings.SetupWizard.ArcadeMode)
                FileIO.SaveWindowPosition();
        }

        private void panel2_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {

        }
        #endregion
    }
    #endregion
}
