/*
 * Holds four deadzone values stored as a 32-byte record: X, Y and Ratio as doubles, then Shape as
 * a 64-bit integer. FromStream reads them in that order and ToArray writes them in the same order.
 * Clone copies another instance into an existing one.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace CronusProUpgrade.XAim
{
    public class DeadzoneSettings
    {
        public double Ratio;

        public long Shape;

        public double X;

        public double Y;

        private DeadzoneSettings(double x, double y, double ratio, long shape)
        {
            X = x;
            Y = y;
            Ratio = ratio;
            Shape = shape;
        }

        /// <summary>
        /// Defaults used when no record has been read: 20 on both axes, ratio 1 and shape 0.
        /// </summary>
        public DeadzoneSettings()
        {
            X = Y = 20;
            Ratio = 1;
            Shape = 0;
        }

        public byte[] ToArray()
        {
            var outputData = new List<byte>();
            outputData.AddRange(BitConverter.GetBytes(X));
            outputData.AddRange(BitConverter.GetBytes(Y));
            outputData.AddRange(BitConverter.GetBytes(Ratio));
            outputData.AddRange(BitConverter.GetBytes(Shape));
            return outputData.ToArray();
        }

        public static DeadzoneSettings FromStream(Stream src)
        {
            var buffer = new byte[8];

            // Each field needs a full 8-byte read; any short read returns null and discards the
            // fields already read.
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
            var shape = BitConverter.ToInt64(buffer, 0);

            return new DeadzoneSettings(x, y, ratio, shape);
        }

        /// <summary>
        /// Copies values into this instance instead of replacing it, because XAimLayout holds its
        /// settings in readonly fields.
        /// </summary>
        public void Clone(DeadzoneSettings other)
        {
            X = other.X;
            Y = other.Y;
            Ratio = other.Ratio;
            Shape = other.Shape;
        }
    }
}
