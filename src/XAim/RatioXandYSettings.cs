/*
 * Holds an X, Y and Ratio triple as three doubles in a 24-byte record; XAimLayout keeps one
 * instance for acceleration and another for sensitivity. FromStream reads X, Y and Ratio in that
 * order and returns null on any short read. ToArray writes the same order, and Clone copies values
 * into an existing instance.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace CronusProUpgrade.XAim
{
    public class RatioXandYSettings
    {
        public double Ratio;

        public double X;

        public double Y;

        private RatioXandYSettings(double x, double y, double ratio)
        {
            X = x;
            Y = y;
            Ratio = ratio;
        }

        /// <summary>
        /// All three values default to 1.
        /// </summary>
        public RatioXandYSettings()
        {
            X = Y = Ratio = 1;
        }

        public byte[] ToArray()
        {
            var outputData = new List<byte>();
            outputData.AddRange(BitConverter.GetBytes(X));
            outputData.AddRange(BitConverter.GetBytes(Y));
            outputData.AddRange(BitConverter.GetBytes(Ratio));
            return outputData.ToArray();
        }

        public static RatioXandYSettings FromStream(Stream src)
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

            return new RatioXandYSettings(x, y, ratio);
        }

        /// <summary>
        /// Copies the fields in place, so the readonly references in XAimLayout keep pointing at
        /// this object.
        /// </summary>
        public void Clone(RatioXandYSettings other)
        {
            X = other.X;
            Y = other.Y;
            Ratio = other.Ratio;
        }
    }
}
