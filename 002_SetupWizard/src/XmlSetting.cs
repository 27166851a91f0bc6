using System;
using System.Collections.Generic;

namespace SetupWizard
{
    /// <summary>
    /// One setting of a wizard page as the definition gives it, with the value read from the ini
    /// (IniDefault) and the value the page holds now (IniValue).
    /// </summary>
    public class XmlSetting
    {
        public string Name;
        public string Translation;
        public string Type;
        public string Description;
        public string Default;
        public string IniSection;
        public string IniName;
        public bool RegOnly;
        public string Filter;
        public List<XmlOption> OptionArray = new List<XmlOption>();

        public string IniValue;
        private string m_iniDefault;

        /// <summary>
        /// The value read from the ini. Setting it sets IniValue too, so a page starts unchanged.
        /// </summary>
        public string IniDefault
        {
            get { return m_iniDefault; }
            set
            {
                m_iniDefault = value;
                IniValue = value;
            }
        }

        public bool IniValueChanged()
        {
            return IniValue != m_iniDefault;
        }

        public XmlOption GetOption(string name)
        {
            foreach (XmlOption option in OptionArray)
            {
                if (option.Name == name)
                    return option;
            }
            return null;
        }
    }

    /// <summary>
    /// One choice of a setting: a radio button, a combo box entry, a link or a download.
    /// </summary>
    public class XmlOption
    {
        public string Name;
        public string Translation;
        public string IniName;
        public string Url;
        public string Description;
        public string Jump;
        public XmlSetting Setting;
        public List<XmlDefault> DefaultArray = new List<XmlDefault>();
    }

    /// <summary>
    /// A combo box (Name) that choosing an option sets to one of its own options (Value).
    /// </summary>
    public class XmlDefault
    {
        public string Name;
        public string Value;
    }
}
