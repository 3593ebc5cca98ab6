// Stand-in for the maker's shared library UpdateCommon (not shipped with the updater): the data of a
// shortcut, of a scheduled task, and the program's Add/Remove Programs entry.
using System;
using Microsoft.Win32;

namespace UpdateCommon.Data
{
    public class ShortcutData
    {
        public string ShortcutPath { get; set; }
        public string TargetPath { get; set; }
        public string Arguments { get; set; }

        public override string ToString()
        {
            return ShortcutPath + " -> " + TargetPath + " " + Arguments;
        }
    }

    public class TaskData
    {
        public string TaskName { get; set; }
        public bool Enabled { get; set; }

        public override string ToString()
        {
            return TaskName + (Enabled ? " enabled" : " disabled");
        }
    }

    public static class ARPData
    {
        /// <summary>
        /// Writes the program's entry under Windows' Uninstall key.
        /// </summary>
        public static void Create(string name, string installLocation, string publisher, string version, DateTime installDate, string uninstallCommand)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + name))
            {
                key.SetValue("DisplayName", name);
                key.SetValue("InstallLocation", installLocation);
                key.SetValue("Publisher", publisher);
                key.SetValue("DisplayVersion", version);
                key.SetValue("InstallDate", installDate.ToString("yyyyMMdd"));
                key.SetValue("UninstallString", uninstallCommand);
            }
        }
    }
}
