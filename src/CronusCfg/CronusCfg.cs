/*
 * Converts a legacy INI settings file into the application's settings store and recent-file list,
 * then optionally deletes the source file. Process parses the file once into a case-insensitive
 * INI model that the three helpers read from. StringSetting fetches and trims a value, and
 * IntegerSetting and BoolSetting interpret that text with their own fallbacks. Every exception is
 * caught and written to the console instead of being raised, so callers learn of failure only
 * through console output.
 */
using System;
using Cronus;
using Cronus.HelperClasses;
using IniParser.Model;
using System.Windows;

namespace CronusProUpgrade.CronusCfg {
    internal class CronusCfg {
        internal static void Process(bool doDelete) {
            try {
                var path = GetCfgPath();

                Console.WriteLine("Cronus CFG Conversion started...");
                Console.WriteLine("Checking for Cronus CFG...");

                // GetCfgPath already returns an empty string when the file is absent, and that
                // empty path also fails this check, so both cases end in the not-found branch.
                if(System.IO.File.Exists(path)) {
                    Console.WriteLine("Cronus CFG Located at: {0}", path);
                    Console.WriteLine("Attempting to parse it...");

                    var parser = new IniParser.Parser.IniDataParser();
                    var data = new IniDataCaseInsensitive(parser.Parse(System.IO.File.ReadAllText(path)));

                    var cfg = new CronusSettings {
                        WindowTop             = IntegerSetting("Top", ref data, 50, "WINDOW"),
                        WindowLeft            = IntegerSetting("Left", ref data, 50, "WINDOW"),
                        WindowWidth           = IntegerSetting("Width", ref data, 977, "WINDOW"),
                        WindowHeight          = IntegerSetting("Height", ref data, 725, "WINDOW"),
                        WindowState           = BoolSetting("Maximized", ref data, "WINDOW") ? WindowState.Maximized : WindowState.Normal,
                        OutputRowHeight       = new GridLength(IntegerSetting("CFSash", ref data, 100, "WINDOW")),
                        StartupPage           = IntegerSetting("startup_page", ref data, 0, "OPTIONS"),
                        VisualGpcEnabled      = BoolSetting("visualgpc_enabled", ref data, "OPTIONS"),
                        ToolbarTextLabel      = BoolSetting("tool_label", ref data, "OPTIONS") ? Visibility.Visible : Visibility.Collapsed,

                        BuildAndRunShowDeviceMonitor = BoolSetting("gppmonitor_buildandrun_show", ref data, "OPTIONS"),
                        DeviceMonitorDisableScreensaver = BoolSetting("gppmonitor_disable_screensaver", ref data, "OPTIONS"),
                        ProgrammerOpenGamePackConfig = BoolSetting("programmer_open_gamepackcfg", ref data, "OPTIONS")
                    };

                    // The scripts folder is applied only if it still exists on disk; otherwise
                    // GpcFilesPath is left untouched.
                    var scriptsPath = StringSetting("scripts", ref data, "DIRECTORIES");
                    if(System.IO.Directory.Exists(scriptsPath)) {
                        cfg.GpcFilesPath = scriptsPath;
                    }

                    var recentFiles = new RecentFileList();
                    recentFiles.UseRegistryPersister("Software\\Cronus\\RecentFiles");
                    // Keys use two digits, so the loop asks for RF00, RF01 and onward up to one
                    // below the list's maximum; blank entries and files no longer on disk are
                    // skipped.
                    for(int i = 0; i < recentFiles.MaxNumberOfFiles; i++) {
                        var tmpFilename = StringSetting("RF" + i.ToString("D02"), ref data, "RECENTFILES");
                        if(!string.IsNullOrWhiteSpace(tmpFilename) && System.IO.File.Exists(tmpFilename)) {
                            recentFiles.InsertFile(tmpFilename);
                        }
                    }
                    cfg.Save();

                    // Deletion runs only after Save returns, so an exception while saving leaves
                    // the source file in place.
                    if(doDelete) {
                        System.IO.File.Delete(path);
                    }
                } else {
                    Console.WriteLine("Cronus CFG Not Found...");
                }
            } catch(Exception e) {
                Console.WriteLine("Cronus CFG Conversion failed with the following error:");
                Console.WriteLine(e);
            }
        }

        internal static bool BoolSetting(string setting, ref IniDataCaseInsensitive data, string section = null) {
            // Only the text "1" counts as true; "true", "yes" or an empty value all give false.
            return "1".Equals(StringSetting(setting, ref data, section), StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// A blank or unparsable value falls back to defaultValue, so "abc" under Width yields 977;
        /// no range check is applied to parsed numbers.
        /// </summary>
        internal static int IntegerSetting(string setting, ref IniDataCaseInsensitive data, int defaultValue = 0, string section = null) {
            var value = StringSetting(setting, ref data, section);
            if(string.IsNullOrWhiteSpace(value)) {
                return defaultValue;
            }
            int result;
            if(!int.TryParse(value, out result)) {
                return defaultValue;
            }
            return result;
        }

        internal static string StringSetting(string setting, ref IniDataCaseInsensitive data, string section = null) {
            // A null section reads keys outside any section; blank values become an empty string
            // and others are trimmed, so "  42 " comes back as "42".
            var value = section != null ? data[section][setting] : data.Global[setting];
            return string.IsNullOrWhiteSpace(value) ? "" : value.Trim();
        }

        private static string GetCfgPath() {
            var path = Program.GetCronusPath("Cronus.cfg");
            return System.IO.File.Exists(path) ? path : "";
        }
    }
}
