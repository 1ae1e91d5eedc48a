using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Cronus.HelperClasses
{
    /// <summary>
    /// The most recently used files, newest first. With a registry persister the list is loaded
    /// from, and saved after each insert to, values File0, File1 and so on under a key of the
    /// current user.
    /// </summary>
    public class RecentFileList
    {
        public int MaxNumberOfFiles = 10;

        private readonly List<string> _files = new List<string>();

        private string _registryKey;

        public void UseRegistryPersister(string key)
        {
            _registryKey = key;
            _files.Clear();
            using (var regKey = Registry.CurrentUser.OpenSubKey(key))
            {
                for (var i = 0; regKey != null && i < MaxNumberOfFiles; i++)
                {
                    var file = regKey.GetValue("File" + i) as string;
                    if (file == null)
                    {
                        break;
                    }
                    _files.Add(file);
                }
            }
        }

        /// <summary>
        /// Puts path first, drops an older entry for the same path (ignoring case, as Windows
        /// paths do) and keeps at most MaxNumberOfFiles.
        /// </summary>
        public void InsertFile(string path)
        {
            _files.RemoveAll(file => string.Equals(file, path, StringComparison.OrdinalIgnoreCase));
            _files.Insert(0, path);
            if (_files.Count > MaxNumberOfFiles)
            {
                _files.RemoveRange(MaxNumberOfFiles, _files.Count - MaxNumberOfFiles);
            }

            if (_registryKey == null)
            {
                return;
            }
            using (var regKey = Registry.CurrentUser.CreateSubKey(_registryKey))
            {
                for (var i = 0; i < _files.Count; i++)
                {
                    regKey.SetValue("File" + i, _files[i]);
                }
            }
        }
    }
}
