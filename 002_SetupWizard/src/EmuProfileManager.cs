/*
 * Copies emulator profiles, one INI file each in Settings.Folders.EmulatorConfig, into numbered
 * Emulator_N sections of Global.RalveRixIniFile, where slot index i maps to section Emulator_{i+1}
 * and 255 slots are scanned. GetEmulatorProfiles reads the first section of each profile into
 * EmuProfile objects; EmulatorExists and GetEmptyEmuSlot locate a slot; AddEmulator asks before
 * replacing a named slot, clears it, optionally shows the default-path and download dialogs, then
 * writes every profile key into the slot. The download dialogs depend on prompt flags in
 * Settings.SetupWizard, which are reloaded with FileIO.ReadSettings before use and saved again
 * when the user changes the always-show choice.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;

namespace SetupWizard
{
  class EmuProfileManager
  {
    /// <summary>
    /// Files with no section are skipped, and only the first section of each file is read. With
    /// urlOnly true, profiles lacking a DownloadUrl are left out as well. Name comes from the file
    /// name rather than from a key, so "abc.ini" yields "abc".
    /// </summary>
    public static List<EmuProfile> GetEmulatorProfiles(bool urlOnly)
    {
      DirectoryInfo di = new DirectoryInfo(Settings.Folders.EmulatorConfig);
      // Only the top folder is searched, not subfolders.
      FileInfo[] rgFiles = di.GetFiles("*.ini");
      List<EmuProfile> emuProfiles = new List<EmuProfile>();

      foreach (FileInfo fi in rgFiles)
      {
        using (IniFile emuProfile = new IniFile(fi.FullName))
        {
          List<string> sections = emuProfile.EnumerateSections();
          if (sections.Count == 0)
            continue;

          string section = sections[0];
          emuProfile.EnumerateSectionArray(section);

          string downloadUrl = emuProfile.ReadString(section, "DownloadUrl");

          if (urlOnly == true && String.IsNullOrEmpty(downloadUrl))
            continue;

          EmuProfile p = new EmuProfile();

          p.Name = Path.GetFileNameWithoutExtension(fi.Name);
          p.System = emuProfile.ReadString(section, "System");
          p.Category = emuProfile.ReadString(section, "Category");
          p.Emulator = emuProfile.ReadString(section, "Emulator");
          p.Version = emuProfile.ReadString(section, "Version");
          p.Rating = emuProfile.ReadString(section, "Rating");
          p.DownloadUrl = downloadUrl;
          p.RequiredFiles = emuProfile.ReadString(section, "RequiredFiles");
          p.Website = emuProfile.ReadString(section, "Website");
          p.Info = emuProfile.ReadString(section, "Info");
          p.TitleText = emuProfile.ReadString(section, "TitleText");
          p.StartPageName = emuProfile.ReadString(section, "StartPageName");
          p.StartPageLogo = emuProfile.ReadString(section, "StartPageLogo");
          p.WorkingPath = emuProfile.ReadString(section, "WorkingPath");

          emuProfiles.Add(p);
        }
      }

      return emuProfiles;
    }

    /// <summary>
    /// For each slot in order, a StartPageName match is tried first, then an exact match on
    /// Category, System and Emulator together; an earlier slot matching by the three keys is
    /// therefore returned before a later one matching by name. emuIndex stays -1 when nothing
    /// matches.
    /// </summary>
    public static bool EmulatorExists(EmuProfile emuProfile, out int emuIndex)
    {
      emuIndex = -1;
      for (int i = 0; i < 255; i++)
      {
        string section = String.Format("Emulator_{0}", i + 1);
        string startPageName = Global.RalveRixIniFile.ReadString(section, "StartPageName");
        string category = Global.RalveRixIniFile.ReadString(section, "Category");
        string system = Global.RalveRixIniFile.ReadString(section, "System");
        string emulator = Global.RalveRixIniFile.ReadString(section, "Emulator");

        // A matching StartPageName is enough on its own. If two profiles share a page name, the
        // first one found wins. A profile without one matches no slot by it.
        if (!String.IsNullOrEmpty(emuProfile.StartPageName) && emuProfile.StartPageName == startPageName)
        {
          emuIndex = i;
          return true;
        }

        // String == is an exact, case-sensitive comparison.
        if (emuProfile.Category == category && emuProfile.System == system && emuProfile.Emulator == emulator)
        {
          emuIndex = i;
          return true;
        }

      }

      return false;
    }

    /// <summary>
    /// A slot counts as empty only when all five keys below read as null or empty; other keys in
    /// the section are not looked at. If all 255 slots are in use it returns 0, which is also the
    /// index of the first slot.
    /// </summary>
    public static int GetEmptyEmuSlot()
    {
      const int NUM_SLOTS = 255;
      const string KEY_TITLE = "TitleText";
      const string KEY_PAGENAME = "StartPageName";
      const string KEY_LOGO = "Logo";
      const string KEY_ROMPATH = "RomPath";
      const string KEY_WORKINGPATH = "WorkingPath";

      for (int i = 0; i < NUM_SLOTS; i++)
      {
        string section = string.Format("Emulator_{0}", i + 1);
        string titleText = Global.RalveRixIniFile.ReadString(section, KEY_TITLE);
        string startPageName = Global.RalveRixIniFile.ReadString(section, KEY_PAGENAME);
        string logo = Global.RalveRixIniFile.ReadString(section, KEY_LOGO);
        string romPath = Global.RalveRixIniFile.ReadString(section, KEY_ROMPATH);
        string workingPath = Global.RalveRixIniFile.ReadString(section, KEY_WORKINGPATH);

        if (String.IsNullOrEmpty(titleText) &&
          String.IsNullOrEmpty(startPageName) &&
          String.IsNullOrEmpty(logo) &&
          String.IsNullOrEmpty(romPath) &&
          String.IsNullOrEmpty(workingPath))
        {
          return i;
        }
      }
      return 0;
    }

    /// <summary>
    /// Copies every key of the profile's first section into slot emuIndex. If the slot already has
    /// a StartPageName the user must confirm the overwrite, and declining returns false with
    /// nothing changed. Otherwise the slot's existing keys are deleted first, so keys the new
    /// profile lacks do not remain.
    /// </summary>
    public static bool AddEmulator(int emuIndex, string iniFileName,
      bool showDefaultPathDialog, bool showDownloadEmulatorDialog, bool showDownloadDatabaseDialog)
    {
      using (IniFile emuProfile = new IniFile(iniFileName))
      {
        string sectionIndex = EmuProfileManager.GetEmuSection(emuIndex);
        string sectionIndexName = EmuProfileManager.GetEmuSection(iniFileName);

        string newEmuName = EmuProfileManager.GetEmuName(emuIndex);
        string oldEmuName = EmuProfileManager.GetEmuName(iniFileName);
        // The key names are collected before anything changes, from a separately opened instance
        // of the same profile file.
        List<string> oldEmuValues = EmuProfileManager.GetEmuValues(iniFileName);

        if (!String.IsNullOrEmpty(EmuProfileManager.GetEmuName(emuIndex)))
        {
          // The current occupant is named first and the incoming profile second, as in "Overwrite
          // A with B?".
          DialogResult result = MessageBox.Show(
            String.Format("Overwrite {0} with {1}?", newEmuName, oldEmuName),
            "Overwrite",
            System.Windows.Forms.MessageBoxButtons.YesNo);

          if (result != DialogResult.Yes)
            return false;
        }

        // The old keys are removed before any dialog is shown, and the copy below runs whatever
        // the dialogs return.
        DeleteEmu(emuIndex);

        if (showDefaultPathDialog == true)
          EmuProfileManager.ShowDefaultPathDialog();

        if (showDownloadEmulatorDialog == true)
          EmuProfileManager.ShowDownloadEmulatorDialog(iniFileName);

        foreach (string emuKey in oldEmuValues)
        {
          string val = emuProfile.ReadString(sectionIndexName, emuKey);

          // Keys are matched lowercased, so "RomPath" and "ROMPATH" take the same branch, while
          // the write keeps the key's original spelling.
          switch (emuKey.ToLower())
          {
            case "rompath":
            case "snappath":
            case "titlepath":
            case "boxpath":
            case "cartpath":
            case "manualpath":
            case "controlpanelpath":
            case "workingpath":
              // Path keys are expanded by FileIO.SetDefaultPathVariables before writing, and the
              // folder is created if missing; a failure to create it is swallowed so the remaining
              // keys are still copied.
              val = FileIO.SetDefaultPathVariables(val);
              Global.RalveRixIniFile.WriteString(sectionIndex, emuKey, val);

              try
              {
                if (Directory.Exists(val) == false)
                  Directory.CreateDirectory(val);
              }
              catch { }

              break;

            // The database name is written in every case; the download prompt is optional and
            // itself checks whether the .db3 file already exists.
            case "database":
              Global.RalveRixIniFile.WriteString(sectionIndex, emuKey, val);

              if (showDownloadDatabaseDialog == false)
                break;

              EmuProfileManager.ShowDownloadDatabaseDialog(val);
              break;

            default:
              Global.RalveRixIniFile.WriteString(sectionIndex, emuKey, val);
              break;
          }
        }
      }

      // A declined overwrite returns false above; here the copy is done.
      return true;
    }

    /// <summary>
    /// Reloads settings first so the current DefaultPathPrompt value decides whether the modal
    /// dialog appears over the main form.
    /// </summary>
    public static void ShowDefaultPathDialog()
    {
      FileIO.ReadSettings();

      if (Settings.SetupWizard.DefaultPathPrompt)
      {
        using (frmDefaultPaths dlg = new frmDefaultPaths())
        {
          dlg.ShowDialog(Global.MainForm);
        }
      }
    }

    /// <summary>
    /// Prompts only when a name is given, DownloadDatabasePrompt is on, and EmulatorData has no
    /// "&lt;name&gt;.db3" yet; for name "x" it checks EmulatorData/x.db3. The dialog is given
    /// EmulatorData as its folder.
    /// </summary>
    public static void ShowDownloadDatabaseDialog(string databaseName)
    {
      if (String.IsNullOrEmpty(databaseName))
        return;

      FileIO.ReadSettings();

      if (Settings.SetupWizard.DownloadDatabasePrompt)
      {
        string localPath = Path.Combine(Settings.Folders.EmulatorData, databaseName + ".db3");

        if (!System.IO.File.Exists(localPath))
        {
          using (frmDownload dlg = new frmDownload("database", "Do you want to download the databases?",
            "http://downloads.example/download/Game Databases", Settings.Folders.EmulatorData,
            Settings.SetupWizard.DownloadDatabasePrompt))
          {
            // The dialog reports its always-show choice through OnAlwaysShow, and the handler
            // saves it so a turned-off prompt stays off in later runs.
            dlg.OnAlwaysShow += new frmDownload.AlwaysShowDelegate(OnDownloadDatabasePrompt);
            dlg.ShowDialog(Global.MainForm);
          }
        }
      }
    }

    /// <summary>
    /// Stores the choice and writes the settings at once, so it persists even if the wizard closes
    /// afterwards.
    /// </summary>
    static void OnDownloadDatabasePrompt(bool value)
    {
      Settings.SetupWizard.DownloadDatabasePrompt = value;
      FileIO.WriteSettings();
    }

    /// <summary>
    /// Needs both WorkingPath and DownloadUrl in the profile's first section; if either is missing
    /// nothing is shown. The working path is expanded by SetDefaultPathVariables before it is
    /// passed to the dialog as its folder.
    /// </summary>
    public static void ShowDownloadEmulatorDialog(string iniFileName)
    {
      if (String.IsNullOrEmpty(iniFileName))
        return;

      FileIO.ReadSettings();

      using (IniFile emuProfile = new IniFile(iniFileName))
      {
        string emuSection = GetEmuSection(iniFileName);
        string emuPath = emuProfile.ReadString(emuSection, "WorkingPath");
        string emuDownloadUrl = emuProfile.ReadString(emuSection, "DownloadUrl");

        if (!String.IsNullOrEmpty(emuPath) && !String.IsNullOrEmpty(emuDownloadUrl))
        {
          emuPath = FileIO.SetDefaultPathVariables(emuPath);

          if (Settings.SetupWizard.DownloadEmulatorPrompt)
          {
            using (frmDownload dlg = new frmDownload("download", "Do you want to download this emulator?",
              emuDownloadUrl, emuPath, Settings.SetupWizard.DownloadEmulatorPrompt))
            {
              dlg.OnAlwaysShow += new frmDownload.AlwaysShowDelegate(OnDownloadEmulatorPrompt);
              dlg.ShowDialog(Global.MainForm);
            }
          }
        }
      }
    }

    static void OnDownloadEmulatorPrompt(bool value)
    {
      Settings.SetupWizard.DownloadEmulatorPrompt = value;
      FileIO.WriteSettings();
    }

    /// <summary>
    /// Reopens the file and returns its first section name; indexing an empty list throws
    /// ArgumentOutOfRangeException, so callers depend on the profile having at least one section.
    /// </summary>
    static string GetEmuSection(string fileName)
    {
      using (IniFile prof = new IniFile(fileName))
      {
        List<string> sections = prof.EnumerateSections();

        return sections[0];
      }
    }

    /// <summary>
    /// Slot indexes start at 0 while section numbers start at 1: index 0 is Emulator_1 and index
    /// 254 is Emulator_255.
    /// </summary>
    static string GetEmuSection(int emuIndex)
    {
      return String.Format("Emulator_{0}", emuIndex + 1);
    }

    static List<string> GetEmuValues(string fileName)
    {
      using (IniFile prof = new IniFile(fileName))
      {
        return prof.EnumerateSectionKeys(GetEmuSection(fileName));
      }
    }

    /// <summary>
    /// Returns the key names, not their values, of the slot's section in the main INI.
    /// </summary>
    static List<string> GetEmuValues(int emuIndex)
    {
      return Global.RalveRixIniFile.EnumerateSectionKeys(GetEmuSection(emuIndex));
    }

    static string GetEmuName(string fileName)
    {
      using (IniFile prof = new IniFile(fileName))
      {
        return prof.ReadString(GetEmuSection(fileName), "StartPageName");
      }
    }

    /// <summary>
    /// AddEmulator treats a non-empty StartPageName here as the sign that the slot is already
    /// taken.
    /// </summary>
    static string GetEmuName(int emuIndex)
    {
      return Global.RalveRixIniFile.ReadString(GetEmuSection(emuIndex), "StartPageName");
    }    

    /// <summary>
    /// Deletes from the main INI each key listed for the slot's section, one call per key.
    /// </summary>
    public static void DeleteEmu(int emuIndex)
    {
      List<string> values = GetEmuValues(emuIndex);
      foreach (string val in values)
      {
        Global.RalveRixIniFile.DeleteKey(GetEmuSection(emuIndex), val);
      }
    }

  }
}
