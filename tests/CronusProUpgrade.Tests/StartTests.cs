/*
 * Runs Program.Main through reflection with -NoDelete on a full set of old files. It checks that
 * Main switches to the Cronus folder, writes the output of each conversion and deletes none of the
 * source files.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace CronusProUpgrade.Tests
{
    public class StartTests
    {
        [Fact]
        public void NoDeleteInAnyCaseAndPlaceKeepsEveryOldFileWhileTheConversionsWrite()
        {
            TestData.ResetCronusDir();
            // With Plugins removed, Main has to create it for its output to land there.
            Directory.Delete(Path.Combine(TestData.CronusDir, "Plugins"));
            TestData.WriteDb("MaxMapper.db", "Layouts", (2, TestData.MaxMapperBlob("Alpha")));
            TestData.WriteDb("X-Aim.db", "Layouts", (1, TestData.XAimBlob("Alpha")));
            File.WriteAllText(Path.Combine(TestData.CronusDir, "X-Aim.cfg"), "[CEMU]\nMouseDPI=400\n");
            TestData.WriteDb("Cronus.db", "Programmer",
                (4, CronusDb.CronusDbUpgrade.EncryptBlob(TestData.SlotRecord(5, "Script", "2016"))));
            // Starting in another folder shows that Main, not the test, sets the working directory
            // to the Cronus folder.
            Directory.SetCurrentDirectory(Path.GetTempPath());

            var main = typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            // Under Mono the run stops at the main-settings step, which needs WPF.
            var stop = Assert.Throws<TargetInvocationException>(() => main.Invoke(null, new object[] { new[] { "x", "-NoDelete" } }));
            Assert.IsType<TypeLoadException>(stop.InnerException);

            Assert.Equal(TestData.CronusDir, Directory.GetCurrentDirectory());
            foreach (var file in new[] { "MaxMapper.db", "X-Aim.db", "X-Aim.cfg", "Cronus.db" })
            {
                Assert.True(File.Exists(Path.Combine(TestData.CronusDir, file)), file);
            }
            // These relative paths resolve against the Cronus folder that Main left as the working
            // directory.
            foreach (var file in new[] { "Plugins/Maxmapper.db", "Plugins/X-Aim.db", "Plugins/X-Aim.cfg", "SlotRecall/Slot01.ini" })
            {
                Assert.True(File.Exists(file), file);
            }
        }
    }
}
