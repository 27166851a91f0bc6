using System;
using System.Collections;
using System.IO;

namespace SetupWizard
{
    /// <summary>
    /// Orders files oldest first by last write time, so the newest comes last.
    /// </summary>
    public class DateComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            return DateTime.Compare(((FileSystemInfo)x).LastWriteTime, ((FileSystemInfo)y).LastWriteTime);
        }
    }
}
