/*
 * Holds smoothing values stored as nine doubles (72 bytes): X, Y and Ratio, then for each axis two
 * multipliers and a last-movement slot. From a stream only X, Y, Ratio and the multipliers are
 * kept. The last-movement values are reset to 0 on construction and on Clone, and are written as
 * 0. FromStream and ToArray use the same slot order.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace CronusProUpgrade.XAim
{
    public class SmoothnessSettings
    {
        /// <summary>
        /// Not carried through the stored record; every path in this class sets it to 0.
        /// </summary>
        public double LastMovementX;

        public double LastMovementY;

        public double MultiplierX1;

        public double MultiplierY1;

        public double MultiplierX2;

        public double MultiplierY2;

        public double Ratio;

        public double X;

        public double Y;

        private SmoothnessSettings(double x, double y, double ratio, double multi1X, double multi2X, double multi1Y, double multi2Y)
        {
            X = x;
            Y = y;
            Ratio = ratio;

            MultiplierX1 = multi1X;
            MultiplierX2 = multi2X;
            LastMovementX = 0;

            MultiplierY1 = multi1Y;
            MultiplierY2 = multi2Y;
            LastMovementY = 0;
        }

        /// <summary>
        /// Defaults: 50 on both axes, all four multipliers 0.5 and ratio 1.
        /// </summary>
        public SmoothnessSettings()
        {
            X = Y = 50;
            MultiplierX1 = MultiplierX2 = 0.5;
            MultiplierY1 = MultiplierY2 = 0.5;
            LastMovementX = LastMovementY = 0;
            Ratio = 1;
        }

        public byte[] ToArray()
        {
            var outputData = new List<byte>();
            outputData.AddRange(BitConverter.GetBytes(X));
            outputData.AddRange(BitConverter.GetBytes(Y));
            outputData.AddRange(BitConverter.GetBytes(Ratio));

            outputData.AddRange(BitConverter.GetBytes(MultiplierX1));
            outputData.AddRange(BitConverter.GetBytes(MultiplierX2));
            // The X last-movement slot is written as 0.0, not as LastMovementX.
            outputData.AddRange(BitConverter.GetBytes(0.0));

            outputData.AddRange(BitConverter.GetBytes(MultiplierY1));
            outputData.AddRange(BitConverter.GetBytes(MultiplierY2));
            outputData.AddRange(BitConverter.GetBytes(0.0));
            return outputData.ToArray();
        }

        public static SmoothnessSettings FromStream(Stream src)
        {
            var buffer = new byte[8];

            if (src.Read(buffer, 0, buffer.Length) != buffer.Length)
            {
                return null;
            }
            var x = BitConverter.ToDouble(buffer, 0);

            if (src.Read(buffer, 0, buffer.Length) != buffer.Length)
            {
                return null;
            }
            var y = BitConverter.ToDouble(buffer, 0);

            if (src.Read(buffer, 0, buffer.Length) != buffer.Length)
            {
                return null;
            }
            var ratio = BitConverter.ToDouble(buffer, 0);

            if (src.Read(buffer, 0, buffer.Length) != buffer.Length)
            {
                return null;
            }
            var multi1X = BitConverter.ToDouble(buffer, 0);
            if (src.Read(buffer, 0, buffer.Length) != buffer.Length)
            {
                return null;
            }
            var multi2X = BitConverter.ToDouble(buffer, 0);
            // This read consumes the stored X last-movement slot and drops its value.
            if (src.Read(buffer, 0, buffer.Length) != buffer.Length)
            {
                return null;
            }

            if (src.Read(buffer, 0, buffer.Length) != buffer.Length)
            {
                return null;
            }
            var multi1Y = BitConverter.ToDouble(buffer, 0);
            if (src.Read(buffer, 0, buffer.Length) != buffer.Length)
            {
                return null;
            }
            var multi2Y = BitConverter.ToDouble(buffer, 0);
            // Consumes the Y last-movement slot; the value is dropped, but a short read here still
            // fails the whole parse.
            if (src.Read(buffer, 0, buffer.Length) != buffer.Length)
            {
                return null;
            }

            return new SmoothnessSettings(x, y, ratio, multi1X, multi2X, multi1Y, multi2Y);
        }

        /// <summary>
        /// Copies the settings in place and clears both last-movement values instead of copying
        /// them.
        /// </summary>
        public void Clone(SmoothnessSettings other)
        {
            X = other.X;
            Y = other.Y;
            Ratio = other.Ratio;

            MultiplierX1 = other.MultiplierX1;
            MultiplierX2 = other.MultiplierX2;
            LastMovementX = 0.0;

            MultiplierY1 = other.MultiplierY1;
            MultiplierY2 = other.MultiplierY2;
            LastMovementY = 0.0;
        }
    }
}
