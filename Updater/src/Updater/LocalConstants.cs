using UpdateCommon;

namespace Updater
{
    public class LocalConstants : CommonConstants
    {
        // Things that are listed within the Update Control
        public const string VersionVisibility           = "VersionVisibility";

        public const string WelcomeVisibility           = "WelcomeVisibility";
        public const string WelcomeMessage              = "WelcomeMessage";

        public const string InputVisibility             = "InputVisibility";
        public const string InputHeader                 = "InputHeader";
        public const string InputMessage                = "InputMessage";

        public const string ConfirmMessage              = "ConfirmMessage";
        public const string ConfirmVisibility           = "ConfirmVisibility";

        public const string PreInstallMessage           = "PreInstallMessage";
        public const string PreInstallVisibility        = "PreInstallVisibility";

        public const string UpdateFilesMessage          = "UpdateFilesMessage";
        public const string UpdateFilesVisibility       = "UpdateFilesVisibility";

        public const string PostInstallMessage          = "PostInstallMessage";
        public const string PostInstallVisibility       = "PostInstallVisibility";

        public const string DoneMessage                 = "DoneMessage";
        public const string DoneVisibility              = "DoneVisibility";

        public const string ErrorMessage                = "ErrorMessage";
        public const string ErrorVisibility             = "ErrorVisibility";

        public const string StepIndex                   = "StepIndex";
        public const string StepMaximum                 = "StepMaximum";

        public const string OtherStepVisibility         = "OtherStepVisibility";

        public const string MachineTypeVisibility       = "MachineTypeVisibility";
        public const string MachineTypeVisibility_QMP   = "MachineTypeVisibility_QMP";
        public const string MachineTypeVisibility_BL    = "MachineTypeVisibility_BL";

        public const string MachineTypeHeader           = "MachineTypeHeader";
        public const string MachineTypeMessage          = "MachineTypeMessage";

        public const string CancelButtonVisibility      = "CancelButtonVisibility";

        public const string RepairButtonVisibility      = "RepairButtonVisibility";

        public const string VS2015CheckVisibility       = "VS2015CheckVisibility";
        public const string VS2015CheckHeader           = "VS2015CheckHeader";
        public const string VS2015CheckMessage          = "VS2015CheckMessage";
        public const string VS2015CheckFailedVisibility = "VS2015CheckFailedVisibility";

        public const string ErrorIncorrectVersionType   = "A command's version cannot be compared with a {0}";

        public const string MethodSaveFiles             = "SaveFiles";
        public const string MethodDeleteFiles           = "DeleteFiles";
        public const string MethodRestoreFiles          = "RestoreFiles";

        public const string DefaultConfigFile =
            @"C:\Program Files\Pro-Stitcher\data\Pro-Stitcher.config.xml";
    }
}
