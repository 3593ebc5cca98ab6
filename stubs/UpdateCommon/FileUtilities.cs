// Stand-in for the maker's shared library UpdateCommon (not shipped with the updater): file checks and
// the Windows Defender exclusions, made through Windows' own PowerShell.
using System;
using System.Diagnostics;
using System.IO;
using Quilting.Common.QRegistry;

namespace UpdateCommon
{
    public static class FileUtilities
    {
        /// <summary>
        /// A lite installation has its marker file in the installation folder.
        /// </summary>
        public static bool LiteFileExists()
        {
            return File.Exists(Path.Combine(RegistryUtilities.StandardInstallationFolder, "lite.txt"));
        }
    }

    public static class WindowsDefenderUtilities
    {
        public static void AddFileToExcludeList(string path)
        {
            var info = new ProcessStartInfo("powershell.exe", "-NoProfile -Command Add-MpPreference -ExclusionPath '" + path.Replace("'", "''") + "'")
            {
                UseShellExecute = false,
                CreateNoWindow = true
            };
            using (var process = Process.Start(info))
            {
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new ApplicationException("Windows Defender did not exclude " + path);
                }
            }
        }
    }
}
