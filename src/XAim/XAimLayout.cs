/*
 * Reads and writes an X-Aim layout record. The record holds a lock flag, name, output console, GPC
 * file name and data, and a 34 by 10 grid of button mappings with a count per row. Smoothness,
 * acceleration, sensitivity, stickize and deadzone settings follow. FromStream parses these in
 * order, hands each settings block to its class, and builds a layout with a fresh Id. ToByteArray
 * writes four constant bytes and the Id, then the same fields in the same order. Every read
 * failure, including an exception, becomes null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace CronusProUpgrade.XAim
{
    public class XAimLayout
    {
        /// <summary>
        /// Backed by a byte; FromStream casts any byte to it, so values without a name pass through
        /// unchanged.
        /// </summary>
        public enum OutputConsoleType : byte
        {
            Ps3 = 0x10, Ps3Red = 0x11,
            Xb360 = 0x20, Xb360Red = 0x21,
            Ps4 = 0x40, Xb1 = 0x80
        }

        /// <summary>
        /// Shared by all layouts and incremented on each construction, so Ids run 0, 1, 2 and on in
        /// creation order within one run, whatever Ids the input held.
        /// </summary>
        public static int IdCounter;

        public readonly RatioXandYSettings Acceleration = new RatioXandYSettings();

        /// <summary>
        /// Number of used slots in each of the 34 mapping rows; slots at or beyond this count are
        /// forced to NotSet on read.
        /// </summary>
        public readonly int[] ButtonMappingsCount;

        public readonly DeadzoneSettings Deadzone = new DeadzoneSettings();

        /// <summary>
        /// Fixed 4096-byte buffer; GpcSize says how many of its bytes are meaningful.
        /// </summary>
        public readonly byte[] GpcData = new byte[4096];

        public readonly RatioXandYSettings Sensitivity = new RatioXandYSettings();

        public readonly SmoothnessSettings Smoothness = new SmoothnessSettings();

        public readonly StickizeSettings Stickize = new StickizeSettings();

        public bool EditingLocked;

        public string GpcName;

        public short GpcSize;

        public int Id;

        public OutputConsoleType OutputConsole;

        private XAimLayout(string name, bool editLock, int[] cnt, ButtonMappingData[,] mappings)
        {
            Id = IdCounter++;
            Name = name;
            EditingLocked = editLock;
            ButtonMappings = mappings;
            ButtonMappingsCount = cnt;
            GpcName = "";
        }

        public readonly ButtonMappingData[,] ButtonMappings;

        public string Name
        {
            get;
            set;
        }

        public static XAimLayout FromStream(Stream src)
        {
            try
            {
                var buffer = new byte[4];
                // These four bytes are read and dropped; the layout takes a new Id from IdCounter
                // instead.
                if (src.Read(buffer, 0, buffer.Length) != buffer.Length)
                {
                    return null;
                }
                var isLocked = src.ReadByte() != 0;

                var name = new byte[256];
                if (src.Read(name, 0, name.Length) != name.Length)
                {
                    return null;
                }
                // The 256-byte field is decoded in full and cut at the first NUL, so "abc"
                // followed by 253 zero bytes becomes "abc".
                var nameStr = Encoding.UTF8.GetString(name);
                if (nameStr.Contains('\0'))
                {
                    nameStr = nameStr.Remove(nameStr.IndexOf('\0'));
                }

                var outputConsole = (OutputConsoleType)src.ReadByte();

                // Reuses the 256-byte buffer for the GPC file name, which works because nameStr
                // has already been decoded.
                if (src.Read(name, 0, name.Length) != name.Length)
                {
                    return null;
                }
                var fileName = Encoding.UTF8.GetString(name);
                if (fileName.Contains('\0'))
                {
                    fileName = fileName.Remove(fileName.IndexOf('\0'));
                }

                var byteBuffer = new byte[2];
                if (src.Read(byteBuffer, 0, byteBuffer.Length) != byteBuffer.Length)
                {
                    return null;
                }
                var gpcSize = BitConverter.ToInt16(byteBuffer, 0);

                var gpcData = new byte[4096];
                if (src.Read(gpcData, 0, gpcData.Length) != gpcData.Length)
                {
                    return null;
                }
                // Each row holds 10 mappings of 8 bytes plus a 4-byte count, which is 84 bytes per
                // row and 2856 bytes for all 34 rows.
                var mappings = new ButtonMappingData[34, 10];
                var mappingsCount = new int[34];

                for (var x = 0; x < 34; x++)
                {
                    for (var y = 0; y < 10; y++)
                    {
                        mappings[x, y] = ButtonMappingData.FromStream(src);
                        if (mappings[x, y] == null)
                        {
                            return null;
                        }
                    }

                    var countArr = new byte[4];
                    if (src.Read(countArr, 0, countArr.Length) != countArr.Length)
                    {
                        return null;
                    }

                    mappingsCount[x] = BitConverter.ToInt32(countArr, 0);
                    // With a count of 3, slots 3 to 9 become NotSet. A count of 10 or more changes
                    // nothing, and a negative count makes the indexer throw, which the catch turns
                    // into null.
                    for (var xx = mappingsCount[x]; xx < 10; xx++)
                    {
                        mappings[x, xx].InputFlag = ButtonMappingData.InputFlags.NotSet;
                    }
                }

                var smoothness = SmoothnessSettings.FromStream(src);
                if (smoothness == null)
                {
                    return null;
                }

                var accel = RatioXandYSettings.FromStream(src);
                if (accel == null)
                {
                    return null;
                }

                var sense = RatioXandYSettings.FromStream(src);
                if (sense == null)
                {
                    return null;
                }

                var stickize = StickizeSettings.FromStream(src);
                if (stickize == null)
                {
                    return null;
                }

                var deadzone = DeadzoneSettings.FromStream(src);
                if (deadzone == null)
                {
                    return null;
                }

                // Settings are copied into the instances the field initialisers already created,
                // since those fields are readonly.
                var result = new XAimLayout(nameStr, isLocked, mappingsCount, mappings) { OutputConsole = outputConsole };
                result.LoadGpc(fileName, gpcData, gpcSize);

                result.Smoothness.Clone(smoothness);
                result.Acceleration.Clone(accel);
                result.Sensitivity.Clone(sense);
                result.Stickize.Clone(stickize);
                result.Deadzone.Clone(deadzone);
                return result;
            }
            catch
            {
                // Any exception during parsing, such as a stream error or an out-of-range mapping
                // index, yields null just like a short read.
                return null;
            }
        }

        /// <summary>
        /// A null data clears both name and size. Otherwise up to 4096 bytes are copied into
        /// GpcData, and GpcSize is the given size or, when size is -1, the data length; for
        /// example, 300 bytes gives 300.
        /// </summary>
        public void LoadGpc(string name, byte[] data = null, short size = -1)
        {
            GpcName = name;
            if (data == null)
            {
                GpcName = "";
                GpcSize = 0;
                return;
            }

            // Bytes past the copied length keep their previous contents.
            Array.Copy(data, 0, GpcData, 0, Math.Min(data.Length, GpcData.Length));
            if (size == -1)
            {
                GpcSize = (short)data.Length;
            }
            else
            {
                GpcSize = size;
            }
        }

        public byte[] ToByteArray()
        {
            var outputData = new List<byte>();
            // Four constant bytes are written ahead of the Id.
            outputData.AddRange(new byte[] { 0x47, 0x4C, 0x46, 0x01 });

            outputData.AddRange(BitConverter.GetBytes(Id));
            outputData.Add((byte)(EditingLocked ? 1 : 0));

            var name = Encoding.UTF8.GetBytes(Name);
            // Resize pads a short UTF-8 name with zero bytes to exactly 256, which the NUL
            // trimming in FromStream removes again, and cuts a longer one at 256 bytes.
            if (name.Length != 256)
            {
                Array.Resize(ref name, 256);
            }
            outputData.AddRange(name);

            outputData.Add((byte)OutputConsole);

            name = Encoding.UTF8.GetBytes(GpcName);
            if (name.Length != 256)
            {
                Array.Resize(ref name, 256);
            }
            outputData.AddRange(name);

            outputData.AddRange(BitConverter.GetBytes(GpcSize));

            outputData.AddRange(GpcData);

            for (var x = 0; x < 34; x++)
            {
                for (var y = 0; y < 10; y++)
                {
                    // Every grid cell must be non-null here, as FromStream ensures; each cell adds
                    // 8 bytes.
                    outputData.AddRange(ButtonMappings[x, y].ToArray());
                }

                outputData.AddRange(BitConverter.GetBytes(ButtonMappingsCount[x]));
            }

            outputData.AddRange(Smoothness.ToArray());
            outputData.AddRange(Acceleration.ToArray());
            outputData.AddRange(Sensitivity.ToArray());
            outputData.AddRange(Stickize.ToArray());
            outputData.AddRange(Deadzone.ToArray());

            return outputData.ToArray();
        }
    }
}
