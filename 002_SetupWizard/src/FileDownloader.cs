/*
 * Shows a checkbox list of emulators that have download links, plus a destination folder picker,
 * on the main panel, then downloads each checked row in turn. The Download button finds the first
 * checked row and starts a DownloadFile into the temp folder. Its progress callback,
 * OnDownloadUpdate, feeds ActionDownloadStatus, which on completion unpacks archives, launches
 * .exe files and waits for them to exit, or skips other types. Each finished row goes through
 * DownloadNextFile, which deletes the temp file, unchecks the row, records its result and starts
 * the next checked row. m_downloadIndex, m_fileName and m_downloadStatus carry the current row's
 * state across these calls.
 */
using System;

using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Diagnostics;

namespace SetupWizard
{
    public class FileDownloader : IDisposable
    {
        private bool disposed = false;

        private DownloadFile m_downloadFile;

        private string m_fileName;
        private string m_destinationFolder;

        /// <summary>
        /// m_urlArray, m_folderArray, m_checkList and the list rows are parallel: index i in each
        /// refers to row i, and m_downloadIndex selects the current one.
        /// </summary>
        private string[] m_urlArray;
        private string[] m_folderArray;
        private List<EmuProfile> m_emuProfileList;

        private EventHandler Button_EventHandler;
        private EventHandler TextBox_EventHandler;

        private ListView m_fileList = new ListView();
        private Button m_downloadButton = new Button();
        private Label m_downloadLabel = new Label();
        private ProgressBar m_progressBar = new ProgressBar();

        private Label m_pathLabel;
        private TextBox m_pathTextBox;
        private Button m_pathButton;

        /// <summary>
        /// m_checkList[i] becomes true once row i has been handled with no download or launch error
        /// recorded. It is passed to OnDownloadComplete.
        /// </summary>
        private bool[] m_checkList;

        private int m_downloadIndex;

        private DownloadStatus m_downloadStatus;
        /// <summary>
        /// Holds the message of a launch exception; the empty string means no launch error.
        /// </summary>
        private string m_downloadError;

        public DownloadCompleteDelegate OnDownloadComplete;
        public DownloadFolderDelegate OnDownloadFolder;

        public FileDownloader(int top, List<EmuProfile> emuProfileList, string destinationFolder)
        {
            List<string[]> columnInfoList = new List<string[]>();

            List<string> urlList = new List<string>();
            List<string> folderList = new List<string>();

            // Rows, URLs and folders are built only from profiles with a non-empty DownloadUrl, so
            // row i is the i-th such profile, while the whole list is kept here.
            m_emuProfileList = emuProfileList;

            Button_EventHandler = new EventHandler(Button_Click);
            TextBox_EventHandler = new EventHandler(TextBox_TextChanged);

            m_destinationFolder = destinationFolder;

            int width = Global.MainPanel.Width;

            // The label is as wide as 24 X characters in the default font. The text box runs from
            // 8 pixels after it to 8 pixels before the browse button, whose width fits "...".
            Size size = Controls.GetDefaultTextSize('X', 24);
            Size size2 = Controls.GetDefaultTextSize("...");

            m_pathLabel = Controls.AddLabel("Default Emulator Path", "Default Emulator Path :", "Specify the default folder to download the emulators to.", 2, 8, top + 7, size.Width, 16, ContentAlignment.TopRight, FontStyle.Regular, true);
            m_pathTextBox = Controls.AddTextBox(null, TextBox_EventHandler, "Default Emulator Path", destinationFolder, "Destination Folder", 3, size.Width + 8, top + 2, width - size.Width - size2.Width - 24, 20, false, false);
            m_pathButton = Controls.AddButton(null, Button_EventHandler, "Default Emulator Path", "...", "Browse Folder", 4, width - size2.Width - 8, top, size2.Width, size2.Height);

            foreach (EmuProfile emuProfile in emuProfileList)
            {
                if (!String.IsNullOrEmpty(emuProfile.DownloadUrl))
                {
                    columnInfoList.Add(new string[] { String.Empty, emuProfile.System, emuProfile.Category, emuProfile.Emulator, emuProfile.Version, emuProfile.Rating, emuProfile.RequiredFiles, emuProfile.Website, emuProfile.Info }); // column 0 is just an empty checkbox

                    urlList.Add(emuProfile.DownloadUrl);
                    folderList.Add(emuProfile.WorkingPath);
                }
            }

            m_urlArray = urlList.ToArray();
            m_folderArray = folderList.ToArray();

            // The list starts below the path label; AddControls adds a further 16 pixels.
            this.AddControls(new string[] { "Select", "System", "Category", "Emulator", "Version", "Rating", "Required Files", "Website", "Info" }, columnInfoList.ToArray(), top + m_pathLabel.Height);

            m_checkList = new bool[columnInfoList.Count];
        }

        /// <summary>
        /// Builds the list from caller-supplied rows. folderArray may be null, and then every
        /// archive unpacks into destinationFolder. m_emuProfileList is not set on this path, so
        /// OnDownloadComplete receives null for it.
        /// </summary>
        public FileDownloader(string[] columnNames, string[][] columnValues, string[] urlArray, string[] folderArray, string destinationFolder, int top)
        {
            m_destinationFolder = destinationFolder;

            m_urlArray = urlArray;
            m_folderArray = folderArray;

            this.AddControls(columnNames, columnValues, top);

            m_checkList = new bool[columnValues.Length];
        }

        private void AddControls(string[] columnNames, string[][] columnValues, int top)
        {
            ColumnHeader[] headerArray = new ColumnHeader[columnNames.Length];
            for (int i = 0; i < headerArray.Length; i++)
            {
                headerArray[i] = new ColumnHeader();
                headerArray[i].Text = columnNames[i];
                headerArray[i].Width = -2; //This will resize column by max length of items or header in this column, including subitems
            }

            int width = Global.MainPanel.Width;
            int height = Global.MainPanel.Height;

            Size buttonSize = Controls.GetDefaultTextSize("Download");
            Size labelSize = Controls.GetDefaultTextSize("Idle.");

            m_fileList.SuspendLayout();

            m_fileList.Columns.AddRange(headerArray);
            // The font scales with Settings.SetupWizard.FontSize, e.g. 1.25 gives 10 point.
            m_fileList.Font = new Font("Verdana", 8f * Settings.SetupWizard.FontSize, FontStyle.Regular, GraphicsUnit.Point);
            m_fileList.Activation = ItemActivation.OneClick;
            m_fileList.AutoArrange = false;
            m_fileList.CheckBoxes = true;
            m_fileList.FullRowSelect = true;
            m_fileList.GridLines = true;
            m_fileList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            m_fileList.HideSelection = false;
            m_fileList.Location = new Point(8, top + 16);
            m_fileList.MultiSelect = false;
            m_fileList.Name = "EmulatorList";
            m_fileList.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            // Leaves 8-pixel side margins and room below for the button row, the status label and
            // 32 pixels of spacing. For example, a 400-pixel panel with top 40, a 23-pixel button
            // and a 20-pixel label gives a list 285 pixels high.
            m_fileList.Size = new Size(width - 8 - 8 - 1, height - top - buttonSize.Height - labelSize.Height - 32);
            m_fileList.View = View.Details; 

            ListViewItem[] itemArray = new ListViewItem[columnValues.Length];
            for (int i = 0; i < columnValues.Length; i++)
            {
                // Each string[] becomes one row: its first element is the item text under the
                // checkbox column and the rest are subitems.
                itemArray[i] = new ListViewItem(columnValues[i], -1);
            }

            m_fileList.Items.AddRange(itemArray);
            m_fileList.ResumeLayout();

            m_downloadButton.SuspendLayout();

            m_downloadButton.Font = new Font("Verdana", 8f * Settings.SetupWizard.FontSize, FontStyle.Regular, GraphicsUnit.Point);
            m_downloadButton.FlatStyle = FlatStyle.System;
            // The button and progress bar share a row 8 pixels below the list; the status label
            // sits 4 pixels under the button.
            m_downloadButton.Location = new Point(width - buttonSize.Width - 8, m_fileList.Top + m_fileList.Height + 8);
            m_downloadButton.Name = "DownloadButton";
            m_downloadButton.Size = new Size(buttonSize.Width, buttonSize.Height);
            m_downloadButton.TabIndex = 4;
            m_downloadButton.Text = "Download";
            m_downloadButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;

            m_downloadButton.Click += new EventHandler(downloadButton_Click);

            m_downloadButton.ResumeLayout();

            m_progressBar.SuspendLayout();

            m_progressBar.Location = new Point(8, m_fileList.Top + m_fileList.Height + 8);
            m_progressBar.Name = "ProgressBar";
            m_progressBar.Size = new Size(width - buttonSize.Width - 8 - 16, buttonSize.Height);
            m_progressBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            m_progressBar.ResumeLayout();

            m_downloadLabel.SuspendLayout();

            m_downloadLabel.Font = new Font("Verdana", 8f * Settings.SetupWizard.FontSize, FontStyle.Regular, GraphicsUnit.Point);
            m_downloadLabel.BackColor = System.Drawing.SystemColors.Control;
            m_downloadLabel.BorderStyle = BorderStyle.Fixed3D;
            m_downloadLabel.Location = new Point(8, m_downloadButton.Top + m_downloadButton.Height + 4);
            m_downloadLabel.Name = "DownloadLabel";
            m_downloadLabel.Size = new Size(width - 16, labelSize.Height);
            m_downloadLabel.Text = "Idle.";
            m_downloadLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            m_downloadLabel.ResumeLayout();

            Global.MainPanel.Controls.Add((Control)m_pathLabel);
            Global.MainPanel.Controls.Add((Control)m_pathTextBox);
            Global.MainPanel.Controls.Add((Control)m_pathButton);
            Global.MainPanel.Controls.Add((Control)m_fileList);
            Global.MainPanel.Controls.Add((Control)m_downloadButton);
            Global.MainPanel.Controls.Add((Control)m_downloadLabel);
            Global.MainPanel.Controls.Add((Control)m_progressBar);
        }

        private void Button_Click(object sender, EventArgs e)
        {
            m_destinationFolder = FileIO.SelectFolder(m_destinationFolder);

            m_pathTextBox.Text = m_destinationFolder;

            if (OnDownloadFolder != null)
            {
                OnDownloadFolder(m_destinationFolder);
            }
        }

        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            m_destinationFolder = ((TextBox)sender).Text;

            if (OnDownloadFolder != null)
            {
                OnDownloadFolder(m_destinationFolder);
            }
        }

        /// <summary>
        /// The same button starts a batch when idle and stops the batch otherwise. Its text
        /// switches between Download and Stop to match.
        /// </summary>
        private void downloadButton_Click(object sender, EventArgs e)
        {
            if (m_downloadStatus == DownloadStatus.Idle)
            {
                m_downloadIndex = 0;

                if (JumpToNextCheckedItem())
                {
                    DownloadFile();
                }
            }
            else
            {
                StopDownload();
            }            
        }

        /// <summary>
        /// Scans forward from m_downloadIndex, not from zero, so rows already passed are not
        /// revisited. With none left, it resets the index, the progress bar, the status and the
        /// button text, and returns false.
        /// </summary>
        private bool JumpToNextCheckedItem()
        {
            while (m_downloadIndex < m_urlArray.Length)
            {
                if (m_fileList.Items[m_downloadIndex].Checked)
                {
                    return true;
                }

                m_downloadIndex++;
            }

            m_downloadIndex = 0;

            m_progressBar.Value = 0;

            m_downloadStatus = DownloadStatus.Idle;
            m_downloadButton.Text = "Download";

            return false;
        }

        /// <summary>
        /// Stopping also unchecks every row and re-enables the main form's buttons, so no queued
        /// row resumes. OnDownloadComplete is not raised on this path.
        /// </summary>
        private void StopDownload()
        {
            if (m_downloadFile != null)
            {
                m_downloadFile.Dispose();
            }

            m_downloadStatus = DownloadStatus.Idle;
            DisplayStatus();

            m_progressBar.Value = 0;

            m_downloadButton.Text = "Download";

            for (int i = 0; i < m_fileList.Items.Count; i++)
            {
                m_fileList.Items[i].Checked = false;
            }

            Global.MainForm.EnableButtons();
        }

        private string GetFileNameFromURL(string url)
        {
            // The query and a closing '/' are no part of the file's name.
            url = url.Split('?')[0].TrimEnd('/');
            // For example, a/b/emu.7z?x=1 gives emu.7z. A string without '/' is returned whole,
            // since LastIndexOf gives -1 and the substring starts at 0.
            return url.Substring(url.LastIndexOf("/") + 1);
        }

        /// <summary>
        /// Acts only when the current row is checked. The previous transfer object is stopped and
        /// disposed before a new one is created.
        /// </summary>
        private void DownloadFile()
        {
            if (m_fileList.Items[m_downloadIndex].Checked)
            {
                if (m_downloadFile != null)
                {
                    m_downloadFile.StopDownload();
                    m_downloadFile.Dispose();
                    m_downloadFile = null;
                }

                m_downloadError = "";

                m_downloadButton.Text = "Stop";

                m_downloadStatus = DownloadStatus.Downloading;

                m_fileName = GetFileNameFromURL(m_urlArray[m_downloadIndex]);

                Global.MainForm.DisableButtons();

                m_fileList.Items[m_downloadIndex].Selected = true;

                DisplayStatus();

                // The file lands in the system temp folder under its URL name. UnZipFile,
                // LaunchExe and DownloadNextFile all rebuild that same path from m_fileName.
                m_downloadFile = new DownloadFile(Global.MainForm, m_urlArray[m_downloadIndex], Path.Combine(Path.GetTempPath(), m_fileName), 0);
                m_downloadFile.OnDownloadUpdate = new DownloadFile.DownloadUpdateCallback(OnDownloadUpdate);
            }
        }

        private void DownloadNextFile()
        {
            // A failure to delete the temp copy is ignored, and the batch goes on.
            try
            {
                if (File.Exists(Path.Combine(Path.GetTempPath(), m_fileName)))
                {
                    File.Delete(Path.Combine(Path.GetTempPath(), m_fileName));
                }
            }
            catch { }

            // Unchecking the row is what lets JumpToNextCheckedItem move past it. Left checked,
            // the scan would stop on the same row and download it again.
            m_fileList.Items[m_downloadIndex].Checked = false;

            // Only an item that downloaded and launched without an error counts as done.
            m_checkList[m_downloadIndex] = m_downloadFile.ErrorMessage == null && m_downloadError == "";

            m_progressBar.Value = 0;

            if (JumpToNextCheckedItem())
            {
                DownloadFile();
            }
            else
            {
                Global.MainForm.EnableButtons();

                if (OnDownloadComplete != null)
                {
                    OnDownloadComplete(m_emuProfileList, m_checkList);
                }
            }
        }

        /// <summary>
        /// Error states show the download object's message, except a launch error, whose text comes
        /// from m_downloadError.
        /// </summary>
        private void DisplayStatus()
        {
            switch (m_downloadStatus)
            {
                case DownloadStatus.Idle:

                    m_downloadLabel.Text = "Idle.";

                    break;

                case DownloadStatus.Downloading:

                    m_downloadLabel.Text = "Downloading " + m_fileName;

                    break;

                case DownloadStatus.UnZipped:

                    m_downloadLabel.Text = "UnZipped " + m_fileName;

                    break;

                case DownloadStatus.Launched:

                    m_downloadLabel.Text = "Lauched " + m_fileName;

                    break;

                case DownloadStatus.DownloadFinished:

                    m_downloadLabel.Text = "Download Finished.";

                    break;

                case DownloadStatus.UnZipFinished:

                    m_downloadLabel.Text = "UnZip Finished.";

                    break;

                case DownloadStatus.LaunchFinished:

                    m_downloadLabel.Text = "Launch Finished.";

                    break;

                case DownloadStatus.DownloadError:

                    m_downloadLabel.Text = m_downloadFile.ErrorMessage;

                    break;

                case DownloadStatus.LaunchError:

                    m_downloadLabel.Text = m_downloadError;

                    break;

                case DownloadStatus.UnZipError:

                    m_downloadLabel.Text = m_downloadFile.ErrorMessage;

                    break;

                case DownloadStatus.ThreadStopped:

                    m_downloadLabel.Text = m_downloadFile.ErrorMessage;

                    break;
            }
        }

        private void UnZipFile()
        {
            m_downloadStatus = DownloadStatus.UnZipped;

            DisplayStatus();

            string DestinationPath;

            // Each row's folder is expanded through FileIO.SetDefaultPathVariables. Without a
            // folder array, every row unpacks into the chosen destination folder.
            if (m_folderArray != null)
            {
                DestinationPath = FileIO.SetDefaultPathVariables(m_folderArray[m_downloadIndex]);
            }
            else
            {
                DestinationPath = m_destinationFolder;
            }

            UnzipFile.Un7ZipFile(DestinationPath, Path.Combine(Path.GetTempPath(), m_fileName), true);

            m_progressBar.Value = 0;

            DownloadNextFile();
        }

        /// <summary>
        /// If starting the file fails, the row is closed at once. If it starts, the next row waits
        /// until ProcessExited reports LaunchFinished.
        /// </summary>
        private void LaunchExe()
        {
            m_downloadStatus = DownloadStatus.Launched;

            DisplayStatus();

            if (!LaunchFile(Path.Combine(Path.GetTempPath(), m_fileName)))
            {
                DisplayStatus();

                m_progressBar.Value = 0;

                DownloadNextFile();
            }
        }
        
        internal void ProcessExited(object sender, System.EventArgs e)
        {
            Process process = (Process)sender;
            process.Close();
            // Exited comes on another thread; the next download starts on the form's.
            Global.MainForm.BeginInvoke(new MethodInvoker(delegate
            {
                m_downloadStatus = DownloadStatus.LaunchFinished;
                ActionDownloadStatus();
            }));
        }

        /// <summary>
        /// EnableRaisingEvents must be set before Start, or Exited is never raised. An exception
        /// from Start becomes LaunchError, and its message is kept in m_downloadError, which marks
        /// the row as failed in m_checkList.
        /// </summary>
        private bool LaunchFile(string fileName)
        {
            try
            {
                Process process = new Process();
                process.StartInfo.FileName = fileName;
                process.EnableRaisingEvents = true;
                process.Exited += new EventHandler(ProcessExited);
                bool bSuccess = process.Start();
                
                return bSuccess;
            }
            catch (Exception ex)
            {
                m_downloadStatus = DownloadStatus.LaunchError;
                m_downloadError = ex.Message;
            }

            return false;
        }

        /// <summary>
        /// Running states do nothing here, so progress calls during a transfer change nothing. Each
        /// finished or error state shows its message, returns to Idle and hands on to the next
        /// step; the next DownloadFile sets Downloading again.
        /// </summary>
        private void ActionDownloadStatus()
        {
            switch (m_downloadStatus)
            {
                case DownloadStatus.Idle:

                    break;

                case DownloadStatus.Downloading:

                    break;

                case DownloadStatus.UnZipped:

                    break;

                case DownloadStatus.Launched:

                    break;

                case DownloadStatus.DownloadError:

                    DisplayStatus();

                    m_downloadStatus = DownloadStatus.Idle;

                    DownloadNextFile();

                    break;

                case DownloadStatus.DownloadFinished:

                    DisplayStatus();
                    
                    m_downloadStatus = DownloadStatus.Idle;

                    // The extension picks the next step. emu.7z, or a name with no extension,
                    // unpacks; setup.exe launches. readme.txt goes straight to the next row and
                    // still counts as done if no error was recorded.
                    switch (Path.GetExtension(m_fileName).ToLower())
                    {
                        case "":

                            UnZipFile();

                            break;

                        case ".zip":
                        case ".7zip":
                        case ".7z":
                        case ".rar":
                        
                            UnZipFile();

                            break;

                        case ".exe":

                            LaunchExe();

                            break;

                        default:

                            DownloadNextFile();

                            break;
                    }

                    break;

                case DownloadStatus.UnZipFinished:

                    DisplayStatus();

                    m_downloadStatus = DownloadStatus.Idle;

                    DownloadNextFile();

                    break;

                case DownloadStatus.LaunchFinished:

                    DisplayStatus();

                    m_downloadStatus = DownloadStatus.Idle;

                    DownloadNextFile();

                    break;

                case DownloadStatus.LaunchError:

                    DisplayStatus();

                    m_downloadStatus = DownloadStatus.Idle;

                    DownloadNextFile();

                    break;

                case DownloadStatus.UnZipError:

                    DisplayStatus();

                    m_downloadStatus = DownloadStatus.Idle;

                    DownloadNextFile();

                    break;

                case DownloadStatus.ThreadStopped:

                    DisplayStatus();

                    m_downloadStatus = DownloadStatus.Idle;

                    DownloadNextFile();

                    break;
            }
        }

        /// <summary>
        /// Receives progress from the DownloadFile object. Percent must lie within the bar's range,
        /// 0 to 100 by default, or setting Value throws. Sizes use integer division, so 1536000 of
        /// 3072000 bytes reads 1500 KB of 3000 KB.
        /// </summary>
        private void OnDownloadUpdate(long Position, long BytesRead, long TotalBytes, int Percent, long Speed, bool Complete)
        {
            // Set ProgressBar and status
            m_progressBar.Value = Percent;
            m_downloadLabel.Text = string.Format("Downloading {0}, {1} KB of {2} KB ({3} %)", m_fileName, BytesRead / 1024, TotalBytes / 1024, Percent);

            // And if download is complete, set status, reset downloading etc.
            if (Complete)
            {
                // A completed transfer carrying an error message becomes DownloadError, and its
                // row is then skipped. Otherwise DownloadFinished hands the row to the extension
                // switch.
                if (m_downloadFile.ErrorMessage != null)
                {
                    m_downloadStatus = DownloadStatus.DownloadError;

                    m_downloadLabel.Text = m_downloadFile.ErrorMessage;
                }
                else
                {
                    m_downloadStatus = DownloadStatus.DownloadFinished;
                }
            }

            // Called on every update, but it only acts once Complete has set a finished or error
            // state.
            ActionDownloadStatus();
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// StopDownload runs first, so disposing also resets the display and unchecks every row.
        /// Calls after the first do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Dispose managed resources.
                    this.StopDownload();

                    if (m_downloadFile != null)
                    {
                        m_downloadFile.Dispose();
                    }
                }
            }
            this.disposed = true;
        }
        #endregion

        /// <summary>
        /// checkList holds one flag per list row, in row order.
        /// </summary>
        public delegate void DownloadCompleteDelegate(List<EmuProfile> emuProfileList, bool[] checkList);
        public delegate void DownloadFolderDelegate(string destinationFolder);

        /// <summary>
        /// The Downloading, UnZipped and Launched states mark work in progress. The Finished and
        /// Error states, plus ThreadStopped, are the ones ActionDownloadStatus acts on.
        /// </summary>
        private enum DownloadStatus
        {
            Idle,
            Downloading,
            UnZipped,
            Launched,
            DownloadError,
            LaunchError,
            UnZipError,
            DownloadFinished,
            UnZipFinished,
            LaunchFinished,
            ThreadStopped
        }
    }
}
