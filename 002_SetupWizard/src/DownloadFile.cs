using System;
using System.Windows.Forms;

namespace SetupWizard
{
    // Only what compiles for now: the issue "Downloads: emulators, themes, and the download
    // prompts" makes it real.
    public class DownloadFile : IDisposable
    {
        public delegate void DownloadUpdateCallback(long Position, long BytesRead, long TotalBytes, int Percent, long Speed, bool Complete);

        public DownloadUpdateCallback OnDownloadUpdate;
        public string ErrorMessage = null;

        public DownloadFile(Control owner, string url, string fileName, long startPosition)
        {
        }

        public void StopDownload()
        {
        }

        public void Dispose()
        {
        }
    }
}
