/*
 * Tests the X-Aim conversion: version-1 layouts are sorted by name into Plugins/X-Aim.db,
 * X-Aim.cfg keys are renamed into Plugins/X-Aim.cfg, and layout records are written back byte for
 * byte after a new header.
 */
using System.IO;
using System.Linq;
using System.Text;
using CronusProUpgrade.XAim;
using Xunit;

namespace CronusProUpgrade.Tests
{
    public class XAimUpgradeTests
    {
        [Fact]
        public void LayoutsAndSettingsAreConvertedAndTheOldFilesDeleted()
        {
            TestData.ResetCronusDir();
            TestData.WriteDb("X-Aim.db", "Layouts", (1, TestData.XAimBlob("zeta")), (1, TestData.XAimBlob("Alpha")));
            File.WriteAllText("X-Aim.cfg", "[CEMU]\nMouseDPI=1600\nEscOnlyExit=true\nLayoutIndex=1\n" +
                "[DIRECTINPUT]\nEnabled=true\nDevName= Pad \nDevGUID=0f8fad5b-d9cb-469f-a165-70867728950e\n" +
                "XInput=false\nForceFeedBack=true\nDeadZone=12\n");

            XAimUpgrade.Process(true);

            var output = File.ReadAllBytes("Plugins/X-Aim.db");
            Assert.Equal(2 * 7684, output.Length);
            // In each record, eight bytes replace the blob's first four, so the blob's flag byte
            // sits at offset 8 and the name at 9.
            Assert.Equal("Alpha", Encoding.UTF8.GetString(output, 9, 256).TrimEnd('\0'));
            Assert.Equal("zeta", Encoding.UTF8.GetString(output, 7684 + 9, 256).TrimEnd('\0'));
            // EscOnlyExit=true becomes ExitMode=1. The last three lines hold values that no input
            // key supplies.
            Assert.Equal(new[]
            {
                "ExitMode=1", "SelectedLayout=1", "Dpi=1600", "DirectInputEnabled=True",
                "DirectInputGuid=0f8fad5b-d9cb-469f-a165-70867728950e", "DirectInputIsXInput=False",
                "DirectInputDeviceName= Pad", "DirectInputRumble=True", "DirectInputDeadzone=12",
                "InterpreterTiming=1.5", "SamplingCount=200", "SamplingTime=97.88"
            }, File.ReadAllLines("Plugins/X-Aim.cfg"));
            Assert.False(File.Exists("X-Aim.db"));
            Assert.False(File.Exists("X-Aim.cfg"));
        }

        [Fact]
        public void WithNoLayoutsTheConfigIsNotConverted()
        {
            TestData.ResetCronusDir();
            // The only row has version 2, so no layout converts, and the config is left
            // unconverted as well.
            TestData.WriteDb("X-Aim.db", "Layouts", (2, TestData.XAimBlob("Other")));
            File.WriteAllText("X-Aim.cfg", "[CEMU]\nMouseDPI=1600\n");

            XAimUpgrade.Process(true);

            Assert.False(File.Exists("Plugins/X-Aim.cfg"));
            Assert.True(File.Exists("X-Aim.cfg"));
        }

        [Fact]
        public void TheLayoutAndItsSettingsRecordsWriteBackWhatTheyRead()
        {
            var blob = TestData.XAimBlob("Layout");

            // Reads the 7680-byte blob and writes it out again without going through the database.
            var written = XAimLayout.FromStream(new MemoryStream(blob)).ToByteArray();

            Assert.Equal(new byte[] { 0x47, 0x4C, 0x46, 0x01 }, written.Take(4));
            // After four fixed header bytes and four unchecked ones, the rest matches the blob
            // from its fifth byte on.
            Assert.Equal(blob.Skip(4), written.Skip(8));
        }
    }
}
