using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using JSD100Lib.Properties;

namespace JSD100Lib.Model
{
    /// <summary>
    /// Reads a speaker library file: "[Section]" lines start a section, "Key=Value" lines set a
    /// value in it, and lines starting with ';' or '#' are comments. Section and key names are
    /// matched without regard to case.
    /// </summary>
    internal class IniParser
    {
        private readonly Dictionary<string, string> _settings =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public IniParser(string fileName)
        {
            string[] lines;
            try
            {
                lines = File.ReadAllLines(fileName);
            }
            catch (Exception ex)
            {
                throw new JSDIOException(Resources.FileOpenFail, ex);
            }

            string section = "";
            foreach (string rawLine in lines)
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                    continue;
                if (line[0] == '[' && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int equals = line.IndexOf('=');
                if (equals > 0)
                    _settings[section + "\n" + line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
            }
        }

        /// <summary>
        /// A key missing from its section throws KeyNotFoundException.
        /// </summary>
        private string GetSetting(string section, string key)
        {
            return _settings[section + "\n" + key];
        }

        public int GetIntSetting(string section, string key)
        {
            return int.Parse(GetSetting(section, key), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        public double GetDoubleSetting(string section, string key)
        {
            return double.Parse(GetSetting(section, key), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
