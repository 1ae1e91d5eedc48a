/*
 * Keeps the window layout, option flags and script folder in public fields, and Save writes each
 * one as a name=value line, grouped as window, options, then directories, into a single file that
 * it replaces whole. Nothing here reads the file back, so whatever loads it must expect these
 * exact names and value spellings.
 */
using System;
using System.IO;
using System.Windows;

namespace Cronus
{
    /// <summary>
    /// Holds the main program settings and writes them as name=value lines to CronusSettings.cfg
    /// in the Cronus folder under roaming app data.
    /// </summary>
    public class CronusSettings
    {
        /// <summary>
        /// Resolved once for the type from the roaming app-data folder, so every instance writes to
        /// the same file.
        /// </summary>
        private static readonly string FileName = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Cronus", "CronusSettings.cfg");

        // window
        public int WindowTop;
        public int WindowLeft;
        public int WindowWidth;
        public int WindowHeight;
        public WindowState WindowState;
        public GridLength OutputRowHeight;

        // options
        public int StartupPage;
        public bool VisualGpcEnabled;
        public Visibility ToolbarTextLabel;
        public bool BuildAndRunShowDeviceMonitor;
        public bool DeviceMonitorDisableScreensaver;
        public bool ProgrammerOpenGamePackConfig;

        // directories, defaulting to the Scripts folder beside this file
        public string GpcFilesPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Cronus", "Scripts");

        /// <summary>
        /// Formats the value through string interpolation, so enums such as WindowState and
        /// Visibility come out as their member names and bools as True or False. The value is
        /// written as it is, with no quoting or escaping.
        /// </summary>
        private static string MakeSetting(string name, object value)
        {
            return $"{name}={value}";
        }

        /// <summary>
        /// Replaces the whole file; the Cronus folder must already exist.
        /// </summary>
        public void Save()
        {
            // This StreamWriter constructor truncates an existing file and does not create the
            // folder. Disposing it at the end of the block flushes the lines to disk.
            using (var w = new StreamWriter(FileName))
            {
                // window
                w.WriteLine(MakeSetting("WindowTop", WindowTop));
                w.WriteLine(MakeSetting("WindowLeft", WindowLeft));
                w.WriteLine(MakeSetting("WindowWidth", WindowWidth));
                w.WriteLine(MakeSetting("WindowHeight", WindowHeight));
                w.WriteLine(MakeSetting("WindowState", WindowState));
                w.WriteLine(MakeSetting("OutputRowHeight", OutputRowHeight));

                // options
                w.WriteLine(MakeSetting("StartupPage", StartupPage));
                w.WriteLine(MakeSetting("VisualGpcEnabled", VisualGpcEnabled));
                w.WriteLine(MakeSetting("ToolbarTextLabel", ToolbarTextLabel));
                w.WriteLine(MakeSetting("BuildAndRunShowDeviceMonitor", BuildAndRunShowDeviceMonitor));
                w.WriteLine(MakeSetting("DeviceMonitorDisableScreensaver", DeviceMonitorDisableScreensaver));
                w.WriteLine(MakeSetting("ProgrammerOpenGamePackConfig", ProgrammerOpenGamePackConfig));

                // directories
                w.WriteLine(MakeSetting("GpcFilesPath", GpcFilesPath));
            }
        }
    }
}
