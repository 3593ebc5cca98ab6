using System;
using System.Linq;
using System.Threading;
using Quilting.Common.Enumerations;
using UpdateCommon.Data;
using UpdateCommon.Enumerations;
using Updater.Model;

/// <summary>
/// Steps used by the Updater.  Each step extends the base class with its own Execute() method.
/// </summary>
public abstract partial class UpdateStep
{
    private UpdaterModel _updater_model;

    public abstract bool Execute();

    /// <summary>
    /// Waiting handle used while a step is running.
    /// </summary>
    private readonly ManualResetEvent _waiting = new ManualResetEvent(false);
    /// <summary>
    /// A step built with this constructor has no model. SetModel must be called before Execute, or
    /// GetModel returns null and a step such as OemStep throws NullReferenceException.
    /// </summary>
    protected UpdateStep() { }

    /// <summary>
    /// Used to set the local UpdateModel
    /// </summary>
    /// <param name="model"></param>
    protected UpdateStep(UpdaterModel model)
    {
        _updater_model = model;
    }

    /// <summary>
    /// Used to retrieve the update model in all UpdateSteps
    /// </summary>
    /// <returns>UpdaterModel</returns>
    public UpdaterModel GetModel()
    {
        // Returns null until the model is supplied by the constructor or by SetModel.
        return _updater_model;
    }

    /// <summary>
    /// Used to set the update Model in all UpdateSteps used by the Updater.
    /// </summary>
    /// <param name="model"></param>
    public void SetModel(UpdaterModel model)
    {
        _updater_model = model;
    }

    /// <summary>
    /// GetTypeName is used to return the name for the current executing Step
    /// </summary>
    /// <returns></returns>
    public virtual string GetTypeName()
    {
        // Extract the step name based on the class name
        return GetType().ToString().Split('+').Last ();
    }

    /// <summary>
    /// OF note: this is the typical Finalizer to cleanup unmanaged resources before the GC can remove the instance from memory.
    /// This does not appear to be required here since managed code is used.
    /// </summary>
    ~UpdateStep()
    {
        // Finalizer
    }

    /// <summary>
    /// The default Validate method is to call the Execute method.
    /// </summary>
    /// <returns></returns>
    public virtual bool Validate()
    {
        // Validating a step performs its action, since this default simply runs Execute.
        return Execute();
    }

    /// calls the input system WaitOne ManualResetEvent
    public virtual bool RunGated()
    {
        // Reset comes before Execute so that a signal left over from an earlier run cannot release
        // the wait below early.
        _waiting.Reset();
        var result = Execute();
        // WaitOne blocks the calling thread until _waiting is set, so Execute's result is returned
        // only after that signal arrives. Because the event is manual-reset, a Set raised while
        // Execute is still running stays signaled and lets this wait return at once.
        _waiting.WaitOne();
        return result;
    }

    /// <summary>
    /// Runs Execute() and waits on the ManualResetEvent.
    /// </summary>
    /// <returns></returns>
    public virtual bool DoStep()  
    {
        // Same order as RunGated: reset, execute, then block until _waiting is set.
        // Reordering these would either drop a signal raised during Execute or let a stale one
        // through.
        _waiting.Reset();
        var result = Execute();
        _waiting.WaitOne();
        return result;
    }

    /// <summary>
    /// Run() calls RunGated().
    /// </summary>
    /// <returns></returns>
    public virtual bool Run()
    {
        // Run waits as well, until Execute has set _waiting when its work is done.
        return RunGated();
    }

    public sealed partial class ShortcutStep : UpdateStep
    {
        private ShortcutData _shortcutData;

        public ShortcutStep(UpdaterModel um, ShortcutData sd) : base(um)
        {
            SetShortcutData(sd);
        }

        /// <summary>
        /// Required default parameterless constructor.
        /// </summary>
        public ShortcutStep()
        {
            //do nothing!
        }

        public override string ToString()
        {
            // Unlike the other steps, this text describes the step's data rather than just its
            // type name.
            return "Pin Shortcut to start: " + GetShortcutData().ToString();
        }
    }

    public sealed partial class ArgumentsStep : UpdateStep
    {
        /// <summary>
        /// This step has no parameterless constructor, so it can only be created with a name and a
        /// folder path.
        /// </summary>
        private string _stepName;
        private string _folderPath;


        /// <summary>
        /// Main Constructor for an Arguments Step
        /// </summary>
        /// <param name="um">UpdaterModel</param>
        /// <param name="name">String</param>
        /// <param name="folderPath">String</param>
        public ArgumentsStep(UpdaterModel um, string name, string folderPath)
            : base(um)
        {
            SetStepName(name);
            SetFolderPath(folderPath);
        }

        public override string ToString()
        {
            // Nested step types report names such as "UpdateStep+ArgumentsStep". GetTypeName keeps
            // only the part after '+', which here gives "ArgumentsStep".
            return GetTypeName ();
        }
    }

    public sealed partial class TaskStep : UpdateStep
    {
        /// <summary>
        /// Task data held by this step.
        /// </summary>
        private TaskData _taskData;

        /// <summary>
        /// Main Constructor for Task Step
        /// </summary>
        /// <param name="um">UpdaterModel</param>
        /// <param name="td">TaskData</param>
        public TaskStep(UpdaterModel um, TaskData td)
            : base(um)
        {
            SetTaskData(td);
        }

        /// <summary>
        /// Required default parameterless constructor.
        /// </summary>
        public TaskStep()
        {
            //do nothing!
        }

        // Used for Debugging
        public override string ToString()
        {
            return GetTypeName ();
        }
    }

    /// <summary>
    /// Set Machine Type Step
    /// </summary>
    public sealed partial class MachineTypeStep : UpdateStep
    {
        private MachineTypes _machineType;

        /// <summary>
        /// Main Constructor for the Machine Type Step
        /// </summary>
        /// <param name="um">UpdaterModel</param>
        /// <param name="machineType">MachineTypes</param>
        public MachineTypeStep(UpdaterModel um, MachineTypes machineType)
            : base(um)
        {
            SetMachineType(machineType);
        }

        /// <summary>
        /// Required default parameterless constructor
        /// </summary>
        public MachineTypeStep()
        {
            //do nothing!
        }
         
        public override string ToString()
        {
            return GetTypeName();
        }
    }

    public sealed partial class FlagStep : UpdateStep
    {
        /// <summary>
        /// Flag held by this step.
        /// </summary>
        private bool _isElevated = true;

        /// <summary>
        /// Main Constructor for the Flag Step.
        /// </summary>
        /// <param name="um">UpdaterModel</param>
        /// <param name="elevated">bool</param>
        public FlagStep(UpdaterModel um, bool elevated)
            : base(um)
        {
            // A FlagStep made with the parameterless constructor keeps the field's default of
            // true. This constructor replaces that default with the given value.
            SetElevate(elevated);
        }

        /// <summary>
        /// Required default paramterless constructor
        /// </summary>
        public FlagStep()
        {
        }

        public override string ToString()
        {
            return GetTypeName();
        }
    }

    public sealed partial class PinStep : UpdateStep
    {
        private string _path;
        private PinStates _pinState;
        /// <summary>
        /// Main Constructor for a PinStep.  Used for specifying the pinned state
        /// </summary>
        /// <param name="um">UpdaterModel</param>
        /// <param name="path">string</param>
        /// <param name="state">PinState</param>
        public PinStep(UpdaterModel um, string path, PinStates state)
            : base(um)
        {
            SetPath(path);
            SetPinState(state);
        }

        /// <summary>
        /// Required default parameterless constructor
        /// </summary>
        public PinStep()
        {
        }

        public override string ToString()
        {
            return GetTypeName();
        }
    }

    /// <summary>
    /// Sets the OEM type
    /// </summary>
    public sealed class OemStep : UpdateStep
    {
        private OemTypes _oemType;

        /// <summary>
        /// Main Constructor for OEM Step
        /// </summary>
        /// <param name="um">UpdaterModel</param>
        /// <param name="manufacturer">OemTypes</param>
        public OemStep(UpdaterModel um, OemTypes manufacturer)
            : base(um)
        {
            SetOemType(manufacturer);
        }

        /// <summary>
        /// Required default parameterless constructor
        /// </summary>
        public OemStep()
        {
            //do nothing!  
        }

        public OemTypes GetOemType()
        {
            return _oemType;
        }

        public void SetOemType(OemTypes oemType)
        {
            _oemType = oemType;
        }

        public override bool Execute()
        {
            // Always reports success. The returned value does not reflect the outcome of
            // ApplyOemType.
            GetModel().ApplyOemType(GetOemType());
            _waiting.Set();
            return true;
        }

        public override string ToString()
        {
            return GetTypeName();
        }
    }

    public sealed partial class ArrayStep : UpdateStep
    {
        private readonly string[] _args;

        /// <summary>
        /// Main Constructor for the Array Step.
        /// </summary>
        /// <param name="um">UpdaterModel</param>
        /// <param name="args">string[]</param>
        public ArrayStep(UpdaterModel um, string[] args)
            : base(um)
        {
            // Keeps the caller's array reference without copying it, so later changes the caller
            // makes to the array are seen by this step.
            _args = args;
        }

        public override string ToString()
        {
            return GetTypeName();
        }
    }
}
