// Stand-in for the maker's shared library UpdateCommon (not shipped with the updater): the names and
// folders that the updater's constants build on, from the system's special folders.
using System;
using System.IO;

namespace UpdateCommon
{
    public class CommonConstants
    {
        protected CommonConstants()
        {
        }

        public const string ApplicationName = "EvdaRo";

        public static readonly string ProgramFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        public static readonly string ProgramFilesOld = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
        public static readonly string ProgramData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        public static readonly string ProgramData2 = Path.Combine(ProgramData, ApplicationName);
        public static readonly string AppDataLocal = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        public static readonly string PersonalDesktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        public static readonly string PublicDesktopPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
        public static readonly string TaskbarPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            @"Microsoft\Internet Explorer\Quick Launch\User Pinned\TaskBar");
    }

    public static class StaticStrings
    {
        public const string PreinstallComponentName = "PreInstall";
        public const string RerunWithAdminRightsMessage = "The updater needs administrator rights: run it again as administrator.";
    }

    public static class FileConstants
    {
        public const string BeQuilted = "BeQuilted";
    }
}
