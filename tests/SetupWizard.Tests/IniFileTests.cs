using System.Drawing;
using System.IO;
using Xunit;

namespace SetupWizard.Tests
{
    public class IniFileTests
    {
        private static string Write(params string[] lines)
        {
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, lines);
            return path;
        }

        [Fact]
        public void ReadsIgnoringCaseAndGivesNullOrTheDefaultForWhatIsMissingOrUnreadable()
        {
            string path = Write("[General]", "StartPageName=Mame", "Count=x", "Size=10,20", "Flag=1");
            using (IniFile ini = new IniFile(path))
            {
                Assert.Equal("Mame", ini.ReadString("GENERAL", "STARTPAGENAME"));
                Assert.Null(ini.ReadString("General", "Missing"));
                Assert.Null(ini.ReadString("Missing", "StartPageName"));
                Assert.Equal(7, ini.ReadIntegerDefault("General", "Count", 7));
                Assert.Equal(1.5f, ini.ReadSingleDefault("General", "Count", 1.5f));
                Assert.Equal(new Size(10, 20), ini.ReadSizeDefault("General", "Size", Size.Empty));
                Assert.Equal(new Point(3, 4), ini.ReadPointDefault("General", "Flag", new Point(3, 4)));
                Assert.True(ini.ReadBooleanDefault("General", "Flag", false));
                Assert.Empty(ini.EnumerateSectionKeys("Missing"));
            }
            using (IniFile missing = new IniFile(path + ".none"))
                Assert.Empty(missing.EnumerateSections());
        }

        [Fact]
        public void WritesBackOnDisposeOnlyWhenChangedKeepingOrder()
        {
            string path = Write("; comment", "[B]", "x=1", "[A]", "y=2");
            using (IniFile ini = new IniFile(path))
                ini.WriteString("b", "X", "1");
            Assert.StartsWith("; comment", File.ReadAllText(path));

            using (IniFile ini = new IniFile(path))
            {
                ini.WriteString("A", "z", "3");
                ini.DeleteKey("B", "x");
                ini.WriteString("A", "y", "4");
                ini.Reload();
                ini.WriteInteger("C", "n", 5);
                Assert.Equal(new[] { "B", "A", "C" }, ini.EnumerateSections());
                Assert.Equal("1", ini.EnumerateSectionArray("B")[0].Value);
            }
            Assert.Equal(new[] { "[B]", "x=1", "", "[A]", "y=2", "", "[C]", "n=5" }, File.ReadAllLines(path));
        }
    }
}
