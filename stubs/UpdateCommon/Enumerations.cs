// Stand-in for the maker's shared library UpdateCommon (not shipped with the updater): the wizard's
// steps in their order, and a taskbar pin's states.
namespace UpdateCommon.Enumerations
{
    public enum Steps
    {
        ApplicationVersion = 0,
        Welcome,
        Vswick2015Needed,
        MachineType,
        InputStep,
        ConfirmStep,
        SetOemInRegistry,
        KillProcess,
        Rollback,
        BuildRecovery,
        SaveFiles,
        PreInstall,
        DeleteFiles,
        UpdateFiles,
        PostInstall,
        CopyUpdater,
        Done,
        ErrorVersion,
        Cancel
    }

    public enum PinStates
    {
        Unpinned,
        Pinned
    }
}
