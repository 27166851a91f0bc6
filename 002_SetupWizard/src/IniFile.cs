using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace SetupWizard
{
    /// <summary>
    /// One key and its value, as EnumerateSectionArray lists them.
    /// </summary>
    public class IniKeyNode
    {
        public string Key;
        public string Value;

        public IniKeyNode(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }

    /// <summary>
    /// An ini file, read into memory when opened and by Reload. Section and key names match
    /// ignoring case, and file order is kept. Each write reads the file as it is on disk, changes
    /// that one key and writes the file back at once, as the Windows profile functions do, so
    /// other programs' and other instances' changes to the file stay.
    /// </summary>
    public class IniFile : IDisposable
    {
        private string m_fileName;
        private List<string> m_sectionNames = new List<string>();
        private Dictionary<string, List<IniKeyNode>> m_sections = new Dictionary<string, List<IniKeyNode>>(StringComparer.OrdinalIgnoreCase);

        public IniFile(string fileName)
        {
            m_fileName = fileName;
            Reload();
        }

        /// <summary>
        /// Reads the file again. A missing file is an empty ini.
        /// </summary>
        public void Reload()
        {
            Parse(ReadLines());
        }

        private List<string> ReadLines()
        {
            return File.Exists(m_fileName) ? new List<string>(File.ReadAllLines(m_fileName)) : new List<string>();
        }

        private void Parse(List<string> lines)
        {
            m_sectionNames.Clear();
            m_sections.Clear();

            List<IniKeyNode> keys = null;
            foreach (string rawLine in lines)
            {
                string line = rawLine.Trim();

                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    keys = GetSection(line.Substring(1, line.Length - 2).Trim(), true);
                    continue;
                }

                int pos = line.IndexOf('=');
                // Comments and lines outside a section are not kept.
                if (keys == null || pos <= 0 || line.StartsWith(";"))
                    continue;

                string key = line.Substring(0, pos).Trim();
                if (FindKey(keys, key) == null)
                    keys.Add(new IniKeyNode(key, line.Substring(pos + 1).Trim()));
            }
        }

        private List<IniKeyNode> GetSection(string section, bool create)
        {
            List<IniKeyNode> keys;
            if (!m_sections.TryGetValue(section, out keys) && create)
            {
                keys = new List<IniKeyNode>();
                m_sections.Add(section, keys);
                m_sectionNames.Add(section);
            }
            return keys;
        }

        private IniKeyNode FindKey(List<IniKeyNode> keys, string key)
        {
            foreach (IniKeyNode node in keys)
            {
                if (string.Equals(node.Key, key, StringComparison.OrdinalIgnoreCase))
                    return node;
            }
            return null;
        }

        #region Read

        /// <summary>
        /// Gives null when the section or the key is missing.
        /// </summary>
        public string ReadString(string section, string key)
        {
            if (section == null || key == null)
                return null;

            List<IniKeyNode> keys = GetSection(section, false);
            if (keys == null)
                return null;

            IniKeyNode node = FindKey(keys, key);
            return (node == null) ? null : node.Value;
        }

        public string ReadStringDefault(string section, string key, string defaultValue)
        {
            string value = ReadString(section, key);
            return (value == null) ? defaultValue : value;
        }

        public bool ReadBoolean(string section, string key)
        {
            return Convert.StrToBool(ReadString(section, key));
        }

        public bool ReadBooleanDefault(string section, string key, bool defaultValue)
        {
            string value = ReadString(section, key);
            if (string.IsNullOrEmpty(value))
                return defaultValue;
            return Convert.StrToBool(value);
        }

        public int ReadIntegerDefault(string section, string key, int defaultValue)
        {
            string value = ReadString(section, key);
            if (!Convert.IsInteger(value))
                return defaultValue;
            return Convert.StrToInt(value.Trim());
        }

        public float ReadSingleDefault(string section, string key, float defaultValue)
        {
            string value = ReadString(section, key);
            float result;
            if (!float.TryParse(value, out result))
                return defaultValue;
            return Convert.StrToSingle(value);
        }

        public Size ReadSizeDefault(string section, string key, Size defaultValue)
        {
            string value = ReadString(section, key);
            if (!HasParts(value, 2))
                return defaultValue;
            return Convert.StrToSize(value);
        }

        public Point ReadPointDefault(string section, string key, Point defaultValue)
        {
            string value = ReadString(section, key);
            if (!HasParts(value, 2))
                return defaultValue;
            return Convert.StrToPoint(value);
        }

        // "x,y" with both parts whole numbers
        private bool HasParts(string value, int count)
        {
            if (value == null)
                return false;

            string[] parts = value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != count)
                return false;

            foreach (string part in parts)
            {
                if (!Convert.IsInteger(part))
                    return false;
            }
            return true;
        }

        #endregion

        #region Write

        public void WriteString(string section, string key, string value)
        {
            Change(section, key, (value == null) ? string.Empty : value);
        }

        public void WriteBoolean(string section, string key, bool value)
        {
            WriteString(section, key, value.ToString());
        }

        public void WriteInteger(string section, string key, int value)
        {
            WriteString(section, key, value.ToString());
        }

        public void WriteSingle(string section, string key, float value)
        {
            WriteString(section, key, Convert.SingleToString(value));
        }

        public void WriteSize(string section, string key, Size value)
        {
            WriteString(section, key, Convert.SizeToStr(value));
        }

        public void WritePoint(string section, string key, Point value)
        {
            WriteString(section, key, Convert.PointToStr(value));
        }

        public void DeleteKey(string section, string key)
        {
            Change(section, key, null);
        }

        /// <summary>
        /// Sets the key, or deletes it when value is null, in the file as it is on disk, and writes
        /// the file back when that changed it; the copy in memory is then the file's. The key is
        /// the first one of that name in the section, as Reload reads it; a new key goes after the
        /// section's last key, a new section at the end.
        /// </summary>
        private void Change(string section, string key, string value)
        {
            List<string> lines = ReadLines();
            bool inSection = false;
            int keyLine = -1;
            int insertAt = -1;

            for (int i = 0; i < lines.Count && keyLine == -1; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    if (inSection)
                        insertAt = i + 1;
                    continue;
                }

                int pos = line.IndexOf('=');
                if (!inSection || pos <= 0 || line.StartsWith(";"))
                    continue;

                insertAt = i + 1;
                if (string.Equals(line.Substring(0, pos).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    keyLine = i;
            }

            bool changed = true;
            if (keyLine != -1 && value == null)
                lines.RemoveAt(keyLine);
            else if (keyLine != -1)
            {
                string line = lines[keyLine].Trim();
                int pos = line.IndexOf('=');
                changed = line.Substring(pos + 1).Trim() != value;
                lines[keyLine] = line.Substring(0, pos).Trim() + "=" + value;
            }
            else if (value == null)
                changed = false;
            else if (insertAt != -1)
                lines.Insert(insertAt, key + "=" + value);
            else
            {
                if (lines.Count > 0 && lines[lines.Count - 1].Trim().Length > 0)
                    lines.Add(string.Empty);
                lines.Add("[" + section + "]");
                lines.Add(key + "=" + value);
            }

            if (changed)
            {
                string folder = Path.GetDirectoryName(m_fileName);
                if (!string.IsNullOrEmpty(folder))
                    Directory.CreateDirectory(folder);
                File.WriteAllLines(m_fileName, lines.ToArray());
            }
            Parse(lines);
        }

        #endregion

        #region Enumerate

        public List<string> EnumerateSections()
        {
            return new List<string>(m_sectionNames);
        }

        public List<string> EnumerateSectionKeys(string section)
        {
            List<string> list = new List<string>();
            foreach (IniKeyNode node in EnumerateSectionArray(section))
                list.Add(node.Key);
            return list;
        }

        /// <summary>
        /// Copies of the section's keys and values, so changing the file afterwards leaves the list
        /// as it was.
        /// </summary>
        public List<IniKeyNode> EnumerateSectionArray(string section)
        {
            List<IniKeyNode> list = new List<IniKeyNode>();
            List<IniKeyNode> keys = GetSection(section, false);
            if (keys != null)
            {
                foreach (IniKeyNode node in keys)
                    list.Add(new IniKeyNode(node.Key, node.Value));
            }
            return list;
        }

        #endregion

        /// <summary>
        /// Nothing is left to write: each change reached the file when it was made.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
