using System.Collections.Generic;
using System.Linq;
using Updater.Custom;

namespace Updater
{
    /// <summary>
    /// Which phases a command list needs.
    /// </summary>
    internal static class CommandListHelper
    {
        public static bool IsNotNullNorEmpty(List<CustomCommand> commands)
        {
            return commands != null && commands.Count > 0;
        }

        public static bool NeedsRecovery(List<CustomCommand> commands)
        {
            return IsNotNullNorEmpty(commands) && commands.Any(c => c.IsRecoveryNeeded);
        }

        public static bool NeedsDelete(List<CustomCommand> commands)
        {
            return IsNotNullNorEmpty(commands) && commands.Any(c => c.IsDeleteNeeded);
        }

        public static bool NeedsPreInstall(List<CustomCommand> commands)
        {
            return IsNotNullNorEmpty(commands) && commands.Any(c => c.IsPreInstallNeeded);
        }

        public static bool NeedsPostInstall(List<CustomCommand> commands)
        {
            return IsNotNullNorEmpty(commands) && commands.Any(c => c.IsPostInstallNeeded);
        }
    }
}
