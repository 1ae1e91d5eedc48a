/*
 * Holds one input binding as an 8-byte record: a 32-bit input kind followed by a 32-bit value.
 * FromStream reads the pair and ToArray writes it back. On write, ToArray replaces the value for
 * movement kinds and turns unset bindings into two zero words.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace CronusProUpgrade.XAim
{
    public class ButtonMappingData
    {
        public enum InputFlags
        {
            Keyboard = 0x00,
            MouseButton = 0x01,
            MouseUp = 0x02,
            MouseDown = 0x03,
            MouseLeft = 0x04,
            MouseRight = 0x05,
            MouseWheelUp = 0x06,
            MouseWheelDown = 0x07,
            DirectInput = 0x08,
            NotSet = -1
        }

        /// <summary>
        /// Raw second word from the stream; it is written back only for the keyboard, mouse button
        /// and DirectInput kinds.
        /// </summary>
        private readonly int _data;

        public InputFlags InputFlag;

        private ButtonMappingData(int flag, int value)
        {
            InputFlag = (InputFlags)flag;
            _data = value;
        }

        public static ButtonMappingData FromStream(Stream src)
        {
            var buffer = new byte[8];
            // A short read, such as fewer than 8 bytes remaining, yields null, which callers treat
            // as a failed parse.
            if (src.Read(buffer, 0, buffer.Length) != buffer.Length)
            {
                return null;
            }

            var flag = BitConverter.ToInt32(buffer, 0);
            var value = BitConverter.ToInt32(buffer, 4);

            // An all-zero pair is read as NotSet rather than as Keyboard with value 0, so a
            // keyboard binding with value 0 does not survive a read.
            if (flag == value && flag == 0)
            {
                return new ButtonMappingData((int)InputFlags.NotSet, value);
            }

            return new ButtonMappingData(flag, value);
        }

        public byte[] ToArray()
        {
            var outputData = new List<byte>();
            switch (InputFlag)
            {
                case InputFlags.Keyboard:
                case InputFlags.MouseButton:
                case InputFlags.DirectInput:
                    outputData.AddRange(BitConverter.GetBytes((int)InputFlag));
                    outputData.AddRange(BitConverter.GetBytes(_data));
                    break;
                case InputFlags.MouseUp:
                case InputFlags.MouseDown:
                case InputFlags.MouseLeft:
                case InputFlags.MouseRight:
                case InputFlags.MouseWheelUp:
                case InputFlags.MouseWheelDown:
                    // Mouse movement and wheel kinds carry no value, so -1 is written in its
                    // place.
                    outputData.AddRange(BitConverter.GetBytes((int)InputFlag));
                    outputData.AddRange(BitConverter.GetBytes(-1));
                    break;
                // NotSet and any kind outside the enum, such as 9, are written as two zero words,
                // which FromStream reads back as NotSet.
                case InputFlags.NotSet:
                default:
                    outputData.AddRange(BitConverter.GetBytes(0));
                    outputData.AddRange(BitConverter.GetBytes(0));
                    break;
            }

            return outputData.ToArray();
        }
    }
}
