/*
 * Checks moving through the wizard and the settings that outlive one run. It covers the first page
 * and where Next goes after the joystick question. It also covers the language taken from
 * RalveRix.ini and switched from the toolbar menu, plus the panel, font size and window bounds
 * kept between starts, which arcade mode overrides without saving. Each test starts from
 * Wizard.Lay and closes the wizard before reading the ini back.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SetupWizard.Tests
{
    public class NavigationTests
    {
        /// <summary>
        /// A German definition whose first page has its own title.
        /// </summary>
        private static void LayGermanDefinition()
        {
            // The German file is the English one with only Welcome's translation added, so a first
            // title of "Willkommen" proves the German definition was loaded.
            string english = File.ReadAllText(Wizard.Config("SetupWizard_en.xml"));
            File.WriteAllText(Wizard.Config("SetupWizard_de.xml"), english.Replace("Section Name=\"Welcome\"", "Section Name=\"Welcome\" Translation=\"Willkommen\""));
        }

        [Fact]
        public void OpensOnTheFirstPageAndTheQuestionDecidesWhereNextGoes()
        {
            Wizard.Lay();
            Wizard wizard = Wizard.Start();
            try
            {
                Assert.Equal("Welcome", wizard.Title);
                // The first page has nowhere to go back to.
                Assert.False(wizard.Do(() => wizard.Field<ToolStripButton>("butBack").Enabled));

                wizard.GoTo("Use a joystick?");
                // Without Yes, Next skips the Joystick page, yet Back walks the full order and
                // lands on it.
                wizard.Click("butNext");
                Assert.Equal("Keyboard", wizard.Title);

                wizard.Click("butBack");
                Assert.Equal("Joystick", wizard.Title);
                wizard.Click("butBack");
                wizard.Do(() => wizard.Control<RadioButton>("Yes").Checked = true);
                wizard.Click("butNext");
                Assert.Equal("Joystick", wizard.Title);

                wizard.Click("butHome");
                Assert.Equal("Welcome", wizard.Title);
            }
            finally
            {
                wizard.Close();
            }
        }

        [Fact]
        public void OpensInTheLanguageOfTheIniAndTheMenuReloadsInTheChosenOne()
        {
            Wizard.Lay();
            LayGermanDefinition();
            // German is set both in an appended [General] section and by replacing an existing
            // English value. Custom mode then opens with Network as the saved selection.
            Wizard.Append("CONFIG/RalveRix.ini", "[General]", "Language=German");
            File.WriteAllText(Wizard.Config("RalveRix.ini"), File.ReadAllText(Wizard.Config("RalveRix.ini")).Replace("Language=English", "Language=German"));
            Wizard.Append("CONFIG/RalveRix.ini", "[SetupWizard]", "WizardMode=2", "CustomArray=Network");

            Wizard wizard = Wizard.Start();
            try
            {
                Assert.Equal("Willkommen", wizard.Title);

                // The session's work survives the reload: General ticked in place of the saved
                // Network, and a name typed on it.
                wizard.GoTo("Custom Selection");
                wizard.Do(() =>
                {
                    CheckedListBox list = wizard.Control<CheckedListBox>("chkListBoxSection");
                    // Unticks the saved Network, ticks and selects General, so the Next below
                    // reaches General.
                    list.SetItemChecked(list.Items.IndexOf("Network"), false);
                    list.SetItemChecked(0, true);
                    list.SetSelected(0, true);
                });
                wizard.Click("butNext");
                wizard.Do(() => wizard.Control<TextBox>("Cabinet Name").Text = "Hall");
                wizard.Do(() =>
                {
                    ToolStripDropDownButton menu = wizard.Field<ToolStripDropDownButton>("butLanguage");
                    // Switching the language from General keeps the page and the typed name after
                    // the reload, and on close both the new language and the new selection are
                    // saved.
                    menu.DropDownItems.Cast<ToolStripItem>().First(item => item.Text == "English").PerformClick();
                });
                Assert.Equal("General", wizard.Title);
                Assert.Equal("Hall", wizard.Do(() => wizard.Control<TextBox>("Cabinet Name").Text));
                wizard.Click("butHome");
                Assert.Equal("Welcome", wizard.Title);
            }
            finally
            {
                wizard.Close();
            }
            Assert.Equal("English", Wizard.Read("CONFIG/RalveRix.ini", "General", "Language"));
            Assert.Equal("General", Wizard.Read("CONFIG/RalveRix.ini", "SetupWizard", "CustomArray"));
        }

        [Fact]
        public void ToolbarKeepsPanelFontAndWindowAcrossStarts()
        {
            Wizard.Lay();
            Wizard wizard = Wizard.Start();
            // Hiding the panel and each font step write to the ini at once; one step up from 1
            // gives 1.5 and one step down gives 1 again.
            wizard.Click("butShowPanel");
            Assert.False(wizard.Do(() => wizard.Field<Panel>("pnlLeft").Visible));
            wizard.Click("butFontMore");
            Assert.Equal("1.5", Wizard.Read("CONFIG/RalveRix.ini", "SetupWizard", "FontSize"));
            wizard.Do(() => Global.MainForm.Bounds = new Rectangle(40, 30, 700, 500));
            wizard.Click("butExit");
            // Join waits for the first wizard to end, so the second start reads what it saved,
            // bounds included.
            wizard.Join();

            wizard = Wizard.Start();
            try
            {
                Assert.False(wizard.Do(() => wizard.Field<Panel>("pnlLeft").Visible));
                Assert.Equal(1.5f, Settings.SetupWizard.FontSize);
                Assert.Equal(new Rectangle(40, 30, 700, 500), wizard.Do(() => Global.MainForm.Bounds));
                wizard.Click("butFontLess");
                Assert.Equal("1", Wizard.Read("CONFIG/RalveRix.ini", "SetupWizard", "FontSize"));
            }
            finally
            {
                wizard.Close();
            }
        }

        [Fact]
        public void ArcadeModeHasLargeTextWithoutThePanelAndKeepsTheSavedWindow()
        {
            Wizard.Lay();
            Wizard wizard = Wizard.Start("-arcademode");
            try
            {
                // Arcade mode uses font size 2.0, no left panel and a black page, and saves
                // neither WindowState nor FontSize.
                Assert.Equal(2.0f, Settings.SetupWizard.FontSize);
                Assert.False(wizard.Do(() => wizard.Field<Panel>("pnlLeft").Visible));
                Assert.Equal(Color.Black, wizard.Do(() => Global.MainPanel.BackColor));
            }
            finally
            {
                wizard.Close();
            }
            Assert.Null(Wizard.Read("CONFIG/RalveRix.ini", "SetupWizard", "WindowState"));
            Assert.Null(Wizard.Read("CONFIG/RalveRix.ini", "SetupWizard", "FontSize"));
        }
    }
}
