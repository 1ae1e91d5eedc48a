/*
 * Tests the MaxMapper.db and X-Aim.db conversions into single files under Plugins. Records come
 * out sorted by name at fixed sizes, rows of the wrong version or too short are dropped, and a
 * failed write leaves the old databases in place.
 */
using System.IO;
using System.Linq;
using System.Text;
using CronusProUpgrade.MaxMapper;
using Xunit;

namespace CronusProUpgrade.Tests
{
    public class MaxMapperUpgradeTests
    {
        [Fact]
        public void ProfilesAreWrittenSortedByNameAndTheOldDatabaseIsDeleted()
        {
            TestData.ResetCronusDir();
            TestData.WriteDb("MaxMapper.db", "Layouts", (2, TestData.MaxMapperBlob("zeta")), (2, TestData.MaxMapperBlob("Alpha")));

            MaxMapperUpgrade.Process(true);

            var output = File.ReadAllBytes("Plugins/Maxmapper.db");
            // Each output record is 8 bytes followed by the last 980 bytes of the 984-byte blob,
            // so the name lands at offset 8.
            Assert.Equal(2 * 988, output.Length);
            // Alpha sorts first even though it was inserted second.
            Assert.Equal("Alpha", Encoding.UTF8.GetString(output, 8, 256).TrimEnd('\0'));
            Assert.Equal("zeta", Encoding.UTF8.GetString(output, 988 + 8, 256).TrimEnd('\0'));
            // Past the header and Id, each profile is the blob that was read, mappings and all.
            Assert.Equal(TestData.MaxMapperBlob("Alpha").Skip(4), output.Skip(8).Take(980));
            Assert.False(File.Exists("MaxMapper.db"));
        }

        [Fact]
        public void RowsOfAnotherVersionAndBlobsTooShortAreLeftOut()
        {
            TestData.ResetCronusDir();
            var full = TestData.MaxMapperBlob("Kept");
            // Of the four MaxMapper rows only the first passes: one has version 1, and the others
            // hold only 100 and 900 of the 984 bytes.
            TestData.WriteDb("MaxMapper.db", "Layouts", (2, full), (1, TestData.MaxMapperBlob("Old")),
                (2, full.Take(100).ToArray()), (2, full.Take(900).ToArray()));
            // X-Aim wants version 1 instead, so only its first row passes; the third holds 7000 of
            // 7680 bytes.
            TestData.WriteDb("X-Aim.db", "Layouts", (1, TestData.XAimBlob("Kept")), (2, TestData.XAimBlob("Other")),
                (1, TestData.XAimBlob("Short").Take(7000).ToArray()));

            MaxMapperUpgrade.Process(true);
            XAim.XAimUpgrade.Process(true);

            Assert.Equal(988, new FileInfo("Plugins/Maxmapper.db").Length);
            // One 988-byte MaxMapper record and one 7684-byte X-Aim record.
            Assert.Equal(7684, new FileInfo("Plugins/X-Aim.db").Length);
        }

        [Fact]
        public void WhenTheNewFileCannotBeWrittenTheOldDatabasesAreKept()
        {
            TestData.ResetCronusDir();
            TestData.WriteDb("MaxMapper.db", "Layouts", (2, TestData.MaxMapperBlob("Kept")));
            TestData.WriteDb("X-Aim.db", "Layouts", (1, TestData.XAimBlob("Kept")));
            // A folder where each new file goes makes its write fail.
            Directory.CreateDirectory("Plugins/Maxmapper.db");
            Directory.CreateDirectory("Plugins/X-Aim.db");

            MaxMapperUpgrade.Process(true);
            XAim.XAimUpgrade.Process(true);

            Assert.True(File.Exists("MaxMapper.db"));
            Assert.True(File.Exists("X-Aim.db"));
        }
    }
}
