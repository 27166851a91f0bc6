using System;
using System.Diagnostics;
using System.IO;

namespace SetupWizard
{
    /// <summary>
    /// Unpacks archives with 7-Zip's command line program, Settings.Files.ZipExe.
    /// </summary>
    public class UnzipFile
    {
        /// <summary>
        /// Unpacks archive with its folders into destinationPath and waits for 7-Zip to end. With
        /// overwrite, files already there are replaced; without, they are kept.
        /// </summary>
        public static void Un7ZipFile(string destinationPath, string archive, bool overwrite)
        {
            using (Process process = new Process())
            {
                process.StartInfo.FileName = Settings.Files.ZipExe;
                process.StartInfo.Arguments = String.Format("x \"{0}\" -o\"{1}\" {2}", archive, Path.GetFullPath(destinationPath), overwrite ? "-aoa" : "-aos");
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.Start();
                process.WaitForExit();
            }
        }
    }
}
