using System;
using System.Configuration;
using Quilting.Common.QRegistry;

namespace Updater
{
    /// <summary>
    /// The program's settings, from its App.config.
    /// </summary>
    public static class AppConfig
    {
        public static class AppSettings
        {
            public static readonly bool USE_DEMO_NETWORK =
                string.Equals(ConfigurationManager.AppSettings["USE_DEMO_NETWORK"], "true", StringComparison.OrdinalIgnoreCase);

            public static readonly PackageVersion ROLLBACK_VERSION =
                PackageVersion.Parse(ConfigurationManager.AppSettings["ROLLBACK_VERSION"]);
        }
    }
}
