/*
 * Runs the setup wizard's download pages against a local HTTP server. Server answers only the
 * paths placed in Files and can hold one response half sent. Start lays the sample, points its
 * download URLs at the server and its paths under Temp, and Archive builds the 7-Zip payloads.
 * Tests reach a page with GoTo, drive it through wizard.Do and Post, handle its dialogs with
 * Answer and Press, and poll with Until. They then check the files unpacked and the settings
 * written.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace SetupWizard.Tests
{
    public class DownloadTests
    {
        /// <summary>
        /// Every download path and archive work folder lies here, and Start deletes it so each test
        /// begins empty.
        /// </summary>
        static readonly string Temp = Path.Combine(Path.GetTempPath(), "SetupWizardDownloads");

        /// <summary>
        /// Serves Files on a free loopback port (404 for others); Slow is sent half, then held
        /// until the server is disposed.
        /// </summary>
        sealed class Server : IDisposable
        {
            public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
            public readonly string Url;
            public string Slow;
            readonly HttpListener m_listener = new HttpListener();
            readonly ManualResetEvent m_stop = new ManualResetEvent(false);

            public Server()
            {
                // Binding to port 0 lets the system pick a free port; the probe is stopped again
                // so HttpListener can take that port for its prefix.
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
                probe.Stop();
                m_listener.Prefixes.Add(Url);
                m_listener.Start();
                new Thread(Serve) { IsBackground = true }.Start();
            }

            void Serve()
            {
                try
                {
                    while (true)
                    {
                        // Blocks for the next request; when Dispose closes the listener this
                        // throws, and the empty catch ends the thread.
                        HttpListenerContext c = m_listener.GetContext();
                        string path = c.Request.Url.AbsolutePath.TrimStart('/');
                        if (!Files.TryGetValue(path, out byte[] data))
                            c.Response.StatusCode = 404;
                        else
                        {
                            // The full length is announced even for Slow, so the client sees a
                            // download only half done rather than a complete short file.
                            c.Response.ContentLength64 = data.Length;
                            int sent = path == Slow ? data.Length / 2 : data.Length;
                            c.Response.OutputStream.Write(data, 0, sent);
                            // Holds the half-sent response open for up to 10 seconds, or until
                            // Dispose sets m_stop.
                            if (sent < data.Length)
                                m_stop.WaitOne(10000);
                        }
                        c.Response.Close();
                    }
                }
                catch { }
            }

            public void Dispose()
            {
                // Setting m_stop first releases a held Slow response before the listener is
                // closed.
                m_stop.Set();
                m_listener.Close();
            }
        }

        /// <summary>
        /// Lays the sample with its URLs on the server and paths under Temp, makes 7-Zip the
        /// program's 7za.exe and starts the wizard.
        /// </summary>
        static Wizard Start(Server server, int mode)
        {
            Wizard.Lay();
            if (Directory.Exists(Temp))
                Directory.Delete(Temp, true);
            // A symbolic link (-f replaces any earlier one) puts the system 7za at the program's
            // 7za.exe path.
            Run("ln", "-sf /usr/bin/7za \"" + Path.Combine(Wizard.App, "7za.exe") + "\"", null);
            // Rewrites the fixed loopback base URL in every import/export profile and in the
            // English wizard XML to this server's URL, so each download reaches Server.
            foreach (string file in Directory.GetFiles(Wizard.Config("EMULATORS/IMPORT-EXPORT")).Append(Wizard.Config("SetupWizard_en.xml")))
                File.WriteAllText(file, File.ReadAllText(file).Replace("http://127.0.0.1:8765/", server.Url));
            // Appends a SetupWizard section that puts the slot 1 paths under Temp, turns off the
            // default path prompt and sets the wizard mode (0 or 1 in these tests).
            File.AppendAllText(Wizard.Config("RalveRix.ini"), string.Format("\n[SetupWizard]\nEmuPath1={0}/Emus\nAssetPath1={0}/Assets\nRomPath1={0}/Roms\nDefaultPathPrompt=False\nWizardMode={1}\n", Temp, mode));
            return Wizard.Start();
        }

        static void Run(string exe, string args, string folder)
        {
            // With no folder the process starts in the current one; waiting for exit makes sure
            // the output exists before it is read.
            using (Process p = Process.Start(new ProcessStartInfo(exe, args) { UseShellExecute = false, WorkingDirectory = folder ?? "." }))
                p.WaitForExit();
        }

        /// <summary>
        /// A 7-Zip archive of the given files, each holding its own name.
        /// </summary>
        static byte[] Archive(params string[] files)
        {
            // A random folder name keeps archives apart, and the archive is written beside the
            // folder as <folder>.7z.
            string folder = Path.Combine(Temp, Path.GetRandomFileName());
            foreach (string file in files)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, file)));
                File.WriteAllText(Path.Combine(folder, file), file);
            }
            // Runs inside the folder with *, so entries keep paths relative to it:
            // Archive("NeonNights/Theme.ini") stores NeonNights/Theme.ini.
            Run("/usr/bin/7za", "a -bd \"" + folder + ".7z\" *", folder);
            return File.ReadAllBytes(folder + ".7z");
        }

        static void GoTo(Wizard wizard, string title)
        {
            // A page counts as reached when a Label on the main panel shows its title.
            Func<bool> shown = () => wizard.Do(() => Global.MainPanel.Controls.OfType<Label>().Any(l => l.Text == title));
            // At most 30 Next clicks; the assertion after the loop fails the test if the page
            // never shows.
            for (int i = 0; i < 30 && !shown(); i++)
                wizard.Click("butNext");
            Assert.True(shown());
        }

        /// <summary>
        /// Waits for the dialog of that caption, then does what the user does in it.
        /// </summary>
        static void Answer(Wizard wizard, string caption, Action<Form> action)
        {
            Form form = null;
            // Takes the last visible open form with that caption, so the newest of several
            // same-caption dialogs is the one answered.
            Until(() => (form = wizard.Do(() => Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Text == caption))) != null);
            wizard.Do(() => action(form));
        }

        static Action<Form> Press(string button) => form => Wizard.Find<Button>(form, button).PerformClick();

        /// <summary>
        /// Polls every 50 ms for at most 200 tries, about 10 seconds, then asserts once more so
        /// that a timeout fails the test.
        /// </summary>
        static void Until(Func<bool> done)
        {
            for (int i = 0; i < 200 && !done(); i++)
                Thread.Sleep(50);
            Assert.True(done());
        }

        [Fact]
        public void EmulatorDownloadUnpacksTheTickedProfilesGoesOnPastAFailureAndImportsThem()
        {
            using (Server server = new Server())
            {
                Wizard wizard = Start(server, 0);
                string folder = Path.Combine(Temp, "Set");
                List<EmuProfile> profiles = null;
                try
                {
                    GoTo(wizard, "Emulator Download");
                    profiles = wizard.Do(() => EmuProfileManager.GetEmulatorProfiles(true));
                    // At least two profiles are needed: all but the last are served, and the last
                    // gets a 404.
                    Assert.True(profiles.Count > 1);
                    // The last one listed fails; its error stays shown when the others are done.
                    for (int i = 0; i < profiles.Count - 1; i++)
                        server.Files[profiles[i].DownloadUrl.Substring(server.Url.Length)] = Archive(profiles[i].RequiredFiles);

                    wizard.Do(() =>
                    {
                        wizard.Control<TextBox>("Default Emulator Path").Text = folder;
                        foreach (ListViewItem item in wizard.Control<ListView>("EmulatorList").Items)
                            item.Checked = true;
                    });
                    // Posted rather than done, because the click leads to the Import and Overwrite
                    // dialogs that Answer then handles from this thread.
                    wizard.Post(() => wizard.Control<Button>("DownloadButton").PerformClick());
                    // The first Answer only checks that the label shows the failed profile's 404
                    // when Import appears; the second presses Yes.
                    Answer(wizard, "Import", form => Assert.Contains("404", wizard.Control<Label>("DownloadLabel").Text));
                    Answer(wizard, "Import", Press("Yes"));
                    // The failed one is not imported.
                    foreach (EmuProfile profile in profiles.Take(profiles.Count - 1))
                        Answer(wizard, "Overwrite", Press("Yes"));
                    // Only the main form left means every dialog has closed.
                    Until(() => wizard.Do(() => Application.OpenForms.Count == 1));
                }
                finally
                {
                    wizard.Close();
                }

                // WorkingPath carries the [DEFAULTEMUPATH] token; filling in folder gives the path
                // written to RalveRix.ini, and with slashes it gives where the files were
                // unpacked.
                Func<int, string> path = i => profiles[i].WorkingPath.Replace("[DEFAULTEMUPATH]", folder);
                for (int i = 0; i < profiles.Count - 1; i++)
                    Assert.True(File.Exists(Path.Combine(path(i).Replace('\\', '/'), profiles[i].RequiredFiles)));
                using (IniFile ini = new IniFile(Wizard.Config("RalveRix.ini")))
                    Assert.Contains(ini.EnumerateSections(), s => ini.ReadString(s, "StartPageName") == profiles[0].StartPageName && ini.ReadString(s, "WorkingPath") == path(0));
            }
        }

        [Fact]
        public void StopEndsTheDownloadShownInLabelAndBar()
        {
            using (Server server = new Server())
            {
                Wizard wizard = Start(server, 0);
                try
                {
                    GoTo(wizard, "Emulator Download");
                    EmuProfile profile = wizard.Do(() => EmuProfileManager.GetEmulatorProfiles(true))[0];
                    // Only the first profile is ticked and served slowly: 65536 bytes are
                    // announced, 32768 are sent, and the rest are held so the download is still
                    // running when it is stopped.
                    server.Slow = profile.DownloadUrl.Substring(server.Url.Length);
                    server.Files[server.Slow] = new byte[65536];

                    wizard.Do(() =>
                    {
                        wizard.Control<ListView>("EmulatorList").Items[0].Checked = true;
                        wizard.Control<Button>("DownloadButton").PerformClick();
                    });
                    // A progress value above zero shows that the half-sent data has arrived.
                    Until(() => wizard.Do(() => wizard.Control<ProgressBar>("ProgressBar").Value > 0));
                    Assert.StartsWith("Downloading " + Path.GetFileName(server.Slow) + ", ", wizard.Control<Label>("DownloadLabel").Text);

                    // Clicking DownloadButton again during a download stops it: the label returns
                    // to Idle., the row is unticked and no dialog opens.
                    wizard.Do(() => wizard.Control<Button>("DownloadButton").PerformClick());
                    Thread.Sleep(500);
                    Assert.Equal("Idle.", wizard.Control<Label>("DownloadLabel").Text);
                    Assert.False(wizard.Do(() => wizard.Control<ListView>("EmulatorList").Items[0].Checked));
                    Assert.Equal(1, wizard.Do(() => Application.OpenForms.Count));
                }
                finally
                {
                    wizard.Close();
                }
            }
        }

        [Fact]
        public void ThemeDownloadUnpacksTheTickedThemesIntoThemesAndRunsAProgramBeforeTheNext()
        {
            using (Server server = new Server())
            {
                // The archive holds its files under a NeonNights folder, which must end up under
                // the program's THEMES folder.
                server.Files["themes/NeonNights.7z"] = Archive("NeonNights/Theme.ini");
                // A program listed first: the config editor stand-in, which exits at once.
                server.Files["themes/Setup.exe"] = File.ReadAllBytes(Path.Combine(Wizard.App, "AdvancedConfigEditor.exe"));
                string config = Path.Combine(Path.GetTempPath(), "CONFIG");
                Wizard wizard = Start(server, 1);
                try
                {
                    // Points the first option of the Theme Download page at Setup.exe, so the
                    // first ticked item is a program to run before the second item, the archive.
                    wizard.Do(() => wizard.Sections.SectionArray.First(s => s.Name == "Theme Download").SettingArray[0].OptionArray[0].Url = server.Url + "themes/Setup.exe");
                    GoTo(wizard, "Theme Download");
                    wizard.Do(() =>
                    {
                        wizard.Control<ListView>("EmulatorList").Items[0].Checked = true;
                        wizard.Control<ListView>("EmulatorList").Items[1].Checked = true;
                    });
                    wizard.Do(() => wizard.Control<Button>("DownloadButton").PerformClick());
                    // The button text turning back to Download marks the end of the batch.
                    Until(() => wizard.Do(() => wizard.Control<Button>("DownloadButton").Text == "Download"));
                }
                finally
                {
                    wizard.Close();
                    // What the program left beside itself in the temporary folder.
                    if (Directory.Exists(config))
                        Directory.Delete(config, true);
                }

                Assert.True(File.Exists(Path.Combine(Wizard.App, "THEMES", "NeonNights", "Theme.ini")));
            }
        }

        [Fact]
        public void AddingAnEmulatorAsksToDownloadItAndItsDatabaseUntilAlwaysShowIsUnticked()
        {
            using (Server server = new Server())
            {
                Wizard wizard = Start(server, 0);
                // With Mame.db3 gone, a Database prompt follows the emulator download.
                File.Delete(Path.Combine(Wizard.App, "DATA", "EMULATORS", "Mame.db3"));
                Action add = () =>
                {
                    wizard.Do(() =>
                    {
                        wizard.Control<ListView>("lvwEmulators").Items[0].Selected = true;
                        wizard.Control<ListView>("lvwProfileEmulators").Items.Cast<ListViewItem>().First(i => i.Text == "Mame").Selected = true;
                    });
                    // Posted so that the Overwrite dialog and the prompts after it can be answered
                    // from here.
                    wizard.Post(() => wizard.Control<Button>("butAdd").PerformClick());
                    Answer(wizard, "Overwrite", Press("Yes"));
                };
                try
                {
                    GoTo(wizard, "Emulator Selection");
                    // Emulator Selection has no download button of its own; downloads come only
                    // from the prompts that follow an Add.
                    Assert.Empty(wizard.Do(() => Global.MainPanel.Controls.Find("DownloadButton", false)));
                    add();
                    // A failed download shows its error and Yes tries again.
                    Answer(wizard, "Download", Press("Yes"));
                    Until(() => wizard.Do(() => Application.OpenForms.Cast<Form>().Last().Controls["lblStatus"].Text.Contains("404")));
                    server.Files["emulators/Mame.7z"] = Archive("mame.exe");
                    // Unticking Always Show here and on the Database dialog is what the final
                    // checks expect to find as False in RalveRix.ini.
                    Answer(wizard, "Download", form => ((CheckBox)form.Controls["chkAlwaysShow"]).Checked = false);
                    Answer(wizard, "Download", Press("Yes"));
                    Answer(wizard, "Database", form => ((CheckBox)form.Controls["chkAlwaysShow"]).Checked = false);
                    Answer(wizard, "Database", Press("No"));

                    // The second Add must open no Download or Database dialog, so after a second
                    // only the main form may be open.
                    add();
                    Thread.Sleep(1000);
                    Assert.Equal(1, wizard.Do(() => Application.OpenForms.Count));
                }
                finally
                {
                    wizard.Close();
                }

                // The archive is unpacked under the EmuPath1 that Start set, in a folder named
                // after the profile.
                Assert.True(File.Exists(Path.Combine(Temp, "Emus", "Mame", "mame.exe")));
                using (IniFile ini = new IniFile(Wizard.Config("RalveRix.ini")))
                {
                    Assert.Equal("False", ini.ReadString("SetupWizard", "DownloadEmulatorPrompt"));
                    Assert.Equal("False", ini.ReadString("SetupWizard", "DownloadDatabasePrompt"));
                }
            }
        }
    }
}
