/*
 * Checks IniFile against small files written to temporary paths. Reads match section and key names
 * regardless of case, give null for absent entries and give the caller's default for values that
 * fail to parse. Two instances open on one file each write straight to it without undoing the
 * other's changes. Write gives each test its own file, so the tests share no state.
 */
using System.Drawing;
using System.IO;
using Xunit;

namespace SetupWizard.Tests
{
    public class IniFileTests
    {
        private static string Write(params string[] lines)
        {
            // GetTempFileName creates an empty file with a unique name, which WriteAllLines then
            // replaces.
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
                // "x" parses as neither an integer nor a single, so both reads give their
                // defaults. Likewise "1" under Flag is no width,height pair, so the point read
                // gives (3, 4), yet the boolean read takes it as true.
                Assert.Equal(7, ini.ReadIntegerDefault("General", "Count", 7));
                Assert.Equal(1.5f, ini.ReadSingleDefault("General", "Count", 1.5f));
                Assert.Equal(new Size(10, 20), ini.ReadSizeDefault("General", "Size", Size.Empty));
                Assert.Equal(new Point(3, 4), ini.ReadPointDefault("General", "Flag", new Point(3, 4)));
                Assert.True(ini.ReadBooleanDefault("General", "Flag", false));
                Assert.Empty(ini.EnumerateSectionKeys("Missing"));
            }
            // A path with no file behind it still opens, and it lists no sections instead of
            // throwing.
            using (IniFile missing = new IniFile(path + ".none"))
                Assert.Empty(missing.EnumerateSections());
        }

        [Fact]
        public void EachWriteReachesTheFileAtOnceChangingThatKeyOnly()
        {
            string path = Write("; comment", "[B]", "x=1", "w=0", "; note", "[A]", "y=2");
            using (IniFile ini = new IniFile(path))
            using (IniFile other = new IniFile(path))
            {
                ini.WriteString("A", "z", "3");
                // The other instance's copy is older; its write keeps z, and ini's keeps x.
                other.WriteString("b", "X", "5");
                ini.DeleteKey("B", "w");
                Assert.Equal("5", ini.ReadString("B", "x"));
                ini.WriteString("A", "y", "4");
                other.WriteInteger("C", "n", 5);
                // Reload rereads the file, so C, added only through other, appears in ini's list,
                // with sections in file order.
                ini.Reload();
                Assert.Equal(new[] { "B", "A", "C" }, ini.EnumerateSections());
            }
            // New keys go at the end of their section (z after y), and a new section goes at the
            // end after a blank line. Comment lines stay where they were, even when the key above
            // them is deleted.
            Assert.Equal(new[] { "; comment", "[B]", "x=5", "; note", "[A]", "y=4", "z=3", "", "[C]", "n=5" }, File.ReadAllLines(path));
        }
    }
}
