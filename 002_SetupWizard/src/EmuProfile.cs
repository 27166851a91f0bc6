namespace SetupWizard
{
    /// <summary>
    /// The keys of one emulator profile in CONFIG\EMULATORS\IMPORT-EXPORT, as
    /// EmuProfileManager.GetEmulatorProfiles reads them.
    /// </summary>
    public class EmuProfile
    {
        public string Name;
        public string System;
        public string Category;
        public string Emulator;
        public string Version;
        public string Rating;
        public string DownloadUrl;
        public string RequiredFiles;
        public string Website;
        public string Info;
        public string TitleText;
        public string StartPageName;
        public string StartPageLogo;
        public string WorkingPath;
    }
}
