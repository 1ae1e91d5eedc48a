/*
 * Parses one fixed-size slot record from a binary stream into a CronusMemorySlot. MakeSlotData
 * reads every field in order, including reserved and skipped blocks, so the stream ends at the
 * next record even when the slot is then rejected. GetCleanString handles the fixed-width text
 * fields. Any short read raises EndOfStreamException, and empty, untitled, undated or zero-length
 * slots come back as null.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Cronus.Programmer;
using CronusProUpgrade.Properties;
using IniParser.Model;
using IniParser;
using System.Text;

namespace CronusProUpgrade.CronusDb
{
    public class CronusMemorySlot
    {
        public byte[] ByteCode;
        public string Date;
        public string DateIcon;
        public string GamepackInstructions;
        public bool IsGamepack;
        public bool ShouldFlashConfig;
        public int SlotNumber;
        public string Title;
        public System.Drawing.Bitmap TypeIcon;

        public string GamePackConfigIniData;
        public short[] GamePackConfigData;

        /// <summary>
        /// Reads exactly len bytes, decodes them as UTF-8 and cuts at the first NUL, so bytes
        /// "AB\0\0" give "AB"; a short read throws.
        /// </summary>
        private static string GetCleanString(ref Stream data, int len)
        {
            var sbuf = new byte[len];
            if (data.Read(sbuf, 0, sbuf.Length) != sbuf.Length)
            {
                throw new EndOfStreamException();
            }
            var str = System.Text.Encoding.UTF8.GetString(sbuf);
            if (str.Contains('\0'))
            {
                str = str.Remove(str.IndexOf('\0'));
            }
            return str;
        }

        public static CronusMemorySlot MakeSlotData(Stream data, int slot)
        {
            // ReadByte returns -1 at the end of the stream, which casts to Error.
            var slotType = (SlotDataType) data.ReadByte();
            if (slotType == SlotDataType.Error)
            {
                throw new EndOfStreamException();
            }

            // Field widths in read order are type 1, title 256, date 20, skipped 41, instructions
            // 256, bytecode 6800, length 2, reserved 4 and 4, config text 16384, config values 32
            // and flag 4, so each record takes 23804 bytes.
            var nSlot = new CronusMemorySlot
            {
                SlotNumber = slot,
                Title = GetCleanString(ref data, 256),
                Date = GetCleanString(ref data, 20)
            };

            // Junk
            GetCleanString(ref data, 41);

            nSlot.GamepackInstructions = GetCleanString(ref data, 256);

            nSlot.ByteCode = new byte[6800];
            if (data.Read(nSlot.ByteCode, 0, nSlot.ByteCode.Length) != nSlot.ByteCode.Length)
            {
                throw new EndOfStreamException();
            }

            var bcLenBuff = new byte[2];
            if (data.Read(bcLenBuff, 0, bcLenBuff.Length) != bcLenBuff.Length)
            {
                throw new EndOfStreamException();
            }
            // The stored length trims the fixed 6800-byte area to the real bytecode, so a value of
            // 1200 keeps the first 1200 bytes; BitConverter uses the machine's byte order.
            var bytecodeLen = BitConverter.ToInt16(bcLenBuff, 0);
            Array.Resize(ref nSlot.ByteCode, bytecodeLen);

            var buf = new byte[4];
            if (data.Read(buf, 0, buf.Length) != buf.Length) throw new EndOfStreamException(); // Reserved
            if (data.Read(buf, 0, buf.Length) != buf.Length) throw new EndOfStreamException(); // Reserved

            nSlot.GamePackConfigIniData = GetCleanString(ref data, 16384);

            var gpConfData = new List<short>();
            // Each of the eight 4-byte reads yields two 16-bit values, giving sixteen entries in
            // all.
            for (var i = 0; i < 8; i++)
            {
                if (data.Read(buf, 0, buf.Length) != buf.Length)
                {
                    throw new EndOfStreamException();
                }
                gpConfData.Add(BitConverter.ToInt16(buf, 0));
                gpConfData.Add(BitConverter.ToInt16(buf, 2));
            }
            nSlot.GamePackConfigData = gpConfData.ToArray();

            if (data.Read(buf, 0, buf.Length) != buf.Length)
            {
                throw new EndOfStreamException();
            }

            nSlot.ShouldFlashConfig = BitConverter.ToInt32(buf, 0) != 0;

            nSlot.IsGamepack = false;
            nSlot.DateIcon = "pack://application:,,,/Cronus;component/Resources/Icons/Slots/CompileDateIcon.png";
            // Type values not listed here keep a null TypeIcon but are not rejected by this
            // switch.
            switch (slotType)
            {
                case SlotDataType.Empty:
                    // Empty slots are discarded only after the whole record has been consumed.
                    return null;

                case SlotDataType.GpcScript:
                    nSlot.TypeIcon = Resources.GpcScriptIcon;
                    break;

                case SlotDataType.Gamepack:
                    nSlot.TypeIcon = Resources.GamepackIcon;
                    nSlot.IsGamepack = true;
                    nSlot.DateIcon = "pack://application:,,,/Cronus;component/Resources/Icons/Slots/GamepackDateIcon.png";
                    break;

                case SlotDataType.RemapProfile:
                    nSlot.TypeIcon = Resources.RemapperProfileIcon;
                    break;

                case SlotDataType.VisualScripting:
                    nSlot.TypeIcon = Resources.VisualScriptingIcon;
                    break;
            }

            // Other slot types are still dropped when the title or date decodes to blank text, or
            // when the stored length is zero.
            if (string.IsNullOrWhiteSpace(nSlot.Title) || string.IsNullOrWhiteSpace(nSlot.Date))
            {
                return null;
            }
            
            if (nSlot.ByteCode == null || nSlot.ByteCode.Length == 0)
            {
                return null;
            }

            return nSlot;
        }

        #region Nested type: SlotDataType

        public enum SlotDataType
        {
            Error = -1,
            Empty,
            /// <summary>
            /// Values continue on from 5, so Gamepack is 6, RemapProfile 7 and VisualScripting 8.
            /// </summary>
            GpcScript = 5,
            Gamepack,
            RemapProfile,
            VisualScripting
        }

        #endregion
    }
}
