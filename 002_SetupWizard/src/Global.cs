/*
 * Holds program-wide state in static members: the version string and fixed counts, a table of
 * interface languages with lookups between display name, ini name and code, accepted logo
 * extensions, and references to the main form, its panel and two ini files. Settings groups the
 * wizard's options, file paths and folder paths as static fields that any code can read and write.
 * Nothing here is set up by a constructor, so the form, panel and ini references stay null until
 * assigned.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using System.Reflection;

namespace SetupWizard
{
    /// <summary>
    /// One language stored as three strings; the lookups in Global match one of them and return
    /// another.
    /// </summary>
    public class LanguageNode
    {
        public string Name = string.Empty;
        public string IniName = string.Empty;
        public string Code = string.Empty;

        public LanguageNode(string name, string iniName, string code)
        {
            Name = name;
            IniName = iniName;
            Code = code;
        }
    }

    public class Global
    {
        public const string Version = "2.5.6";
        
        public const int EMULATOR_COUNT = 255;
        public const int EMULATORGROUP_COUNT = 30;
        public const int DAPHNE_COUNT = 23;
        public const int HTMLAPPS_COUNT = 6;
        public const int EXTERNALAPPS_COUNT = 25;
        public const int RADIOSTATIONS_COUNT = 36;
        public const int NEWSFEEDS_COUNT = 36;

        /// <summary>
        /// A new ResourceManager for SetupWizard.SetupWizard is built on every call from the
        /// assembly defining MainForm's type. MainForm must therefore be assigned first, or the
        /// call throws NullReferenceException. A name not found in the resources yields null.
        /// </summary>
        public static object GetResource(string name)
        {
            ResourceManager rm = new ResourceManager("SetupWizard.SetupWizard", MainForm.GetType().Assembly);

            return rm.GetObject(name);
        }

        /// <summary>
        /// Lookups walk this array in order and return the first match. Custom shares code en with
        /// English, so code en always maps to English. Custom's empty ini name makes
        /// LanguageIniNameToCode("") return en.
        /// </summary>
        public static LanguageNode[] Languages = new LanguageNode[]{ 
            new LanguageNode("Brazilian (Portuguese)","Brazilian-Portuguese","pt"),
            new LanguageNode("Danish","Danish","da"),
            new LanguageNode("Dutch","Dutch","nl"),
            new LanguageNode("English","English","en"),
            new LanguageNode("French","French","fr"),
            new LanguageNode("German","German","de"),
            new LanguageNode("Italian","Italian","it"),
            new LanguageNode("Japanese","Japanese","ja"),
            new LanguageNode("Spanish","Spanish","es"),
            new LanguageNode("Swedish","Swedish","sv"),
            new LanguageNode("Custom","","en"),
        };

        /// <summary>
        /// Each lookup compares with ==, so matching is exact and case-sensitive. It returns null
        /// when nothing matches.
        /// </summary>
        public static string LanguageNameToIniName(string name)
        {
            foreach (LanguageNode node in Languages)
            {
                if (node.Name == name)
                {
                    return node.IniName;
                }
            }

            return null;
        }

        public static string LanguageIniNameToCode(string iniName)
        {
            foreach (LanguageNode node in Languages)
            {
                if (node.IniName == iniName)
                {
                    return node.Code;
                }
            }

            return null;
        }

        public static string LanguageCodeToName(string languageCode)
        {
            foreach (LanguageNode node in Languages)
            {
                if (node.Code == languageCode)
                {
                    return node.Name;
                }
            }

            return null;
        }

        public static LanguageNode GetLanguageNodeFromCode(string languageCode)
        {
            foreach (LanguageNode node in Languages)
            {
                if (node.Code == languageCode)
                {
                    return node;
                }
            }

            return null;
        }

        /// <summary>
        /// Creates one menu item per language, in array order, labelled with Name. No click handler
        /// is attached here.
        /// </summary>
        public static ToolStripMenuItem[] GetLanguageToolStripItems()
        {
            List<ToolStripMenuItem> items = new List<ToolStripMenuItem>();

            foreach (LanguageNode node in Languages)
            {
                items.Add(new ToolStripMenuItem(node.Name));
            }

            return items.ToArray();
        }

        /// <summary>
        /// Extensions are lower case with a leading dot.
        /// </summary>
        public static string[] LogoFormats = new string[]{ ".png",".jpg",".avi",".mpg",".mpeg",".mp4",".flv"};

        /// <summary>
        /// Null until assigned; FileDownloader and GetResource use these without checking.
        /// </summary>
        public static frmMain MainForm = null;
        public static Panel MainPanel = null;
        public static string VerifyText = string.Empty;

        public static IniFile RalveRixIniFile = null;
        public static IniFile KeyboardIniFile = null;
    }

    public class Settings
    {
        public class SetupWizard
        {
            public static string EmuPath1 = null;
            public static string AssetPath1 = null;
            public static string RomPath1 = null;

            public static bool DefaultPathPrompt = true;
            public static bool DownloadDatabasePrompt = true;
            public static bool DownloadEmulatorPrompt = true;
            public static bool ShowPanel = true;

            /// <summary>
            /// Multiplies the 8-point Verdana font of the downloader's controls, so 1.25 gives 10
            /// point.
            /// </summary>
            public static float FontSize = 1.0f;
            public static bool HideExtras = false;
            public static bool ArcadeMode = false;
            public static bool EnableHTML = false;
            public static Color TextColor = Color.Black;
            public static Color LinkColor = Color.Blue;

            public static WizardModes WizardMode = WizardModes.Basic;
            public static string[] CustomArray = null;
            public static string[] SearchArray = null;

            public static bool SavePosition = false;
            public static int SectionIndex = 0;
            public static string SearchText = string.Empty;
            public static int EmulatorIndex = 0;
            public static int EmulatorGroupIndex = 0;
            public static int DaphneIndex = 0;
            public static int HTMLAppsIndex = 0;
            public static int ExternalAppsIndex = 0;
            public static int RadioStationsIndex = 0;
            public static int NewsFeedsIndex = 0;
        }

        /// <summary>
        /// The path strings in Files and Folders start out null.
        /// </summary>
        public class Files
        {
            public static string RalveRixIni;
            public static string DataMdb;
            public static string CustomInputIni;

            public static string AdvancedConfigEditorExe;
            public static string ZipExe;
        }

        public class Folders
        {
            public static string App;
            public static string Config;
            public static string Themes;
            public static string Data;

            public static string AdvancedEmulatorConfig;
            public static string EmulatorConfig;
            public static string EmulatorData;

            public static string Languages;
        }
    }
}
