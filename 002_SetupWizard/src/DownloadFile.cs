using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;

namespace SetupWizard
{
    /// <summary>
    /// Downloads a url into a file on a background thread, from startPosition on (0: the whole
    /// file). Each update reaches OnDownloadUpdate on the owner's thread; the last one has
    /// Complete set, and ErrorMessage tells of a failure (null otherwise).
    /// </summary>
    public class DownloadFile : IDisposable
    {
        public delegate void DownloadUpdateCallback(long Position, long BytesRead, long TotalBytes, int Percent, long Speed, bool Complete);

        public DownloadUpdateCallback OnDownloadUpdate;
        public string ErrorMessage = null;

        private Control m_owner;
        private string m_url;
        private string m_fileName;
        private long m_startPosition;
        private WebRequest m_request;
        private volatile bool m_stopped = false;

        public DownloadFile(Control owner, string url, string fileName, long startPosition)
        {
            m_owner = owner;
            m_url = url;
            m_fileName = fileName;
            m_startPosition = startPosition;

            Thread thread = new Thread(new ThreadStart(Download));
            thread.IsBackground = true;
            thread.Start();
        }

        private void Download()
        {
            long position = m_startPosition;
            long bytesRead = 0;
            long totalBytes = 0;
            DateTime startTime = DateTime.Now;
            DateTime updateTime = DateTime.MinValue;

            try
            {
                m_request = WebRequest.Create(m_url);
                if (m_startPosition > 0)
                    ((HttpWebRequest)m_request).AddRange(m_startPosition);

                using (WebResponse response = m_request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (FileStream file = new FileStream(m_fileName, m_startPosition > 0 ? FileMode.Append : FileMode.Create, FileAccess.Write))
                {
                    // A length the server does not tell is 0 until the download ends.
                    if (response.ContentLength > 0)
                        totalBytes = m_startPosition + response.ContentLength;

                    byte[] buffer = new byte[8192];
                    int count;
                    while (!m_stopped && (count = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        file.Write(buffer, 0, count);
                        position += count;
                        bytesRead += count;

                        // The first update goes at once, the others at most ten times a second.
                        if ((DateTime.Now - updateTime).TotalMilliseconds >= 100)
                        {
                            updateTime = DateTime.Now;
                            SendUpdate(position, bytesRead, totalBytes, startTime, false);
                        }
                    }
                }

                totalBytes = position;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }

            SendUpdate(position, bytesRead, totalBytes, startTime, true);
        }

        private void SendUpdate(long position, long bytesRead, long totalBytes, DateTime startTime, bool complete)
        {
            int percent = totalBytes > 0 ? (int)Math.Min(100, position * 100 / totalBytes) : 0;
            double seconds = (DateTime.Now - startTime).TotalSeconds;
            long speed = seconds > 0 ? (long)(bytesRead / seconds) : 0;

            try
            {
                m_owner.BeginInvoke(new MethodInvoker(delegate
                {
                    // The callback is looked up here, as the caller sets it after new; a stopped
                    // download sends nothing more.
                    if (!m_stopped && OnDownloadUpdate != null)
                        OnDownloadUpdate(position, bytesRead, totalBytes, percent, speed, complete);
                }));
            }
            catch (InvalidOperationException)
            {
                // The owner is closed: nobody waits for the update.
            }
        }

        /// <summary>
        /// Stops the download; no update follows.
        /// </summary>
        public void StopDownload()
        {
            m_stopped = true;

            WebRequest request = m_request;
            if (request != null)
                request.Abort();
        }

        public void Dispose()
        {
            StopDownload();
        }
    }
}
