/*
 * Moves the data of a Cronus setup into the Cronus folder under the user's application data. Main
 * reads the -nodelete switch and creates the Cronus and Plugins folders. It then makes that folder
 * the current directory and unpacks the embedded SQLite interop library there. Next it runs the
 * MAX Mapper, X-Aim, Cronus DB and Cronus CFG upgrades in that order, giving each the same delete
 * flag. GetCronusPath looks for a named file in fixed folders and then in the root of each drive.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using CronusProUpgrade.CronusCfg;
using CronusProUpgrade.CronusDb;
using CronusProUpgrade.MaxMapper;
using CronusProUpgrade.XAim;

namespace CronusProUpgrade
{
    internal class Program
    {
        /// <summary>
        /// Returns the first existing candidate, checked in this order: Cronus in application data,
        /// CronusPRO under Program Files, CronusPRO under Program Files (x86), then the root of
        /// each logical drive. For example, "a.db" found only on D:\ yields "D:\a.db". When nothing
        /// matches, it returns the path built for the last drive even though no file exists there,
        /// so a returned path does not prove the file exists.
        /// </summary>
        internal static string GetCronusPath(string filename)
        {
            // check paths in order
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Cronus", filename);
            if (File.Exists(path))
            {
                return path;
            }

            path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "CronusPRO", filename);
            if (File.Exists(path))
            {
                return path;
            }

            path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "CronusPRO", filename);
            if (File.Exists(path))
            {
                return path;
            }

            foreach (var drive in Environment.GetLogicalDrives())
            {
                path = Path.Combine(drive, filename);
                if (File.Exists(path))
                {
                    return path;
                }
            }

            return path;
        }

        /// <summary>
        /// Copies the embedded resource named by the namespace, a dot and resourceName into a file
        /// of that name in the current directory, in 4096-byte chunks. Nothing is written when the
        /// file already exists or the assembly has no such resource.
        /// </summary>
        private static void ExtractResource(string resourceName)
        {
            using (var stream = Assembly.GetAssembly(typeof(Program)).GetManifestResourceStream(typeof(Program).Namespace + "." + resourceName))
            {
                if (File.Exists(resourceName) || stream == null)
                {
                    // already extracted or not embedded
                    return;
                }
                using (var fs = File.OpenWrite(resourceName))
                {
                    var buffer = new byte[4096];
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        fs.Write(buffer, 0, read);
                    }
                    fs.Close();
                }
                stream.Close();
            }
        }

        private static void Main(string[] args)
        {
            // Any argument equal to -nodelete, ignoring case, turns deletion off; all other
            // arguments are ignored.
            var deleteOldData = true;

            if (args.Length > 0)
            {
                foreach (var arg in args)
                {
                    if (arg.Equals("-nodelete", StringComparison.CurrentCultureIgnoreCase))
                    {
                        deleteOldData = false;
                    }
                }
            }

            if (!deleteOldData)
            {
                Console.WriteLine("Deleting of the old DB/Config has been disabled...");
            }

            var programDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Cronus");
            if (!Directory.Exists(programDir))
            {
                Directory.CreateDirectory(programDir);
            }

            if (!Directory.Exists(Path.Combine(programDir, "Plugins")))
            {
                Directory.CreateDirectory(Path.Combine(programDir, "Plugins"));
            }

            // ExtractResource writes to a relative path, so this call must come first for the
            // library to land in the Cronus folder.
            Directory.SetCurrentDirectory(programDir);

            ExtractResource("SQLite.Interop.dll");

            Console.WriteLine("Processing MAX Mapper...");
            MaxMapperUpgrade.Process(deleteOldData);

            Console.WriteLine("Processing X-Aim...");
            XAimUpgrade.Process(deleteOldData);

            Console.WriteLine("Processing Cronus DB...");
            CronusDbUpgrade.Process(deleteOldData);

            Console.WriteLine("Processing Cronus CFG...");
            CronusProUpgrade.CronusCfg.CronusCfg.Process(deleteOldData);

            Console.WriteLine("Finished... Press enter to exit...");
            // After Enter, a hidden cmd.exe pings the loopback address ten times to wait several
            // seconds, then deletes SQLite.Interop.dll from the current directory, so the delete
            // happens after this program has closed.
            Console.ReadLine();

            //cleanup
            System.Diagnostics.Process.Start(
                new System.Diagnostics.ProcessStartInfo("cmd.exe",
                    $"/C ping 127.0.0.1 -n 10 && del /Q \"{Path.Combine(Directory.GetCurrentDirectory(), "SQLite.Interop.dll")}\"")
                { CreateNoWindow = true, UseShellExecute = false });
        }
    }
}
