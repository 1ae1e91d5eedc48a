/*
 * Keeps the selected MAX Mapper profile index in a static field and stores it as
 * SelectedProfile=<n> in AppData\Cronus\Plugins\Maxmapper.cfg. The value starts at -1 until a
 * loaded file sets another.
 */
using System;
using System.IO;
using IniParser;
using IniParser.Model;

namespace CronusProUpgrade.MaxMapper
{
    internal class Settings
    {
        private static readonly string FileName;
        public static int SelectedProfile;

        static Settings()
        {
            SelectedProfile = -1;
            FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Cronus",
                "Plugins", "Maxmapper.cfg");
        }

        private static string MakeSetting(string name, object value)
        {
            return name + "=" + value;
        }

        public static void SaveSettings()
        {
            // The file is deleted first because File.OpenWrite does not truncate, so writing a
            // shorter value would leave bytes of the old one behind.
            if (File.Exists(FileName))
            {
                File.Delete(FileName);
            }
            using (var fileHandle = File.OpenWrite(FileName))
            {
                using (var file = new StreamWriter(fileHandle))
                {
                    file.WriteLine(MakeSetting("SelectedProfile", SelectedProfile));
                }
            }
        }

        public static void LoadSettings()
        {
            // With no file, or with a blank or non-numeric value, SelectedProfile keeps its
            // current value; "SelectedProfile=abc" leaves -1. The key is read from the global part
            // of the file, outside any section, and matched without regard to case.
            if (!File.Exists(FileName)) return;

            var p = new FileIniDataParser();
            var data = new IniDataCaseInsensitive(p.ReadFile(FileName));

            SelectedProfile = IntegerSetting("SelectedProfile", ref data, SelectedProfile);
        }

        private static int IntegerSetting(string setting, ref IniDataCaseInsensitive data, int defaultValue = 0)
        {
            if (string.IsNullOrWhiteSpace(data.Global[setting])) return defaultValue;

            int ret;
            if (!int.TryParse(data.Global[setting], out ret)) return defaultValue;

            return ret;
        }
    }
}
