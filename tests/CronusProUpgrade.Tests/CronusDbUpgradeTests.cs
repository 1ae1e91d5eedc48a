/*
 * Tests the Cronus.db conversion: slot records decrypted from the Programmer table become
 * SlotRecall ini files and folders, EncryptBlob and DecryptBlob round-trip, and a blob that ends
 * mid-record still converts the records before it but keeps the old database.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using CronusProUpgrade.CronusDb;
using Xunit;

namespace CronusProUpgrade.Tests
{
    public class CronusDbUpgradeTests
    {
        [Fact]
        public void UsedSlotsAreSavedForSlotRecallAndTheOldDatabaseIsDeleted()
        {
            TestData.ResetCronusDir();
            var ini = "[opt:1]\nname=Mode\noptions=2\nopt0=Off\nopt1=On\n" +
                      "[opt:2]\nname=Speed\ndefault=5\nminimum=0\nmaximum=10\nstep=1\n";
            // Nine records: a script, a pack with config values 1 and 7, then unused ones. Going
            // by the two files expected, the type-7 record with no title also counts as unused.
            var slots = new[]
            {
                TestData.SlotRecord(5, "Script", "2016-01-01"),
                TestData.SlotRecord(6, "Pack", "2016-02-02", ini, 1, 7),
                TestData.SlotRecord(0, "", ""),
                TestData.SlotRecord(7, "", "2016-03-03")
            }.Concat(Enumerable.Repeat(TestData.SlotRecord(0, "", ""), 5));
            // All nine records are joined into one blob, encrypted, and stored in a single row
            // with ID 4.
            TestData.WriteDb("Cronus.db", "Programmer", (4, CronusDbUpgrade.EncryptBlob(slots.SelectMany(s => s).ToArray())));

            CronusDbUpgrade.Process(true);

            Assert.Equal(new[] { "SlotRecall/Slot01.ini", "SlotRecall/Slot02.ini" },
                Directory.GetFiles("SlotRecall").Select(f => f.Replace('\\', '/')).OrderBy(f => f));
            Assert.Contains("title=Script", File.ReadAllLines("SlotRecall/Slot01.ini"));
            // The three code bytes match the count 3 that SlotRecord writes after its 6800-byte
            // field, not the whole padded field.
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes("SlotRecall/Slot01/bytecode.bin"));
            using (var icon = new Bitmap("SlotRecall/Slot01/typeicon.png"))
            {
                Assert.True(icon.Width > 0);
            }
            Assert.Contains("gamepackinstructions=Hold A", File.ReadAllLines("SlotRecall/Slot02.ini"));
            // More than one option makes a choice list, one without options a range.
            Assert.Equal(new[]
            {
                "[1]", "name=Mode", "options=2", "0=Off", "1=On",
                "[2]", "name=Speed", "options=1", "default=5", "minimum=0", "maximum=10", "step=1"
            }, File.ReadAllLines("SlotRecall/Slot02/config.ini"));
            // SlotRecord pads the config to 16 shorts, so every value after 1 and 7 reads 0.
            Assert.Equal(new[] { "0=1", "1=7", "2=0" }, File.ReadAllLines("SlotRecall/Slot02/configdata.ini").Take(3));
            Assert.False(File.Exists("Cronus.db"));
        }

        [Fact]
        public void DecryptBlobUndoesEncryptBlob()
        {
            var data = Enumerable.Range(0, 1000).Select(i => (byte)(i * 7)).ToArray();

            // A copy goes in, so data stays intact for the comparison even if the input array is
            // changed.
            var encrypted = CronusDbUpgrade.EncryptBlob((byte[])data.Clone());

            Assert.NotEqual(data, encrypted);
            Assert.Equal(data, CronusDbUpgrade.DecryptBlob(encrypted));
        }

        [Fact]
        public void ABlobThatRunsShortKeepsTheOldDatabase()
        {
            TestData.ResetCronusDir();
            // The second record is cut to 5000 of its 23804 bytes, so only the first one is
            // complete.
            var slots = TestData.SlotRecord(5, "Script", "2016").Concat(TestData.SlotRecord(5, "Cut", "2016").Take(5000));
            TestData.WriteDb("Cronus.db", "Programmer", (4, CronusDbUpgrade.EncryptBlob(slots.ToArray())));

            CronusDbUpgrade.Process(true);

            Assert.True(File.Exists("SlotRecall/Slot01.ini"));
            Assert.True(File.Exists("Cronus.db"));
        }
    }
}
