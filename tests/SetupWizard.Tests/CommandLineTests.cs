/*
 * Drives Wizard.Main with command-line switches on a freshly laid sample. -setdefaults rewrites
 * the default settings and clears the emulator slots. -importlanguage turns a language ini into
 * SetupWizard_<code>.xml, and -exportlanguage writes the TEXT defaults out as a language ini. An
 * unknown code ("xx") produces no file.
 */
using System.IO;
using Xunit;

namespace SetupWizard.Tests
{
    public class CommandLineTests
    {
        [Fact]
        public void SetDefaultsWritesEveryDefaultAndClearsTheEmulators()
        {
            Wizard.Lay();
            // The cabinet name is changed first, so the assertion below shows that -setdefaults
            // wrote the default back rather than leaving the file as laid.
            File.WriteAllText(Wizard.Config("RalveRix.ini"), File.ReadAllText(Wizard.Config("RalveRix.ini")).Replace("CabinetName=My Arcade", "CabinetName=Hall"));

            Wizard.Main("-setdefaults");

            string ini = "CONFIG/RalveRix.ini";
            Assert.Equal("My Arcade", Wizard.Read(ini, "General", "CabinetName"));
            Assert.Equal("Normal", Wizard.Read(ini, "Display", "Preset"));
            Assert.Null(Wizard.Read(ini, "Emulator_1", "StartPageName"));
            Assert.Equal("", Wizard.Read(ini, "SetupWizard", "CustomArray"));
            Assert.Equal("200", Wizard.Read("CONFIG/custominput.ini", "Keyboard", "Up"));
        }

        [Fact]
        public void ImportLanguageTakesTheLanguageFileAndKeepsDefaultsForMissingKeys()
        {
            Wizard.Lay();
            // German.ini holds only Welcome, so Exit must come from the built-in default and the
            // CREDITS entry must remain.
            File.WriteAllLines(Wizard.Config("LANGUAGES/German.ini"), new[] { "[TEXT]", "Welcome=Willkommen" });

            Wizard.Main("-importlanguage=de");

            string xml = File.ReadAllText(Wizard.Config("SetupWizard_de.xml"));
            Assert.Contains("Default=\"Willkommen\" IniSection=\"TEXT\" IniName=\"Welcome\"", xml);
            Assert.Contains("Default=\"Exit\" IniSection=\"TEXT\" IniName=\"Exit\"", xml);
            Assert.Contains("Default=\"Credits\" IniSection=\"CREDITS\"", xml);

            Wizard.Main("-importlanguage=xx");
            Assert.False(File.Exists(Wizard.Config("SetupWizard_xx.xml")));
        }

        [Fact]
        public void ExportLanguageWritesTheTextDefaults()
        {
            Wizard.Lay();

            Wizard.Main("-exportlanguage=fr");
            Assert.Equal(new[] { "[TEXT]", "Welcome=Welcome", "Exit=Exit", "Loading=Loading...", "Paused=Paused" },
                File.ReadAllLines(Wizard.Config("LANGUAGES/French.ini")));

            string[] before = Directory.GetFiles(Wizard.Config("LANGUAGES"));
            Wizard.Main("-exportlanguage=xx");
            // The unknown code must leave the LANGUAGES folder's file list unchanged.
            Assert.Equal(before, Directory.GetFiles(Wizard.Config("LANGUAGES")));
        }
    }
}
