/*
 * Tests drive the wizard end to end. Each lays a fresh sample installation, appends WizardMode=1
 * to RalveRix.ini and starts the form on its own thread, then types, chooses and clicks through
 * the Wizard helpers, which run each step on the form's thread. The tests check that values load
 * from the files and save on Next or Close, that an untouched run leaves the files unchanged, that
 * Defaults asks before resetting, and that the help icon opens frmInfo.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace SetupWizard.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Lay deletes and recopies CONFIG, so it must run before Append, or the appended section
        /// would be lost. Start reads the file only after both have run.
        /// </summary>
        private static Wizard StartAdvanced()
        {
            Wizard.Lay();
            Wizard.Append("CONFIG/RalveRix.ini", "[SetupWizard]", "WizardMode=1");
            return Wizard.Start();
        }

        /// <summary>
        /// The control is looked up by Name among MainPanel's direct children, and First throws if
        /// none matches.
        /// </summary>
        private static void Type(Wizard wizard, string name, string text) =>
            wizard.Do(() => wizard.Control<TextBox>(name).Text = text);

        /// <summary>
        /// When the item is absent, IndexOf gives -1, which clears the selection instead of
        /// throwing.
        /// </summary>
        private static void Choose(Wizard wizard, string name, string item) =>
            wizard.Do(() => { ComboBox c = wizard.Control<ComboBox>(name); c.SelectedIndex = c.Items.IndexOf(item); });

        [Fact]
        public void PlainSettingsAreShownFromTheFilesAndSavedWhenMovingOnAndClosing()
        {
            // The key is created first so the later OpenSubKey returns a key rather than null.
            Registry.CurrentUser.CreateSubKey("Software\\RalveRix").Close();
            // An empty mame64.exe and a roms folder let the MAME page fill MAME EXE and ROM Folder
            // once this folder is typed.
            string mame = Path.Combine(Wizard.App, "mame");
            Directory.CreateDirectory(Path.Combine(mame, "roms"));
            File.WriteAllText(Path.Combine(mame, "mame64.exe"), "");

            Wizard wizard = StartAdvanced();
            wizard.GoTo("General");
            Assert.Equal("My Arcade", wizard.Do(() => wizard.Control<TextBox>("Cabinet Name").Text));
            Type(wizard, "Cabinet Name", "Hall");
            Type(wizard, "Startup Sound", "boot.wav");
            Type(wizard, "Registered Name", "Ann");
            // The cabinet name is checked in Global.RalveRixIniFile right after Next, before any
            // Close.
            wizard.Click("butNext");
            Assert.Equal("Hall", Global.RalveRixIniFile.ReadString("General", "CabinetName"));

            Type(wizard, "Emulators Folder", "D:\\Emus");
            Type(wizard, "7-Zip Program", "D:\\7z\\7za.exe");
            wizard.Click("butNext");
            Type(wizard, "Music Folders", "E:\\Music");
            wizard.Click("butNext");
            Type(wizard, "MAME Folder", mame);
            // MAME EXE and ROM Folder follow what is on disk, while Snapshot Folder keeps the
            // value the files already held.
            Assert.Equal("mame64.exe", wizard.Do(() => wizard.Control<TextBox>("MAME EXE").Text));
            Assert.Equal(Path.Combine(mame, "roms"), wizard.Do(() => wizard.Control<TextBox>("ROM Folder").Text));
            Assert.Equal("C:\\Emulators\\Mame\\snap", wizard.Do(() => wizard.Control<TextBox>("Snapshot Folder").Text));

            // GoTo starts from Home each time, so it can reach a page that comes earlier than the
            // current one.
            wizard.GoTo("Emulators");
            Assert.Equal("Mame", wizard.Do(() => wizard.Control<ComboBox>("Database").Text));
            Assert.Equal("Nintendo", wizard.Do(() => wizard.Control<ComboBox>("Logo").Text));
            Choose(wizard, "Database", "");

            wizard.GoTo("Display");
            string font = wizard.Do(() => (string)wizard.Control<ComboBox>("Menu Font").Items[1]);
            Choose(wizard, "Menu Font", font);
            Assert.Equal("1024x768", wizard.Do(() => wizard.Control<ComboBox>("Resolution").Text));
            // Checking Widescreen TV moves Resolution from 1024x768 to 1920x1080, and the ini
            // later holds Preset=Wide.
            wizard.Do(() => wizard.Control<RadioButton>("Widescreen TV").Checked = true);
            Assert.Equal("1920x1080", wizard.Do(() => wizard.Control<ComboBox>("Resolution").Text));
            Choose(wizard, "Menu Transparency", "128");
            Choose(wizard, "Background Image", "back1.png");
            wizard.Click("butNext");
            Choose(wizard, "Server Address", "127.0.0.1");
            Type(wizard, "Proxy Password", "secret");
            // Close waits for the program to end, so the reads below see everything it saved.
            wizard.Close();

            string ini = "CONFIG/RalveRix.ini";
            Assert.Equal("Hall", Wizard.Read(ini, "General", "CabinetName"));
            Assert.Equal("boot.wav", Wizard.Read(ini, "General", "StartupSound"));
            // Registered Name is saved to the UserName value under HKCU rather than to the ini.
            Assert.Equal("Ann", (string)Registry.CurrentUser.OpenSubKey("Software\\RalveRix").GetValue("UserName"));
            Assert.Equal("D:\\Emus", Wizard.Read(ini, "Paths", "EmulatorPath"));
            Assert.Equal("D:\\7z\\7za.exe", Wizard.Read(ini, "Paths", "ZipExe"));
            Assert.Equal("E:\\Music", Wizard.Read(ini, "Paths", "MusicPaths"));
            Assert.Equal(Path.Combine(mame, "roms"), Wizard.Read(ini, "MAME", "RomPath"));
            Assert.Equal("mame64.exe", Wizard.Read(ini, "MAME", "MameExe"));
            Assert.Equal("Wide", Wizard.Read(ini, "Display", "Preset"));
            Assert.Equal("1920x1080", Wizard.Read(ini, "Display", "Resolution"));
            Assert.Equal("128", Wizard.Read(ini, "Display", "MenuAlpha"));
            Assert.Equal(font, Wizard.Read(ini, "Display", "MenuFont"));
            Assert.Equal("back1.png", Wizard.Read(ini, "Display", "Background"));
            Assert.Equal("", Wizard.Read(ini, "Emulator_1", "Database"));
            Assert.Equal("secret", Wizard.Read(ini, "Network", "ProxyPassword"));
        }

        [Fact]
        public void UntouchedPagesLeaveTheFilesAsTheyWere()
        {
            Wizard wizard = StartAdvanced();
            // The files are captured right after Start, so they hold the test's appended section.
            string before = File.ReadAllText(Wizard.Config("RalveRix.ini"));
            string keys = File.ReadAllText(Wizard.Config("custominput.ini"));
            wizard.GoTo("Verify Setup");
            wizard.Close();

            string after = File.ReadAllText(Wizard.Config("RalveRix.ini"));
            // Only the text before [SetupWizard] is compared, and Trim ignores surrounding blank
            // lines. The appended section itself is left out.
            Assert.Equal(before.Substring(0, before.IndexOf("[SetupWizard]")).Trim(), after.Substring(0, after.IndexOf("[SetupWizard]")).Trim());
            Assert.Equal(keys, File.ReadAllText(Wizard.Config("custominput.ini")));
        }

        [Fact]
        public void DefaultsResetThePageAfterItsConfirm()
        {
            Wizard wizard = StartAdvanced();
            try
            {
                wizard.GoTo("General");
                Type(wizard, "Cabinet Name", "Hall");

                // Post is used because the click opens a modal confirm that would block Do. Answer
                // then clicks the dialog's button.
                wizard.Post(() => wizard.Field<ToolStripButton>("butDefault").PerformClick());
                wizard.Answer("No");
                // Answering No leaves the typed value in place.
                Assert.Equal("Hall", wizard.Do(() => wizard.Control<TextBox>("Cabinet Name").Text));

                wizard.Post(() => wizard.Field<ToolStripButton>("butDefault").PerformClick());
                wizard.Answer("Yes");
                Assert.Equal("My Arcade", wizard.Do(() => wizard.Control<TextBox>("Cabinet Name").Text));
            }
            finally
            {
                wizard.Close();
            }
        }

        [Fact]
        public void TheHelpIconShowsTheDescription()
        {
            Wizard wizard = StartAdvanced();
            try
            {
                wizard.GoTo("General");
                // The help icon is found by the same Name as its field.
                PictureBox help = wizard.Do(() => Global.MainPanel.Controls.OfType<PictureBox>().First(p => p.Name == "Cabinet Name"));
                // Raise calls the protected OnClick, as a user's click does. It is posted because
                // the info dialog is modal.
                wizard.Post(() => wizard.Raise(help));

                Form info = wizard.Dialog();
                Assert.IsType<frmInfo>(info);
                Assert.Equal("Cabinet Name", wizard.Do(() => info.Text));
                Assert.Equal("The name shown on the start page.", wizard.Do(() => Wizard.Find<TextBox>(info, "txtInfo").Text));
                wizard.Answer("OK");
            }
            finally
            {
                // Closing in finally ends the program even when an assert fails, so the next test,
                // run one at a time, starts with no form left open.
                wizard.Close();
            }
        }
    }
}
