/*
 * Builds the value lists that the setup wizard offers for its settings, and turns stored values
 * into display text. Most methods read Global.RalveRixIniFile. They walk a fixed number of
 * numbered sections or keys and prefix each result with its 1-based slot number. Others list files
 * under the application, theme and emulator folders, or list installed fonts, attached game
 * controllers, host addresses or DVD decoders. Many lists start with an empty entry so that
 * "nothing chosen" can be selected. All members are static and share only the INI file and the
 * Settings folders.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Data.SQLite;

namespace SetupWizard
{
    /// <summary>
    /// Static helpers that build option lists, mostly from Global.RalveRixIniFile.
    /// </summary>
    internal class RalveRix
    {
        /// <summary>
        /// Counts INI sections whose name contains "emulator_" in any letter case. It counts
        /// sections that exist, not slots in use, so the total can differ from the fixed 255 slots
        /// that GetEmulators lists.
        /// </summary>
        public static int GetEmulatorTotal()
        {
            int count = 0;
            List<string> iniList = Global.RalveRixIniFile.EnumerateSections();
            foreach (string s in iniList)
            {
                if (s.ToLower().IndexOf("emulator_") != -1)
                {
                    count++;
                }
            }
            return count;
        }

        public static string[] GetEmulators()
        {
            List<string> emulatorList = new List<string>();

            // Always returns 255 entries, Emulator_1 to Emulator_255, each shown as "N: " plus its
            // StartPageName. An unused slot still appears, with nothing after the colon, and the
            // array index is the slot number minus one.
            for (int i=0; i<255; i++)
            {
                emulatorList.Add((i + 1).ToString() + ": " + Global.RalveRixIniFile.ReadString("Emulator_" + (i + 1).ToString(), "StartPageName"));
            }
            return emulatorList.ToArray();
        }

        public static void ClearEmulators()
        {
            // Deletes, one by one, every key that EnumerateSectionKeys reports in each of the 255
            // Emulator_N sections.
            for (int i=0; i<255; i++)
            {
                string section = string.Format("Emulator_{0}", i + 1);
                List<string> nameList = Global.RalveRixIniFile.EnumerateSectionKeys(section);
                for (int j=0; j<nameList.Count; j++)
                {
                    Global.RalveRixIniFile.DeleteKey(section, nameList[j]);
                }
            }
        }

        public static string[] GetEmulatorGroups()
        {
            List<string> emulatorList = new List<string>();

            // Same numbering as GetEmulators, but over 30 EmulatorGroup_N sections.
            for (int i = 0; i < 30; i++)
            {
                emulatorList.Add((i + 1).ToString() + ": " + Global.RalveRixIniFile.ReadString("EmulatorGroup_" + (i + 1).ToString(), "StartPageName"));
            }
            return emulatorList.ToArray();
        }

        public static string[] GetDaphneGames()
        {
            List<string> daphneGameList = new List<string>();

            // 23 GameName_N keys, all inside the single Daphne section rather than one section per
            // entry.
            for (int i = 0; i < 23; i++)
            {
                daphneGameList.Add((i + 1).ToString() + ": " + Global.RalveRixIniFile.ReadString("Daphne", "GameName_" + (i + 1).ToString()));
            }
            return daphneGameList.ToArray();
        }

        public static string[] GetHTMLApps()
        {
            List<string> emulatorList = new List<string>();

            // Six Name_N keys in the HTMLApplications section.
            for (int i = 0; i < 6; i++)
            {
                emulatorList.Add((i + 1).ToString() + ": " + Global.RalveRixIniFile.ReadString("HTMLApplications", "Name_" + (i + 1).ToString()));
            }
            return emulatorList.ToArray();
        }

        public static string[] GetExternalApps()
        {
            List<string> externalAppsList = new List<string>();

            // 25 Name_N keys in the ExternalApplications section.
            for (int i = 0; i < 25; i++)
            {
                externalAppsList.Add((i + 1).ToString() + ": " + Global.RalveRixIniFile.ReadString("ExternalApplications", "Name_" + (i + 1).ToString()));
            }
            return externalAppsList.ToArray();
        }

        public static string[] GetRadioStations()
        {
            List<string> radioStationList = new List<string>();

            // 36 Name_N keys in the Radio section.
            for (int i = 0; i < 36; i++)
            {
                radioStationList.Add((i + 1).ToString() + ": " + Global.RalveRixIniFile.ReadString("Radio", "Name_" + (i + 1).ToString()));
            }
            return radioStationList.ToArray();
        }

        public static string[] GetNewsFeeds()
        {
            List<string> radioStationList = new List<string>();

            // Labels only, "News Feed 1" to "News Feed 36"; no INI value is read.
            for (int i = 0; i < 36; i++)
            {
                radioStationList.Add("News Feed " + (i + 1).ToString());
            }
            return radioStationList.ToArray();
        }

        /// <summary>
        /// An empty value and text that System.Convert.ToInt32 rejects both give -1. For example,
        /// "3" gives 3, while "" or "abc" gives -1. A stored negative number passes through
        /// unchanged.
        /// </summary>
        public static int GetComboBoxIndex(string section, string name)
        {
            int index = -1;

            string indexString = Global.RalveRixIniFile.ReadString(section, name);
            if (indexString == "") return -1;
            try
            {
                index = System.Convert.ToInt32(indexString);
            }
            catch
            {
                return -1;
            }

            return index;
        }

        /// <summary>
        /// Turns an empty stored value into null; any other text is returned as is.
        /// </summary>
        public static string GetComboBoxValue(string section, string name)
        {
            string value = Global.RalveRixIniFile.ReadString(section, name);
            if (value == "") return null;
            return value;
        }

        public static string[] GetDVDCodecs()
        {
            List<string> codecList = new List<string>();

            // If creating the DVD engine or querying it fails, the exception is caught and a
            // one-element array holding an empty string is returned, and decoders read before the
            // failure are dropped. With no failure and no decoders, the result is an empty array.
            try
            {
                DvdCore.DvdEngine dvdEngine = new DvdCore.DvdEngineClass();

                for (int i = 0; i < dvdEngine.GetVideoSPDecoderCount(); i++)
                {
                    codecList.Add(dvdEngine.GetVideoSPDecoderName(i));
                }
            }
            catch 
            {
                return new string[] { "" };
            }
            return codecList.ToArray();
        }

        /// <summary>
        /// Input is integer codes joined by '|'; each code is named with KeyCodes.DIKToString and
        /// the names are rejoined with '|'. A part that is not an integer makes
        /// System.Convert.ToInt32 throw, and that is not caught here. This includes the empty part
        /// in "1||2".
        /// </summary>
        public static string GetDIKString(string keyString)
        {
            if (string.IsNullOrEmpty(keyString)) return string.Empty;

            List<string> keys = new List<string>();
            foreach (string s in keyString.Split('|'))
            {
                int key = System.Convert.ToInt32(s);
                keys.Add(KeyCodes.DIKToString(key));
            }
            return string.Join("|", keys.ToArray());
        }

        /// <summary>
        /// Works like GetDIKString, but names each code with KeyCodes.KeyToString.
        /// </summary>
        public static string GetKeyString(string keyString)
        {
            if (string.IsNullOrEmpty(keyString)) return string.Empty;

            List<string> keys = new List<string>();
            foreach (string s in keyString.Split('|'))
            {
                int key = System.Convert.ToInt32(s);
                keys.Add(KeyCodes.KeyToString(key));
            }
            return string.Join("|", keys.ToArray());
        }

        /// <summary>
        /// Codes 200-203 are stick directions and 300-303 are POV directions; every other number is
        /// shown as "Button N". For example, "200|5|302" becomes "Left|Button 5|POV Up".
        /// </summary>
        public static string GetJoyString(string joyString)
        {
            if (string.IsNullOrEmpty(joyString)) return string.Empty;

            List<string> buttons = new List<string>();
            foreach (string s in joyString.Split('|'))
            {
                int button = System.Convert.ToInt32(s);
                switch (button)
                {
                    case 200://left
                        buttons.Add("Left");
                        break;
                    case 201://right
                        buttons.Add("Right");
                        break;
                    case 202://up
                        buttons.Add("Up");
                        break;
                    case 203://down
                        buttons.Add("Down");
                        break;

                    case 300://pov left
                        buttons.Add("POV Left");
                        break;
                    case 301://pov right
                        buttons.Add("POV Right");
                        break;
                    case 302://pov up
                        buttons.Add("POV Up");
                        break;
                    case 303://pov down
                        buttons.Add("POV Down");
                        break;

                    default://use button-string
                        buttons.Add(string.Format("Button {0}", button));
                        break;
                }
            }
            return string.Join("|", buttons.ToArray());
        }

        public static string[] GetJoysticks()
        {
            List<string> joystickList = new List<string>();

            // This first entry stands for every device, so real device names start at index 1.
            joystickList.Add("-all attached devices-");

            // Only game controllers currently attached are enumerated, through DirectInput.
            foreach (Microsoft.DirectX.DirectInput.DeviceInstance device in Microsoft.DirectX.DirectInput.Manager.GetDevices(Microsoft.DirectX.DirectInput.DeviceClass.GameControl, Microsoft.DirectX.DirectInput.EnumDevicesFlags.AttachedOnly))
            {
                joystickList.Add(device.InstanceName);
            }
            return joystickList.ToArray();
        }

        public static string[] GetDatabases()
        {
            List<string> databaseList = new List<string>();

            string folder = Settings.Folders.EmulatorData;
            List<string> databasedb = FileIO.GetFilesWithoutExtension(folder, "*.mdb");
            List<string> databasedb3 = FileIO.GetFilesWithoutExtension(folder, "*.db3");

            // The list holds a blank entry, then .mdb names, then .db3 names, each without
            // extension. It is not sorted, and a name present with both extensions appears twice.
            databaseList.Add("");

            foreach (string s in databasedb)
            {
                databaseList.Add(s);
            }
            foreach (string s in databasedb3)
            {
                databaseList.Add(s);
            }

            return databaseList.ToArray();
        }

        /// <summary>
        /// Builds one row per option: an empty first cell, the option name and its description.
        /// urlArray is filled in parallel, so urlArray[i] is the Url of row i. An option list with
        /// no entries gives two empty arrays.
        /// </summary>
        public static string[][] GetOptionDownloadArray(XmlSetting setting, out string[] urlArray)
        {
            string[][] array = new string[setting.OptionArray.Count][];
            urlArray = new string[setting.OptionArray.Count];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = new string[] { "", setting.OptionArray[i].Name, setting.OptionArray[i].Description };
                urlArray[i] = setting.OptionArray[i].Url;
            }
            return array;
        }

        public static string[] GetCustomBack()
        {
            List<string> customBackList = new List<string>();

            string theme = Global.RalveRixIniFile.ReadString("General", "Theme");
            string themeFolder = GetThemeMediaFolder();

            // Lists .png files from the resolved theme media folder, after the leading empty
            // entry, in the form FileIO.GetFiles returns them.
            List<string> imagePaths = FileIO.GetFiles(themeFolder, "*.png");

            customBackList.Add("");

            foreach (string imagePath in imagePaths)
            {
                customBackList.Add(imagePath);
            }

            return customBackList.ToArray();
        }

        /// <summary>
        /// Takes logo names first from the current theme's LOGOS folder, then from the Default
        /// theme's LOGOS folder. Names are compared without extension, so a logo found in both
        /// folders, or in two formats, is listed once. Either folder may be missing.
        /// </summary>
        public static string[] GetLogos()
        {
            List<string> logoList = new List<string>();

            string theme = Global.RalveRixIniFile.ReadString("General", "Theme");
            string themeFolder = GetThemeMediaFolder();
            string folder = System.IO.Path.Combine(themeFolder, "LOGOS");

            logoList.Add("");

            if (System.IO.Directory.Exists(folder))
            {
                List<string> imagePaths = FileIO.GetFiles(folder, Global.LogoFormats);
                foreach (string imagePath in imagePaths)
                {
                    string logoName = System.IO.Path.GetFileNameWithoutExtension(imagePath);
                    if (!logoList.Contains(logoName)) logoList.Add(logoName);
                }
            }

            folder = System.IO.Path.Combine(Settings.Folders.App, "THEMES\\Default - Default\\MEDIA\\LOGOS");
            if (System.IO.Directory.Exists(folder))
            {
                List<string> imagePaths = FileIO.GetFiles(folder, Global.LogoFormats);
                foreach (string imagePath in imagePaths)
                {
                    string logoName = System.IO.Path.GetFileNameWithoutExtension(imagePath);
                    if (!logoList.Contains(logoName)) logoList.Add(logoName);
                }
            }
            // Sorting keeps the empty entry first, because the empty string orders before any
            // non-empty name.
            logoList.Sort();
            return logoList.ToArray();
        }

        /// <summary>
        /// Reads Theme.ini of the theme named in General/Theme. If its ThemeImages key names
        /// another theme and that theme's MEDIA folder exists, that folder is returned. Otherwise,
        /// including when the key is empty, the current theme's own MEDIA folder is returned
        /// without checking that it exists. For example, Theme=A with ThemeImages=B gives
        /// THEMES\B\MEDIA when it exists, else THEMES\A\MEDIA.
        /// </summary>
        public static string GetThemeMediaFolder()
        {
            string theme = Global.RalveRixIniFile.ReadString("General", "Theme");
            string themeFile = System.IO.Path.Combine(Settings.Folders.App, System.IO.Path.Combine("THEMES", theme) + @"\Theme.ini");

            // The using block disposes the IniFile even on the early return.
            using (IniFile iniFile = new IniFile(themeFile))
            {
                string themeImageFolder = iniFile.ReadString("General", "ThemeImages");

                if (!string.IsNullOrEmpty(themeImageFolder))
                {
                    string themeImageFolderPath = System.IO.Path.Combine(Settings.Folders.App, System.IO.Path.Combine("THEMES", themeImageFolder) + @"\MEDIA");
                    if (System.IO.Directory.Exists(themeImageFolderPath))
                    {
                        return themeImageFolderPath;
                    }
                }
            }
            return System.IO.Path.Combine(Settings.Folders.App, System.IO.Path.Combine("THEMES", theme) + @"\MEDIA");
        }

        public static string[] GetEmuConfig()
        {
            List<string> emuConfigList = new List<string>();

            List<string> advEmuConfigFiles = FileIO.GetFilesWithoutExtension(Settings.Folders.AdvancedEmulatorConfig, "*.ini");

            // A blank entry comes first, followed by the names, without extension, of the .ini
            // files in the advanced emulator config folder.
            emuConfigList.Add(string.Empty);

            foreach (string s in advEmuConfigFiles)
            {
                emuConfigList.Add(s);
            }

            return emuConfigList.ToArray();
        }

        public static string[] GetIPAddress()
        {
            List<string> ipaddressList = new List<string>();

            // The loopback entry is always first, followed by every address DNS reports for this
            // host name. Both IPv4 and IPv6 addresses are included, so the loopback can appear
            // again.
            ipaddressList.Add("127.0.0.1");

            System.Net.IPHostEntry ipHostInfo = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());

            for (int i = 0; i < ipHostInfo.AddressList.Length; i++)
            {
                ipaddressList.Add(ipHostInfo.AddressList[i].ToString());
            }

            return ipaddressList.ToArray();
        }

        /// <summary>
        /// Returns a blank entry, then every installed font family name; the collection is disposed
        /// once the names are copied.
        /// </summary>
        public static string[] GetFonts()
        {
            List<string> fonts = new List<string>();
            InstalledFontCollection installedFonts = new InstalledFontCollection();
            FontFamily[] fontFamilies;
            fonts.Add("");
            fontFamilies = installedFonts.Families;
            for (int i = 0; i < fontFamilies.Length; i++)
            {
                fonts.Add(fontFamilies[i].Name);
            }
            installedFonts.Dispose();
            return fonts.ToArray();
        }

        /// <summary>
        /// Returns 257 entries: a blank one at index 0, then "0" to "255" at indexes 1 to 256. A
        /// value's list index is therefore the value plus one.
        /// </summary>
        public static string[] Get255()
        {
            List<string> list = new List<string>();
            list.Add("");
            for (int i = 0; i < 256; i++)
            {
                list.Add(i.ToString());
            }
            return list.ToArray();
        }

        /// <summary>
        /// Maps a section type to the slot the wizard has currently selected for it in
        /// Settings.SetupWizard. Any other type, including a known type in different letter case,
        /// gives 0.
        /// </summary>
        public static int GetSectionIndex(XmlSection section)
        {
            switch (section.Type)
            {
                case "emusetup":
                    return Settings.SetupWizard.EmulatorIndex;

                case "emugroups":
                    return Settings.SetupWizard.EmulatorGroupIndex;

                case "htmlapps":
                    return Settings.SetupWizard.HTMLAppsIndex;

                case "daphne":
                    return Settings.SetupWizard.DaphneIndex;

                case "extapps":
                    return Settings.SetupWizard.ExternalAppsIndex;

                case "radiostations":
                    return Settings.SetupWizard.RadioStationsIndex;

                case "newsfeeds":
                    return Settings.SetupWizard.NewsFeedsIndex;

                default:
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Renumbers a setting to slot index+1 by replacing the text after the last underscore in
        /// IniSection and in IniName. This happens only when that tail is empty or
        /// Convert.IsInteger accepts it; other tails are kept. For example, index 4 turns
        /// "Emulator_1" into "Emulator_5" and "Name_" into "Name_5". If either name is empty
        /// nothing changes, and a null setting is ignored.
        /// </summary>
        public static void FixSectionNames(XmlSetting setting, int index)
        {
            if (setting == null) return;

            if (!string.IsNullOrEmpty(setting.IniSection) && !string.IsNullOrEmpty(setting.IniName))
            {
                string iniSection = setting.IniSection;
                string iniName = setting.IniName;

                int lastPos;
                int length;
                string first;
                string last;

                if (iniSection.LastIndexOf("_") != -1)
                {
                    lastPos = iniSection.LastIndexOf("_");
                    length = iniSection.Length;
                    // first keeps the underscore; last is the text after it, and is empty when the
                    // underscore ends the name.
                    first = iniSection.Substring(0, lastPos + 1);
                    last = iniSection.Substring(lastPos + 1, length - lastPos - 1);
                    if (last == string.Empty || Convert.IsInteger(last))
                    {
                        setting.IniSection = first + (index + 1).ToString();
                    }
                }

                if (iniName.LastIndexOf("_") != -1)
                {
                    lastPos = iniName.LastIndexOf("_");
                    length = iniName.Length;
                    first = iniName.Substring(0, lastPos + 1);
                    last = iniName.Substring(lastPos + 1, length - lastPos - 1);
                    if (last == string.Empty || Convert.IsInteger(last))
                    {
                        setting.IniName = first + (index + 1).ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the [APP], [myvideos] and [mypictures] placeholders, ignoring case. They become
        /// the application folder, the folder from Convert.GetMyVideoFolder, and the user's
        /// Pictures folder. Null or empty input is returned unchanged.
        /// </summary>
        public static string FixFileName(string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) return fileName;

            fileName = Convert.Replace(fileName, "[APP]", Settings.Folders.App, StringComparison.CurrentCultureIgnoreCase);
            fileName = Convert.Replace(fileName, "[myvideos]", Convert.GetMyVideoFolder(), StringComparison.CurrentCultureIgnoreCase);
            fileName = Convert.Replace(fileName, "[mypictures]", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), StringComparison.CurrentCultureIgnoreCase);
            return fileName;
        }
    }

}
