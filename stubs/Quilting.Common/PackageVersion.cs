// Stand-in for the maker's shared library Quilting.Common (not shipped with the updater): a package's
// version "major.minor.build", ordered, with operators that take null.
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Quilting.Common.QRegistry
{
    public class PackageVersion : IComparable
    {
        private static readonly Regex s_pattern = new Regex(@"(\d+)\.(\d+)\.(\d+)");

        public PackageVersion(int major, int minor, int build)
        {
            Major = major;
            Minor = minor;
            Build = build;
        }

        public int Major { get; }
        public int Minor { get; }
        public int Build { get; }

        /// <summary>
        /// The version in a file's name ("Updater_18.2.12.exe"); null when the name holds none.
        /// </summary>
        public static PackageVersion ConstructByFileName(string path)
        {
            return Parse(Path.GetFileNameWithoutExtension(path));
        }

        /// <summary>
        /// The first "major.minor.build" in the text; null when there is none.
        /// </summary>
        public static PackageVersion Parse(string text)
        {
            var match = s_pattern.Match(text ?? string.Empty);
            if (!match.Success)
            {
                return null;
            }
            return new PackageVersion(int.Parse(match.Groups[1].Value), int.Parse(match.Groups[2].Value), int.Parse(match.Groups[3].Value));
        }

        /// <summary>
        /// Any version is greater than null.
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = obj as PackageVersion;
            if (other == null)
            {
                return 1;
            }
            if (Major != other.Major)
            {
                return Major.CompareTo(other.Major);
            }
            if (Minor != other.Minor)
            {
                return Minor.CompareTo(other.Minor);
            }
            return Build.CompareTo(other.Build);
        }

        public override bool Equals(object obj)
        {
            return obj is PackageVersion && CompareTo(obj) == 0;
        }

        public override int GetHashCode()
        {
            return (Major * 397 ^ Minor) * 397 ^ Build;
        }

        public override string ToString()
        {
            return Major + "." + Minor + "." + Build;
        }

        private static int Compare(PackageVersion v1, PackageVersion v2)
        {
            if (ReferenceEquals(v1, null))
            {
                return ReferenceEquals(v2, null) ? 0 : -1;
            }
            return v1.CompareTo(v2);
        }

        public static bool operator ==(PackageVersion v1, PackageVersion v2)
        {
            return Compare(v1, v2) == 0;
        }

        public static bool operator !=(PackageVersion v1, PackageVersion v2)
        {
            return Compare(v1, v2) != 0;
        }

        public static bool operator <(PackageVersion v1, PackageVersion v2)
        {
            return Compare(v1, v2) < 0;
        }

        public static bool operator <=(PackageVersion v1, PackageVersion v2)
        {
            return Compare(v1, v2) <= 0;
        }

        public static bool operator >(PackageVersion v1, PackageVersion v2)
        {
            return Compare(v1, v2) > 0;
        }

        public static bool operator >=(PackageVersion v1, PackageVersion v2)
        {
            return Compare(v1, v2) >= 0;
        }
    }

    /// <summary>
    /// The installed package: its version and the folder it is installed in.
    /// </summary>
    public class PackageEntry
    {
        public PackageEntry(PackageVersion version, string directory)
        {
            TinyPackage = version;
            Directory = directory;
        }

        public PackageVersion TinyPackage { get; }

        public string Directory { get; }

        public override string ToString()
        {
            return TinyPackage.ToString();
        }
    }
}
