/*
 * Checks how the mode chosen on the Wizard Mode page, and the command-line switches, decide which
 * pages Next walks through. The choice must be kept in the SetupWizard section of RalveRix.ini for
 * the next start. Pages lists the walk by clicking Home, then Next until Next is disabled. Run
 * starts a wizard with the given arguments and closes it even when an assertion fails, so each
 * test reads the file only after the wizard is gone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SetupWizard.Tests
{
    public class ModeTests
    {
        /// <summary>
        /// Choosing a mode and clicking Next applies it at once, so the page after Next already
        /// follows the new mode.
        /// </summary>
        private static void ChooseMode(Wizard wizard, string mode)
        {
            wizard.GoTo("Wizard Mode");
            wizard.Do(() => wizard.Control<RadioButton>(mode).Checked = true);
            wizard.Click("butNext");
        }

        private static string[] Pages(Wizard wizard)
        {
            // Home comes first so the walk always starts on the first page; the walk leaves the
            // wizard on the last page.
            wizard.Click("butHome");
            List<string> titles = new List<string> { wizard.Title };
            while (wizard.Do(() => wizard.Field<ToolStripButton>("butNext").Enabled))
            {
                wizard.Click("butNext");
                titles.Add(wizard.Title);
            }
            return titles.ToArray();
        }

        private static void Run(Action<Wizard> job, params string[] args)
        {
            Wizard wizard = Wizard.Start(args);
            try
            {
                job(wizard);
            }
            finally
            {
                wizard.Close();
            }
        }

        private static void Click(Wizard wizard, string button) =>
            wizard.Do(() => Wizard.Find<Button>(Global.MainPanel, button).PerformClick());

        [Fact]
        public void TheModeChosenDecidesThePagesFromTheNextNextAndIsKept()
        {
            Wizard.Lay();
            Run(wizard =>
            {
                // The starting mode leaves General out, Advanced adds it, and the mode is stored
                // as "1".
                Assert.DoesNotContain("General", Pages(wizard));
                ChooseMode(wizard, "Advanced");
                Assert.Equal("General", wizard.Title);
                Assert.Contains("General", Pages(wizard));
            });
            Assert.Equal("1", Wizard.Read("CONFIG/RalveRix.ini", "SetupWizard", "WizardMode"));
        }

        [Fact]
        public void CustomModeShowsTheTickedSectionsAndKeepsThem()
        {
            Wizard.Lay();
            Run(wizard =>
            {
                ChooseMode(wizard, "Custom");
                Assert.Equal("Custom Selection", wizard.Title);
                CheckedListBox list = wizard.Control<CheckedListBox>("chkListBoxSection");
                Assert.Equal("General", wizard.Do(() => list.Items[0]));
                // Only one list entry starts with "Paths", though the walk later shows two Paths
                // pages, so one entry stands for both.
                Assert.Equal(1, wizard.Do(() => list.Items.Cast<string>().Count(i => i.StartsWith("Paths"))));

                Click(wizard, "Select All");
                Assert.Contains("News Feeds", Pages(wizard));
                wizard.GoTo("Custom Selection");
                Click(wizard, "Clear All");
                list = wizard.Control<CheckedListBox>("chkListBoxSection");
                // Selected, then ticked with the space key.
                wizard.Do(() => list.SetSelected(1, true));
                wizard.Raise(list, "OnKeyPress", new KeyPressEventArgs(' '));
                // With only Paths ticked, the walk is the fixed pages plus both Paths pages, and
                // CustomArray stores "Paths".
                Assert.Equal(new[] { "Welcome", "Wizard Mode", "Custom Selection", "Paths (Emulators)", "Paths (Media)", "Verify Setup", "Thank You" }, Pages(wizard));
            });
            Assert.Equal("Paths", Wizard.Read("CONFIG/RalveRix.ini", "SetupWizard", "CustomArray"));
        }

        [Fact]
        public void SearchModeFindsSectionsByTextAndKeepsTheSearch()
        {
            Wizard.Lay();
            Run(wizard =>
            {
                ChooseMode(wizard, "Search");
                Assert.Equal("Search Pages", wizard.Title);

                wizard.Do(() => wizard.Control<TextBox>("txtSearch").Text = "nothing like it");
                Click(wizard, "Search");
                // A search that matches nothing leaves the list empty.
                Assert.Equal(0, wizard.Do(() => wizard.Control<CheckedListBox>("chkListBoxSection").Items.Count));

                // The upper-case text still finds Network, whose page has a Proxy User field, and
                // the match comes up ticked.
                wizard.Do(() => wizard.Control<TextBox>("txtSearch").Text = "PROXY");
                Click(wizard, "Search");
                Assert.Equal(new object[] { "Network" }, wizard.Do(() => wizard.Control<CheckedListBox>("chkListBoxSection").CheckedItems.Cast<object>().ToArray()));
                wizard.Click("butNext");
                Assert.Equal("Network", wizard.Title);
            });
            Assert.Equal("PROXY", Wizard.Read("CONFIG/RalveRix.ini", "SetupWizard", "SearchText"));
            Assert.Equal("Network", Wizard.Read("CONFIG/RalveRix.ini", "SetupWizard", "SearchArray"));
            // A new start with no switches still walks through Network, because the saved search
            // is read back.
            Run(wizard => Assert.Contains("Network", Pages(wizard)));
        }

        [Fact]
        public void SectionsSwitchShowsJustThoseWithTheExtrasUnlessHidden()
        {
            Wizard.Lay();
            // The switch is accepted with or without quotes. Without -hideextras, the chosen
            // sections sit between Welcome, Wizard Mode and Custom Selection and the closing
            // Verify Setup and Thank You pages; with it, only the chosen ones are shown.
            Run(wizard => Assert.Equal(new[] { "Welcome", "Wizard Mode", "Custom Selection", "MAME", "Network", "Verify Setup", "Thank You" }, Pages(wizard)),
                "-sections=\"MAME|Network\"");
            Run(wizard => Assert.Equal(new[] { "MAME", "Network" }, Pages(wizard)), "-sections=MAME|Network", "-hideextras");
        }

        [Fact]
        public void SnapshotWritesAPagePerShownSectionAndAnIndex()
        {
            Wizard.Lay();
            // The folder lies under Personal so it can be picked in the folder dialog's tree,
            // where Personal appears under the first node.
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "snapshot-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                Run(wizard =>
                {
                    Assert.True(wizard.Do(() => wizard.Field<ToolStripButton>("butGenerateHTML").Visible));
                    wizard.Post(() => wizard.Field<ToolStripButton>("butGenerateHTML").PerformClick());

                    // The folder dialog: Personal, then the folder made for the test.
                    Form dialog = wizard.Dialog();
                    wizard.Do(() =>
                    {
                        TreeView tree = Wizard.Find<TreeView>(dialog, "");
                        TreeNode personal = tree.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == "Personal");
                        personal.Expand();
                        tree.SelectedNode = personal.Nodes.Cast<TreeNode>().First(n => n.Text == Path.GetFileName(folder));
                    });
                    wizard.Answer("OK");
                    // Polls up to 10 seconds (200 × 50 ms) for index.html; by then the wizard is
                    // back on Welcome.
                    for (int i = 0; i < 200 && !File.Exists(Path.Combine(folder, "index.html")); i++)
                        System.Threading.Thread.Sleep(50);
                    Assert.Equal("Welcome", wizard.Title);
                }, "-html");

                string index = File.ReadAllText(Path.Combine(folder, "index.html"));
                // Keyboard is written as section7.html with its field help as a definition list,
                // and the folder ends up holding 11 PNG files.
                Assert.Contains("<a href=\"section7.html\">Keyboard</a>", index);
                Assert.Contains("<dt>Exit Key</dt><dd>The key that leaves a running game.</dd>", File.ReadAllText(Path.Combine(folder, "section7.html")));
                Assert.Equal(11, Directory.GetFiles(folder, "*.png").Length);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
