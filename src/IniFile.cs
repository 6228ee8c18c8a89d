using System;
using System.IO;

namespace X3000_ControlCenterFunction
{
    public class IniFile
    {
        private readonly string _path;

        public IniFile(string path)
        {
            _path = path;
        }

        // Reads a value as the Windows profile functions do: section and key are found whatever
        // their case, the value is trimmed and keeps any ';' in it, and a missing file, section or
        // key gives an empty string.
        public string ReadValue(string section, string key)
        {
            if (!File.Exists(_path))
            {
                return string.Empty;
            }

            var inSection = false;
            foreach (var rawLine in File.ReadLines(_path))
            {
                var line = rawLine.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    continue;
                }

                var separator = line.IndexOf('=');
                if (inSection && separator > 0 &&
                    string.Equals(line.Substring(0, separator).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(separator + 1).Trim();
                }
            }
            return string.Empty;
        }
    }
}
