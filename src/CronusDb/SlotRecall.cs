/*
 * Holds a snapshot of one slot together with its gamepack configuration and writes it to disk
 * under a SlotRecall folder relative to the current directory. The constructor copies the slot's
 * fields only when the slot has bytecode. Save first clears earlier output for the slot number. It
 * then writes the bytecode, the icon, two configuration files and a metadata INI, using the
 * private path helpers so each file lands in the slot's own folder or beside it.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Cronus.Programmer;
using CronusProUpgrade.Properties;

namespace CronusProUpgrade.CronusDb
{
    public class SlotRecall
    {
        private readonly int _slotNumber;
        public readonly byte[] Bytecode;
        public readonly GamePackConfig[] Config;
        public readonly KeyValuePair<int, int>[] ConfigData;
        public readonly string Date;
        public readonly string DateIcon;
        public readonly string GamepackInstructions;
        public readonly bool HaveData;
        public readonly bool IsGamepack;
        public readonly bool ShouldFlashConfig;
        public readonly string Title;
        public readonly Bitmap TypeIcon;

        public SlotRecall(GamePackConfig[] config, KeyValuePair<int, int>[] configData, string gamepackInstructions,
            CronusMemorySlot slot)
        {
            Bytecode = slot.ByteCode;
            // When the slot has no bytecode, every other field, including the slot number, keeps
            // its default value.
            HaveData = Bytecode != null;
            if(!HaveData)
            {
                return;
            }
            Config = config;
            ConfigData = configData;
            GamepackInstructions = gamepackInstructions;
            Date = slot.Date;
            DateIcon = slot.DateIcon;
            TypeIcon = slot.TypeIcon;
            IsGamepack = slot.IsGamepack;
            Title = slot.Title;
            ShouldFlashConfig = slot.ShouldFlashConfig;

            _slotNumber = slot.SlotNumber;
        }

        private static string GetBase(int slot)
        {
            // Slot 3 maps to SlotRecall/Slot03, using the platform's path separator.
            return Path.Combine("SlotRecall", "Slot" + slot.ToString("00"));
        }

        private static string GetIniPath(int slot)
        {
            // The metadata file sits beside the data folder, for example SlotRecall/Slot03.ini.
            return GetBase(slot) + ".ini";
        }

        private static string GetDataPath(int slot, string file)
        {
            return Path.Combine(GetBase(slot), file);
        }

        public void Save()
        {
            // Earlier output is removed first so no stale files survive, and a slot without data
            // ends with nothing on disk.
            if (
                Directory.Exists(GetBase(_slotNumber)))
            {
                Directory.Delete(GetBase(_slotNumber), true);
            }

            if (
                File.Exists(GetIniPath(_slotNumber)))
            {
                File.Delete(GetIniPath(_slotNumber));
            }

            if(!HaveData)
            {
                return;
            }

            Directory.CreateDirectory(GetBase(_slotNumber));

            File.WriteAllBytes(GetDataPath(_slotNumber, "bytecode.bin"), Bytecode);

            using (
                var stream = new FileStream(GetDataPath(_slotNumber, "typeicon.png"),
                    FileMode.Create))
            {
                TypeIcon.Save(stream,
                    ImageFormat.Png);
            }

            // A null Config or ConfigData makes its helper return without creating the file.
            SaveConfig(GetDataPath(_slotNumber, "config.ini"), Config);

            SaveConfigData(GetDataPath(_slotNumber, "configdata.ini"), ConfigData);


            using (var metadata = new StreamWriter(GetIniPath(_slotNumber)))
            {
                metadata.WriteLine("date=" + Date);
                metadata.WriteLine("dateicon=" + DateIcon);
                // Booleans are written with their default text, so this line reads isgamepack=True
                // or isgamepack=False.
                metadata.WriteLine("isgamepack=" + IsGamepack);
                metadata.WriteLine("title=" + Title);
                metadata.WriteLine("shouldflashconfig=" + ShouldFlashConfig);

                // The instructions line is written only when text was supplied; an empty string
                // still produces the key.
                if (GamepackInstructions != null)
                {
                    metadata.WriteLine("gamepackinstructions=" + GamepackInstructions);
                }
            }
        }

        private static void SaveConfigData(string path, IEnumerable<KeyValuePair<int, int>> configData)
        {
            if (configData == null)
            {
                return;
            }

            using (var configFile = new StreamWriter(path))
            {
                foreach (var setting in configData)
                {
                    // Writes one key=value line per pair, such as 2=10, in enumeration order.
                    configFile.WriteLine(setting.Key + "=" + setting.Value);
                }
            }
        }

        private static void SaveConfig(string path, IEnumerable<GamePackConfig> config)
        {
            if (config == null)
            {
                return;
            }

            using (var configFile = new StreamWriter(path))
            {
                foreach (var value in config)
                {
                    // Each setting becomes an INI section named by its id. The base Options field
                    // is never written; the options line comes from the concrete type instead.
                    configFile.WriteLine("[" + value.Id + "]");
                    configFile.WriteLine("name=" + value.Name);
                    if (value is GamePackConfigRange)
                    {
                        var v = value as GamePackConfigRange;
                        // Range settings always write options=1, followed by their default, bounds
                        // and step.
                        configFile.WriteLine("options=1");
                        configFile.WriteLine("default=" + v.DefaultValue);
                        configFile.WriteLine("minimum=" + v.MinimumValue);
                        configFile.WriteLine("maximum=" + v.MaximumValue);
                        configFile.WriteLine("step=" + v.Step);
                    }
                    else if (value is GamePackConfigMultiChoice)
                    {
                        var v = value as GamePackConfigMultiChoice;
                        // A multi-choice setting with three labels writes options=3 followed by
                        // three number=label lines. Settings of any other subclass get only their
                        // section and name.
                        configFile.WriteLine("options=" + v.OptionsList.Length);
                        foreach (var o in v.OptionsList)
                        {
                            configFile.WriteLine(o.Key + "=" + o.Value);
                        }
                    }
                }
            }
        }
    }
}
