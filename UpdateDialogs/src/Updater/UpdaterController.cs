using Quilting.Common.Enumerations;
using Quilting.Common.Logging;
using ParameterizedLog = Quilting.Common.Logging.ParameterizedLog;
using Quilting.Common.QRegistry;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Diagnostics;
using Updater.Custom;
using System.Collections;
using UpdateCommon.Extensions;
using Point = System.Windows.Point;
using UpdateCommon;
using Updater.Model;
using Quilting.Common;
using UpdateCommon.Data;
using UpdateCommon.Enumerations;

namespace Updater
{
    public class UpdaterController : INotifyPropertyChanged
    {
        private static LoggerMethod logMethod_Step;
        private static LoggerMethod logMethod_UpdaterController;
        private static LoggerMethod logMethod_ConstructCustomCommands;
        private static LoggerMethod logMethod_SetMachineType;
        private static LoggerMethod logMethod_DoRollback;
        private static LoggerMethod logMethod_CheckUpdateRedist;
        private static LoggerMethod logMethod_CheckUpdateDotNet;
        private static LoggerMethod logMethod_CheckUpdateSmi;
        private static LoggerMethod logMethod_workerRunWorkerCompleted;
        private static LoggerMethod logMethod_DoError;
        private static LoggerMethod logMethod_Rollback;
        private static LoggerMethod logMethod_preInstall;

        UpdaterModel _model;
        Steps _step = Steps.ApplicationVersion;
        int _stepIndex;
        int _stepMaximum = 17;
        string _welcomeMessage = "Welcome";
        MachineTypes _machineType = MachineTypes.INVALID;
        string _machineTypeHeader;
        bool _vs2015CheckFailed = false;
        string _vs2015CheckHeader;
        string _inputHeader;
        string _updateFilesMessage = "Processing Files";
        string _postInstallMessage = "Processing Configuration";
        string _preInstallMessage = "Processing Existing Configuration";
        string _confirmMessage = "Processing Confirmation";
        string _errorMessage = "Processing Error";
        string _doneMessage = "Processing Complete";
        Visibility _repairButtonVisibility = Visibility.Collapsed;
        bool _isExcludeFromDefenderChecked = true;

        bool _isApplicationStarted = false;

        UpdateWorker _worker;
        VersionCheckTask _versionInfo;
        List<CustomCommand> _commandList;
        List<CustomCommand> _repairList;
        Stack<InputItem> _todoStack;
        Stack<InputItem> _todoRepairStack;
        Stack<InputItem> _doneStack;
        #region Constructors
        protected UpdaterController(object dummy)
        {
            
        }
        public UpdaterController()
        {
            _stepMaximum = 17;
            _welcomeMessage = "Welcome";
            _machineType = MachineTypes.INVALID;
            _updateFilesMessage = "Processing Files";
            _postInstallMessage = "Processing Configuration";
            _preInstallMessage = "Processing Existing Configuration";
            _confirmMessage = "Processing Confirmation";
            _errorMessage = "Processing Error";
            _doneMessage = "Processing Complete";
            _repairButtonVisibility = Visibility.Collapsed;
            _isExcludeFromDefenderChecked = true;

            try
            {
                Model = new UpdaterModel();
                this.CheckUpdateDotNet();
                UpdateRepairButton();

                WelcomeMessage = "Processing Version Information";
                PreInstallMessage = string.Empty;
                UpdateFilesMessage = string.Empty;
                PostInstallMessage = string.Empty;
                DoneMessage = string.Empty;
                MachineType = _model.DetermineMachineType();
                this._worker = new UpdateWorker { Model = this.Model };
                _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler( worker_RunWorkerCompleted );
                _worker.RunWorkerAsync( );
            }
            catch ( Exception ex )
            {
                Logger.Error( ref logMethod_UpdaterController, "[UpdaterController] - Problem", ex );
                Logger.Flush();
            }
        }

        #endregion

        #region Properties

        private static readonly ParameterizedLog.ParameterFactory LogFactory_Step = new ParameterizedLog.ParameterFactory("Changing from Step {0} ({1})", 2);
        private static readonly ParameterizedLog.ParameterFactory LogFactory_ConstructCustomCommands = new ParameterizedLog.ParameterFactory("Constructing Commands between {0} and {1}", 2);
        private static readonly ParameterizedLog.ParameterFactory LogFactory_CheckUpdateDotNet = new ParameterizedLog.ParameterFactory("DotNetFrameworkCheckBoxValue={0}", 1);
        private static readonly ParameterizedLog.ParameterFactory LogFactory_CheckUpdateSmi = new ParameterizedLog.ParameterFactory("{0}{1}{2}", 3);
        private static readonly ParameterizedLog.ParameterFactory LogFactory_Rollback = new ParameterizedLog.ParameterFactory("Rolling back from version {0} to version: {1}", 2);

        public UpdaterModel Model
        {
            get { return this._model; }
            private set
            {
                if ( this._model != value )
                {
                    if ( this._model != null )
                    {
                        //Previously Registered two evenet handlers, so Unregister both
                        this._model.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(model_PropertyChanged);
                        this._model.ErrorEvent -= new System.IO.ErrorEventHandler(model_ErrorEvent);
                    }
                    this._model = value;
                    if ( this._model != null )
                    {
                        this._model.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(model_PropertyChanged);
                        this._model.ErrorEvent += new System.IO.ErrorEventHandler(model_ErrorEvent);
                        CustomCommand.OemType = _model.OemType;
                    }
                }
            }
        }

        /// <summary>
        /// Gets/Sets current step
        /// </summary>
        public Steps Step
        {
            get { return this._step; }
            set
            {
                if ( this._step != value )
                {
                    Steps previous = this._step;
                    // Properties that use nullity might change
                    bool prevNextVisible = this.IsNextButtonVisible;
                    bool prevIsCancel = this.IsCancelTextVisible;
                    bool prevBackIsVisible = this.IsBackButtonVisible;
                    Logger.LogParameters(LogLevels.Verbose, LogFactory_Step, ref logMethod_Step, "Changing from Step", () => new object[] { _step.ToDescription(), _step });
                    this._step = value;

                    // IsNextButtonVisible
                    doPropertyChanged("IsNextButtonVisible");
                    doPropertyChanged("NextButtonVisibility");
                    doPropertyChanged("IsCancelTextVisible");

                    // This is still needed to avoid maxing out the stack with events.
                    switch ( previous )
                    {
                        case Steps.ApplicationVersion:
                            doPropertyChanged( "IsVersionStep" );
                            doPropertyChanged( "VersionVisibility" );
                            break;
                        case Steps.Welcome:
                            doPropertyChanged( "WelcomeVisibility" );
                            break;
                        case Steps.Vswick2015Needed:
                            doPropertyChanged("VS2015CheckVisibility");
                            break;
                        case Steps.MachineType:
                            doPropertyChanged( "MachineTypeVisibility" );
                            break;
                        case Steps.InputStep:
                            doPropertyChanged( "InputVisibility" );
                            break;
                        case Steps.ConfirmStep:
                            doPropertyChanged( "ConfirmVisibility" );
                            break;
                        case Steps.SetOemInRegistry:
                        case Steps.KillProcess:
                        case Steps.Rollback:
                        case Steps.BuildRecovery:
                        case Steps.SaveFiles:
                        case Steps.PreInstall:
                            doPropertyChanged( "PreInstallVisibility" );
                            break;
                        case Steps.DeleteFiles:
                        case Steps.UpdateFiles:
                            doPropertyChanged( "UpdateFilesVisibility" );
                            break;
                        case Steps.PostInstall:
                            doPropertyChanged( "PostInstallVisibility" );
                            break;
                        case Steps.ErrorVersion:
                            doPropertyChanged( "ErrorVisibility" );
                            break;
                        case Steps.Done:
                            doPropertyChanged( "DoneVisibility" );
                            break;
                    }

                    switch ( value )
                    {
                        case Steps.ApplicationVersion:
                            doPropertyChanged( "IsVersionStep" );
                            doPropertyChanged( "VersionVisibility" );
                            break;
                        case Steps.Welcome:
                            doPropertyChanged( "WelcomeVisibility" );
                            break;
                        case Steps.Vswick2015Needed:
                            doPropertyChanged("VS2015CheckVisibility");
                            break;
                        case Steps.MachineType:
                            doPropertyChanged( "MachineTypeVisibility" );
                            break;
                        case Steps.InputStep:
                            doPropertyChanged( "InputVisibility" );
                            break;
                        case Steps.ConfirmStep:
                            doPropertyChanged( "ConfirmVisibility" );
                            break;
                        case Steps.SetOemInRegistry:
                        case Steps.KillProcess:
                        case Steps.Rollback:
                        case Steps.BuildRecovery:
                        case Steps.SaveFiles:
                        case Steps.PreInstall:
                            doPropertyChanged( "PreInstallVisibility" );
                            break;
                        case Steps.DeleteFiles:
                        case Steps.UpdateFiles:
                            doPropertyChanged( "UpdateFilesVisibility" );
                            break;
                        case Steps.PostInstall:
                            doPropertyChanged( "PostInstallVisibility" );
                            break;
                        case Steps.ErrorVersion:
                            doPropertyChanged( "ErrorVisibility" );
                            break;
                        case Steps.Done:
                            doPropertyChanged( "DoneVisibility" );
                            break;
                    }

                    // Those changes need to be there for bindings
                    if ( prevNextVisible != IsNextButtonVisible )
                    {
                        doPropertyChanged( "NextButtonVisibility" );
                    }

                    if ( prevIsCancel != IsCancelTextVisible )
                    {
                        doPropertyChanged( "CancelTextVisibility" );
                        doPropertyChanged( "DoneTextVisibility" );
                    }

                    if ( prevBackIsVisible != IsBackButtonVisible )
                    {
                        doPropertyChanged( "BackButtonVisibility" );
                    }

                    StepIndex = (int)value;
                    UpdateRepairButton();
                    doStateChanged( previous, value );
                }
            }
        }

        public int StepIndex
        {
            get
            {
                return _stepIndex;
            }
            set
            {
                if ( _stepIndex != value )
                {
                    _stepIndex = value;
                    doPropertyChanged( "StepIndex" );

                    if ( value == 0 )
                    {
                        Step = Steps.ApplicationVersion;
                    }
                }
            }
        }

        public Visibility MachineTypeVisibility_QMP
        {
            get
            {
                if ( !IsMachineTypeStep )
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public int StepMaximum
        {
            get
            {
                return _stepMaximum;
            }
            set
            {
                if ( _stepMaximum != value )
                {
                    _stepMaximum = value;
                    doPropertyChanged( "StepMaximum" );
                }
            }
        }

        public string StepName
        {
            get
            {
                return _step.ToDescription( );
            }
        }

        public bool IsVersionStep
        {
            get
            {
                return _step == Steps.ApplicationVersion;
            }
            set
            {
                if ( !IsVersionStep && value )
                {
                    Step = Steps.ApplicationVersion;
                }
            }
        }

        public Visibility VersionVisibility
        {
            get
            {
                if ( !IsVersionStep )
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public bool IsWelcomeStep
        {
            get
            {
                return _step == Steps.Welcome;
            }
            set
            {
                if ( !IsWelcomeStep && value )
                {
                    Step = Steps.Welcome;
                }
            }
        }

        public Visibility WelcomeVisibility
        {
            get
            {
                if ( !IsWelcomeStep )
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public string WelcomeMessage
        {
            get
            {
                return _welcomeMessage;
            }
            set
            {
                if ( _welcomeMessage != value )
                {
                    _welcomeMessage = value;
                    doPropertyChanged( "WelcomeMessage" );
                }
            }

        }

        // Used by UpdaterUI to display window header
        public Visibility OtherStepVisibility
        {
            get
            {
                if ( IsVersionStep || IsWelcomeStep || IsConfirmStep )
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public MachineTypes MachineType
        {
            get
            {
                return _machineType;
            }
            set
            {
                if ( _machineType != value )
                {
                    MachineTypes previous = _machineType;
                    _machineType = value;
                    doPropertyChanged( "MachineType" );

                    switch ( previous )
                    {
                        case MachineTypes.Sweet:
                            doPropertyChanged( "IsSweet" );
                            break;
                        case MachineTypes.Simply:
                            doPropertyChanged( "IsSimply" );
                            break;
                        case MachineTypes.Coronet:
                            doPropertyChanged( "IsCoronet" );
                            break;
                        case MachineTypes.QMP16:
                            doPropertyChanged( "IsQMP16" );
                            break;
                        case MachineTypes.HQ16:
                            doPropertyChanged( "IsHQ16" );
                            break;
                        case MachineTypes.Avante:
                            doPropertyChanged( "IsAvante" );
                            break;
                        case MachineTypes.Fusion:
                            doPropertyChanged( "IsFusion" );
                            break;
                        case MachineTypes.Infinity:
                            doPropertyChanged( "IsInfinity" );
                            break;
                        case MachineTypes.Amara:
                            doPropertyChanged( "IsAmara" );
                            break;
                        case MachineTypes.Forte:
                            doPropertyChanged( "IsForte" );
                            break;
                        case MachineTypes.Regalia:
                            doPropertyChanged( "IsRegalia" );
                            break;
                        case MachineTypes.CrownJewel:
                            doPropertyChanged( "IsCrownJewel" );
                            break;
                        case MachineTypes.QMP18:
                            doPropertyChanged( "IsQMP18" );
                            break;
                        case MachineTypes.KingQuilterElite16:
                            doPropertyChanged( "IsKingQuilterElite16" );
                            break;
                        case MachineTypes.QMP20:
                            doPropertyChanged("IsQMP20");
                            break;
                        case MachineTypes.QMP22:
                            doPropertyChanged("IsQMP22");
                            break;
                        case MachineTypes.HandiQuilter30:
                        case MachineTypes.HandiQuilter34:
                        case MachineTypes.MidarmRobotic:
                        case MachineTypes.MidarmBl:
                        case MachineTypes.MidarmQls:
                        case MachineTypes.MidarmMl:
                        case MachineTypes.Talon:
                        case MachineTypes.Natasha:
                        case MachineTypes.Simplicity:
                        case MachineTypes.LittleFriend:
                        case MachineTypes.PSLite:
                            break;
                        case MachineTypes.PfaffExpressionVision:
                            doPropertyChanged("IsPfaff");
                            break;
                        case MachineTypes.HandiVision:
                            doPropertyChanged("IsHV");
                            break;
                    }

                    switch ( value )
                    {
                        case MachineTypes.Sweet:
                            doPropertyChanged( "IsSweet" );
                            break;
                        case MachineTypes.Simply:
                            doPropertyChanged( "IsSimply" );
                            break;
                        case MachineTypes.Coronet:
                            doPropertyChanged( "IsCoronet" );
                            break;
                        case MachineTypes.QMP16:
                            doPropertyChanged( "IsQMP16" );
                            break;
                        case MachineTypes.HQ16:
                            doPropertyChanged( "IsHQ16" );
                            break;
                        case MachineTypes.Avante:
                            doPropertyChanged( "IsAvante" );
                            break;
                        case MachineTypes.Fusion:
                            doPropertyChanged( "IsFusion" );
                            break;
                        case MachineTypes.Infinity:
                            doPropertyChanged( "IsInfinity" );
                            break;
                        case MachineTypes.Amara:
                            doPropertyChanged( "IsAmara" );
                            break;
                        case MachineTypes.Forte:
                            doPropertyChanged( "IsForte" );
                            break;
                        case MachineTypes.Regalia:
                            doPropertyChanged( "IsRegalia" );
                            break;
                        case MachineTypes.CrownJewel:
                            doPropertyChanged( "IsCrownJewel" );
                            break;
                        case MachineTypes.QMP18:
                            doPropertyChanged( "IsQMP18" );
                            break;
                        case MachineTypes.KingQuilterElite16:
                            doPropertyChanged( "IsKingQuilterElite16" );
                            break;
                        case MachineTypes.QMP20:
                            doPropertyChanged("IsQMP20");
                            break;
                        case MachineTypes.QMP22:
                            doPropertyChanged("IsQMP22");
                            break;
                        case MachineTypes.HandiQuilter30:
                        case MachineTypes.HandiQuilter34:
                        case MachineTypes.MidarmRobotic:
                        case MachineTypes.MidarmBl:
                        case MachineTypes.MidarmQls:
                        case MachineTypes.MidarmMl:
                        case MachineTypes.Talon:
                        case MachineTypes.Natasha:
                        case MachineTypes.Simplicity:
                        case MachineTypes.LittleFriend:
                        case MachineTypes.PSLite:
                            break;
                        case MachineTypes.PfaffExpressionVision:
                            doPropertyChanged("IsPfaff");
                            break;
                        case MachineTypes.HandiVision:
                            doPropertyChanged("IsHV");
                            break;
                    }
                }
            }
        }

        public bool IsSweet
        {
            get
            {
                return _machineType == MachineTypes.Sweet;
            }
            set
            {
                if ( !IsSweet && value )
                {
                    MachineType = MachineTypes.Sweet;
                }
            }
        }

        public bool IsSimply
        {
            get
            {
                return _machineType == MachineTypes.Simply;
            }
            set
            {
                if ( !IsSimply && value )
                {
                    MachineType = MachineTypes.Simply;
                }
            }
        }

        public bool IsCoronet
        {
            get
            {
                return _machineType == MachineTypes.Coronet;
            }
            set
            {
                if ( !IsCoronet && value )
                {
                    MachineType = MachineTypes.Coronet;
                }
            }
        }

        public bool IsQMP16
        {
            get
            {
                return _machineType == MachineTypes.QMP16;
            }
            set
            {
                if ( !IsQMP16 && value )
                {
                    MachineType = MachineTypes.QMP16;
                }
            }
        }

        public bool IsQMP18
        {
            get
            {
                return _machineType == MachineTypes.QMP18;
            }
            set
            {
                if (!IsQMP18 && value)
                {
                    MachineType = MachineTypes.QMP18;
                }
            }
        }

        public bool IsHQ16
        {
            get
            {
                return _machineType == MachineTypes.HQ16;
            }
            set
            {
                if ( !IsHQ16 && value )
                {
                    MachineType = MachineTypes.HQ16;
                }
            }
        }

        public bool IsAvante
        {
            get
            {
                return _machineType == MachineTypes.Avante;
            }
            set
            {
                if ( !IsAvante && value )
                {
                    MachineType = MachineTypes.Avante;
                }
            }
        }

        public bool IsKingQuilterElite16
        {
            get
            {
                return _machineType == MachineTypes.KingQuilterElite16;
            }
            set
            {
                if (!IsKingQuilterElite16 && value)
                {
                    MachineType = MachineTypes.KingQuilterElite16;
                }
            }
        }

        public bool IsFusion
        {
            get
            {
                return _machineType == MachineTypes.Fusion;
            }
            set
            {
                if ( !IsFusion && value )
                {
                    MachineType = MachineTypes.Fusion;
                }
            }
        }

        public bool IsInfinity
        {
            get
            {
                return _machineType == MachineTypes.Infinity;
            }
            set
            {
                if ( !IsInfinity && value )
                {
                    MachineType = MachineTypes.Infinity;
                }
            }
        }

        public bool IsAmara
        {
            get
            {
                return _machineType == MachineTypes.Amara;
            }
            set
            {
                if ( !IsAmara && value )
                {
                    MachineType = MachineTypes.Amara;
                }
            }
        }

        public bool IsForte
        {
            get
            {
                return _machineType == MachineTypes.Forte;
            }
            set
            {
                if ( !IsForte && value )
                {
                    MachineType = MachineTypes.Forte;
                }
            }
        }

        public bool IsRegalia
        {
            get
            {
                return _machineType == MachineTypes.Regalia;
            }
            set
            {
                if ( !IsRegalia && value )
                {
                    MachineType = MachineTypes.Regalia;
                }
            }
        }
        public bool IsQMP20
        {
            get
            {
                return _machineType == MachineTypes.QMP20;
            }
            set
            {
                if (!IsQMP20 && value )
                {
                    MachineType = MachineTypes.QMP20 ;
                }
            }
        }

        public bool IsHV
        {
            get
            {
                return _machineType == MachineTypes.HandiVision;
            }
            set
            {
                if (!IsHV && value)
                {
                    MachineType = MachineTypes.HandiVision;
                }
            }
        }

        public bool IsPfaff
        {
            get
            {
                return _machineType == MachineTypes.PfaffExpressionVision;
            }
            set
            {
                if (!IsPfaff && value)
                {
                    MachineType = MachineTypes.PfaffExpressionVision;
                }
            }
        }

        public bool IsCrownJewel
        {
            get
            {
                return _machineType == MachineTypes.CrownJewel;
            }
            set
            {
                if ( !IsCrownJewel && value )
                {
                    MachineType = MachineTypes.CrownJewel;
                }
            }
        }

        public bool IsMachineTypeStep
        {
            get
            {
                return _step == Steps.MachineType;
            }
            set
            {
                if ( !IsMachineTypeStep && value )
                {
                    Step = Steps.MachineType;
                }
            }
        }

        public Visibility MachineTypeVisibility
        {
            get
            {
                if ( !IsMachineTypeStep )
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility MachineTypeVisibility_BL
        {
            get
            {
                if (!IsMachineTypeStep)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public string MachineTypeHeader
        {
            get
            {
                return _machineTypeHeader;
            }
            set
            {
                if ( _machineTypeHeader != value )
                {
                    _machineTypeHeader = value;
                    doPropertyChanged( "MachineTypeHeader" );
                }
            }
        }

        public bool IsVS2015CheckStep
        {
            get
            {
                return _step == Steps.Vswick2015Needed;
            }
            set
            {
                if (!IsVS2015CheckStep && value)
                {
                    Step = Steps.Vswick2015Needed;
                }
            }
        }

        public Visibility VS2015CheckVisibility
        {
            get
            {
                if (!IsVS2015CheckStep)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public bool Vs2015CheckFailed
        {
            get
            {
                return _vs2015CheckFailed;
            }
            set
            {
                if (_vs2015CheckFailed != value)
                {
                    _vs2015CheckFailed = value;
                    doPropertyChanged("Vs2015CheckFailed");
                }
            }
        }

        public Visibility VS2015CheckFailedVisibility
        {
            get
            {
                if (!IsVS2015CheckStep || !_vs2015CheckFailed)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public string VS2015CheckHeader
        {
            get
            {
                return _vs2015CheckHeader;
            }
            set
            {
                if (_vs2015CheckHeader != value)
                {
                    _vs2015CheckHeader = value;
                    doPropertyChanged("VS2015CheckHeader");
                }
            }
        }


        public bool IsInputStep
        {
            get
            {
                return _step == Steps.InputStep;
            }
            set
            {
                if ( !IsInputStep && value )
                {
                    Step = Steps.InputStep;
                }
            }
        }

        public Visibility InputVisibility
        {
            get
            {
                if ( !IsInputStep )
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public string InputHeader
        {
            get
            {
                return _inputHeader;
            }
            set
            {
                if ( _inputHeader != value )
                {
                    _inputHeader = value;
                    doPropertyChanged( "InputHeader" );
                }
            }
        }

        public bool IsUpdateFilesStep
        {
            get
            {
                return _step == Steps.UpdateFiles;
            }
            set
            {
                if ( !IsUpdateFilesStep && value )
                {
                    Step = Steps.UpdateFiles;
                }
            }
        }

        public Visibility UpdateFilesVisibility
        {
            get
            {
                if ( !IsUpdateFilesStep )
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public string UpdateFilesMessage
        {
            get
            {
                return _updateFilesMessage;
            }
            set
            {
                if ( _updateFilesMessage != value )
                {
                    _updateFilesMessage = value;
                    doPropertyChanged( "UpdateFilesMessage" );
                }
            }
        }

        public bool IsPostInstallStep
        {
            get
            {
                return _step == Steps.PostInstall;
            }
            set
            {
                if ( !IsPostInstallStep && value )
                {
                    Step = Steps.PostInstall;
                }
            }
        }

        public Visibility PostInstallVisibility
        {
            get
            {
                if ( !IsPostInstallStep )
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public string PostInstallMessage
        {
            get
            {
                return _postInstallMessage;
            }
            set
            {
                if ( _postInstallMessage != value )
                {
                    _postInstallMessage = value;
                    doPropertyChanged( "PostInstallMessage" );
                }
            }
        }

        public bool IsPreInstallStep
        {
            get
            {
                switch ( _step )
                {
                    case Steps.SetOemInRegistry:
                    case Steps.KillProcess:
                    case Steps.Rollback:
                    case Steps.BuildRecovery:
                    case Steps.SaveFiles:
                    case Steps.PreInstall:
                        return true;
                }

                return false;
            }
        }

        public Visibility PreInstallVisibility
        {
            get
            {
                if ( !IsPreInstallStep )
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public string PreInstallMessage
        {
            get
            {
                return _preInstallMessage;
            }
            set
            {
                if ( _preInstallMessage != value )
                {
                    _preInstallMessage = value;
                    doPropertyChanged( "PreInstallMessage" );
                }
            }
        }

        public bool IsConfirmStep
        {
            get
            {
                return _step == Steps.ConfirmStep;
            }
            set
            {
                if ( !IsConfirmStep && value )
                {
                    Step = Steps.ConfirmStep;
                }
            }
        }

        public Visibility ConfirmVisibility
        {
            get
            {
                if ( !IsConfirmStep )
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public string ConfirmMessage
        {
            get
            {
                return _confirmMessage;
            }
            set
            {
                if ( _confirmMessage != value )
                {
                    _confirmMessage = value;
                    doPropertyChanged( "ConfirmMessage" );
                }
            }
        }

        public bool IsErrorStep
        {
            get
            {
                return _step == Steps.ErrorVersion;
            }
            set
            {
                if ( !IsErrorStep && value )
                {
                    Step = Steps.ErrorVersion;
                }
            }
        }

        public Visibility ErrorVisibility
        {
            get
            {
                if ( !IsErrorStep )
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                if ( _errorMessage != value )
                {
                    _errorMessage = value;
                    doPropertyChanged( "ErrorMessage" );
                }
            }
        }

        public bool IsDoneStep
        {
            get
            {
                return _step == Steps.Done;
            }
            set
            {
                if ( !IsDoneStep && value )
                {
                    Step = Steps.Done;
                }
            }
        }

        public Visibility DoneVisibility
        {
            get
            {
                if ( !IsDoneStep )
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public string DoneMessage
        {
            get
            {
                return _doneMessage;
            }
            set
            {
                if ( _doneMessage != value )
                {
                    _doneMessage = value;
                    doPropertyChanged( "DoneMessage" );
                }
            }
        }

        public bool IsBackButtonVisible
        {
            get
            {
                switch ( _step )
                {
                    case Steps.MachineType:
                        return false;
                    case Steps.InputStep:
                        if ( this._doneStack != null && this._doneStack.Count > 0 )
                            return true;
                        return true;
                    case Steps.ConfirmStep:
                        if ( this._doneStack != null && this._doneStack.Count > 0 )
                            return true;
                        return true;
                    default:
                        return false;
                }
            }
        }

        public Visibility BackButtonVisibility
        {
            get
            {
                if ( !IsBackButtonVisible )
                {
                    return Visibility.Hidden;
                }

                return Visibility.Visible;
            }
        }

        public bool IsNextButtonVisible
        {
            get
            {
                switch ( _step )
                {
                    case Steps.Welcome:
                    case Steps.MachineType:
                    case Steps.InputStep:
                    case Steps.ConfirmStep:
                        return true;
                }

                return false;
            }
        }

        public Visibility NextButtonVisibility
        {
            get
            {
                if ( !IsNextButtonVisible )
                {
                    return Visibility.Hidden;
                }

                return Visibility.Visible;
            }
        }

        public bool IsCancelTextVisible
        {
            get
            {
                bool cancelTextVisible = true;
                switch ( _step )
                {
                    case Steps.ErrorVersion:
                    case Steps.Done:
                        cancelTextVisible = false;
                        break;
                }

                return cancelTextVisible;
            }
        }

        public Visibility CancelTextVisibility
        {
            get
            {
                if ( !IsCancelTextVisible )
                {
                    return Visibility.Hidden;
                }

                return Visibility.Visible;
            }
        }

        public Visibility DoneTextVisibility
        {
            get
            {
                if ( IsCancelTextVisible )
                {
                    return Visibility.Hidden;
                }

                return Visibility.Visible;
            }
        }

        public Visibility CancelButtonVisibility
        {
            get
            {
                if ( !IsVersionStep )
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public Visibility RepairButtonVisibility
        {
            get { return this._repairButtonVisibility; }
            set
            {
                if (this._repairButtonVisibility != value)
                {
                    this._repairButtonVisibility = value;
                    this.doPropertyChanged("RepairButtonVisibility");
                }
            }
        }

        public OemTypes OemType
        {
            get
            {
                return _model.OemType;
            }
            set
            {
                if ( OemType != value )
                {
                    CustomCommand.OemType = value;
                    new UpdateStep.OemStep(_model, value).Run();
                    doPropertyChanged( "OemType" );
                    doPropertyChanged("OemDesc");
                }
            }
        }

        public string OemDesc
        {
            get
            {
                return OemType.ToDescription();
            }
        }

        public bool IsApplicationStarted
        {
            get
            {
                return _isApplicationStarted;
            }
            set
            {
                if (this._isApplicationStarted != value)
                {
                    this._isApplicationStarted = value;
                    UpdateRepairButton();
                }
            }
        }

        private bool IsRollback { get; set; } = false;

        public bool IsExcludeFromDefenderChecked
        {
            get
            {
                return _isExcludeFromDefenderChecked;
            }
            set
            {
                if ( _isExcludeFromDefenderChecked != value )
                {
                    _isExcludeFromDefenderChecked = value;
                    doPropertyChanged( "IsExcludeFromDefenderChecked" );
                }
            }
        }

        #endregion

        public bool UpdateNextEnabled()
        {
            if ( this._machineType == MachineTypes.None ||
                 this._machineType == MachineTypes.INVALID )
            {
                return false;
            }

            return true;
        }

        private void UpdateRepairButton()
        {
            RepairButtonVisibility = (!IsApplicationStarted || (Step == Steps.Welcome && File.Exists(RegistryUtilities.UpdaterPremiumExePath))) ? Visibility.Visible : Visibility.Collapsed;
        }

        public static UpdaterController ConstructTestController()
        {
            var controller = new UpdaterController(null);
            controller.Model = UpdaterModel.ConstructTestModel();
            controller.WelcomeMessage = "Processing Version Information";
            controller.PreInstallMessage = string.Empty;
            controller.UpdateFilesMessage = string.Empty;
            controller.PostInstallMessage = string.Empty;
            controller.DoneMessage = string.Empty;
            controller.MachineType = controller._model.DetermineMachineType();
            controller._worker = new UpdateWorker();
            controller._worker.RunWorkerCompleted += controller.worker_RunWorkerCompleted;
            controller._worker.RunWorkerAsync();
            return controller;
        }

        public event SelectionChangedHandler ChangeInputRequestedEvent;

        private void doChangeInputRequestedEvent( Panel pnl )
        {
            if ( ChangeInputRequestedEvent != null )
            {
                ChangeInputRequestedEventArgs args = new ChangeInputRequestedEventArgs(pnl);
                foreach ( SelectionChangedHandler subscriber in ChangeInputRequestedEvent.GetInvocationList( ) )
                {
                    try
                    {
                        subscriber( this, args );
                    }
                    catch
                    {
                        ChangeInputRequestedEvent -= subscriber;
                    }
                }
            }
        }

        public void FindVersions()
        {
            while ( _worker.IsBusy )
            {
                if ( _worker.CancellationPending )
                {
                    Step = Steps.Cancel;
                    return;
                }
                Thread.Sleep( 250 );
            }
            VersionCheckTask findVersions = new VersionCheckTask();
            findVersions.WorkType = WorkerTask.TaskKind.FINDUPDATES;
            _worker.RunWorkerAsync( findVersions );
        }

        public void ConstructCustomCommands()
        {
            PackageVersion[] versions = { (_versionInfo == null || _versionInfo.Pkg == null ) ? null : _versionInfo.Pkg.TinyPackage, _model.Version };
            ConstructCustomCommands(versions);
        }

        public void ConstructCustomCommands(PackageVersion[] vers)
        {
            try
            {
                PackageVersion startVer = vers[0],
                    endVer = vers[1];

                if (startVer != null)
                {
                    Logger.LogParameters(LogLevels.Verbose, LogFactory_ConstructCustomCommands, ref logMethod_ConstructCustomCommands, "[UpdaterController.ConstructCustomCommands] - Obtituary", () => new object[] { startVer.ToString(), endVer.ToString() });
                }
                else
                {
                    Logger.LogParameters(LogLevels.Verbose, ParameterizedLog.ParameterFactory.Two, ref logMethod_ConstructCustomCommands, "[UpdaterController.ConstructCustomCommands] - Obtituary", () => new object[] { "Null", endVer });
                }
                _commandList = new List<CustomCommand>();
                _repairList = new List<CustomCommand>();
                Assembly assm = Assembly.GetExecutingAssembly();
                assm.GetTypes();
                // Look for command class implementations in the executing assembly
                foreach (Type t in assm.GetTypes().Where(t => t.IsSubclassOf(typeof(CustomCommand))))
                {
                    try
                    {
                        string typeName = t.ToString();
                        int index = typeName.IndexOf(".");
                        typeName = typeName.Substring(index + 1);
                        Logger.LogParameters(LogLevels.Verbose, ParameterizedLog.ParameterFactory.One, ref logMethod_ConstructCustomCommands, "[UpdaterController.ConstructCustomCommands] - Obtituary", () => new object[] { "Begin construct of new " + typeName });
                        CustomCommand cCmd = (CustomCommand)Activator.CreateInstance(t, new Object[] { this._model });
                        this._repairList.Add(cCmd);
                        if (cCmd.Force ||
                            startVer == null ||
                            (cCmd.CompareTo(startVer) >= 0 && cCmd.CompareTo(endVer) <= 0)
                            )
                        {
                            this._commandList.Add(cCmd);
                            Logger.LogParameters(LogLevels.Verbose, ParameterizedLog.ParameterFactory.Two, ref logMethod_ConstructCustomCommands, "[UpdaterController.ConstructCustomCommands] - Obtituary", () => new object[] { "Constructed new", typeName });
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ref logMethod_ConstructCustomCommands, "[UpdaterController.ConstructCustomCommands] - Obtituary", ex);
                        Logger.Flush();
                    }
                }
                this._repairList.Sort();
                this._todoRepairStack = new Stack<InputItem>();
                foreach (CustomCommand cCmd in this._repairList)
                {
                    if (cCmd.IsInputNeeded)
                    {
                        var q = cCmd.Input();
                        if (q != null && q.Count >= 1)
                        {
                            List<InputItem> iiList = q.ToList();
                            for (int i = iiList.Count - 1; i >= 0; i--)
                            {
                                InputItem ii = iiList[i];
                                this._todoRepairStack.Push(ii);
                            }
                        }
                    }
                }

                this._commandList.Sort();
                if (CommandListHelper.IsNotNullNorEmpty(this._commandList))
                {
                    this._doneStack = new Stack<InputItem>();
                    this._todoStack = new Stack<InputItem>();

                    foreach (CustomCommand cCmd in this._commandList)
                    {
                        if (cCmd.IsInputNeeded)
                        {
                            var q = cCmd.Input();
                            if (q != null && q.Count >= 1)
                            {
                                List<InputItem> iiList = q.ToList();
                                for (int i = iiList.Count - 1; i >= 0; i--)
                                {
                                    InputItem ii = iiList[i];
                                    this._todoStack.Push(ii);
                                }
                            }
                        }
                    }
                }

                UpdateRepairButton();
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                Logger.Error(ref logMethod_ConstructCustomCommands, "[UpdaterController.ConstructCustomCommands] - Obtituary", e);
                Logger.Flush();

                var ls = e.LoaderExceptions;
                for ( int i = 0; i < ls.Length; i++ )
                {
                    Exception ex = ls[i];
                    Logger.LogParameters(LogLevels.Verbose, ParameterizedLog.ParameterFactory.Two, ref logMethod_ConstructCustomCommands, "[UpdaterController.ConstructCustomCommands] - Obtituary", () => new object[] { "[UpdaterController.ConstructCustomCommands] - ", ex.ToString() });
                }
            }
            catch ( Exception ex )
            {
                Logger.Error( ref logMethod_ConstructCustomCommands, "[UpdaterController.ConstructCustomCommands] - Obtituary", ex );
                Logger.Flush();
            }
            Logger.Flush();
        }

        private void model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "OemType")
            {
                OemType = _model.OemType;
            }
        }

        private void model_ErrorEvent(object sender, ErrorEventArgs args)
        {
            DoError(args.GetException());
        }

        #region Steps
        #region Step INPUT
        internal void DoRepair()
        {
            this._model.IsRepair = true;

            this._commandList = this._repairList;
            this._doneStack = new Stack<InputItem>();

            NextStep();
            return;
        }
        public void CancelStep()
        {
            if (this.IsDoneStep)
            {
                this.Startup();
                return;
            }

            if (this._worker != null && this._worker.IsBusy && !this._worker.CancellationPending)
            {
                this._worker.CancelAsync();
            }
            // Deal with worker's return event
        }

        public void NextStep()
        {
            switch (_step)
            {
                case Steps.Welcome:
                    if (MachineNameUtilities.IsOldTablet())
                        Step = Steps.Vswick2015Needed;
                    else
                        Step = Steps.InputStep;
                    break;

                case Steps.Vswick2015Needed:
                    if (MachineNameUtilities.IsMasterCandidate(false))
                    {
                        Step = Steps.MachineType;
                    }
                    else
                    {
                        Step = Steps.InputStep;
                    }
                    break;

                case Steps.MachineType:
                    Step = Steps.InputStep;
                    break;

                case Steps.InputStep:
                    doInput();
                    break;

                case Steps.ConfirmStep:
                    Step = Steps.SetOemInRegistry;
                    break;
            }
        }

        public void BackStep()
        {
            switch ( Step )
            {
                case Steps.InputStep:
                    if ( this._doneStack == null || this._doneStack.Count < 1 )
                    {
                        Step = Steps.MachineType;
                        break;
                    }
                    backupInput();
                    if ( this._doneStack.Count < 1 && OemType == OemTypes.Generic )
                    {
                        Step = Steps.MachineType;
                        break;
                    }
                    backupInput();
                    doInput();
                    break;
                case Steps.ConfirmStep:
                    if ( this._doneStack != null && this._doneStack.Count > 0 )
                    {
                        backupInput();
                        Step = Steps.InputStep;
                        break;
                    }
                    else
                    {
                        Step = Steps.Welcome;
                    }
                    break;
            }
        }

        #region Utility private methods
        private void doStateChanged(Steps previous, Steps current)
        {
            switch ( current )
            {
                case Steps.Vswick2015Needed:

                    this.Advance();
                    break;
                case Steps.InputStep:
                    // nothing to process, just show the first page
                    doInput();
                    break;
                case Steps.SetOemInRegistry:
                    CheckSetOemInRegistry();
                    break;
                case Steps.KillProcess:

                    CheckKillProcs();
                    break;
                case Steps.Rollback:

                    doRollback();
                    break;
                case Steps.BuildRecovery:

                    doBuildRecovery();
                    break;
                case Steps.SaveFiles:

                    doSaveFiles();
                    break;
                case Steps.PreInstall:

                    doPreInstall();
                    break;
                case Steps.DeleteFiles:

                    doDeleteFiles();
                    break;
                case Steps.UpdateFiles:

                    doUpdateFiles();
                    break;
                case Steps.PostInstall:

                    doPostInstall();
                    break;
                case Steps.CopyUpdater:

                    copyUpdater();
                    break;
                case Steps.Cancel:
                    CancelStep();
                    break;
            }
        }

        /// <summary>
        /// Called if we're on a tablet, and the VS2015 redist fails to install. We want to notify the user that
        /// they're potentially going to have issues if they open up the next window, so we show a window with that message
        /// and then kick off a thread to close the app
        /// </summary>
        private void FailVS2015Check()
        {
            Vs2015CheckFailed = true;
            ThreadPool.QueueUserWorkItem(new WaitCallback(CancelThread));
        }

        /// <summary>
        /// Used to 'cancel' the Thread, which will close the app and the updater.
        /// </summary>
        private void CancelThread(object dummy)
        {
            Thread.Sleep(0);
            Step = Steps.Cancel;
        }

        private void Advance()
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(AdvanceThread));
        }

        private void AdvanceThread(object dummy)
        {
            Thread.Sleep(0);
            NextStep();
        }

        private void backupInput()
        {
            bool prevBackIsVisible = this.IsBackButtonVisible;

            // Do the state change
            InputItem input = this._doneStack.Pop();
            this._todoStack.Push(input);

            // Those changes need to be there for bindings
            if ( prevBackIsVisible != this.IsBackButtonVisible )
            {
                doPropertyChanged( "BackButtonVisibility" );
            }
        }

        private void doInput()
        {
            // no pages left, go do the work
            if ( this._todoStack == null || this._todoStack.Count < 1 )
            {
                Step = Steps.ConfirmStep;
                return;
            }

            // Save button visibility
            bool prevBackIsVisible = this.IsBackButtonVisible;

            // Do the magic
            InputItem input = this._todoStack.Pop();
            this._doneStack.Push(input);

            // Those changes need to be there for bindings
            if ( prevBackIsVisible != this.IsBackButtonVisible )
            {
                doPropertyChanged( "BackButtonVisibility" );
            }
            // Set this before the event, as the control will doPropertyChanged
            InputHeader = input.InputPageHeaderText;
            // Do the end
            doChangeInputRequestedEvent( input.InputPageControlContent );
        }
        #endregion

        #region Step MACHINETYPE
        private void RunWorker( WorkerTask arg )
        {
            while ( _worker.IsBusy )
            {
                if ( _worker.CancellationPending )
                {
                    Step = Steps.Cancel;
                    return;
                }
                Thread.Sleep( 250 );
            }
            _worker.RunWorkerAsync( arg );
        }
        #endregion
        #region Step SETOEMINREGISTRY
        private void CheckSetOemInRegistry()
        {
            if ( _model.DoSetOemInRegistry )
            {
                new UpdateStep.OemStep( _model, this.OemType ).Run();
            }

            // Update Registry
            this.Step = Steps.KillProcess;
        }

        private void CheckKillProcs()
        {
            this.RunWorker(new KillProcessTask(new string[]
            {
                            "Intuit-StitchHelper", "dllhost", "QuiltWorks", "HouseKeepHost",
                            FileConstants.BeQuilted, "QuiltShop", "BackupCLI", "Intuit-QuiltingEssentialsETOGateway", "Thimble-console",
            }));
        }
        #endregion

        #region Step ROLLBACK
        /// <summary>
        /// Set the machine type based on the input.  Figure out if the machine is a
        /// 'master computer' - in this case it's our update machine.  So, paths,
        /// folders, are changed to match that type of machine.
        /// </summary>
        private void SetMachineType()
        {
            Logger.LogParameters(LogLevels.Verbose, ParameterizedLog.ParameterFactory.Two, ref logMethod_SetMachineType, "SetMachineType", () => new object[] { "MachineType: ", MachineType });
            Logger.Flush();

            new UpdateStep.MachineTypeStep( _model, this.MachineType ).Run();

            if (!MachineNameUtilities.IsMasterCandidate(false))
            {
                // Let's not overwrite the master machine.
                Logger.Log(LogLevels.Verbose, ref logMethod_SetMachineType, "SetMachineType", FixedLog.FixedLogID.Verb326, null);
                new UpdateStep.FlagStep(_model, true).Run();
            }
        }

        /// <summary>
        /// Rollback or remove any addition that some future update may have left
        /// on a machine.  This may or may not be needed, but it's good to put
        /// it in here - especially for client machines that might be receiving this
        /// update
        /// </summary>
        private void doRollback()
        {
            if ( this._versionInfo != null &&
                    this._versionInfo.Pkg != null &&
                    this._versionInfo.Pkg.TinyPackage > this._model.Version )
            {
                Logger.Log( LogLevels.Verbose, ref logMethod_DoRollback, "DoRollback", FixedLog.FixedLogID.Verb307, null );
                RunWorker(new RollbackTask(this._model.Version, this._versionInfo.Pkg.Directory) );
            }
            else
            {
                Step = Steps.BuildRecovery;
            }
        }
        #endregion

        #region Step BUILDRECOVERY, SAVEFILES, PREINSTALL, DELETEFILES, UPDATEFILES, POSTINSTALL
        /// <summary>
        /// Use all the information on what to update/add/remove to build
        /// the recovery instructions - this is done for each version
        /// and is a way to let us know what to do for a client if something
        /// goes wrong.
        /// </summary>
        private void doBuildRecovery()
        {
            if ( CommandListHelper.NeedsRecovery( this._commandList ) )
            {
                RunWorker( new CustomCommandTask( WorkerTask.TaskKind.BuildRecovery, this._commandList ) );
            }
            else
            {
                Step = Steps.SaveFiles;
            }
        }

        private void doSaveFiles()
        {
            if ( CommandListHelper.NeedsDelete( this._commandList ) )
            {
                RunWorker( new CustomCommandTask( WorkerTask.TaskKind.SaveFiles, this._commandList ) );
            }
            else
            {
                Step = Steps.PreInstall;
            }
        }

        /// <summary>
        /// To support rollback or recovery, keep the status quo files on the machine
        /// for recovery, if needed.
        /// </summary>
        private void doPreInstall()
        {
            try
            {
                if ( File.Exists( RegistryUtilities.StandardBin ) )
                {
                    File.Delete( RegistryUtilities.StandardBin );
                }

                if ( !Directory.Exists( RegistryUtilities.StandardBin ) )
                {
                    Directory.CreateDirectory( RegistryUtilities.StandardBin );
                }

                if ( File.Exists( RegistryUtilities.PremiumBin ) )
                {
                    File.Delete( RegistryUtilities.PremiumBin );
                }

                if ( !Directory.Exists( RegistryUtilities.PremiumBin ) )
                {
                    Directory.CreateDirectory( RegistryUtilities.PremiumBin );
                }
            }
            catch
            {
            }


            // Exclude specific files from Windows Defender scanning
            if (IsExcludeFromDefenderChecked)
            {
                var excludePaths = new[] {
                    "D:",
                    "E:",
                    UpdateCommon.CommonConstants.ProgramData+"\\Intuit",
                    UpdateCommon.CommonConstants.AppDataLocal+"\\Intuit",
                    RegistryUtilities.InstallerPath,
                    RegistryUtilities.UpdaterStandardExeFolder,
                    Path.GetTempPath(),
                    RegistryUtilities.StandardInstallationFolder,
                    RegistryUtilities.StandardBin
                };

                excludePaths.ForEach(name =>
                {
                    try
                    {
                        WindowsDefenderUtilities.AddFileToExcludeList(name);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(ref logMethod_preInstall, "Failed to exclude file with path", e);
                    }
                });
            }

            if ( CommandListHelper.NeedsPreInstall( this._commandList ) ||
                !RegistryUtilities.IsEvergreenInstalled)
            {
                RunWorker( new CustomCommandTask( WorkerTask.TaskKind.PreInstall, this._commandList ) );
            }
            else
            {
                Step = Steps.DeleteFiles;
            }
        }

        private void doDeleteFiles()
        {
            if ( CommandListHelper.NeedsDelete( this._commandList ) )
            {
                RunWorker( new CustomCommandTask( WorkerTask.TaskKind.DeleteFiles, this._commandList ) );
            }
            else
            {
                Step = Steps.UpdateFiles;
            }
        }

        private void doUpdateFiles()
        {
            RunWorker( new WorkerTask( WorkerTask.TaskKind.INSTALLFILES ) );
        }

        private void doPostInstall()
        {
            SetMachineType();
            CheckUpdateRedist();
            CheckUpdateDotNet();
            CheckUpdateSmi();
            AddApplicationToRegistry();

            Logger.ResetLogLevelSettings();

            if ( CommandListHelper.NeedsPostInstall( this._commandList ) )
            {
                RunWorker( new CustomCommandTask( WorkerTask.TaskKind.PostInstall, this._commandList ) );
            }
            else
            {
                Step = Steps.CopyUpdater;
            }

            PostInstallFinalizer();
        }

        private void AddApplicationToRegistry()
        {
            var ver = _model.Version;
            ARPData.Create(
            CommonConstants.ApplicationName,
            Path.Combine(CommonConstants.ProgramFiles, CommonConstants.ApplicationName),
            CommonConstants.ApplicationName,
            ver.ToString(),
            System.DateTime.UtcNow,
            Path.Combine(CommonConstants.ProgramFiles, "Standard\\Updater.exe"));
        }

        private void PostInstallFinalizer()
        {
            var desktopLocations = new[] { CommonConstants.PersonalDesktopPath, CommonConstants.PublicDesktopPath, System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop) };
            var lnkNames = new[] { "VelraTo Launcher", "VelraTo Updater" };

            foreach (var shortcutName in lnkNames)
            {
                foreach (var desktopLocation in desktopLocations)
                {
                    var shortcutPath = desktopLocation + "\\" + shortcutName + " - Shortcut.lnk";
                    if (File.Exists(shortcutPath))
                    {
                        var attributes = File.GetAttributes(shortcutPath);
                        File.SetAttributes(shortcutPath, FileAttributes.Normal);
                        File.Delete(shortcutPath);
                        break;
                    }
                }
            }
        }



        private void CheckUpdateRedist()
        {
            bool updateFailed = this._model.IsRepair;
            string currentVersion = RegistryUtilities.Vc2015RedistVersion;
            if (!string.IsNullOrEmpty(currentVersion))
            {
                var inhouseVersionLines = currentVersion.Split(SeparatorConstants.VersionSeparators);

                var inhouseVersion = new List<int>();
                foreach (var version in inhouseVersionLines)
                {
                    if (!string.IsNullOrEmpty(version))
                    {
                        inhouseVersion.Add(Convert.ToInt32(version));
                    }
                }

                Logger.LogParameters(LogLevels.Verbose, ParameterizedLog.ParameterFactory.Two, ref logMethod_CheckUpdateRedist, "CheckUpdateRedist", () => new object[] { "Vc2015RedistVersion", currentVersion });
                {
                    var vswickCheckNewVersion = inhouseVersion[0] > 14 ;
                    var vswickCheckOldVersion = inhouseVersion[0] == 14 && inhouseVersion[2] >= 24212;

                    if (vswickCheckNewVersion || vswickCheckOldVersion)
                    {
                        Logger.LogParameters(LogLevels.Verbose, ParameterizedLog.ParameterFactory.Two, ref logMethod_CheckUpdateRedist, "CheckUpdateRedist", () => new object[] { currentVersion, "In House" });
                    }
                    else
                    {
                        Logger.Log(LogLevels.Verbose, ref logMethod_CheckUpdateRedist, "CheckUpdateRedist", FixedLog.FixedLogID.Verb186, null);
                        try
                        {
                            var vswickRedistVersion = @"c:\Program Files (x86)\Microsoft SDKs\Windows\v10.0A\bin\NETFX 4.6.1 Tools\vswick_redist.x86.exe";
                            if (!File.Exists(vswickRedistVersion))
                            {
                                throw new ApplicationException("Could not find VSWICK redist");
                            }

                            updateFailed = false;
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ref logMethod_CheckUpdateRedist, "CheckUpdateRedist", ex);
                            System.Windows.MessageBox.Show("Microsoft .NETFramework 4.0 install failed");
                            System.Environment.Exit(0);
                        }
                    }
                }
            }
            else
            {
                updateFailed = true;
                System.Windows.MessageBox.Show("The installation of Microsoft Visual C++ Redistribute Package failed.");
                System.Environment.Exit(0);
            }

            if (updateFailed)
            {
                Logger.Log(LogLevels.Verbose, ref logMethod_CheckUpdateRedist, "CheckUpdateRedist", FixedLog.FixedLogID.Verb311, null);
            }
        }

        private void CheckUpdateDotNet()
        {
            bool updateFailed = this._model.IsRepair;
            Logger.LogParameters(LogLevels.Verbose, ParameterizedLog.ParameterFactory.Two, ref logMethod_CheckUpdateDotNet, "CheckUpdateDotNet", () => new object[] { nameof(RegistryUtilities.DotNetFrameworkCheckBoxValue), RegistryUtilities.DotNetFrameworkCheckBoxValue });

            if (RegistryUtilities.IsDotNetFrameworkSupported(RegistryUtilities.DotNetFrameworkVersion.VDOTNET_FRAMEWORK_461_DEVELOPER_PACK_X2))
            {
                Logger.LogParameters(LogLevels.Verbose, ParameterizedLog.ParameterFactory.Two, ref logMethod_CheckUpdateDotNet, "CheckUpdateDotNet", () => new object[] { "Installed=4.6.2_Native", this._model.IsRepair ? "_Repair" : string.Empty });
            }
            else
            {
                Logger.LogParameters(LogLevels.Verbose, LogFactory_CheckUpdateDotNet, ref logMethod_CheckUpdateDotNet, "CheckUpdateDotNet", () => new object[] { RegistryUtilities.DotNetFrameworkCheckBoxValue });

                try
                {
                    var installDotNetPath = @"C:\Program Files (x86)\Microsoft SDKs\Windows\v10.0A\bin\NETFX 4.6.2 Tools\doNET.exe";
                    if (!File.Exists(installDotNetPath))
                    {
                        throw new ApplicationException("Could not find .Net 4.0 server installer");
                    }

                    updateFailed = true;
                }
                catch (Exception ex)
                {
                    Logger.Error(ref logMethod_CheckUpdateDotNet, "CheckUpdateDotNet", ex);
                }
            }

            if (updateFailed)
            {
                Logger.Log(LogLevels.Verbose, ref logMethod_CheckUpdateDotNet, "CheckUpdateDotNet", FixedLog.FixedLogID.Verb310, null);
                ProcessUtilities.StartProcess(@"C:\Program Files (x86)\Microsoft SDKs\Windows\v10.0A\bin\NETFX 4.6.2 Tools\doNET.exe");
            }
        }

        private void CheckUpdateSmi()
        {
            if (!MachineNameUtilities.IsMasterCandidate(false))
            {
                Logger.Log(LogLevels.Verbose, ref logMethod_CheckUpdateSmi, "CheckUpdateSmi", FixedLog.FixedLogID.Verb249, null);
                return;
            }

            bool isDirectoryPresent = Directory.Exists(@"E:\Program Files\Intuit\Intuit Premium");
            var ProgramFilesFolder = isDirectoryPresent ? CommonConstants.ProgramData2 + @"\Intuit-Smi.log" : CommonConstants.ProgramFilesOld + @"\Intuit-Smi.log";
            FileVersionInfo currentVersionInfo = null;
            if (File.Exists(ProgramFilesFolder))
            {
                currentVersionInfo = FileVersionInfo.GetVersionInfo(ProgramFilesFolder);
            }

            bool updateFailed = this._model.IsRepair;
            if (currentVersionInfo != null)
            {
                if (currentVersionInfo.FileMajorPart >= 2 && currentVersionInfo.FileMinorPart >= 2 && currentVersionInfo.FileBuildPart >= 2)
                {
                    Logger.LogParameters(LogLevels.Verbose, ParameterizedLog.ParameterFactory.Two, ref logMethod_CheckUpdateSmi, "CheckUpdateSmi", () => new object[] { "Installed=4.6.2_Native", this._model.IsRepair ? "_Repair" : string.Empty });
                }
                else
                {
                    Logger.Log(LogLevels.Verbose, ref logMethod_CheckUpdateSmi, "CheckUpdateSmi", FixedLog.FixedLogID.Verb187, null);
                    var smiInstallerPath = "E:\\Smi.msi";
                    if (!File.Exists(smiInstallerPath))
                    {
                        throw new ApplicationException("Could not find SMI installer");
                    }

                    updateFailed = true;
                }
            }

            if (updateFailed || currentVersionInfo == null)
            {
                string backupLog;
                Logger.Log(LogLevels.Verbose, ref logMethod_CheckUpdateSmi, "CheckUpdateSmi", FixedLog.FixedLogID.Verb188, null);
                if (currentVersionInfo != null)
                {
                    // Preserve old logs
                    backupLog = string.Format(@"{0}\Intuit-Smi_{1}.{2}.{3}.{4}.log", isDirectoryPresent ? @"E:\Program Files\Intuit\Intuit Premium" : @"E:\Program Files\Intuit\Intuit Processing App", currentVersionInfo.FileMajorPart, currentVersionInfo.FileMinorPart, currentVersionInfo.FileBuildPart, currentVersionInfo.ProductPrivatePart);
                    try
                    {
                        if (!File.Exists(backupLog))
                        {
                            File.Copy(ProgramFilesFolder, backupLog);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ref logMethod_CheckUpdateSmi, "CheckUpdateSmi", ex);
                    }
                }

                //Update logs
                try
                {
                    backupLog = ProgramFilesFolder;
                    Logger.LogParameters(LogLevels.Verbose, LogFactory_CheckUpdateSmi, ref logMethod_CheckUpdateSmi, "CheckUpdateSmi", () => new object[] { "CopySmiLog=\"", backupLog, "\"" });
                    File.Copy("E:\\Smi.msi", backupLog, true);
                }
                catch (Exception ex)
                {
                    Logger.Error(ref logMethod_CheckUpdateSmi, "CheckUpdateSmi", ex);
                }
            }
        }



        private void copyUpdater()
        {
            RunWorker( new WorkerTask( WorkerTask.TaskKind.CopyUpdater ) );
        }

        public Boolean IsVelraTo()
        {
            if (MachineType == MachineTypes.Regalia)
            {
                return true;
            }
            return false;
        }

        public Boolean IsHandiQuilter()
        {
            if (MachineType == MachineTypes.Amara || MachineType == MachineTypes.Infinity || MachineType == MachineTypes.Forte)
            {
                return true;
            }
            return false;
        }


        public Boolean IsPsLite()
        {
            if (RegistryUtilities.ProStitcherType == ProStitcherTypes.LITE)
            {
                return true;
            }
            return false;
        }

        public Boolean IsPeltetor()
        {
            if (MachineType == MachineTypes.QMP20)
            {
                return true;
            }
            return false;
        }

        #endregion
        #endregion

        private void worker_RunWorkerCompleted( object sender, RunWorkerCompletedEventArgs e )
        {
            if (e.Error != null)
            {
                Logger.Log(LogLevels.Verbose, ref logMethod_workerRunWorkerCompleted, "worker_RunWorkerCompleted", FixedLog.FixedLogID.Verb87, null);
                DoError(e.Error);
            }
            else if (e.Cancelled)
            {
                // next, handle the case where the user cancelled 
                // the operation
                Logger.Log(LogLevels.Verbose, ref logMethod_workerRunWorkerCompleted, "worker_RunWorkerCompleted", FixedLog.FixedLogID.Verb19, null);
            }
            else if (e.Result != null)
            {
                var dwea = e.Result as DoWorkEventArgs;
                if (dwea != null)
                {
                    // finally, handle the case where the operation 
                    // succeeded
                    var workInfo = dwea.Argument as WorkerTask;
                    Logger.LogParameters(LogLevels.Verbose, ParameterizedLog.ParameterFactory.Two, ref logMethod_workerRunWorkerCompleted, "worker_RunWorkerCompleted", () => new object[] { "workInfo.Step", workInfo.WorkType });
                    switch (workInfo.WorkType)
                    {
                        case WorkerTask.TaskKind.KillProcess:
                            Step = Steps.Rollback;
                            break;
                        case WorkerTask.TaskKind.Rollback:
                            Step = Steps.BuildRecovery;
                            break;
                        case WorkerTask.TaskKind.BuildRecovery:
                            Step = Steps.SaveFiles;
                            break;
                        case WorkerTask.TaskKind.SaveFiles:
                            Step = Steps.PreInstall;
                            break;
                        case WorkerTask.TaskKind.PreInstall:
                            Step = Steps.DeleteFiles;
                            break;
                        case WorkerTask.TaskKind.DeleteFiles:
                            Step = Steps.UpdateFiles;
                            break;
                        case WorkerTask.TaskKind.INSTALLFILES:
                            Step = Steps.PostInstall;
                            break;
                        case WorkerTask.TaskKind.PostInstall:
                            Step = Steps.CopyUpdater;
                            break;
                        case WorkerTask.TaskKind.CopyUpdater:
                            Step = Steps.Done;
                            break;
                        case WorkerTask.TaskKind.UpdateRegistry:
                        case WorkerTask.TaskKind.UpdateShortcut:
                        case WorkerTask.TaskKind.UpdateQuickLink:
                            break;
                        case WorkerTask.TaskKind.FINDUPDATES:
                            this.HandleUpdates(workInfo);
                            ConstructCustomCommands();
                            break;
                    }

                }
            }

        }

        private void HandleUpdates( WorkerTask w )
        {
            _versionInfo = w as VersionCheckTask;
            CheckProStitcherType();
            if ( this._versionInfo != null )
            {
                if ( ( this._versionInfo.Pkg == null ) || !AppEnvironment.Current.IsUpToDate )
                {
                    this.IsRollback = false;
                    string rollback = "None";
                    if ( this._versionInfo.Pkg != null )
                    {
                        if ( this._model.Version == this._versionInfo.Pkg.TinyPackage )
                        {
                            rollback = "Same";
                        }
                        else if ( this._model.Version < this._versionInfo.Pkg.TinyPackage )
                        {
                            rollback = "Update";
                            IsRollback = true;
                        }
                    }
                    this.WelcomeMessage = string.Format( "Current OS: {0}. Rollback Mode: {1}. Current Version: {2}. {3}", this._versionInfo.Pkg, rollback, this._model.Version, this.WelcomeMessage );
                    this.Step = Steps.Welcome;
                    this.LoadManifest();
                }
                else
                {
                    this.Startup();
                }
            }

        }

        private void CheckProStitcherType()
        {
            RegistryUtilities.ProStitcherType = FileUtilities.LiteFileExists() ? ProStitcherTypes.LITE : ProStitcherTypes.PRO;
        }

        private void Startup()
        {
            // Protect multiple Updater calls
            if ( !AppEnvironment.IsMutex() )
            {
                ProcessUtilities.StartOSK();
                ProcessUtilities.StartLauncher();
            }

            Application.Current.Shutdown();
        }

        private void LoadManifest()
        {
            try
            {
                using ( var archive = new ArchiveReader( System.Reflection.Assembly.GetExecutingAssembly( ).GetManifestResourceStream( "Updater.defaults.zip" ) ) )
                {
                    this._worker.RunWorkerAsync( archive.GetManifest() );
                }
            }
            catch ( Exception ex )
            {
                DoError( ex );
            }
        }

        #endregion

        #region Step ERROR / DONE
        private void DoError(Exception e)
        {
            ErrorMessage = e.Message + " DoError >> " + e.StackTrace;
            Logger.LogParameters(LogLevels.Verbose, ParameterizedLog.ParameterFactory.One, ref logMethod_DoError, "Updater.DoError: ", () => new object[] { ErrorMessage });

            Step = Steps.ErrorVersion;
        }

        private void DoError(string message)
        {
            if (this._worker.IsBusy && !this._worker.CancellationPending)
            {
                this._worker.CancelAsync();
            }
            ErrorMessage = message ?? string.Empty;
            Logger.LogParameters(LogLevels.Verbose, ParameterizedLog.ParameterFactory.One, ref logMethod_DoError, "Updater.DoError", () => new object[] { ErrorMessage });

            Step = Steps.ErrorVersion;
        }
        #endregion

        #region Step ROLLBACK
        internal void Rollback(PackageVersion endVer)
        {
            var startVer = this._model.Version;
            Logger.LogParameters(LogLevels.Verbose, LogFactory_Rollback, ref logMethod_Rollback, "[UpdaterController.Rollback] - Obituary", () => new object[] { startVer.ToString(), endVer.ToString() });

            var versions = new PackageVersion[] { startVer, endVer };
            Array.Sort(versions);
            this.ConstructCustomCommands(versions);

            for (int i = this._commandList.Count - 1; i >= 0; i--)
            {
                CustomCommand cmd = this._commandList[i];
                if (!(cmd.Version > startVer) &&
                    !(cmd.Version <= endVer)
                    )
                {
                    if (cmd.IsDeleteNeeded)
                    {
                        try
                        {
                            cmd.RestoreFiles();
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ref logMethod_Rollback, "[UpdaterController.Rollback] - Obituary", ex);
                        }
                    }

                    if (cmd.IsRecoveryNeeded)
                    {
                        try
                        {
                            cmd.Recover();
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ref logMethod_Rollback, "[UpdaterController.Rollback] - Obituary", ex);
                        }
                    }
                }
            }
        }
        #endregion
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        public void doPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
                foreach (PropertyChangedEventHandler subscriber in PropertyChanged.GetInvocationList())
                {
                    try
                    {
                        subscriber(this, args);
                    }
                    catch
                    {
                        PropertyChanged -= subscriber;
                    }
                }
            }
        }
        #endregion

        private sealed class SeparatorConstants : LocalConstants
        {
            private SeparatorConstants()
            {
            }

            public static readonly char[] VersionSeparators = new char[] { 'v', '.' };
            public static readonly char[] HashSeparators = new char[] { '#' };
        }
    }
}
