// Stand-in for the maker's shared library Quilting.Common (not shipped with the updater): the
// settings the updater keeps under HKLM\Software\ValteLor, and what it reads of the system's own.
using System;
using System.IO;
using Microsoft.Win32;
using Quilting.Common.Enumerations;
using UpdateCommon;

namespace Quilting.Common.QRegistry
{
    public static class RegistryUtilities
    {
        public const string KeyPath = @"Software\ValteLor";
        internal const string SimulationRegistryName = "IsSimulationRegistry";

        public enum DotNetFrameworkVersion
        {
            // The release number of the .NET Framework 4.6.1.
            VDOTNET_FRAMEWORK_461_DEVELOPER_PACK_X2 = 394254
        }

        public static OemTypes OemType
        {
            get { return (OemTypes)(Read("Oem") as int? ?? (int)OemTypes.Undefined); }
            set { Write("Oem", (int)value); }
        }

        public static MachineTypes MachineType
        {
            get { return (MachineTypes)(Read("MachineType") as int? ?? (int)MachineTypes.Undefined); }
            set { Write("MachineType", (int)value); }
        }

        public static ProStitcherTypes ProStitcherType
        {
            get { return (ProStitcherTypes)(Read("ProStitcherType") as int? ?? (int)ProStitcherTypes.PRO); }
            set { Write("ProStitcherType", (int)value); }
        }

        public static bool IsSimulationRegistry
        {
            get { return ReadFlag(SimulationRegistryName) ?? false; }
            set { Write(SimulationRegistryName, value ? 1 : 0); }
        }

        public static bool IsEvergreenInstalled
        {
            get { return ReadFlag("IsEvergreenInstalled") ?? false; }
        }

        public static bool DotNetFrameworkCheckBoxValue
        {
            get { return ReadFlag("DotNetFrameworkCheckBoxValue") ?? false; }
        }

        /// <summary>
        /// The folder the package is installed from: by default the one the updater runs from.
        /// </summary>
        public static string InstallerPath
        {
            get { return Read("InstallerPath") as string ?? AppDomain.CurrentDomain.BaseDirectory; }
        }

        public static string StandardInstallationFolder
        {
            get { return Read("StandardInstallationFolder") as string ?? Path.Combine(CommonConstants.ProgramFiles, CommonConstants.ApplicationName); }
        }

        public static string StandardBin
        {
            get { return Read("StandardBin") as string ?? Path.Combine(CommonConstants.ProgramFiles, CommonConstants.ApplicationName, "bin"); }
        }

        public static string PremiumBin
        {
            get { return Read("PremiumBin") as string ?? Path.Combine(CommonConstants.ProgramFiles, CommonConstants.ApplicationName, "Premium", "bin"); }
        }

        public static string UpdaterStandardExeFolder
        {
            get { return Read("UpdaterStandardExeFolder") as string ?? Path.Combine(CommonConstants.ProgramFiles, "Standard"); }
        }

        public static string UpdaterPremiumExePath
        {
            get { return Read("UpdaterPremiumExePath") as string ?? Path.Combine(CommonConstants.ProgramFiles, "Premium", "Updater.exe"); }
        }

        /// <summary>
        /// The installed package as the updater recorded it; null when none is installed.
        /// </summary>
        public static PackageEntry InstalledPackage
        {
            get
            {
                var version = PackageVersion.Parse(Read("InstalledVersion") as string);
                return version == null ? null : new PackageEntry(version, Read("InstalledDirectory") as string);
            }
            set
            {
                Write("InstalledVersion", value.TinyPackage.ToString());
                Write("InstalledDirectory", value.Directory);
            }
        }

        /// <summary>
        /// The installed Visual C++ 2015 runtime's version ("v14.0.24212.00"); null when there is none.
        /// </summary>
        public static string Vc2015RedistVersion
        {
            get
            {
                using (var root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (var key = root.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\14.0\VC\Runtimes\x86"))
                {
                    return key == null ? null : key.GetValue("Version") as string;
                }
            }
        }

        public static bool IsDotNetFrameworkSupported(DotNetFrameworkVersion version)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
            {
                return key != null && (key.GetValue("Release") as int? ?? 0) >= (int)version;
            }
        }

        internal static bool? ReadFlag(string name)
        {
            var value = Read(name) as int?;
            return value.HasValue ? value.Value != 0 : (bool?)null;
        }

        private static object Read(string name)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(KeyPath))
            {
                return key == null ? null : key.GetValue(name);
            }
        }

        private static void Write(string name, object value)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(KeyPath))
            {
                key.SetValue(name, value);
            }
        }
    }
}
