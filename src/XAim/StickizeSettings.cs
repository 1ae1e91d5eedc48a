/*
 * Holds seven doubles stored as a 56-byte record in the order X, Y, Ratio, MultiplierX, UnknownX,
 * MultiplierY, UnknownY. FromStream reads that order and returns null if any 8-byte read comes up
 * short. ToArray writes the same order, and Clone copies every field from another instance in
 * place. Unlike SmoothnessSettings, all stored slots are kept.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace CronusProUpgrade.XAim
{
    public class StickizeSettings
    {
        public double MultiplierX;

        public double MultiplierY;

        public double Ratio;

        /// <summary>
        /// Read and written back unchanged; nothing in this class uses its value.
        /// </summary>
        public double UnknownX;

        public double UnknownY;

        public double X;

        public double Y;

        /// <summary>
        /// Parameters follow the stored order, so FromStream can pass values along as it reads
        /// them.
        /// </summary>
        private StickizeSettings(double x, double y, double ratio, double multiX, double unkX, double multiY, double unkY)
        {
            X = x;
            Y = y;
            Ratio = ratio;

            MultiplierX = multiX;
            UnknownX = unkX;

            MultiplierY = multiY;
            UnknownY = unkY;
        }

        /// <summary>
        /// Defaults: 142 on both axes, ratio 1, multipliers 1.42, and 1 in both UnknownX and
        /// UnknownY.
        /// </summary>
        public StickizeSettings()
        {
            X = Y = 142;
            Ratio = 1;
            MultiplierX = MultiplierY = 1.42;
            UnknownX = UnknownY = 1;
        }

        /// <summary>
        /// The per-axis pairs are interleaved (MultiplierX, UnknownX, then MultiplierY, UnknownY)
        /// rather than grouped by kind.
        /// </summary>
        public byte[] ToArray()
        {
            var outputData = new List<byte>();
            outputData.AddRange(BitConverter.GetBytes(X));
            outputData.AddRange(BitConverter.GetBytes(Y));
            outputData.AddRange(BitConverter.GetBytes(Ratio));

            outputData.AddRange(BitConverter.GetBytes(MultiplierX));
            outputData.AddRange(BitConverter.GetBytes(UnknownX));

            outputData.AddRange(BitConverter.GetBytes(MultiplierY));
            outputData.AddRange(BitConverter.GetBytes(UnknownY));
            return outputData.ToArray();
        }

        public static StickizeSettings FromStream(Stream src)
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
            var multiX = BitConverter.ToDouble(buffer, 0);

            if (src.Read(buffer, 0, buffer.Length) != buffer.Length)
            {
                return null;
            }
            var unkX = BitConverter.ToDouble(buffer, 0);

            if (src.Read(buffer, 0, buffer.Length) != buffer.Length)
            {
                return null;
            }
            var multiY = BitConverter.ToDouble(buffer, 0);

            if (src.Read(buffer, 0, buffer.Length) != buffer.Length)
            {
                return null;
            }
            var unkY = BitConverter.ToDouble(buffer, 0);

            return new StickizeSettings(x, y, ratio, multiX, unkX, multiY, unkY);
        }

        /// <summary>
        /// Copies in place because XAimLayout holds this object in a readonly field.
        /// </summary>
        public void Clone(StickizeSettings other)
        {
            X = other.X;
            Y = other.Y;
            Ratio = other.Ratio;

            MultiplierX = other.MultiplierX;
            UnknownX = other.UnknownX;

            MultiplierY = other.MultiplierY;
            UnknownY = other.UnknownY;
        }
    }
}
