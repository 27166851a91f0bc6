using System;
using System.IO;

namespace SetupWizard
{
    /// <summary>
    /// The host's custom menu, CONFIG\custommenu.ini: a section per menu item. An item that starts
    /// an emulator names it by its 1-based number under the key EmuNumber. Dispose writes the file
    /// back.
    /// </summary>
    public class CustomMenu : IDisposable
    {
        private IniFile m_iniFile;

        public CustomMenu()
        {
            m_iniFile = new IniFile(Path.Combine(Settings.Folders.Config, "custommenu.ini"));
        }

        /// <summary>
        /// Renumbers every item whose EmuNumber is srcArray[i] to destArray[i], in two passes
        /// through destArray[i] + 10000 as Database.ReplaceEmulator does, so a swap cannot merge
        /// items.
        /// </summary>
        public void ReplaceEmulator(int[] srcArray, int[] destArray)
        {
            for (int i = 0; i < srcArray.Length; i++)
                ReplaceEmulator(srcArray[i], destArray[i] + 10000);

            for (int i = 0; i < srcArray.Length; i++)
                ReplaceEmulator(destArray[i] + 10000, destArray[i]);
        }

        /// <summary>
        /// Items without a numeric EmuNumber are left as they are.
        /// </summary>
        private void ReplaceEmulator(int srcNumber, int destNumber)
        {
            foreach (string section in m_iniFile.EnumerateSections())
            {
                int emuNumber;
                if (int.TryParse(m_iniFile.ReadString(section, "EmuNumber"), out emuNumber) && emuNumber == srcNumber)
                    m_iniFile.WriteString(section, "EmuNumber", destNumber.ToString());
            }
        }

        public void Dispose()
        {
            m_iniFile.Dispose();
        }
    }
}
