/*
 * Tests the Emulator Selection page and the indexed editing pages of the setup wizard on a laid
 * sample. Run prepares RalveRix.ini, starts the wizard, steps to a page by its title and closes
 * the wizard afterwards. Checks made after Run on the ini files and on DATA/Data.db3 therefore see
 * what the wizard saved. Slot numbers are 1-based while ListView indexes are 0-based, and Select
 * converts between them. Buttons are pressed through Post, and Until waits both for the expected
 * list and for every dialog to close.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace SetupWizard.Tests
{
    public class EmulatorTests
    {
        /// <summary>
        /// The default emulator, asset and ROM paths all point below this folder, so folders made
        /// by Add can be checked here.
        /// </summary>
        static readonly string Paths = Path.Combine(Wizard.App, "PATHS");

        /// <summary>
        /// Lays the sample with the default paths in PATHS, no download prompts and a fourth
        /// emulator in slot 9, starts the wizard (Advanced when asked), clicks Next up to the page
        /// titled so, runs the steps there and closes the wizard.
        /// </summary>
        static void Run(string title, Action<Wizard> steps, bool advanced = false)
        {
            Wizard.Lay();
            using (IniFile ini = new IniFile(Wizard.Config("RalveRix.ini")))
            {
                // Writes EmuPath1, AssetPath1 and RomPath1 as PATHS/Emu, PATHS/Asset and
                // PATHS/Rom.
                foreach (string key in new[] { "Emu", "Asset", "Rom" })
                    ini.WriteString("SetupWizard", key + "Path1", Path.Combine(Paths, key));
                ini.WriteString("SetupWizard", "DownloadEmulatorPrompt", "False");
                ini.WriteString("SetupWizard", "DownloadDatabasePrompt", "False");
                ini.WriteString("SetupWizard", "WizardMode", advanced ? "1" : "0");
                // Slot 9 gets only a StartPageName and an Emulator, with no System or Category,
                // which the list and sort tests rely on.
                ini.WriteString("Emulator_9", "StartPageName", "Amiga");
                ini.WriteString("Emulator_9", "Emulator", "WinUAE");
            }
            Wizard wizard = Wizard.Start();
            try
            {
                // At most 20 Next clicks; a page that never appears fails the assertion below.
                for (int i = 0; i < 20 && wizard.Title != title; i++)
                    wizard.Click("butNext");
                Assert.Equal(title, wizard.Title);
                steps(wizard);
            }
            finally
            {
                wizard.Close();
            }
        }

        static ListView Emus(Wizard w) => w.Control<ListView>("lvwEmulators");

        static ListViewItem[] Profiles(Wizard w) => w.Control<ListView>("lvwProfileEmulators").Items.Cast<ListViewItem>().ToArray();

        /// <summary>
        /// Column 1 holds the name, and a row with no second subitem reads as "", an empty slot.
        /// </summary>
        static string[] Names(Wizard w, int count) =>
            w.Do(() => Emus(w).Items.Cast<ListViewItem>().Take(count).Select(i => i.SubItems.Count > 1 ? i.SubItems[1].Text : "").ToArray());

        static void Select(Wizard w, params int[] slots) => w.Do(() =>
        {
            foreach (ListViewItem item in Emus(w).Items)
                item.Selected = slots.Contains(item.Index + 1);
        });

        static void Press(Wizard w, string button) => w.Post(() => w.Control<Button>(button).PerformClick());

        /// <summary>
        /// Waits for done and for the dialogs (frmProcessing) to close.
        /// </summary>
        static void Until(Wizard w, Func<bool> done)
        {
            // Counts as idle only when done holds and no visible form other than the main form is
            // open, so a dialog still showing keeps the wait going.
            Func<bool> idle = () => done() && w.Do(() => Application.OpenForms.Cast<Form>().All(f => f == Global.MainForm || !f.Visible));
            for (int i = 0; i < 200 && !idle(); i++)
                Thread.Sleep(50);
            Assert.True(idle());
        }

        static IniFile Ini(string name) => new IniFile(Wizard.Config(name));

        static string Menu()
        {
            using (IniFile menu = Ini("custommenu.ini"))
                return String.Join(" ", menu.EnumerateSections().Select(s => menu.ReadString(s, "EmuNumber")).Where(n => n != null));
        }

        static string EmuNumbers()
        {
            using (SQLiteConnection db = new SQLiteConnection("Data Source=" + Path.Combine(Wizard.App, "DATA", "Data.db3")))
            {
                db.Open();
                // Concatenates the EmuNumber of every DATA row in id order, e.g. "3321" for four
                // rows.
                using (SQLiteDataReader r = new SQLiteCommand("SELECT EmuNumber FROM DATA ORDER BY id", db).ExecuteReader())
                {
                    string s = "";
                    while (r.Read())
                        s += r.GetValue(0);
                    return s;
                }
            }
        }

        [Fact]
        public void ListsTheSlotsAndTheProfiles()
        {
            Run("Emulator Selection", wizard =>
            {
                // 255 slots, with the first three named in the sample and the fourth empty.
                Assert.Equal(255, wizard.Do(() => Emus(wizard).Items.Count));
                Assert.Equal(new[] { "Arcade", "NES", "Mega Drive", "" }, Names(wizard, 4));
                // Amiga has no System or Category; its Emulator stays in its column.
                Assert.Equal("WinUAE", wizard.Do(() => Emus(wizard).Items[8].SubItems[4].Text));
                Assert.Equal(new[] { "Fusion", "Mame", "Nestopia" }, wizard.Do(() => Profiles(wizard).Select(i => i.Text).OrderBy(s => s).ToArray()));
            });
        }

        [Fact]
        public void AddCopiesTheProfileIntoTheSlotWithTheDefaultPaths()
        {
            Run("Emulator Selection", wizard =>
            {
                Select(wizard, 1);
                wizard.Do(() => Profiles(wizard).First(i => i.Text == "Fusion").Selected = true);
                Press(wizard, "butAdd");
                // No leaves slot 1 as Arcade; the second Add, answered Yes and then OK, puts in
                // the Fusion profile, whose name shows as Mega Drive.
                wizard.Answer("No");
                Until(wizard, () => true);
                Assert.Equal("Arcade", Names(wizard, 1)[0]);
                Press(wizard, "butAdd");
                wizard.Answer("Yes");
                wizard.Answer("OK");
                Until(wizard, () => Names(wizard, 1)[0] == "Mega Drive");
            });
            using (IniFile ini = Ini("RalveRix.ini"))
            {
                // The ROM path is the default ROM path plus a backslash and the profile name, and
                // Add also creates that folder.
                Assert.Equal(Path.Combine(Paths, "Rom") + "\\Fusion", ini.ReadString("Emulator_1", "RomPath"));
                Assert.Null(ini.ReadString("Emulator_1", "Database"));
            }
            Assert.True(Directory.Exists(Path.Combine(Paths, "Rom", "Fusion")));
        }

        [Fact]
        public void TickingARowWritesEnabled()
        {
            Run("Emulator Selection", wizard => wizard.Do(() =>
            {
                // Index 1 is slot 2 and index 3 is slot 4.
                Emus(wizard).Items[1].Checked = false;
                Emus(wizard).Items[3].Checked = true;
            }));
            using (IniFile ini = Ini("RalveRix.ini"))
                Assert.Equal("False True", ini.ReadString("Emulator_2", "Enabled") + " " + ini.ReadString("Emulator_4", "Enabled"));
        }

        [Fact]
        public void UpDownAndClearMoveTheSlotsAndRenumberTheirReferences()
        {
            Run("Emulator Selection", wizard =>
            {
                Select(wizard, 1, 2);
                // Moving slots 1 and 2 down swaps them with slot 3: Mega Drive rises to slot 1,
                // Arcade goes to slot 2 and NES to slot 3.
                Press(wizard, "butDown");
                Until(wizard, () => Names(wizard, 3).SequenceEqual(new[] { "Mega Drive", "Arcade", "NES" }));
                Select(wizard, 3);
                Press(wizard, "butUp");
                Until(wizard, () => Names(wizard, 3).SequenceEqual(new[] { "Mega Drive", "NES", "Arcade" }));
                // DATA rows that refer to moved slots are renumbered, read here in id order.
                Assert.Equal("3321", EmuNumbers());
                Select(wizard, 2);
                Press(wizard, "butClear");
                wizard.Answer("Yes");
                Until(wizard, () => Names(wizard, 2)[1] == "");
            });
            using (IniFile ini = Ini("RalveRix.ini"))
            {
                // The group and menu references were renumbered by the moves, and after Clear slot
                // 2 holds no StartPageName.
                Assert.Equal("3;2", ini.ReadString("EmulatorGroup_1", "Emulators"));
                Assert.Null(ini.ReadString("Emulator_2", "StartPageName"));
            }
            Assert.Equal("3 1", Menu());
        }

        [Fact]
        public void SortPacksTheFilledSlotsFromTheFirstAndRenumbers()
        {
            Run("Emulator Selection", wizard =>
            {
                // Opens the sort dialog, picks the radio button with that text and confirms with
                // OK.
                Action<string> sortBy = by =>
                {
                    Press(wizard, "butSort");
                    Form sort = wizard.Dialog();
                    wizard.Do(() => Wizard.Find<RadioButton>(sort, by).Checked = true);
                    wizard.Answer("OK");
                };
                sortBy("Emulator");
                // Sorting packs the filled slots from slot 1 with no gaps, so Amiga moves from
                // slot 9 to slot 4 and slot 9 becomes empty.
                Until(wizard, () => Names(wizard, 5).SequenceEqual(new[] { "Mega Drive", "Arcade", "NES", "Amiga", "" }));
                Assert.Equal("", Names(wizard, 9)[8]);
                Assert.Equal("2231", EmuNumbers());
                using (IniFile ini = Ini("RalveRix.ini"))
                    Assert.Equal("2;3", ini.ReadString("EmulatorGroup_1", "Emulators"));
                Assert.Equal("2 1", Menu());

                // Amiga, first by name, has no Category: it is kept, and sorted first.
                sortBy("Name");
                Until(wizard, () => Names(wizard, 5).SequenceEqual(new[] { "Amiga", "Arcade", "Mega Drive", "NES", "" }));
                sortBy("Category");
                // By Category only the first two places are fixed, so the rest are compared as a
                // sorted set.
                Until(wizard, () => Names(wizard, 2).SequenceEqual(new[] { "Amiga", "Arcade" }));
                Assert.Equal(new[] { "", "Mega Drive", "NES" }, Names(wizard, 5).Skip(2).OrderBy(n => n).ToArray());
            });
        }

        [Fact]
        public void ExportWritesTheSlotToTheChosenFile()
        {
            string file = Path.Combine(Paths, "arcade-export.ini");
            Directory.CreateDirectory(Paths);
            File.Delete(file);
            Run("Emulator Selection", wizard =>
            {
                Select(wizard, 1);
                Press(wizard, "butExport");
                Form save = wizard.Dialog();
                // The save dialog's file name box is found by the text it shows, Arcade.ini, and
                // is set to the full target path.
                wizard.Do(() => Wizard.Find<ComboBox>(save, "Arcade.ini").Text = file);
                wizard.Answer("Save");
                Until(wizard, () => File.Exists(file));
            });
            string[] lines = File.ReadAllLines(file);
            Assert.Equal("[Emulator]", lines[0]);
            Assert.Contains("StartPageName=Arcade", lines);
        }

        [Fact]
        public void IndexedPagesShowAndEditTheChosenSlot()
        {
            // Each row gives the page title, the ComboBox that picks the entry, the TextBox
            // edited, its expected text at index 1, and the ini section and key the edit is saved
            // to.
            string[][] pages =
            {
                new[] { "Emulators", "Emulator", "Start Page Name", "NES", "Emulator_2", "StartPageName" },
                new[] { "Emulator Groups", "Group", "Group Name", "", "EmulatorGroup_2", "StartPageName" },
                new[] { "HTML Applications", "HTML Application", "Application Name", "High Scores", "HTMLApplications", "Name_2" },
                new[] { "Daphne", "Daphne Game", "Game Name", "ace", "Daphne", "GameName_2" },
                new[] { "External Applications", "External Application", "Program Name", "Calculator", "ExternalApplications", "Name_2" },
                new[] { "Radio Stations", "Radio Station", "Station Name", "Retro Radio", "Radio", "Name_2" },
                new[] { "News Feeds", "News Feed", "Feed Url", "", "NewsFeeds", "Url_2" },
            };
            // Run with advanced true (WizardMode 1); the pages must follow one another in this
            // order, each one Next apart.
            Run("Emulators", wizard =>
            {
                foreach (string[] page in pages)
                {
                    Assert.Equal(page[0], wizard.Title);
                    // Index 1 is the second entry, which is why each row's section or key ends in
                    // _2.
                    wizard.Do(() => wizard.Control<ComboBox>(page[1]).SelectedIndex = 1);
                    TextBox text = wizard.Control<TextBox>(page[2]);
                    Assert.Equal(page[3], wizard.Do(() => text.Text));
                    wizard.Do(() => text.Text = "Edited " + page[0]);
                    wizard.Click("butNext");
                }
            }, true);
            using (IniFile ini = Ini("RalveRix.ini"))
                foreach (string[] page in pages)
                    Assert.Equal("Edited " + page[0], ini.ReadString(page[4], page[5]));
        }
    }
}
