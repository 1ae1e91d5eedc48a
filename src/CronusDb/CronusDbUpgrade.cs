/*
 * Reads the Cronus.db SQLite file, decodes the slots blob of the Programmer row with ID 4, parses
 * up to nine memory slots from it and saves each one through SlotRecall, then deletes the database
 * when asked. Process drives the work. GetDbPath finds the file, DecryptBlob undoes the byte
 * scrambling, and CronusMemorySlot.MakeSlotData reads the slots one after another from a single
 * stream. GetGamePackConfig turns a gamepack slot's INI text into option objects. EncryptBlob is
 * the exact inverse of DecryptBlob, and every failure is printed to the console rather than thrown
 * to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Cronus.Programmer;
using IniParser.Model;
using IniParser.Parser;

namespace CronusProUpgrade.CronusDb
{
    static class CronusDbUpgrade
    {
        /// <summary>
        /// Decrypt Blob of data.
        /// </summary>
        public static byte[] DecryptBlob(byte[] data)
        {
            // Decoding runs from the last byte down, so when byte l is restored its predecessor
            // still holds the encoded value that EncryptBlob chained it with. The array is changed
            // in place and the same array is returned. A blob shorter than two bytes makes the
            // first pass index position -1 and throw IndexOutOfRangeException.
            int l = data.Length - 1;
            do
            {
                // Removes the position mask, l XOR (l >> 6) cut to a byte: for l = 5 that is 5,
                // for l = 70 it is 70 ^ 1 = 71, and for l = 300 it is 296, which is kept as 40.
                data[l] ^= (byte)(l ^ l >> 6);
                // XORing with the still-encoded previous byte undoes the chaining; l is
                // decremented here, so the result is stored back at l + 1, and the loop stops once
                // l reaches 0.
                var saved = data[l] ^ data[--l];
                data[l + 1] = (byte)saved;
            } while (l > 0);
            // Byte 0 has no mask and no chain, only this fixed XOR, which matches the first step
            // of EncryptBlob.
            data[0] ^= 0x69;
            return data;
        }
        /// <summary>
        /// Encrypt Blob of data.
        /// </summary>
        public static byte[] EncryptBlob(byte[] data)
        {
            // Works front to back in place: each byte is XORed with the already encoded byte
            // before it and then with the position mask i ^ (i >> 6) as a byte, so every output
            // byte depends on all earlier ones. Example: plain [p0, p1] becomes [p0 ^ 0x69, (p0 ^
            // 0x69) ^ p1 ^ 1].
            data[0] ^= 0x69;
            for (int i = 1; i < data.Length; i++)
            {
                data[i] = (byte)(data[i - 1] ^ data[i]);
                data[i] ^= (byte)(i ^ i >> 6);
            }
            return data;
        }

        /// <summary>
        /// Returns an empty string when the file is missing; the File.Exists check in Process is
        /// false for that and reports the database as not found.
        /// </summary>
        private static string GetDbPath()
        {
            var dbPath = Program.GetCronusPath("Cronus.db");
            return File.Exists(dbPath) ? dbPath : "";
        }

        /// <summary>
        /// doDelete is a local copy, so clearing it on a truncated blob only keeps the database for
        /// this run. Any exception that escapes to the outer catch, such as an empty query result
        /// or a null slots blob, skips the delete and leaves the file in place.
        /// </summary>
        internal static void Process(bool doDelete)
        {
            try
            {
                var path = GetDbPath();

                Console.WriteLine("Cronus DB Conversion started...");
                Console.WriteLine("Checking for Cronus DB...");
                // Convert database
                if (File.Exists(path))
                {
                    Console.WriteLine("Cronus DB Located at: {0}", path);
                    Console.WriteLine("Attempting to open connection...");

                    var slots = 0;

                    // The connection, table, command and reader are all disposed before the delete
                    // further down, so the SQLite file is no longer held open when it is removed.
                    using (var con = new SQLiteConnection("Data Source=\"" + path + "\";Version=3;"))
                    {
                        con.Open();

                        if ((con.State & ConnectionState.Open) != 0)
                        {
                            Console.WriteLine("Database opened OK!");

                            using (var table = new DataTable())
                            {
                                using (var cmd = new SQLiteCommand("SELECT * FROM Programmer WHERE ID == 4", con))
                                {
                                    Console.WriteLine("Fetching Database Content...");

                                    using (var rd = cmd.ExecuteReader())
                                    {
                                        table.Load(rd);

                                        // Process first row (startup slot).

                                        Console.WriteLine("Decrypting slots blob...");
                                        // Only the first returned row is used; with no rows,
                                        // Select()[0] throws and the outer catch reports the
                                        // failure.
                                        var data = DecryptBlob(table.Select()[0]["slots"] as byte[]);

                                        Console.WriteLine("Exporting slot data...");
                                        var dtslots = new List<CronusMemorySlot>();
                                        // All nine slots come from this one stream, so each
                                        // MakeSlotData call continues from the position the
                                        // previous call left.
                                        using (var stream = new MemoryStream(data))
                                        {
                                            for (int i = 0; i < 9; i++)
                                            {
                                                try
                                                {
                                                    // Slots are numbered 1 to 9; a null result leaves
                                                    // that number out of the export.
                                                    var slot = CronusMemorySlot.MakeSlotData(stream, i + 1);
                                                    if (slot != null)
                                                    {
                                                        dtslots.Add(slot);
                                                    }
                                                }
                                                catch (Exception e)
                                                {
                                                    // Running out of data flags the database as possibly
                                                    // corrupt and keeps it on disk, but the loop still
                                                    // tries the remaining slot numbers and saves
                                                    // whatever was read. Any other exception is printed,
                                                    // and only that slot is skipped.
                                                    if (e is EndOfStreamException)
                                                    {
                                                        Console.WriteLine(
                                                            "ERROR: Possibly corrupt Cronus.DB detected... it'll be ignored and left alone...");
                                                        doDelete = false;
                                                    }
                                                    else
                                                    {
                                                        Console.WriteLine(e);
                                                    }
                                                }
                                            }
                                        }
                                        // slots counts every slot handed to SlotRecall, not the
                                        // nine attempts.
                                        foreach (var dtslot in dtslots)
                                        {
                                            slots++;
                                            if (dtslot.IsGamepack)
                                            {
                                                // The gamepack config values are paired with their
                                                // positions, so values [7, 0, 3] become (0, 7), (1,
                                                // 0), (2, 3).
                                                new SlotRecall(GetGamePackConfig(dtslot.GamePackConfigIniData), dtslot.GamePackConfigData.Select((t, i) => new KeyValuePair<int, int>(i, t)).ToArray(), dtslot.GamepackInstructions, dtslot).Save();
                                            }
                                            else
                                            {
                                                new SlotRecall(null, null, null, dtslot).Save();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Reached only if no exception escaped above; a truncated blob has already
                    // cleared doDelete, so in that case the file stays.
                    if (doDelete)
                        File.Delete(path);
                    Console.WriteLine("Cronus DB Export completed... Slots used: {0}", slots);
                }
                else
                {
                    Console.WriteLine("Cronus DB Not Found...");
                }
                // End convert database
            }
            catch (Exception ex)
            {
                Console.WriteLine("Cronus DB Conversion failed with the following error:");
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Builds one option object per INI section. A section that fails to convert is dropped on
        /// its own, and text that fails to parse at all yields an empty array rather than an
        /// exception.
        /// </summary>
        private static GamePackConfig[] GetGamePackConfig(string data)
        {
            var ret = new List<GamePackConfig>();
            var dataParser = new IniDataParser();
            try
            {
                var parsedData = dataParser.Parse(data);
                foreach (var section in parsedData.Sections)
                {
                    try
                    {
                        // The option number is the section name after the first colon, so
                        // "option:3" gives 3. With no colon, IndexOf returns -1 and the whole name
                        // is converted. A non-number or a value outside 0 to 255 throws and drops
                        // the section.
                        var optionNum = Convert.ToByte(section.SectionName.Substring(section.SectionName.IndexOf(':') + 1));
                        var optionCount = Convert.ToInt32(section.Keys["options"]);
                        // A count above 1 builds a multi-choice entry from the opt keys: "opt2"
                        // becomes choice 2, and "options" is excluded even though it also starts
                        // with "opt". A count of 0 or 1 builds a slider from default, minimum,
                        // maximum and step.
                        if (optionCount > 1)
                        {
                            // Switch
                            ret.Add(new GamePackConfigMultiChoice(optionNum,
                                section.Keys["name"], optionCount,
                                section.Keys.Where(key => key.KeyName.StartsWith("opt"))
                                    .Where(key => key.KeyName != "options")
                                    .Select(
                                        key =>
                                            new KeyValuePair<int, string>(
                                                Convert.ToInt32(key.KeyName.Substring(3)), key.Value)).ToArray()));
                        }
                        else
                        {
                            // Slider
                            var tDefault = Convert.ToInt32(section.Keys["default"]);
                            var tMin = Convert.ToInt32(section.Keys["minimum"]);
                            var tMax = Convert.ToInt32(section.Keys["maximum"]);
                            var tStep = Convert.ToInt32(section.Keys["step"]);
                            ret.Add(new GamePackConfigRange(optionNum,
                                section.Keys["name"], optionCount, tDefault, tMin, tMax, tStep));
                        }
                    }
                    catch (Exception)
                    {
                        // skip bad option.
                    }
                }
            }
            catch (Exception)
            {
                // skip parsing completly
            }
            return ret.ToArray();
        }
    }
}
