using Quilting.Common.Enumerations;
using UpdateCommon.Data;
using UpdateCommon.Enumerations;

/// <summary>
/// The other half of the steps: their data's setters and getters, and each Execute(), which runs the
/// UpdaterModel method that matches the data and then sets the waiting handle that Run() waits on.
/// </summary>
public abstract partial class UpdateStep
{
    public sealed partial class ShortcutStep
    {
        public ShortcutData GetShortcutData()
        {
            return _shortcutData;
        }

        public void SetShortcutData(ShortcutData shortcutData)
        {
            _shortcutData = shortcutData;
        }

        public override bool Execute()
        {
            GetModel().ApplyShortcut(GetShortcutData());
            _waiting.Set();
            return true;
        }
    }

    public sealed partial class ArgumentsStep
    {
        public string GetStepName()
        {
            return _stepName;
        }

        public void SetStepName(string stepName)
        {
            _stepName = stepName;
        }

        public string GetFolderPath()
        {
            return _folderPath;
        }

        public void SetFolderPath(string folderPath)
        {
            _folderPath = folderPath;
        }

        public override bool Execute()
        {
            GetModel().MoveDirectory(GetStepName(), GetFolderPath());
            _waiting.Set();
            return true;
        }
    }

    public sealed partial class TaskStep
    {
        public TaskData GetTaskData()
        {
            return _taskData;
        }

        public void SetTaskData(TaskData taskData)
        {
            _taskData = taskData;
        }

        public override bool Execute()
        {
            GetModel().ApplyTask(GetTaskData());
            _waiting.Set();
            return true;
        }
    }

    public sealed partial class MachineTypeStep
    {
        public MachineTypes GetMachineType()
        {
            return _machineType;
        }

        public void SetMachineType(MachineTypes machineType)
        {
            _machineType = machineType;
        }

        public override bool Execute()
        {
            GetModel().ApplyMachineType(GetMachineType());
            _waiting.Set();
            return true;
        }
    }

    public sealed partial class FlagStep
    {
        public bool GetElevate()
        {
            return _isElevated;
        }

        public void SetElevate(bool elevated)
        {
            _isElevated = elevated;
        }

        public override bool Execute()
        {
            GetModel().ApplySimulationRegistry(GetElevate());
            _waiting.Set();
            return true;
        }
    }

    public sealed partial class PinStep
    {
        public string GetPath()
        {
            return _path;
        }

        public void SetPath(string path)
        {
            _path = path;
        }

        public PinStates GetPinState()
        {
            return _pinState;
        }

        public void SetPinState(PinStates pinState)
        {
            _pinState = pinState;
        }

        public override bool Execute()
        {
            GetModel().PinQuickLink(GetPath(), GetPinState());
            _waiting.Set();
            return true;
        }
    }

    public sealed partial class ArrayStep
    {
        public override bool Execute()
        {
            GetModel().DeleteFiles(_args);
            _waiting.Set();
            return true;
        }
    }
}
