/*
 * Exercises single wizard pages: themes, karaoke, thank-you, verify, DVD decoders, emulator
 * configs, launched tools and links. StartOn lays a fresh program folder and walks Next until a
 * control named after the page's title appears, so each test starts from Wizard.Lay's files plus
 * whatever it writes itself. Links are checked with AssertOpens, which expects the click to fail
 * inside Process.Start and finds the handler's name in the exception. Work done by the launched
 * editor is awaited with WaitFor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace SetupWizard.Tests
{
    public class PageTests
    {
        /// <summary>
        /// Lays the sample and the editor stand-in into the program's folder, starts the wizard
        /// (Advanced mode when asked) and clicks Next up to the page with the given title. The
        /// title label is found by its name: controls that helper pages leave on the panel push it
        /// from the first place, where Wizard.Title looks.
        /// </summary>
        private static Wizard StartOn(string title, bool advanced = false)
        {
            Wizard.Lay();
            // The editor executable is copied from the test output folder into the app folder,
            // replacing any earlier copy.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AdvancedConfigEditor.exe"), Path.Combine(Wizard.App, "AdvancedConfigEditor.exe"), true);
            // The mode is written before Start so the wizard reads Advanced as it opens.
            if (advanced)
                using (IniFile ini = new IniFile(Wizard.Config("RalveRix.ini")))
                    ini.WriteString("SetupWizard", "WizardMode", "1");
            Wizard wizard = Wizard.Start();
            // At most 40 Nexts; the loop stops once the panel holds a control keyed by the title,
            // and the title label must then read the title.
            for (int i = 0; i < 40 && !wizard.Do(() => Global.MainPanel.Controls.ContainsKey(title)); i++)
                wizard.Click("butNext");
            Assert.Equal(title, wizard.Control<Label>(title).Text);
            return wizard;
        }

        private static string Ini(string section, string key)
        {
            using (IniFile ini = new IniFile(Wizard.Config("RalveRix.ini")))
                return ini.ReadString(section, key);
        }

        /// <summary>
        /// Labels and picture boxes have no PerformClick, so the protected OnClick is invoked by
        /// reflection to raise Click. Exceptions from the handler then arrive wrapped in a
        /// TargetInvocationException.
        /// </summary>
        private static void Press(Wizard wizard, Control control) =>
            wizard.Do(() => typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty }));

        /// <summary>
        /// Clicks a link. Mono here has no browser and no URL handler, so Process.Start(url)
        /// throws; the trace shows the click got there through the given handler.
        /// </summary>
        private static void AssertOpens(Wizard wizard, Control link, string handler)
        {
            // The exception's text carries the stack traces of the whole chain, so both
            // Process.Start and the handler are searched in it; the innermost exception must be
            // the Win32Exception from the failed start.
            Exception e = Record.Exception(() => Press(wizard, link));
            Assert.NotNull(e);
            Assert.Contains("System.Diagnostics.Process.Start", e.ToString());
            Assert.Contains(handler, e.ToString());
            while (e.InnerException != null)
                e = e.InnerException;
            Assert.IsType<Win32Exception>(e);
        }

        private static void WaitFor(Func<bool> done)
        {
            // Polls for up to 10 seconds, then checks once more, so a condition met on the last
            // poll still passes.
            for (int i = 0; i < 200 && !done(); i++)
                Thread.Sleep(50);
            Assert.True(done());
        }

        [Fact]
        public void ThemePageListsTheThemesAndKeepsTheChosenOne()
        {
            Wizard wizard = StartOn("Theme");
            try
            {
                ListBox list = wizard.Control<ListBox>("lstThemes");
                Assert.Equal(new[] { "Arcade - Neon", "Default - Default" }, wizard.Do(() => list.Items.Cast<string>().ToArray()));
                // Arcade - Neon is selected as the page opens; a new choice survives leaving and
                // returning, and ends up as General Theme in the file.
                Assert.Equal("Arcade - Neon", wizard.Do(() => list.SelectedItem));

                wizard.Do(() => list.SelectedIndex = 1);
                wizard.Click("butNext");
                wizard.Click("butBack");
                Assert.Equal("Default - Default", wizard.Do(() => wizard.Control<ListBox>("lstThemes").SelectedItem));
            }
            finally
            {
                wizard.Close();
            }
            Assert.Equal("Default - Default", Ini("General", "Theme"));
        }

        [Fact]
        public void KaraokePageLinksToTheDownloadUnlessInstalled()
        {
            Wizard wizard = StartOn("Karaoke", true);
            try
            {
                AssertOpens(wizard, wizard.Control<Label>("Download karaoke support"), "CheckKaraoke.Control_Click");

                // Creating the registry key marks karaoke as installed. Leaving and returning
                // rebuilds the page, which then shows the Installed label and no download link.
                Registry.LocalMachine.CreateSubKey("SOFTWARE\\Karaoke-DX").Close();
                wizard.Click("butNext");
                wizard.Click("butBack");
                Assert.Equal("Karaoke support is installed.", wizard.Control<Label>("Installed").Text);
                Assert.False(wizard.Do(() => Global.MainPanel.Controls.ContainsKey("Download karaoke support")));
            }
            finally
            {
                // The key is deleted with throwOnMissingSubKey false, so cleanup still works when
                // the test failed before creating it.
                Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\Karaoke-DX", false);
                wizard.Close();
            }
        }

        [Fact]
        public void ThankYouPageUnregisteredShowsTheDonatePicture()
        {
            Wizard wizard = StartOn("Thank You");
            try
            {
                Assert.False(wizard.Do(() => Global.MainPanel.Controls.ContainsKey("Register")));
                AssertOpens(wizard, wizard.Control<PictureBox>("Donate"), "Thankyou.Control_Click");
            }
            finally
            {
                wizard.Close();
            }
        }

        [Fact]
        public void VerifyReportsMissingPathsInRedKeepsTheReportAndPrints()
        {
            Wizard wizard = StartOn("Verify Setup");
            try
            {
                // A folder given in the program's own, which exists and holds files.
                wizard.Do(() => Global.RalveRixIniFile.WriteString("Paths", "VideoPath", "[APP]\\THEMES"));
                // Verify writes its report into the page's one RichTextBox. Each folder that
                // exists, such as the [APP]-based Videos path, stays out of the report, and each
                // missing path is coloured red.
                wizard.Do(() => wizard.Control<Button>("butVerify").PerformClick());
                RichTextBox box = wizard.Do(() => Global.MainPanel.Controls.OfType<RichTextBox>().Single());
                string text = wizard.Do(() => box.Text);
                Assert.Contains("Verifying Emulator 3: Mega Drive...", text);
                Assert.DoesNotContain("\"Nintendo\"", text);
                Assert.DoesNotContain("Videos Folder", text);
                Assert.EndsWith("Finished!", text.TrimEnd());
                foreach (string missing in new[] { "Emulators Folder: \"C:\\Emulators\" does not exist.", "7-Zip Program: \"7za.exe\" does not exist.", "Logo: \"Sega\" does not exist." })
                    Assert.Equal(Color.Red.ToArgb(), wizard.Do(() =>
                    {
                        // Each missing line is selected in the box so SelectionColor gives its
                        // colour.
                        box.Select(box.Text.IndexOf(missing), missing.Length);
                        return box.SelectionColor.ToArgb();
                    }));

                // Back on the page, the new box (the last one added) holds the report again.
                wizard.Click("butNext");
                wizard.Click("butBack");
                Assert.Equal(text.TrimEnd(), wizard.Do(() => Global.MainPanel.Controls.OfType<RichTextBox>().Last().Text).TrimEnd());

                // No printer is needed: the dialog opens and is cancelled.
                wizard.Post(() => wizard.Control<Button>("butPrint").PerformClick());
                Assert.Equal("Print", wizard.Dialog().Text);
                wizard.Answer("Cancel");
            }
            finally
            {
                wizard.Close();
            }
        }

        [Fact]
        public void DvdPageListsTheEngineDecodersAndStoresTheIndex()
        {
            // The decoders come from the variable in its pipe order, so it is set before the page
            // is built. The file stores the chosen index "2", not the name.
            Environment.SetEnvironmentVariable("DVDCORE_DECODERS", "Sonic|InterVideo|CyberLink");
            Wizard wizard = null;
            try
            {
                wizard = StartOn("DVD Playback", true);
                ComboBox combo = wizard.Control<ComboBox>("DVD Decoder");
                Assert.Equal(new[] { "Sonic", "InterVideo", "CyberLink" }, wizard.Do(() => combo.Items.Cast<string>().ToArray()));
                wizard.Do(() => combo.SelectedIndex = 2);
                wizard.Click("butNext");
            }
            finally
            {
                Environment.SetEnvironmentVariable("DVDCORE_DECODERS", null);
                // wizard stays null if StartOn throws, so it is closed only when it was started.
                wizard?.Close();
            }
            Assert.Equal("2", Ini("DVD", "Decoder"));
        }

        [Fact]
        public void EmuConfigButtonRunsTheEditorAndListsTheNewConfig()
        {
            Wizard wizard = StartOn("Emulators", true);
            try
            {
                ComboBox combo = wizard.Control<ComboBox>("Advanced Config");
                // At first, the list holds only an empty entry.
                Assert.Equal(new[] { "" }, wizard.Do(() => combo.Items.Cast<string>().ToArray()));

                wizard.Do(() => wizard.Control<Button>("Advanced Config").PerformClick());
                // The editor creates New.ini in CONFIG/EMULATORS; the list shows it once the
                // editor has run, which is why the test polls.
                WaitFor(() => wizard.Do(() => combo.Items.Contains("New")));
                Assert.True(File.Exists(Path.Combine(Wizard.App, "CONFIG", "EMULATORS", "New.ini")));
            }
            finally
            {
                wizard.Close();
            }
        }

        [Fact]
        public void LaunchFileRunsTheToolAndShowsTheValueItLeft()
        {
            // An edit on an earlier page reaches the file when the page is left, and survives the
            // reload after the tool.
            Wizard wizard = StartOn("Network", true);
            try
            {
                // The typed proxy user reaches the file once the page is left, before the tool
                // runs and the values are read again.
                wizard.Do(() => wizard.Control<TextBox>("Proxy User").Text = "bob");
                wizard.Click("butNext");
                wizard.Click("butNext");
                Assert.Equal("bob", Ini("Network", "ProxyUser"));
                TextBox box = wizard.Control<TextBox>("Last Edited Config");
                Assert.Equal("Mame", wizard.Do(() => box.Text));

                wizard.Do(() => wizard.Control<Button>("Last Edited Config").PerformClick());
                // The tool leaves New as LastConfig, and the box shows it after the reload, which
                // WaitFor awaits.
                WaitFor(() => wizard.Do(() => box.Text) == "New");
                wizard.Click("butBack");
                wizard.Click("butBack");
                Assert.Equal("bob", wizard.Do(() => wizard.Control<TextBox>("Proxy User").Text));
            }
            finally
            {
                wizard.Close();
            }
            Assert.Equal("New", Ini("Tools", "LastConfig"));
            Assert.Equal("bob", Ini("Network", "ProxyUser"));
        }

        [Fact]
        public void LinkOpensItsUrl()
        {
            Wizard wizard = StartOn("Tools", true);
            try
            {
                // The manual link reaches Process.Start through XmlSection.Link_Click.
                AssertOpens(wizard, wizard.Control<Label>("RalveRix manual"), "XmlSection.Link_Click");
            }
            finally
            {
                wizard.Close();
            }
        }
    }
}
