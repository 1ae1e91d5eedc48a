/*
 * Tests two settings sources: RecentFileList keeping its list in the registry across instances,
 * and the CronusCfg helpers that read typed values from parsed INI data with fallbacks.
 */
using System;
using System.IO;
using System.Linq;
using Cronus.HelperClasses;
using IniParser.Model;
using IniParser.Parser;
using Microsoft.Win32;
using Xunit;
using Cfg = CronusProUpgrade.CronusCfg.CronusCfg;

namespace CronusProUpgrade.Tests
{
    public class CronusCfgTests
    {
        [Fact]
        public void RecentFilesLandInTheRegistryNewestFirstWithoutRepeatsUpToTheMaximum()
        {
            // A fresh GUID subkey keeps each run apart from anything left under the shared test
            // key.
            var key = @"Software\CronusProUpgradeTests\" + Guid.NewGuid();
            try
            {
                var list = new RecentFileList();
                list.UseRegistryPersister(key);
                foreach (var i in Enumerable.Range(0, 12))
                {
                    list.InsertFile("file" + i);
                }
                // A new list on the same key goes on from what the first one saved.
                list = new RecentFileList();
                list.UseRegistryPersister(key);
                // After twelve inserts the saved list runs from file11 down to file2. Reinserting
                // file5 removes its old entry and puts it first, so the ten values still fit and
                // nothing else is dropped.
                list.InsertFile("file5");

                using (var regKey = Registry.CurrentUser.OpenSubKey(key))
                {
                    // Value names are ordered by the number after File, because GetValueNames
                    // gives no order to rely on.
                    var stored = regKey.GetValueNames().OrderBy(n => int.Parse(n.Substring(4))).Select(n => regKey.GetValue(n));
                    Assert.Equal(new[] { "file5", "file11", "file10", "file9", "file8", "file7", "file6", "file4", "file3", "file2" }, stored);
                }
            }
            finally
            {
                // Removes the parent key along with every GUID subkey under it; false keeps the
                // call from throwing if the key is already gone.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\CronusProUpgradeTests", false);
            }
        }

        [Fact]
        public void SettingHelpersReadTrimmedValuesWithDefaults()
        {
            var data = new IniDataCaseInsensitive(new IniDataParser().Parse(
                "[OPTIONS]\nOne=1\nTrue=true\nBlank= \nText=abc\nNumber= 42 \nPath=  C:\\Scripts  \n"));

            // Section lookup ignores case here. Only the text 1 reads as true, so the value true
            // gives false.
            Assert.True(Cfg.BoolSetting("One", ref data, "options"));
            Assert.False(Cfg.BoolSetting("True", ref data, "OPTIONS"));
            Assert.False(Cfg.BoolSetting("Missing", ref data, "OPTIONS"));
            // Surrounding spaces are trimmed before parsing, and blank or non-numeric text yields
            // the default 7.
            Assert.Equal(42, Cfg.IntegerSetting("Number", ref data, 7, "OPTIONS"));
            Assert.Equal(7, Cfg.IntegerSetting("Blank", ref data, 7, "OPTIONS"));
            Assert.Equal(7, Cfg.IntegerSetting("Text", ref data, 7, "OPTIONS"));
            Assert.Equal(@"C:\Scripts", Cfg.StringSetting("Path", ref data, "OPTIONS"));
            Assert.Equal("", Cfg.StringSetting("Missing", ref data, "OPTIONS"));
            // A missing key and a missing section both give an empty string.
            Assert.Equal("", Cfg.StringSetting("RF00", ref data, "RECENTFILES"));
        }
    }
}
