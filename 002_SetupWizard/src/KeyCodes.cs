using System.Collections.Generic;
using System.Windows.Forms;

namespace SetupWizard
{
    /// <summary>
    /// The keys of a standard keyboard: a virtual key (the Keys value a form sees) gives its
    /// DirectInput scan code (DIK_), and a DIK code gives the key's name. KeyToString goes through
    /// the DIK code, so the two names of one key agree. A code of no such key shows as its number.
    /// </summary>
    public class KeyCodes
    {
        private static Dictionary<int, int> m_dikCodes = new Dictionary<int, int>();
        private static Dictionary<int, string> m_names = new Dictionary<int, string>();

        static KeyCodes()
        {
            // The rows of digits and letters have consecutive DIK codes.
            AddRow("1234567890", 0x02);
            AddRow("QWERTYUIOP", 0x10);
            AddRow("ASDFGHJKL", 0x1E);
            AddRow("ZXCVBNM", 0x2C);
            for (int i = 0; i < 10; i++)
                Add(Keys.F1 + i, 0x3B + i, "F" + (i + 1));
            Add(Keys.F11, 0x57, "F11");
            Add(Keys.F12, 0x58, "F12");

            Add(Keys.Escape, 0x01, "Escape");
            Add(Keys.OemMinus, 0x0C, "Minus");
            Add(Keys.Oemplus, 0x0D, "Equals");
            Add(Keys.Back, 0x0E, "Backspace");
            Add(Keys.Tab, 0x0F, "Tab");
            Add(Keys.OemOpenBrackets, 0x1A, "Left Bracket");
            Add(Keys.OemCloseBrackets, 0x1B, "Right Bracket");
            Add(Keys.Return, 0x1C, "Enter");
            Add(Keys.OemSemicolon, 0x27, "Semicolon");
            Add(Keys.OemQuotes, 0x28, "Apostrophe");
            Add(Keys.Oemtilde, 0x29, "Grave");
            Add(Keys.OemPipe, 0x2B, "Backslash");
            Add(Keys.Oemcomma, 0x33, "Comma");
            Add(Keys.OemPeriod, 0x34, "Period");
            Add(Keys.OemQuestion, 0x35, "Slash");
            Add(Keys.OemBackslash, 0x56, "OEM 102");
            Add(Keys.Space, 0x39, "Space");
            Add(Keys.Capital, 0x3A, "Caps Lock");

            // A form sees Shift, Ctrl and Alt as the plain keys, which stand for the left ones.
            Add(Keys.ShiftKey, 0x2A, "Shift");
            Add(Keys.LShiftKey, 0x2A, "Shift");
            Add(Keys.RShiftKey, 0x36, "Right Shift");
            Add(Keys.ControlKey, 0x1D, "Ctrl");
            Add(Keys.LControlKey, 0x1D, "Ctrl");
            Add(Keys.RControlKey, 0x9D, "Right Ctrl");
            Add(Keys.Menu, 0x38, "Alt");
            Add(Keys.LMenu, 0x38, "Alt");
            Add(Keys.RMenu, 0xB8, "Right Alt");
            Add(Keys.LWin, 0xDB, "Left Windows");
            Add(Keys.RWin, 0xDC, "Right Windows");
            Add(Keys.Apps, 0xDD, "Apps");

            Add(Keys.PrintScreen, 0xB7, "Print Screen");
            Add(Keys.Scroll, 0x46, "Scroll Lock");
            Add(Keys.Pause, 0xC5, "Pause");
            Add(Keys.Insert, 0xD2, "Insert");
            Add(Keys.Delete, 0xD3, "Delete");
            Add(Keys.Home, 0xC7, "Home");
            Add(Keys.End, 0xCF, "End");
            Add(Keys.PageUp, 0xC9, "Page Up");
            Add(Keys.PageDown, 0xD1, "Page Down");
            Add(Keys.Up, 0xC8, "Up");
            Add(Keys.Down, 0xD0, "Down");
            Add(Keys.Left, 0xCB, "Left");
            Add(Keys.Right, 0xCD, "Right");

            // The number pad; its Enter comes to a form as Enter, and its 5 without Num Lock as Clear.
            int[] numPad = { 0x52, 0x4F, 0x50, 0x51, 0x4B, 0x4C, 0x4D, 0x47, 0x48, 0x49 };
            for (int i = 0; i < 10; i++)
                Add(Keys.NumPad0 + i, numPad[i], "Numpad " + i);
            Add(Keys.Clear, 0x4C, "Numpad 5");
            Add(Keys.NumLock, 0x45, "Num Lock");
            Add(Keys.Divide, 0xB5, "Numpad /");
            Add(Keys.Multiply, 0x37, "Numpad *");
            Add(Keys.Subtract, 0x4A, "Numpad -");
            Add(Keys.Add, 0x4E, "Numpad +");
            Add(Keys.Decimal, 0x53, "Numpad .");
            Add(Keys.None, 0x9C, "Numpad Enter");
        }

        /// <summary>
        /// The virtual key of a digit or capital letter is its character code.
        /// </summary>
        private static void AddRow(string row, int dik)
        {
            for (int i = 0; i < row.Length; i++)
                Add((Keys)row[i], dik + i, row[i].ToString());
        }

        private static void Add(Keys virtualKey, int dik, string name)
        {
            if (virtualKey != Keys.None)
                m_dikCodes[(int)virtualKey] = dik;
            m_names[dik] = name;
        }

        /// <summary>
        /// 0 for a key that is not on a standard keyboard.
        /// </summary>
        public static int KeyToDIK(int virtualKey)
        {
            int dik;
            return m_dikCodes.TryGetValue(virtualKey, out dik) ? dik : 0;
        }

        public static string DIKToString(int dik)
        {
            string name;
            return m_names.TryGetValue(dik, out name) ? name : dik.ToString();
        }

        public static string KeyToString(int virtualKey)
        {
            int dik = KeyToDIK(virtualKey);
            return (dik == 0) ? virtualKey.ToString() : DIKToString(dik);
        }
    }
}
