// Stand-in for AdvancedConfigEditor.exe, the host's (RalveRix's) editor of the emulator configs in
// CONFIG\EMULATORS, which the wizard starts from its folder: with a config file's path from an
// emuconfig setting, with none from a launchfile setting. It shows no window and edits nothing: it
// creates the file when absent (a new CONFIG\EMULATORS\New.ini when no file or one without a name,
// such as "EMULATORS\.ini", is given), records the file's name as [Tools] LastConfig in
// CONFIG\RalveRix.ini beside it, and exits.
using System;
using System.Collections.Generic;
using System.IO;

namespace AdvancedConfigEditor
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Its own folder, the program's. Started as "[APP]\AdvancedConfigEditor.exe", Mono keeps
            // the backslash in the location, so it is read as a separator here.
            string app = Path.GetDirectoryName(typeof(Program).Assembly.Location.Replace('\\', Path.DirectorySeparatorChar));
            string config = Path.Combine(app, "CONFIG", "EMULATORS", "New.ini");
            if (args.Length > 0 && Path.GetFileNameWithoutExtension(args[0]) != "")
                config = args[0];

            if (!File.Exists(config))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(config));
                File.WriteAllText(config, "");
            }

            WriteLastConfig(Path.Combine(app, "CONFIG", "RalveRix.ini"), Path.GetFileNameWithoutExtension(config));
        }

        /// <summary>
        /// Sets LastConfig in the [Tools] section, adding the key or the section when missing.
        /// </summary>
        private static void WriteLastConfig(string iniFile, string name)
        {
            List<string> lines = File.Exists(iniFile) ? new List<string>(File.ReadAllLines(iniFile)) : new List<string>();

            int section = lines.FindIndex(l => l.Trim().Equals("[Tools]", StringComparison.OrdinalIgnoreCase));
            if (section == -1)
            {
                lines.Add("[Tools]");
                section = lines.Count - 1;
            }

            int end = section + 1;
            while (end < lines.Count && !lines[end].TrimStart().StartsWith("["))
                end++;

            int key = lines.FindIndex(section + 1, end - section - 1, l => l.Split('=')[0].Trim().Equals("LastConfig", StringComparison.OrdinalIgnoreCase));
            if (key != -1)
                lines[key] = "LastConfig=" + name;
            else
                lines.Insert(end, "LastConfig=" + name);

            File.WriteAllLines(iniFile, lines);
        }
    }
}
