// Stand-in for the maker's shared library UpdateCommon (not shipped with the updater): the state of
// this updater among the installed package and the other running updaters.
using System.Reflection;
using System.Threading;
using Quilting.Common.QRegistry;

namespace UpdateCommon
{
    public sealed class AppEnvironment
    {
        public static readonly AppEnvironment Current = new AppEnvironment();

        private static Mutex s_mutex;
        private static bool s_mutexOwned;

        private AppEnvironment()
        {
        }

        /// <summary>
        /// The installed package is this program's own version.
        /// </summary>
        public bool IsUpToDate
        {
            get
            {
                var installed = RegistryUtilities.InstalledPackage;
                return installed != null && installed.TinyPackage == PackageVersion.ConstructByFileName(Assembly.GetEntryAssembly().Location);
            }
        }

        /// <summary>
        /// Another updater already holds the single-instance mutex; the first call takes it when it is free.
        /// </summary>
        public static bool IsMutex()
        {
            lock (Current)
            {
                if (s_mutex == null)
                {
                    s_mutex = new Mutex(true, @"Global\" + CommonConstants.ApplicationName + "Updater", out s_mutexOwned);
                }
                return !s_mutexOwned;
            }
        }
    }
}
