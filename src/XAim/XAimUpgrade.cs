/*
 * Converts X-Aim data in two stages: layouts from the X-Aim.db SQLite file into the binary
 * Plugins\X-Aim.db, then settings from X-Aim.cfg into XAimSettings. Process reads the version 1
 * rows of the Layouts table and parses each blob with XAimLayout.FromStream. It sorts the layouts
 * by name and writes their ToByteArray records end to end. The config stage runs only when at
 * least one layout was converted; it reads the CEMU and DIRECTINPUT sections, then calls
 * XAimSettings.SaveSettings. Any exception is printed and ends the run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using IniParser.Model;
using IniParser.Parser;

namespace CronusProUpgrade.XAim
{
    internal class XAimUpgrade
    {
        /// <summary>
        /// The path is relative to the current working directory. If the Plugins folder is missing,
        /// the write throws, and the source database is kept.
        /// </summary>
        private const string LayoutsPath = @"Plugins\X-Aim.db";

        private static string GetDbPath()
        {
            var dbPath = Program.GetCronusPath("X-Aim.db");
            return File.Exists(dbPath) ? dbPath : "";
        }

        /// <summary>
        /// Uses the same empty-string convention as GetDbPath; Process checks File.Exists on the
        /// result.
        /// </summary>
        private static string GetCfgPath()
        {
            var cfgPath = Program.GetCronusPath("X-Aim.cfg");
            return File.Exists(cfgPath) ? cfgPath : "";
        }

        internal static void Process(bool doDelete)
        {
            try
            {
                // Declared before the file check so the count test below also stops the run when
                // no database exists.
                var layouts = new List<XAimLayout>();
                var path = GetDbPath();

                Console.WriteLine("X-Aim DB Conversion started...");
                Console.WriteLine("Checking for X-Aim DB...");
                // Convert database
                if (File.Exists(path))
                {
                    Console.WriteLine("X-Aim DB Located at: {0}", path);
                    Console.WriteLine("Attempting to open connection...");

                    using (var con = new SQLiteConnection("Data Source=\"" + path + "\";Version=3;"))
                    {
                        con.Open();

                        if ((con.State & ConnectionState.Open) != 0)
                        {
                            Console.WriteLine("Database opened OK!");

                            using (var table = new DataTable())
                            {
                                using (var cmd = new SQLiteCommand("SELECT * FROM Layouts", con))
                                {
                                    Console.WriteLine("Fetching Database Content...");

                                    using (var rd = cmd.ExecuteReader())
                                    {
                                        table.Load(rd);
                                        // Only rows whose version reads as integer 1 and whose
                                        // layout is not NULL are parsed; a NULL or non-integer
                                        // version counts as 0.
                                        Console.WriteLine("Exporting X-Aim Layouts...");
                                        // Process all rows
                                        foreach (var blob in
                                            from row in table.Select()
                                            let ver = row["version"] as long? ?? 0
                                            let layout = row["layout"] as byte[]
                                            where ver == 1 && layout != null
                                            select layout)
                                        {
                                            // Read layout info from db
                                            using (var stream = new MemoryStream(blob))
                                            {
                                                // A blob that XAimLayout.FromStream cannot read
                                                // gives null and is skipped without stopping the
                                                // others.
                                                var layoutinfo = XAimLayout.FromStream(stream);
                                                if (layoutinfo != null)
                                                {
                                                    layouts.Add(layoutinfo);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Deletion runs after the connection is disposed, so the file is no longer
                    // held open. With layouts found, it waits until the new file is written.
                    if (doDelete && layouts.Count <= 0)
                        File.Delete(path);
                    Console.WriteLine("X-Aim DB Export completed... Layouts discovered: {0}", layouts.Count);
                }
                else
                {
                    Console.WriteLine("X-Aim DB Not Found...");
                }
                // End convert database

                // Cancel out the CFG handler if we don't have any layouts discovered.
                if (layouts.Count <= 0)
                {
                    return;
                }

                // Start convert X-Aim.db 
                Console.WriteLine("Sorting Layouts alphabetically...");
                // Uses case-insensitive ordinal order, so "b" and "B" compare equal and "apple"
                // comes before "Banana".
                layouts.Sort((l1, l2) => String.Compare(l1.Name, l2.Name, StringComparison.OrdinalIgnoreCase));
                Console.WriteLine("Exporting to new format...");
                var outLayouts = new List<byte>();
                foreach (var l in layouts)
                {
                    outLayouts.AddRange(l.ToByteArray());
                }
                // Reached only with at least one layout, so an existing output file is replaced by
                // real content, never by an empty file.
                if (File.Exists(LayoutsPath))
                {
                    File.Delete(LayoutsPath);
                }
                File.WriteAllBytes(LayoutsPath, outLayouts.ToArray());
                // The database is removed before the config stage starts, so a later config
                // failure leaves the layouts converted and the database already gone.
                if (doDelete)
                    File.Delete(path);
                Console.WriteLine("X-Aim DB Conversion completed successfully!");
                // End convert X-Aim.db 



                // Convert X-Aim.cfg
                Console.WriteLine("X-Aim Config conversion started...");
                Console.WriteLine("Checking for X-Aim config path...");
                path = GetCfgPath();
                // A missing config ends the run silently, with no not-found message, unlike the
                // database stage.
                if (!File.Exists(path))
                    return;
                Console.WriteLine("X-Aim CFG Located at: {0}", path);
                Console.WriteLine("Attempting to parse it...");
                var p = new IniDataParser();
                // The case-insensitive wrapper lets keys match regardless of case.
                var data = new IniDataCaseInsensitive(p.Parse(File.ReadAllText(path)));

                // Each integer setting passes its current value as the default. EscOnlyExit is
                // negated, so a true value there sets IsDefaultExitMode to false.
                XAimSettings.Dpi = XAimSettings.IntegerSetting("MouseDPI", ref data, XAimSettings.Dpi, "CEMU");
                XAimSettings.IsDefaultExitMode = !XAimSettings.BoolSetting("EscOnlyExit", ref data, "CEMU");
                XAimSettings.SelectedLayout = XAimSettings.IntegerSetting("LayoutIndex", ref data,
                    XAimSettings.SelectedLayout, "CEMU");

                XAimSettings.DirectInputEnabled = XAimSettings.BoolSetting("Enabled", ref data, "DIRECTINPUT");
                XAimSettings.DirectInputDeviceName = XAimSettings.StringSetting("DevName", ref data, "DIRECTINPUT");
                XAimSettings.DirectInputGuid = XAimSettings.GuidSetting("DevGUID", ref data, "DIRECTINPUT");
                XAimSettings.DirectInputIsXInput = XAimSettings.BoolSetting("XInput", ref data, "DIRECTINPUT");
                XAimSettings.DirectInputRumble = XAimSettings.BoolSetting("ForceFeedBack", ref data, "DIRECTINPUT");
                XAimSettings.DirectInputDeadzone = XAimSettings.IntegerSetting("DeadZone", ref data,
                    XAimSettings.DirectInputDeadzone, "DIRECTINPUT");

                Console.WriteLine("Parsing sucessful! Saving to disk...");
                XAimSettings.SaveSettings();
                // No export ability for X-AIM settings...
                Console.WriteLine("Settings saved...");

                // If it's opened we can delete the file now that the settings have been exported...
                if (doDelete)
                    File.Delete(path);
            }
            catch (Exception ex)
            {
                Console.WriteLine("X-Aim DB/Config Conversion failed with the following error:");
                Console.WriteLine(ex);
            }
        }
    }
}
