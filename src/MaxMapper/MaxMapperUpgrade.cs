/*
 * Converts MAX Mapper profiles from the MaxMapper.db SQLite file into one binary file,
 * Plugins\Maxmapper.db, made of RemapProfile.ToByteArray records placed end to end. Process reads
 * every version 2 row of the Layouts table and parses each blob with RemapProfile.FromStream. It
 * then sorts the resulting profiles by name and writes them out. The source database is deleted
 * only when doDelete is set, and then only after a successful write or when nothing was found.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace CronusProUpgrade.MaxMapper
{
    internal class MaxMapperUpgrade
    {
        /// <summary>
        /// The path is relative, so the output goes under the process's current working directory.
        /// The Plugins folder is not created here; if it is missing, the write throws and the
        /// source database is kept.
        /// </summary>
        private const string ProfilesPath = @"Plugins\Maxmapper.db";

        /// <summary>
        /// Returns an empty string when the file is missing; File.Exists of that is false in
        /// Process, so that case prints not found.
        /// </summary>
        private static string GetDbPath()
        {
            var dbPath = Program.GetCronusPath("MaxMapper.db");
            return File.Exists(dbPath) ? dbPath : "";
        }

        /// <summary>
        /// Any exception is only printed. The DB is deleted only once the new file is written, or
        /// when no profiles were found.
        /// </summary>
        internal static void Process(bool doDelete)
        {
            try
            {
                // Declared outside the file check so the count test further down also ends the run
                // when no database exists.
                var profiles = new List<RemapProfile>();
                var path = GetDbPath();

                Console.WriteLine("MAX Mapper DB Conversion started...");
                Console.WriteLine("Checking for MAX Mapper DB...");
                // Convert database
                if (File.Exists(path))
                {
                    Console.WriteLine("MAX Mapper DB Located at: {0}", path);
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
                                        // Rows with a NULL or non-integer version read as 0 and
                                        // are skipped, as are rows with a NULL layout; only
                                        // version 2 blobs are parsed.
                                        Console.WriteLine("Exporting MAX Mapper Profiles...");
                                        // Process all rows
                                        foreach (var blob in
                                            from row in table.Select()
                                            let ver = row["version"] as long? ?? 0
                                            let layout = row["layout"] as byte[]
                                            where ver == 2 && layout != null
                                            select layout)
                                        {
                                            // Read layout info from db
                                            using (var stream = new MemoryStream(blob))
                                            {
                                                // Each blob gets its own stream, so a malformed blob
                                                // returns null and is left out without affecting the
                                                // others.
                                                var profile = RemapProfile.FromStream(stream);
                                                if (profile != null)
                                                {
                                                    profiles.Add(profile);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Runs after the connection is disposed. With profiles found, the DB is deleted
                    // only after the new file is written.
                    if (doDelete && profiles.Count <= 0)
                        File.Delete(path);
                    Console.WriteLine("MAX Mapper DB Export completed... Profiles discovered: {0}", profiles.Count);
                }
                else
                {
                    Console.WriteLine("MAX Mapper DB Not Found...");
                }
                // End convert database

                // Stop here if we don't have any profiles discovered.
                if (profiles.Count <= 0)
                {
                    return;
                }

                // Start convert Maxmapper.db 
                Console.WriteLine("Sorting Profiles alphabetically...");
                // Uses a case-insensitive ordinal compare, so "alpha" sorts before "Beta". Profile
                // Ids keep their read order; the sort does not renumber them.
                profiles.Sort((l1, l2) => String.Compare(l1.Name, l2.Name, StringComparison.OrdinalIgnoreCase));
                Console.WriteLine("Exporting to new format...");
                var outProfiles = new List<byte>();
                foreach (var l in profiles)
                {
                    // Each profile adds one fixed-size record, so the output has no count or
                    // index, only records end to end.
                    outProfiles.AddRange(l.ToByteArray());
                }
                // An existing output file is removed only once at least one profile was found;
                // with none, the run has already returned and the old file stays.
                if (File.Exists(ProfilesPath))
                {
                    File.Delete(ProfilesPath);
                }
                File.WriteAllBytes(ProfilesPath, outProfiles.ToArray());
                // The source is deleted only after WriteAllBytes returns, so a failed write leaves
                // it in place for another run.
                if (doDelete)
                    File.Delete(path);
                Console.WriteLine("MAX Mapper DB Conversion completed successfully!");
                // End convert Maxmapper.db 
            }
            catch (Exception ex)
            {
                Console.WriteLine("MAX Mapper DB Conversion failed with the following error:");
                Console.WriteLine(ex);
            }
        }
    }
}
