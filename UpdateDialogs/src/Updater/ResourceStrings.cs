using System.Globalization;

namespace Updater
{
    /// <summary>
    /// Stand-in for the program's hidden strings: they are not decoded here, so each id gives its own
    /// text.
    /// </summary>
    internal static class ResourceStrings
    {
        public static string lp(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }
    }
}
