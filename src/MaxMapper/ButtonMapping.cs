/*
 * Reads and writes one button mapping as a fixed 24-byte record of six 32-bit integers. The record
 * order is Button, MidPoint, Sensitivity, Deadzone, Stickize, Invert, which differs from the order
 * the fields are declared in.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace CronusProUpgrade.MaxMapper
{
    public class ButtonMapping
    {
        public int Button;
        public int Deadzone;
        public bool Invert;
        public int MidPoint;
        public int Sensitivity;
        public int Stickize;

        /// <summary>
        /// A stream that yields fewer than 24 bytes gives null, and RemapProfile.FromStream then
        /// drops the whole profile. Invert is true only when its integer is exactly 1.
        /// </summary>
        internal static ButtonMapping FromStream(Stream src)
        {
            var data = new byte[24];
            if (src.Read(data, 0, data.Length) != data.Length)
            {
                return null;
            }
            return new ButtonMapping
            {
                Button = BitConverter.ToInt32(data, 0),
                MidPoint = BitConverter.ToInt32(data, 4),
                Sensitivity = BitConverter.ToInt32(data, 8),
                Deadzone = BitConverter.ToInt32(data, 12),
                Stickize = BitConverter.ToInt32(data, 16),
                Invert = BitConverter.ToInt32(data, 20) == 1
            };
        }

        /// <summary>
        /// Writes the same order FromStream reads, always 24 bytes, with Invert as 1 or 0 and
        /// BitConverter's machine byte order.
        /// </summary>
        public byte[] GetBytes()
        {
            var data = new List<byte>();
            data.AddRange(BitConverter.GetBytes(Button));
            data.AddRange(BitConverter.GetBytes(MidPoint));
            data.AddRange(BitConverter.GetBytes(Sensitivity));
            data.AddRange(BitConverter.GetBytes(Deadzone));
            data.AddRange(BitConverter.GetBytes(Stickize));
            data.AddRange(BitConverter.GetBytes(Invert ? 1 : 0));
            return data.ToArray();
        }
    }
}
