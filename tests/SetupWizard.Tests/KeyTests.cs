/*
 * Drives the wizard's Keyboard and Joystick pages and the key-capture dialogs. Each test checks
 * what a capture shows in its text box and what reaches custominput.ini or RalveRix.ini. The
 * joystick tests build a device tree in a temporary folder and point DIRECTINPUT_ROOT at it,
 * clearing the variable in finally so the setting does not carry into other tests. Captures go
 * through Capture, which opens a setting's dialog, acts on it and reads the text box back. The
 * frmGetJoy theory instead shows the dialog on its own STA thread and reads JoyValue, and the last
 * test checks the KeyCodes tables alone.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace SetupWizard.Tests
{
    public class KeyTests
    {
        /// <summary>
        /// Clicks Next from the first page until the title matches. With joystick set, it answers
        /// Yes on the joystick question, because Next skips the Joystick page otherwise.
        /// </summary>
        private static Wizard ToPage(string title, bool joystick = false)
        {
            Wizard wizard = Wizard.Start();
            while (wizard.Title != title)
            {
                if (joystick && wizard.Title == "Use a joystick?")
                    wizard.Do(() => Wizard.Find<RadioButton>(Global.MainPanel, "Yes, I use a joystick or gamepad").Checked = true);
                wizard.Click("butNext");
            }
            return wizard;
        }

        /// <summary>
        /// Clicks the "..." of a setting and does what to its dialog, then waits for it to close.
        /// </summary>
        private static string Capture(Wizard wizard, string setting, Action<Form> what)
        {
            // The click goes through Post, which hands back an IAsyncResult instead of waiting, so
            // the dialog it opens can be found and handled while the click is still in progress.
            IAsyncResult click = wizard.Post(() => wizard.Control<Button>(setting).PerformClick());
            Form dialog = wizard.Dialog();
            wizard.Do(() => what(dialog));
            // Waits up to 10 seconds for the click to end and ignores the outcome, so the text box
            // read afterwards decides the test.
            click.AsyncWaitHandle.WaitOne(10000);
            return wizard.Control<TextBox>(setting).Text;
        }

        /// <summary>
        /// OnKeyDown is protected, so it is invoked by reflection to raise KeyDown on the dialog as
        /// a real key press would.
        /// </summary>
        private static Action<Form> Key(Keys key) => dialog =>
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { new KeyEventArgs(key) });

        private static string Ini(string file, string section, string key)
        {
            using (IniFile ini = new IniFile(Wizard.Config(file)))
                return ini.ReadString(section, key);
        }

        /// <summary>
        /// Lays js devices (name, ABS capability mask, js_event records) under a folder that the
        /// DirectInput stand-in takes for /.
        /// </summary>
        private static void Joysticks(params (string name, string abs, byte[] events)[] devices)
        {
            // The folder is rebuilt on each call so devices from an earlier call do not linger. A
            // call with no devices leaves dev/input empty, which is how the no-controller test
            // gets no joysticks.
            string root = Path.Combine(Path.GetTempPath(), "keytests-js");
            if (Directory.Exists(root))
                Directory.Delete(root, true);
            Directory.CreateDirectory(Path.Combine(root, "dev/input"));
            for (int n = 0; n < devices.Length; n++)
            {
                // Device n gets sys/class/input/jsN/device with a name file and capabilities/abs,
                // and dev/input/jsN holds its event records; each text file ends in a newline.
                string sys = Path.Combine(root, "sys/class/input/js" + n + "/device");
                Directory.CreateDirectory(Path.Combine(sys, "capabilities"));
                File.WriteAllText(Path.Combine(sys, "name"), devices[n].name + "\n");
                File.WriteAllText(Path.Combine(sys, "capabilities/abs"), devices[n].abs + "\n");
                File.WriteAllBytes(Path.Combine(root, "dev/input/js" + n), devices[n].events);
            }
            Environment.SetEnvironmentVariable("DIRECTINPUT_ROOT", root);
        }

        /// <summary>
        /// Builds one 8-byte record: four zero bytes of time, the 16-bit value in BitConverter's
        /// byte order, then type and number. For example, Event(0x01, 4, 1) on a little-endian host
        /// gives 00 00 00 00 01 00 01 04.
        /// </summary>
        private static byte[] Event(byte type, byte number, short value) =>
            new byte[4].Concat(BitConverter.GetBytes(value)).Concat(new[] { type, number }).ToArray();

        [Fact]
        public void DIKeyShowsItsNameStoresItsDIKCodeAndShowsItAgain()
        {
            Wizard.Lay();
            Wizard wizard = ToPage("Keyboard");
            try
            {
                // Before any capture, Select Keys already shows its starting value.
                Assert.Equal("Enter|Space", wizard.Control<TextBox>("Select Keys").Text);
                // The W press shows as "W" but is stored as "17", its DIK code, and the next start
                // turns that code back into "W".
                Assert.Equal("W", Capture(wizard, "Up", Key(Keys.W)));
            }
            finally
            {
                wizard.Close();
            }
            // Ini opens the file after the wizard closes, so this reads what was written to disk.
            Assert.Equal("17", Ini("custominput.ini", "Keyboard", "Up"));

            wizard = ToPage("Keyboard");
            try
            {
                Assert.Equal("W", wizard.Control<TextBox>("Up").Text);
            }
            finally
            {
                wizard.Close();
            }
        }

        [Fact]
        public void VirtualKeysAreStoredMultiKeysAppendClearEmptiesAndClosingKeeps()
        {
            Wizard.Lay();
            Wizard wizard = ToPage("Keyboard");
            try
            {
                // Exit Key and Menu Keys store key values rather than DIK codes: F1 is stored as
                // 112, and Enter, Space and Tab as 13|32|9. A press on a multi-key setting appends
                // to the list.
                Assert.Equal("F1", Capture(wizard, "Exit Key", Key(Keys.F1)));
                Assert.Equal("Enter|Space|Tab", Capture(wizard, "Menu Keys", Key(Keys.Tab)));
                // Clear empties the setting, and closing the dialog without a press keeps "Down",
                // which is stored as its DIK code 208.
                Assert.Equal("", Capture(wizard, "Select Keys", dialog => Wizard.Find<Button>(dialog, "Clear").PerformClick()));
                Assert.Equal("Down", Capture(wizard, "Down", dialog => dialog.Close()));
                wizard.Click("butNext");
            }
            finally
            {
                wizard.Close();
            }
            Assert.Equal("112", Ini("custominput.ini", "Keyboard", "ExitKey"));
            Assert.Equal("13|32|9", Ini("custominput.ini", "Keyboard", "Menu"));
            Assert.Equal("", Ini("custominput.ini", "Keyboard", "Select"));
            Assert.Equal("208", Ini("custominput.ini", "Keyboard", "Down"));
        }

        [Fact]
        public void JoystickButtonDialogOpensWithoutControllersAndClearEmpties()
        {
            Wizard.Lay();
            // With no devices laid, the dialog still opens and says so in lblPress.
            Joysticks();
            Wizard wizard = ToPage("Joystick", true);
            try
            {
                Assert.Equal("", Capture(wizard, "Select Button", dialog =>
                {
                    Assert.Equal("No game controller is attached.", dialog.Controls["lblPress"].Text);
                    Wizard.Find<Button>(dialog, "Clear").PerformClick();
                }));
            }
            finally
            {
                wizard.Close();
                Environment.SetEnvironmentVariable("DIRECTINPUT_ROOT", null);
            }
            Assert.Equal("", Ini("custominput.ini", "Joystick", "Select"));
        }

        [Fact]
        public void JoyPageListsTheAttachedControllersAndStoresTheChoice()
        {
            Wizard.Lay();
            // The first pad has no events; the second holds one button record (number 4, value 1).
            Joysticks(("Fake Pad", "3", new byte[0]), ("Second Pad", "3", Event(0x01, 4, 1)));
            Wizard wizard = ToPage("Joystick", true);
            try
            {
                ComboBox joy = wizard.Control<ComboBox>("Joystick Device");
                // The list starts with the all-devices entry, followed by each device name in js
                // order.
                Assert.Equal(new[] { "-all attached devices-", "Fake Pad", "Second Pad" }, wizard.Do(() => joy.Items.Cast<string>().ToArray()));
                // The dialog action does nothing, so the shown value is the one already held; its
                // numbers are stored as "2|3|5".
                Assert.Equal("Button 2|Button 3|Button 5", Capture(wizard, "Back Buttons", dialog => { }));

                wizard.Do(() => joy.SelectedIndex = 2);
                wizard.Click("butNext");
                // Leaving the page writes the chosen name to JoystickName in
                // Global.RalveRixIniFile, and coming back with Back shows the choice again.
                Assert.Equal("Second Pad", wizard.Do(() => Global.RalveRixIniFile.ReadString("Input", "JoystickName")));
                wizard.Click("butBack");
                joy = wizard.Control<ComboBox>("Joystick Device");
                Assert.Equal("Second Pad", wizard.Do(() => joy.Text));
                // Going back to the all-devices entry stores an empty name, which is checked once
                // the wizard has closed.
                wizard.Do(() => joy.SelectedIndex = 0);
            }
            finally
            {
                wizard.Close();
                Environment.SetEnvironmentVariable("DIRECTINPUT_ROOT", null);
            }
            Assert.Equal("", Ini("RalveRix.ini", "Input", "JoystickName"));
            Assert.Equal("2|3|5", Ini("custominput.ini", "Joystick", "Back"));
        }

        /// <summary>
        /// Axis N is the Nth bit set in the ABS mask: 0x3 is X, Y; 0x30003 adds HAT0X, HAT0Y (the
        /// POV) as axes 2, 3; 0x30000 has the POV alone.
        /// </summary>
        [Theory]
        [InlineData("3", 0x01, 2, 1, 3)]
        [InlineData("3", 0x02, 0, -32767, 200)]
        [InlineData("3", 0x02, 0, 32767, 201)]
        [InlineData("3", 0x02, 1, -32767, 202)]
        [InlineData("3", 0x02, 1, 32767, 203)]
        [InlineData("30003", 0x02, 2, -32767, 300)]
        [InlineData("30003", 0x02, 3, 32767, 303)]
        [InlineData("30000", 0x02, 0, 32767, 301)]
        [InlineData("30000", 0x02, 1, -32767, 302)]
        public void JoyDialogTakesButtonsAxesAndPOVAsGetJoyStringReadsThem(string abs, byte type, byte number, short value, int expected)
        {
            // Each file starts with initial-state records for button 0 and axes 0 and 1 at value 0
            // (the init flag 0x80 added to types 0x01 and 0x02), then the one record under test.
            // Tracing the data: button 2 gives 3; axis a gives 200 + 2a, plus 1 when positive, so
            // axis 1 at 32767 gives 203. The POV axes give 300 to 303, so with mask 30000, HAT0X
            // at 32767 gives 301.
            byte[] events = Event(0x81, 0, 0).Concat(Event(0x82, 0, 0)).Concat(Event(0x82, 1, 0)).Concat(Event(type, number, value)).ToArray();
            Joysticks(("Pad", abs, events));
            frmGetJoy frm = null;
            // The modal dialog runs on its own STA thread, as Windows Forms needs, so the test
            // thread stays free to wait on it.
            Thread thread = new Thread(() =>
            {
                frm = new frmGetJoy("Test");
                frm.ShowDialog();
                frm.Dispose();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // If the dialog has not closed by itself within 5 seconds, it is closed through Invoke
            // on its own thread. The second Join then waits for that thread, and ended records
            // whether the dialog finished on its own.
            bool ended = thread.Join(5000);
            if (!ended)
                frm.Invoke((Action)frm.Close);
            thread.Join();
            // The variable is cleared before the asserts, so a failing assert does not leave it
            // set.
            Environment.SetEnvironmentVariable("DIRECTINPUT_ROOT", null);
            Assert.True(ended, "the dialog took nothing");
            Assert.Equal(expected, frm.JoyValue);
        }

        [Fact]
        public void EveryKeyHasOneNameAndOtherCodesShowTheirNumber()
        {
            // Only virtual keys 0 to 255 that KeyToDIK maps to a nonzero code take part.
            var keys = Enumerable.Range(0, 256).Where(vk => KeyCodes.KeyToDIK(vk) != 0);
            // A key's name is its DIK's name, and a name belongs to one DIK only, though several
            // keys may share a DIK. There are 104 distinct DIKs, and a code with no name, such as
            // 255, shows as its number.
            Assert.All(keys, vk => Assert.Equal(KeyCodes.DIKToString(KeyCodes.KeyToDIK(vk)), KeyCodes.KeyToString(vk)));
            Assert.All(keys.GroupBy(vk => KeyCodes.KeyToString(vk)), g => Assert.Single(g.Select(KeyCodes.KeyToDIK).Distinct()));
            Assert.Equal(104, keys.Select(KeyCodes.KeyToDIK).Distinct().Count());
            Assert.Equal("255", KeyCodes.DIKToString(255));
            Assert.Equal("Numpad Enter", KeyCodes.DIKToString(0x9C));
        }
    }
}
