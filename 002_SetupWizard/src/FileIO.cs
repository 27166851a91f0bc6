/*
 * Gathers the wizard's file and settings I/O as static helpers: folder and file pickers, directory
 * listings in several shapes, and reading and writing the SetupWizard section of the ini file
 * named by Settings.Files.RalveRixIni. ReadSettings copies the stored keys into the shared
 * Settings.SetupWizard object, and WriteSettings writes them back. Other code works on those
 * fields in between and must call WriteSettings for its changes to persist. IsDefaultPathMissing
 * and SetDefaultPathVariables depend on the three default paths loaded there. Window size, place
 * and state are kept in the same section by a separate load and save pair.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 
/// Class containing all File IO methods
/// 
/// 
/// 
/// </summary>
/// 
namespace SetupWizard
{
    public class FileIO
    {

        /// <summary>
        /// Kept for the life of the process and offered by SelectFolder when the caller passes no
        /// folder. Only an OK result updates it.
        /// </summary>
        private static string LastSelectedPath = String.Empty;

        #region FileSelection

        /// <summary>
        /// Returns the chosen folder. If the dialog is cancelled it returns the folder argument
        /// unchanged, so callers can assign the result straight back to their field.
        /// </summary>
        public static string SelectFolder(string folder)
        { 
            FolderBrowserDialog FolderDlg1 = new FolderBrowserDialog();
            // A null or empty argument falls back to the last folder picked through this method.
            FolderDlg1.SelectedPath = String.IsNullOrEmpty(folder) ? LastSelectedPath : folder;
            FolderDlg1.ShowNewFolderButton = true;
            DialogResult result = FolderDlg1.ShowDialog();
            if (result == DialogResult.OK)
            {
                LastSelectedPath = FolderDlg1.SelectedPath;
                return FolderDlg1.SelectedPath;
            }
            return folder;
        }

        /// <summary>
        /// Returns the full path of the chosen file, or null on cancel. RestoreDirectory makes the
        /// dialog put the process working directory back when it closes.
        /// </summary>
        public static string SelectFile(string folder, string filter)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.InitialDirectory = folder;
            dlg.Filter = filter;
            dlg.RestoreDirectory = true;
            if (dlg.ShowDialog() == DialogResult.OK)
                if (dlg.CheckFileExists)
                    return dlg.FileName;
            return null;
        }

        /// <summary>
        /// Checks syntax only: the result is false just when Path.GetDirectoryName throws for the
        /// string. The folder need not exist.
        /// </summary>
        public static bool IsValidPath(string folder)
        {
            try
            {
                Path.GetDirectoryName(folder);
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Any exception gives 0, including one from an unreadable subfolder deep in a recursive
        /// walk, because GetFileList itself catches nothing.
        /// </summary>
        public static int GetFileCount(string path, string searchPattern, bool recursive)
        {
            try
            {
                // A missing root is answered without walking, so it gives 0 rather than an
                // exception.
                if (!Directory.Exists(path))
                    return 0;
                List<FileInfo> list = GetFileList(path, searchPattern, recursive);
                return list.Count;            
            }
            catch { }
            return 0;       
        }

        /// <summary>
        /// Depth first: each subfolder's files come before the folder's own files. Subfolders are
        /// listed even when recursive is false, and exceptions reach the caller.
        /// </summary>
        public static List<FileInfo> GetFileList(string path, string searchPattern, bool recursive)
        {
            List<FileInfo> list = new List<FileInfo>();
            DirectoryInfo di = new DirectoryInfo(path);
            // searchPattern filters files inside each folder and never folder names, so every
            // subfolder is visited.
            FileInfo[] fi = di.GetFiles(searchPattern);
            DirectoryInfo[] d = di.GetDirectories();
            if (recursive)
            {
                foreach (DirectoryInfo newdi in d)                 
                    list.AddRange(GetFileList(newdi.FullName, searchPattern, recursive));
            }
            foreach (FileInfo newfi in fi)
                list.Add(newfi);
            return list;
        }

        /// <summary>
        /// Top level only. Returns bare names sorted with the default culture-sensitive string
        /// order, or an empty list when the folder is missing or unreadable.
        /// </summary>
        public static List<string> GetFiles(string folder, string searchPattern)
        {
            List<string> fileArray = new List<string>();
            try
            {
                DirectoryInfo di = new DirectoryInfo(folder);
                FileSystemInfo[] fi = di.GetFiles(searchPattern);
                foreach (FileSystemInfo fs in fi)
                    fileArray.Add(Path.GetFileName(fs.Name));
            }
            catch { }
            fileArray.Sort();
            return fileArray;
        }     

        /// <summary>
        /// Recursive, returns names only. Extensions must match exactly, including the dot and
        /// letter case: ".zip" matches "a.zip" but not "a.ZIP". The result is unsorted, so the same
        /// name in two folders appears twice. A folder that cannot be read adds nothing, and the
        /// rest of the tree is still gathered.
        /// </summary>
        public static List<string> GetFiles(string folder, string[] extArray)
        {
            List<string> fileArray = new List<string>();
            DirectoryInfo di = new DirectoryInfo(folder);           
            try
            {
                FileInfo[] fi = di.GetFiles();
                DirectoryInfo[] d = di.GetDirectories();
                foreach (DirectoryInfo newdi in d)
                    fileArray.AddRange(GetFiles(newdi.FullName, extArray));
                // A file is added once for each entry it matches, so an extension listed twice in
                // extArray adds each matching file twice.
                foreach (FileInfo newfi in fi)
                    for (int i = 0; i < extArray.Length; i++)
                        if (Path.GetExtension(newfi.FullName) == extArray[i])
                            fileArray.Add(Path.GetFileName(newfi.FullName));
            }
            catch { }
            return fileArray;
        }

        /// <summary>
        /// Strips only the last extension, so a.b.txt becomes a.b. The list is sorted, and any
        /// error leaves it empty.
        /// </summary>
        public static List<string> GetFilesWithoutExtension(string folder, string wildcard)
        {
            List<string> fileArray = new List<string>();
            try
            {
                DirectoryInfo di = new DirectoryInfo(folder);
                FileSystemInfo[] fi = di.GetFiles(wildcard);
                foreach (FileSystemInfo fs in fi)
                    fileArray.Add(Path.GetFileNameWithoutExtension(fs.Name));
            }
            catch { }
            fileArray.Sort();
            return fileArray;
        }

        /// <summary>
        /// DateComparer decides the order, and the names keep their extensions. Any error,
        /// including one thrown while sorting, yields an empty list.
        /// </summary>
        public static List<string> GetFilesByDate(string folder, string wildcard)
        {
            List<string> fileArray = new List<string>();
            IComparer myComparer = new DateComparer();
            try
            {
                DirectoryInfo di = new DirectoryInfo(folder);
                FileSystemInfo[] fi = di.GetFiles(wildcard);
                Array.Sort(fi, myComparer);
                foreach (FileSystemInfo fs in fi)
                    fileArray.Add(fs.Name);
            }
            catch { }
            return fileArray;
        }

        #endregion

        /// <summary>
        /// Reloads the ini first, which replaces any unsaved in-memory values in
        /// Settings.SetupWizard. It then returns true as soon as one of the emulator, asset or ROM
        /// folders is absent. Example: with only the ROM folder missing, the first two checks pass
        /// and the third returns true.
        /// </summary>
        public static bool IsDefaultPathMissing()
        {
            ReadSettings();
            if (!Directory.Exists(Settings.SetupWizard.EmuPath1))
                return true;
            if (!Directory.Exists(Settings.SetupWizard.AssetPath1))
                return true;
            if (!Directory.Exists(Settings.SetupWizard.RomPath1))
                return true;
            return false;
        }

        #region Read/Write Settings

        /// <summary>
        /// Each value falls back to a default when its key is absent, so a new or partial ini still
        /// fills Settings.SetupWizard. ArcadeMode must be set before calling, because it decides
        /// whether ShowPanel and FontSize are read or left as they are.
        /// </summary>
        public static void ReadSettings()
        {
            using (IniFile iniFile = new IniFile(Settings.Files.RalveRixIni))
            {
                Settings.SetupWizard.EmuPath1 = iniFile.ReadStringDefault("SetupWizard", "EmuPath1", "C:\\Emulators");
                Settings.SetupWizard.AssetPath1 = iniFile.ReadStringDefault("SetupWizard", "AssetPath1", "C:\\Assets");
                Settings.SetupWizard.RomPath1 = iniFile.ReadStringDefault("SetupWizard", "RomPath1", "C:\\Roms");
                // With no ini present, each of the three prompts defaults to on.
                Settings.SetupWizard.DefaultPathPrompt = iniFile.ReadBooleanDefault("SetupWizard", "DefaultPathPrompt", true);
                Settings.SetupWizard.DownloadDatabasePrompt = iniFile.ReadBooleanDefault("SetupWizard", "DownloadDatabasePrompt", true);
                Settings.SetupWizard.DownloadEmulatorPrompt = iniFile.ReadBooleanDefault("SetupWizard", "DownloadEmulatorPrompt", true);

                // new options
                Settings.SetupWizard.WizardMode = (WizardModes)iniFile.ReadIntegerDefault("SetupWizard", "WizardMode", (int)default(WizardModes));
                // Lists are stored as one string joined with '|', and empty pieces are dropped:
                // "a||b|" reads as two entries, and an empty value as an empty array. An entry
                // that itself contains '|' comes back as two.
                Settings.SetupWizard.CustomArray = iniFile.ReadStringDefault("SetupWizard", "CustomArray", "").Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                Settings.SetupWizard.CustomArray = iniFile.ReadStringDefault("SetupWizard", "CustomArray", "").Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                Settings.SetupWizard.SearchArray = iniFile.ReadStringDefault("SetupWizard", "SearchArray", "").Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                Settings.SetupWizard.SavePosition = iniFile.ReadBooleanDefault("SetupWizard", "SavePosition", false);
                // The saved section index is used only when SavePosition is on. Otherwise the
                // index is 0, whatever the file holds.
                Settings.SetupWizard.SectionIndex = Settings.SetupWizard.SavePosition ? iniFile.ReadIntegerDefault("SetupWizard", "SectionIndex", 0) : 0;
                Settings.SetupWizard.SearchText = iniFile.ReadStringDefault("SetupWizard", "SearchText", "");

                // last emulators that were changed
                Settings.SetupWizard.EmulatorIndex = iniFile.ReadIntegerDefault("SetupWizard", "EmulatorIndex", 0);
                Settings.SetupWizard.EmulatorGroupIndex = iniFile.ReadIntegerDefault("SetupWizard", "EmulatorGroupIndex", 0);
                Settings.SetupWizard.DaphneIndex = iniFile.ReadIntegerDefault("SetupWizard", "DaphneIndex", 0);
                Settings.SetupWizard.HTMLAppsIndex = iniFile.ReadIntegerDefault("SetupWizard", "HTMLAppsIndex", 0);
                Settings.SetupWizard.ExternalAppsIndex = iniFile.ReadIntegerDefault("SetupWizard", "ExternalAppsIndex", 0);
                Settings.SetupWizard.RadioStationsIndex = iniFile.ReadIntegerDefault("SetupWizard", "RadioStationsIndex", 0);
                Settings.SetupWizard.NewsFeedsIndex = iniFile.ReadIntegerDefault("SetupWizard", "NewsFeedsIndex", 0);
                // In arcade mode these two keep the values they already hold. WriteSettings skips
                // them too, so the stored panel and font choices stay unchanged.
                if (!Settings.SetupWizard.ArcadeMode)
                {
                    Settings.SetupWizard.ShowPanel = iniFile.ReadBooleanDefault("SetupWizard", "ShowPanel", true);
                    Settings.SetupWizard.FontSize = iniFile.ReadSingleDefault("SetupWizard", "FontSize", (float)1);
                }
            }
        }

        /// <summary>
        /// Writes defaults straight to the file without touching Settings.SetupWizard, so call
        /// ReadSettings afterwards to pick them up. The values match the fallbacks in ReadSettings.
        /// Language is written here, though neither ReadSettings nor WriteSettings handles it.
        /// Window keys are left as they are.
        /// </summary>
        public static void WriteDefaultSettings()
        {
            using (IniFile iniFile = new IniFile(Settings.Files.RalveRixIni))
            {
                iniFile.WriteString("SetupWizard", "EmuPath1", "C:\\Emulators");
                iniFile.WriteString("SetupWizard", "AssetPath1", "C:\\Assets");
                iniFile.WriteString("SetupWizard", "RomPath1", "C:\\Roms");
                iniFile.WriteString("SetupWizard", "DefaultPathPrompt", "True");
                iniFile.WriteString("SetupWizard", "DownloadDatabasePrompt", "True");
                iniFile.WriteString("SetupWizard", "DownloadEmulatorPrompt", "True");
                iniFile.WriteString("SetupWizard", "ShowPanel", "True");
                iniFile.WriteSingle("SetupWizard", "FontSize", (float)1);
                iniFile.WriteString("SetupWizard", "Language", "en");
                iniFile.WriteInteger("SetupWizard", "WizardMode", (int)default(WizardModes));
                iniFile.WriteString("SetupWizard", "CustomArray", string.Empty);
                iniFile.WriteString("SetupWizard", "SearchArray", string.Empty);
                iniFile.WriteString("SetupWizard", "SavePosition", "False");
                iniFile.WriteInteger("SetupWizard", "SectionIndex", 0);
                iniFile.WriteString("SetupWizard", "SearchText", string.Empty);

                iniFile.WriteInteger("SetupWizard", "EmulatorIndex", 0);
                iniFile.WriteInteger("SetupWizard", "EmulatorGroupIndex", 0);
                iniFile.WriteInteger("SetupWizard", "DaphneIndex", 0);
                iniFile.WriteInteger("SetupWizard", "HTMLAppsIndex", 0);
                iniFile.WriteInteger("SetupWizard", "ExternalAppsIndex", 0);
                iniFile.WriteInteger("SetupWizard", "RadioStationsIndex", 0);
                iniFile.WriteInteger("SetupWizard", "NewsFeedsIndex", 0);
            }
        }

        /// <summary>
        /// Writes back the keys ReadSettings reads. Language and the window keys stay as they are
        /// in the file.
        /// </summary>
        public static void WriteSettings()
        {
            using (IniFile iniFile = new IniFile(Settings.Files.RalveRixIni))
            {
                iniFile.WriteString("SetupWizard", "EmuPath1", Settings.SetupWizard.EmuPath1);
                iniFile.WriteString("SetupWizard", "AssetPath1", Settings.SetupWizard.AssetPath1);
                iniFile.WriteString("SetupWizard", "RomPath1", Settings.SetupWizard.RomPath1);
                iniFile.WriteBoolean("SetupWizard", "DefaultPathPrompt", Settings.SetupWizard.DefaultPathPrompt);
                iniFile.WriteBoolean("SetupWizard", "DownloadDatabasePrompt", Settings.SetupWizard.DownloadDatabasePrompt);
                iniFile.WriteBoolean("SetupWizard", "DownloadEmulatorPrompt", Settings.SetupWizard.DownloadEmulatorPrompt);
                iniFile.WriteInteger("SetupWizard", "WizardMode", (int)Settings.SetupWizard.WizardMode);
                // string.Join with '|' is the form ReadSettings splits on; an empty array writes
                // an empty string.
                iniFile.WriteString("SetupWizard", "CustomArray", string.Join("|", Settings.SetupWizard.CustomArray));
                iniFile.WriteString("SetupWizard", "SearchArray", string.Join("|", Settings.SetupWizard.SearchArray));
                
                iniFile.WriteBoolean("SetupWizard", "SavePosition", Settings.SetupWizard.SavePosition);
                iniFile.WriteInteger("SetupWizard", "SectionIndex", Settings.SetupWizard.SectionIndex);
                iniFile.WriteString("SetupWizard", "SearchText", Settings.SetupWizard.SearchText);

                iniFile.WriteInteger("SetupWizard", "EmulatorIndex", Settings.SetupWizard.EmulatorIndex);
                iniFile.WriteInteger("SetupWizard", "EmulatorGroupIndex", Settings.SetupWizard.EmulatorGroupIndex);
                iniFile.WriteInteger("SetupWizard", "DaphneIndex", Settings.SetupWizard.DaphneIndex);
                iniFile.WriteInteger("SetupWizard", "HTMLAppsIndex", Settings.SetupWizard.HTMLAppsIndex);
                iniFile.WriteInteger("SetupWizard", "ExternalAppsIndex", Settings.SetupWizard.ExternalAppsIndex);
                iniFile.WriteInteger("SetupWizard", "RadioStationsIndex", Settings.SetupWizard.RadioStationsIndex);
                iniFile.WriteInteger("SetupWizard", "NewsFeedsIndex", Settings.SetupWizard.NewsFeedsIndex);
                if (!Settings.SetupWizard.ArcadeMode)
                {
                    iniFile.WriteBoolean("SetupWizard", "ShowPanel", Settings.SetupWizard.ShowPanel);
                    iniFile.WriteSingle("SetupWizard", "FontSize", Settings.SetupWizard.FontSize);
                }                
            }
        }       

        #endregion                   

        /// <summary>
        /// Each token is matched regardless of case through Convert.Replace and swapped for the
        /// matching default path. The steps run in the order ROM, asset, emulator, so a ROM path
        /// that itself contained [DEFAULTASSETPATH] would be expanded by the next step.
        /// </summary>
        public static string SetDefaultPathVariables(string str)
        {
            str = Convert.Replace(str, "[DEFAULTROMPATH]", Settings.SetupWizard.RomPath1, StringComparison.CurrentCultureIgnoreCase);
            str = Convert.Replace(str, "[DEFAULTASSETPATH]", Settings.SetupWizard.AssetPath1, StringComparison.CurrentCultureIgnoreCase);
            str = Convert.Replace(str, "[DEFAULTEMUPATH]", Settings.SetupWizard.EmuPath1, StringComparison.CurrentCultureIgnoreCase);
            return str;          
        }      

        /// <summary>
        /// Each read falls back to the form's current value, so a missing key leaves that property
        /// unchanged. WindowState is applied last, after the normal size and location are in place.
        /// </summary>
        public static void LoadWindowPosition()
        {
            using (IniFile iniFile = new IniFile(Settings.Files.RalveRixIni))
            {
                // The saved place replaces the centred start, which Mono would apply after Load.
                if (iniFile.ReadString("SetupWizard", "WindowLocation") != null)
                    Global.MainForm.StartPosition = FormStartPosition.Manual;
                Global.MainForm.Size = iniFile.ReadSizeDefault("SetupWizard", "WindowSize", Global.MainForm.Size);      
                Global.MainForm.Location = iniFile.ReadPointDefault("SetupWizard", "WindowLocation", Global.MainForm.Location);
                // Cast straight from the stored integer, which SaveWindowPosition wrote from the
                // same enum.
                Global.MainForm.WindowState = (FormWindowState)iniFile.ReadIntegerDefault("SetupWizard", "WindowState", (int)Global.MainForm.WindowState);
            }
        }

        /// <summary>
        /// Saves the live bounds only in Normal state. Otherwise it saves RestoreBounds, so a
        /// maximised or minimised window stores the size and place it returns to, not its current
        /// bounds.
        /// </summary>
        public static void SaveWindowPosition()
        {
            using (IniFile iniFile = new IniFile(Settings.Files.RalveRixIni))
            {
                iniFile.WriteInteger("SetupWizard", "WindowState", (int)Global.MainForm.WindowState);
                if ((int)Global.MainForm.WindowState == (int)FormWindowState.Normal)
                {
                    iniFile.WriteSize("SetupWizard", "WindowSize", Global.MainForm.Size);
                    iniFile.WritePoint("SetupWizard", "WindowLocation", Global.MainForm.Location);
                }
                else
                {
                    // Example: an 800x600 window maximised on a 1920x1080 screen saves Maximized
                    // as its state and 800x600 as its size.
                    iniFile.WriteSize("SetupWizard", "WindowSize", Global.MainForm.RestoreBounds.Size);
                    iniFile.WritePoint("SetupWizard", "WindowLocation", Global.MainForm.RestoreBounds.Location);
                }               
            }
        }

    }
}
