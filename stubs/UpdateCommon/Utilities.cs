// Stand-in for the maker's shared library UpdateCommon (not shipped with the updater): the OEM setting,
// and the shortcut, taskbar and scheduled-task changes, made through Windows' own COM objects.
using System;
using System.IO;
using Quilting.Common.Enumerations;
using Quilting.Common.QRegistry;
using UpdateCommon.Data;
using UpdateCommon.Enumerations;

namespace UpdateCommon.Utilities
{
    public static class OemUtilities
    {
        public static void SetOemType(OemTypes oemType)
        {
            RegistryUtilities.OemType = oemType;
        }
    }

    public static class QuickLinkUtilities
    {
        /// <summary>
        /// Pins or unpins the shortcut (relative to the current folder) through the shell's verbs.
        /// </summary>
        public static void ChangeTaskbarPinOfShortcut(string shortcutName, PinStates state, dynamic shell)
        {
            string path = Path.GetFullPath(shortcutName);
            dynamic item = shell.NameSpace(Path.GetDirectoryName(path)).ParseName(Path.GetFileName(path));
            item.InvokeVerb(state == PinStates.Pinned ? "taskbarpin" : "taskbarunpin");
        }
    }

    public static class ShortcutUtilities
    {
        /// <summary>
        /// Creates the shortcut, or changes it where it exists.
        /// </summary>
        public static void ChangeShortcut(ShortcutData data)
        {
            dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
            dynamic shortcut = shell.CreateShortcut(data.ShortcutPath);
            shortcut.TargetPath = data.TargetPath;
            shortcut.Arguments = data.Arguments ?? string.Empty;
            shortcut.Save();
        }
    }

    public static class TaskUtilities
    {
        /// <summary>
        /// Enables or disables the scheduled task through the system's task scheduler.
        /// </summary>
        public static void ChangeTask(TaskData data)
        {
            dynamic scheduler = Activator.CreateInstance(Type.GetTypeFromProgID("Schedule.Service"));
            scheduler.Connect();
            dynamic task = scheduler.GetFolder(@"\").GetTask(data.TaskName);
            task.Enabled = data.Enabled;
        }
    }
}
