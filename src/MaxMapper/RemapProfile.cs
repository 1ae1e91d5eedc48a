/*
 * Holds one remap profile (a name, console and controller bytes, and 30 button mappings) and
 * converts it between the old database blob layout and the new file record. FromStream reads the
 * old layout and returns null for any short or failing blob. ToByteArray writes the new record,
 * and a static counter gives every constructed profile its Id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace CronusProUpgrade.MaxMapper
{
    public class RemapProfile
    {
        /// <summary>
        /// Shared by all instances, so Ids run 0, 1, 2 in construction order across the whole run,
        /// including profiles FromStream builds and then discards.
        /// </summary>
        private static int _index;
        public readonly int Id;
        public ButtonMapping[] Mappings = new ButtonMapping[30];
        public ConsoleType Console;
        public ControllerType Controller;

        public RemapProfile(string name, bool newRemap = false)
        {
            Name = name;
            Id = _index++;
            // Only a new remap gets defaults: PS4 console and controller, and mapping i pointing
            // at button i with fixed midpoint, sensitivity, deadzone and stickize values.
            if (!newRemap) return;
            Controller = ControllerType.Ps4;
            Console = ConsoleType.Ps4;
            for (int i = 0; i < Mappings.Length; i++)
            {
                Mappings[i] = new ButtonMapping
                {
                    Button = i,
                    MidPoint = 50,
                    Sensitivity = 100,
                    Deadzone = 0,
                    Invert = false,
                    Stickize = 142
                };
            }
        }

        public string Name { get; set; }

        public static RemapProfile FromStream(Stream src)
        {
            try
            {
                // These four bytes only have to be present; their value is not kept. The old
                // layout is 4 bytes, a 256-byte UTF-8 name, console, controller, two skipped
                // bytes, then 30 mappings of 24 bytes each, 984 bytes in all.
                var data = new byte[4];
                if (src.Read(data, 0, data.Length) != data.Length)
                {
                    return null;
                }
                var nameData = new byte[256];
                if (src.Read(nameData, 0, nameData.Length) != nameData.Length)
                {
                    return null;
                }
                // The name field is zero-padded, so the text is cut at the first NUL; a name that
                // fills all 256 bytes has no NUL and is kept whole.
                var name = Encoding.UTF8.GetString(nameData);
                if (name.Contains('\0'))
                {
                    name = name.Remove(name.IndexOf('\0'));
                }
                var profile = new RemapProfile(name)
                {
                    Console = (ConsoleType) src.ReadByte(),
                    Controller = (ControllerType) src.ReadByte()
                };
                src.ReadByte();
                src.ReadByte();
                for (var i = 0; i < profile.Mappings.Length; i++)
                {
                    // A blob that runs short of 30 mappings is dropped, as in XAimLayout.FromStream.
                    profile.Mappings[i] = ButtonMapping.FromStream(src);
                    if (profile.Mappings[i] == null)
                    {
                        return null;
                    }
                }
                return profile;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The new record is four fixed header bytes, the Id, the name forced to 256 bytes,
        /// console, controller, two zero bytes and the 30 mappings, 988 bytes in all. Every mapping
        /// must be set, or mapping.GetBytes throws.
        /// </summary>
        public byte[] ToByteArray()
        {
            var data = new List<byte>
            {
                0x43, 0x50, 0x46, 0x02
            };
            data.AddRange(BitConverter.GetBytes(Id));
            var bytes = Encoding.UTF8.GetBytes(Name);
            // Longer names are cut at 256 bytes, which can split a multi-byte character; shorter
            // ones are zero-padded.
            if (bytes.Length != 256)
            {
                Array.Resize(ref bytes, 256);
            }
            data.AddRange(bytes);
            data.Add((byte) Console);
            data.Add((byte) Controller);
            data.Add(0);
            data.Add(0);
            foreach (var mapping in Mappings)
            {
                data.AddRange(mapping.GetBytes());
            }
            return data.ToArray();
        }

        public enum ConsoleType : byte
        {
            Ps3 = 0x00,
            Xbox360 = 0x01,
            Ps4 = 0x03,
            XboxOne = 0x04
        }

        public enum ControllerType : byte
        {
            Ps3 = 0x00,
            Xbox360 = 0x01,
            Wii = 0x02,
            Ps4 = 0x03,
            XboxOne = 0x04
        }
    }
}
