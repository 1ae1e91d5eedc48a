using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

// Every test works in the one AppData\Cronus folder and changes the working directory.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CronusProUpgrade.Tests
{
    /// <summary>
    /// Lays out AppData\Cronus as Program.Main does, and writes the old files that the
    /// conversions read.
    /// </summary>
    internal static class TestData
    {
        internal static string CronusDir =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Cronus");

        /// <summary>
        /// Empties AppData\Cronus, makes it and its Plugins folder and makes it the working
        /// directory.
        /// </summary>
        internal static void ResetCronusDir()
        {
            Directory.SetCurrentDirectory(Path.GetTempPath());
            if (Directory.Exists(CronusDir))
            {
                Directory.Delete(CronusDir, true);
            }
            Directory.CreateDirectory(Path.Combine(CronusDir, "Plugins"));
            Directory.SetCurrentDirectory(CronusDir);
        }

        internal static void WriteDb(string file, string table, params (long Key, byte[] Blob)[] rows)
        {
            var valueColumn = table == "Programmer" ? "ID INTEGER, slots" : "version INTEGER, layout";
            using (var con = new SQLiteConnection("Data Source=\"" + Path.Combine(CronusDir, file) + "\";Version=3;"))
            {
                con.Open();
                new SQLiteCommand($"CREATE TABLE {table} ({valueColumn} BLOB)", con).ExecuteNonQuery();
                foreach (var row in rows)
                {
                    var insert = new SQLiteCommand($"INSERT INTO {table} VALUES (@key, @blob)", con);
                    insert.Parameters.AddWithValue("@key", row.Key);
                    insert.Parameters.AddWithValue("@blob", row.Blob);
                    insert.ExecuteNonQuery();
                }
            }
        }

        internal static byte[] Fixed(string text, int length)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            Array.Resize(ref bytes, length);
            return bytes;
        }

        /// <summary>
        /// A 984-byte record as RemapProfile.FromStream reads it.
        /// </summary>
        internal static byte[] MaxMapperBlob(string name)
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write(0);
            w.Write(Fixed(name, 256));
            w.Write(new byte[] { 3, 4, 0, 0 });
            for (var i = 0; i < 30; i++)
            {
                w.Write(new[] { i, 50, 100 + i, 5, 142, i % 2 }.SelectMany(BitConverter.GetBytes).ToArray());
            }
            return stream.ToArray();
        }

        /// <summary>
        /// A 7680-byte record as XAimLayout.FromStream reads it, with values that it writes back
        /// unchanged: a distinct value in every setting, and per row a key, a mouse move and a
        /// DirectInput button, counted 3, then empty slots.
        /// </summary>
        internal static byte[] XAimBlob(string name)
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write(0);
            w.Write((byte)1);
            w.Write(Fixed(name, 256));
            w.Write((byte)0x40);
            w.Write(Fixed("script.gpc", 256));
            w.Write((short)3);
            w.Write(Fixed("abc", 4096));
            for (var row = 0; row < 34; row++)
            {
                w.Write(new[] { 0, 65 + row, 2, -1, 8, 100 + row }.SelectMany(BitConverter.GetBytes).ToArray());
                w.Write(new byte[7 * 8]);
                w.Write(3);
            }
            // smoothness (its third X and Y slots are always 0), acceleration, sensitivity, stickize
            foreach (var value in new double[] { 1, 2, 3, 4, 5, 0, 6, 7, 0, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20 })
            {
                w.Write(value);
            }
            // deadzone
            w.Write(21.0);
            w.Write(22.0);
            w.Write(23.0);
            w.Write(24L);
            return stream.ToArray();
        }

        /// <summary>
        /// A 23804-byte slot record as CronusMemorySlot.MakeSlotData reads it.
        /// </summary>
        internal static byte[] SlotRecord(byte type, string title, string date, string ini = "", params short[] config)
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write(type);
            w.Write(Fixed(title, 256));
            w.Write(Fixed(date, 20));
            w.Write(new byte[41]);
            w.Write(Fixed("Hold A", 256));
            w.Write(Fixed("\x01\x02\x03", 6800));
            w.Write((short)3);
            w.Write(new byte[8]);
            w.Write(Fixed(ini, 16384));
            Array.Resize(ref config, 16);
            foreach (var value in config)
            {
                w.Write(value);
            }
            w.Write(1);
            return stream.ToArray();
        }
    }
}
