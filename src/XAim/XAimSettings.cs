/*
 * Keeps X-Aim plugin settings in static fields, with defaults set by the static constructor.
 * SaveSettings writes them as name=value lines to X-Aim.cfg in the Cronus Plugins folder under
 * application data. The reader helpers take a case-insensitive INI model and return typed values,
 * falling back to defaults when a key is missing, blank or unparsable. Each of them goes through
 * StringSetting, which looks in a named section or, when none is given, in the global keys, and
 * trims the result.
 */
using System;
using System.IO;
using IniParser.Model;

namespace CronusProUpgrade.XAim
{
    internal static class XAimSettings
    {
        /// <summary>
        /// Set in the static constructor to the same Plugins folder that Program.Main creates.
        /// </summary>
        private static readonly string FileName;

        // generic settings
        public static bool IsDefaultExitMode;

        // layouts are kept track elsewhere
        public static int SelectedLayout;

        // driver
        public static int Dpi;
        public static bool DirectInputEnabled;
        public static Guid DirectInputGuid;
        public static bool DirectInputIsXInput;
        public static string DirectInputDeviceName;
        public static bool DirectInputRumble;
        public static int DirectInputDeadzone;

        // input mapping
        public static double InterpreterTiming;
        public static int SamplingCount;
        public static double SamplingTime;

        static XAimSettings()
        {
            // generic settings
            IsDefaultExitMode = true;

            // layouts are kept track elsewhere
            SelectedLayout = -1;

            // driver
            Dpi = 800;

            // input mapping
            InterpreterTiming = 0.0015;
            SamplingCount = 200;
            SamplingTime = 97.88;

            FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Cronus", "Plugins", "X-Aim.cfg");
        }

        /// <summary>
        /// Formats with the current culture through string interpolation, so a double such as 97.88
        /// may be written with a comma as the decimal separator on some systems.
        /// </summary>
        private static string MakeSetting(string name, object value)
        {
            return $"{name}={value}";
        }

        /// <summary>
        /// Deleting first matters because OpenWrite does not truncate; writing over a longer old
        /// file would leave its tail behind.
        /// </summary>
        public static void SaveSettings()
        {
            if (File.Exists(FileName))
            {
                File.Delete(FileName);
            }

            using (var fs = File.OpenWrite(FileName))
            using (var w = new StreamWriter(fs))
            {
                // generic settings
                w.WriteLine(MakeSetting("ExitMode", IsDefaultExitMode ? "0" : "1"));

                // layouts are kept track elsewhere
                w.WriteLine(MakeSetting("SelectedLayout", SelectedLayout));

                // driver
                w.WriteLine(MakeSetting("Dpi", Dpi));
                // Booleans are written through ToString as True or False, which BoolSetting with
                // keyword set reads back without regard to case.
                w.WriteLine(MakeSetting("DirectInputEnabled", DirectInputEnabled));
                w.WriteLine(MakeSetting("DirectInputGuid", DirectInputGuid));
                w.WriteLine(MakeSetting("DirectInputIsXInput", DirectInputIsXInput));
                // A space is placed before the device name; StringSetting trims values, so the
                // space is dropped when the value is read back through it.
                w.WriteLine(MakeSetting("DirectInputDeviceName", " " + DirectInputDeviceName));
                w.WriteLine(MakeSetting("DirectInputRumble", DirectInputRumble));
                w.WriteLine(MakeSetting("DirectInputDeadzone", DirectInputDeadzone));
                // input mapping, timing converted to milliseconds
                w.WriteLine(MakeSetting("InterpreterTiming", InterpreterTiming * 1000));
                w.WriteLine(MakeSetting("SamplingCount", SamplingCount));
                w.WriteLine(MakeSetting("SamplingTime", SamplingTime));
            }
        }

        /// <summary>
        /// With keyword set, only "true" in any case counts as true; otherwise only "1" does.
        /// Anything else, including a missing key, gives false.
        /// </summary>
        internal static bool BoolSetting(string setting, ref IniDataCaseInsensitive data, string section = null, bool keyword = true)
        {
            if (keyword)
            {
                return "true".Equals(StringSetting(setting, ref data, section), StringComparison.CurrentCultureIgnoreCase);
            }

            return "1".Equals(StringSetting(setting, ref data, section), StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Blank or unparsable text returns defaultValue; parsing uses the current culture, as the
        /// formatting in MakeSetting does.
        /// </summary>
        internal static double DoubleSetting(string setting, ref IniDataCaseInsensitive data, double defaultValue = 0, string section = null)
        {
            var value = StringSetting(setting, ref data, section);
            if (string.IsNullOrWhiteSpace(value))
            {
                return defaultValue;
            }

            double result;
            if (!double.TryParse(value, out result))
            {
                return defaultValue;
            }

            return result;
        }

        /// <summary>
        /// Works like DoubleSetting but for integers, so "12.5" falls back to defaultValue.
        /// </summary>
        internal static int IntegerSetting(string setting, ref IniDataCaseInsensitive data, int defaultValue = 0, string section = null)
        {
            var value = StringSetting(setting, ref data, section);
            if (string.IsNullOrWhiteSpace(value))
            {
                return defaultValue;
            }

            int result;
            if (!int.TryParse(value, out result))
            {
                return defaultValue;
            }

            return result;
        }

        /// <summary>
        /// An empty or unparsable value leaves result as Guid.Empty.
        /// </summary>
        internal static Guid GuidSetting(string setting, ref IniDataCaseInsensitive data, string section = null)
        {
            Guid result;
            Guid.TryParse(StringSetting(setting, ref data, section), out result);
            return result;
        }

        /// <summary>
        /// A null section selects the global keys; a null, empty or whitespace value becomes "",
        /// and any other value is trimmed.
        /// </summary>
        internal static string StringSetting(string setting, ref IniDataCaseInsensitive data, string section = null)
        {
            var result = section != null ? data[section][setting] : data.Global[setting];
            if (!string.IsNullOrWhiteSpace(result))
            {
                return result.Trim();
            }

            return "";
        }
    }
}
