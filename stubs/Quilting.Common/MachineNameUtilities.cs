// Stand-in for the maker's shared library Quilting.Common (not shipped with the updater): what the
// updater asks of the machine.
using Microsoft.Win32;
using Quilting.Common.QRegistry;

namespace Quilting.Common
{
    public static class MachineNameUtilities
    {
        /// <summary>
        /// The master-candidate flag that UpdaterModel.ApplySimulationRegistry stores;
        /// whenUnset where none is stored.
        /// </summary>
        public static bool IsMasterCandidate(bool whenUnset)
        {
            return RegistryUtilities.ReadFlag(RegistryUtilities.SimulationRegistryName) ?? whenUnset;
        }

        /// <summary>
        /// A machine on a Windows older than 10, which has no CurrentMajorVersionNumber.
        /// </summary>
        public static bool IsOldTablet()
        {
            return Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentMajorVersionNumber", null) == null;
        }
    }
}
