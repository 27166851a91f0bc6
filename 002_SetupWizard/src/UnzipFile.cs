namespace SetupWizard
{
    // Only what compiles for now: the issue "Downloads: emulators, themes, and the download
    // prompts" makes it real.
    public class UnzipFile
    {
        public static void Un7ZipFile(string destinationPath, string archive, bool overwrite)
        {
        }
    }
}
