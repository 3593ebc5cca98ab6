// Stand-in for the maker's shared library Quilting.Common (not shipped with the updater): starts the
// programs the updater calls, as Windows does.
using System.Diagnostics;
using System.IO;
using Quilting.Common.QRegistry;

namespace Quilting.Common
{
    public static class ProcessUtilities
    {
        public static void StartProcess(string path)
        {
            Process.Start(path);
        }

        public static void StartProcess(string path, bool wait, string[] args)
        {
            using (var process = Process.Start(new ProcessStartInfo(path, string.Join(" ", args)) { UseShellExecute = false }))
            {
                if (wait)
                {
                    process.WaitForExit();
                }
            }
        }

        /// <summary>
        /// The on-screen keyboard.
        /// </summary>
        public static void StartOSK()
        {
            StartProcess("osk.exe");
        }

        /// <summary>
        /// The installed launcher, in the installation folder.
        /// </summary>
        public static void StartLauncher()
        {
            StartProcess(Path.Combine(RegistryUtilities.StandardInstallationFolder, "Launcher.exe"));
        }
    }
}
