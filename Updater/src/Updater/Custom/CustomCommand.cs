using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;

using Quilting.Common;
using Quilting.Common.Enumerations;
using Quilting.Common.Logging;
using ParameterizedLog = Quilting.Common.Logging.ParameterizedLog;
using Quilting.Common.QRegistry;

using Updater.Model;

namespace Updater.Custom
{
    public abstract class CustomCommand : INotifyPropertyChanged, IComparable
    {
        protected UpdaterModel _model;
        private static LoggerMethod _logMethodPreInstall;
        private static LoggerMethod _logMethodSaveRecovery;
        private static LoggerMethod _logMethodRestore;
        private static LoggerMethod _logMethodPostInstall;

        protected CustomCommand(UpdaterModel model)
        {
            MyRecoveryPath = string.Empty;

            _model = model;

            Logger.LogParameters(LogLevels.Debug,
                                 EnterExitPreInstallLogMethod,
                                 ref _logMethodPreInstall,
                                 MethodBase.GetCurrentMethod().Name,
                                 () => new object[]
                                       {
                                           Version,
                                           _model.Version
                                       });
        }

        protected string MyRecoveryPath;

        #region Logging constants

        private static readonly ParameterizedLog.ParameterFactory EnterExitPreInstallLogMethod =
            new ParameterizedLog.ParameterFactory(
                0x7C80,
                2);

        private static readonly ParameterizedLog.ParameterFactory
            EnterCopyFileLogMethod = new ParameterizedLog.ParameterFactory(
                0x7D47,
                3);

        private static readonly ParameterizedLog.ParameterFactory
            EnterExitSaveRecoveryMethod =
                new ParameterizedLog.ParameterFactory(
                    0x7CE6,
                    1);

        private static readonly ParameterizedLog.ParameterFactory LogDeleteFilesMethod =
            new ParameterizedLog.ParameterFactory(
                0x7CF0,
                1);

        private static readonly ParameterizedLog.ParameterFactory
            EnterExitSaveFilesMethod = new ParameterizedLog.ParameterFactory(
                0x7CE6,
                1);

        private static readonly ParameterizedLog.ParameterFactory
            LogCopyFileLogMethod = new ParameterizedLog.ParameterFactory(
                0x7CD1,
                3);

        private static readonly ParameterizedLog.ParameterFactory
            LogEnterExitPostInstall = new ParameterizedLog.ParameterFactory(
                0x7CE6,
                1);

        #endregion

        private static OemTypes _oemType = OemTypes.Swing;

        public static OemTypes OemType
        {
            get { return _oemType; }
            set { _oemType = value; }
        }

        public abstract PackageVersion Version { get; }

        public virtual
            bool Force
        {
            get { return false; }
        }

        public virtual bool IsInputNeeded
        {
            get { return false; }
        }

        public virtual
            bool IsPreInstallNeeded
        {
            get { return false; }
        }

        public virtual
            bool IsPostInstallNeeded
        {
            get { return false; }
        }

        public virtual bool IsRecoveryNeeded
        {
            get { return false; }
        }

        public bool IsDeleteNeeded
        {
            get { return null != DeleteFileList; }
        }

        protected virtual string[] DeleteFileList
        {
            get { return null; }
        }

        public int CompareTo(object obj)
        {
            var v1 = Version;
            PackageVersion v2 = null;

            if (obj is CustomCommand) {
                v2 = ((CustomCommand) obj).Version;
            } else if (obj is PackageEntry) {
                v2 = ((PackageEntry) obj).TinyPackage;
            } else if (obj is PackageVersion) {
                v2 = (PackageVersion) obj;
            } else {
                throw new ApplicationException(string.Format(LocalConstants.ErrorIncorrectVersionType, obj.GetType().FullName));
            }

            return v1.CompareTo(v2);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        // Derived classes can use this to get the command to tell us that it
        //  wants some input
        public virtual Queue<InputItem> Input()
        {
            return null;
        }

        // Derived classes override this to perform operations that need to
        //  be done before installing files
        public virtual void PreInstall()
        {
        }

        // Derived classes override this to perform operations that need to
        //  be done after installing files
        public virtual void PostInstall()
        {
        }

        // Derived classes override this to perform recovery needed operations
        //  for unrestricted changes
        public virtual void BuildRecovery()
        {
        }

        public virtual void Recover()
        {
        }

        public virtual void SaveFiles()
        {
            const string method = LocalConstants.MethodSaveFiles;
            if (null == DeleteFileList) {
                return;
            }

            foreach (var deleteFileName in DeleteFileList) {
                string backupFilePath;
                var fileName = deleteFileName;

                if (!File.Exists(fileName)) {
                    Logger.LogParameters(LogLevels.Debug,
                                         EnterExitSaveRecoveryMethod,
                                         ref _logMethodSaveRecovery,
                                         method,
                                         () => new object[]
                                               {
                                                   fileName
                                               });
                    continue;
                }

                var lastSlash = fileName.IndexOf('$');
                if (0 <= lastSlash) {
                    backupFilePath = MyRecoveryPath +
                                     fileName.Substring(lastSlash + 1);
                } else {
                    backupFilePath = MyRecoveryPath + fileName;
                }

                var path = Path.GetDirectoryName(backupFilePath);
                if (!Directory.Exists(path)) {
                    Directory.CreateDirectory(path);
                }

                try {
                    Logger.LogParameters(LogLevels.Debug,
                                         EnterCopyFileLogMethod,
                                         ref _logMethodSaveRecovery,
                                         method,
                                         () => new object[]
                                               {
                                                   fileName,
                                                   backupFilePath
                                               });
                    File.Copy(fileName,
                              backupFilePath,
                              true);
                }
                catch(Exception ex) {
                    Logger.ErrorParameters(EnterCopyFileLogMethod,
                                           ref _logMethodSaveRecovery,
                                           method,
                                           ex,
                                           () => new object[]
                                                 {
                                                     fileName,
                                                     backupFilePath
                                                 });
                }
            }
        }

        public virtual void DeleteFiles()
        {
            const string method = LocalConstants.MethodDeleteFiles;

            if (null == DeleteFileList) {
                return;
            }

            foreach (var fileName in DeleteFileList) {
                try {
                    if (!File.Exists(fileName)) {
                        Logger.LogParameters(LogLevels.Debug,
                                             EnterExitSaveFilesMethod,
                                             ref _logMethodPostInstall,
                                             method,
                                             () => new object[]
                                                   {
                                                       fileName
                                                   });
                        continue;
                    }

                    Logger.LogParameters(LogLevels.Debug,
                                         ParameterizedLog.ParameterFactory.Two,
                                         ref _logMethodPostInstall,
                                         method,
                                         () => new object[]
                                               {
                                                   fileName
                                               });
                    File.Delete(fileName);
                }
                catch(Exception ex) {
                    Logger.ErrorParameters(LogDeleteFilesMethod,
                                           ref _logMethodPostInstall,
                                           method,
                                           ex,
                                           () => new object[]
                                                 {
                                                     fileName
                                                 });
                }
            }
        }

        public virtual void RestoreFiles()
        {
            const string method = LocalConstants.MethodRestoreFiles;

            if (null == DeleteFileList ||
                1 > DeleteFileList.Length) {
                Logger.Log(LogLevels.Debug,
                           ref _logMethodRestore,
                           method,
                           FixedLog.FixedLogID.FILES_RESTORE_NO_FILES);
                return;
            }

            foreach (var deleteFileName in DeleteFileList) {
                string fileName;
                string sourcePath;

                fileName = deleteFileName;

                var lastSlash = fileName.IndexOf('$');
                if (0 <= lastSlash) {
                    sourcePath = MyRecoveryPath +
                                 fileName.Substring(lastSlash + 1);
                } else {
                    sourcePath = MyRecoveryPath + fileName;
                }

                if (!File.Exists(sourcePath)) {
                    Logger.LogParameters(LogLevels.Debug,
                                         LogEnterExitPostInstall,
                                         ref _logMethodRestore,
                                         method,
                                         () => new object[]
                                               {
                                                   sourcePath
                                               });
                    continue;
                }

                Path.GetDirectoryName(fileName);

                try {
                    Logger.LogParameters(LogLevels.Debug,
                                         LogCopyFileLogMethod,
                                         ref _logMethodRestore,
                                         method,
                                         () => new object[]
                                               {
                                                   fileName,
                                                   sourcePath
                                               });
                    File.Copy(sourcePath,
                              fileName,
                              true);
                }
                catch(Exception ex) {
                    Logger.ErrorParameters(LogCopyFileLogMethod,
                                           ref _logMethodRestore,
                                           method,
                                           ex,
                                           () => new object[]
                                                 {
                                                     fileName,
                                                     sourcePath
                                                 });
                }
            }
        }


        public void doPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged) {
                var p = new PropertyChangedEventArgs(propertyName);
                foreach (PropertyChangedEventHandler handler in
                    PropertyChanged.GetInvocationList()) {
                    try {
                        handler(this,
                                p);
                    }
                    catch {
                        PropertyChanged -= handler;
                    }
                }
            }
        }

        #region Operator overrides

        public static bool operator ==(CustomCommand c1, CustomCommand c2)
        {
            return (c1.Version == c2.Version);
        }

        public static bool operator !=(CustomCommand c1,
                                       CustomCommand c2)
        {
            return (c1.Version != c2.Version);
        }

        public static bool operator >(CustomCommand c1,
                                      CustomCommand c2)
        {
            return (c1.Version > c2.Version);
        }

        public static bool operator >=(CustomCommand c1,
                                       CustomCommand c2)
        {
            return (c1.Version >= c2.Version);
        }

        public static bool operator <(CustomCommand c1,
                                      CustomCommand c2)
        {
            return (c1.Version < c2.Version);
        }

        public static bool operator <=(CustomCommand c1,
                                       CustomCommand c2)
        {
            return (c1.Version <= c2.Version);
        }

        public string ToName()
        {
            var s = base.ToString();

            var index = s.IndexOf('.');

            if (0 <= index) {
                return s.Substring(index + 1);
            }

            return s;
        }

        #endregion

        protected sealed class CustomConstants : LocalConstants
        {
            protected CustomConstants()
            {
            }
        }

        #region Custom classes

        public class EvergreenInstallCommand : CustomCommand
        {
            private static LoggerMethod _logMethodPostInstall;

            public EvergreenInstallCommand(UpdaterModel model) : base(model)
            {
            }

            public override
                Quilting.Common.QRegistry.PackageVersion
                Version
            {
                get { return new Quilting.Common.QRegistry.PackageVersion(0, 0, 0); }
            }

            public override
                bool IsPostInstallNeeded
            {
                get { return true; }
            }

            public override 
                bool
                Force
            {
                // This is here to make sure that the command will run.  If we come across
                //  an instance where we don't need to transfer the StitchWeaver Data, this
                //  will need to be removed
                get { return true; }
            }

            public override
                void PostInstall()
            {

                try {
                    if(!_model.IsRepair && RegistryUtilities.IsEvergreenInstalled) {
                        return;
                    }

                    if(!File.Exists(@"C:\Program Files(x86)/Quilting_Enterprises/StitchWeaver/bin/SW_Install.bat")) {
                        throw new ApplicationException("SW_Install.bat not found");
                    }

                    ProcessUtilities.StartProcess(@"C:\Program Files(x86)/Quilting_Enterprises/StitchWeaver/bin/SW_Install.bat",
                                              true,
                                              new[] {
                                                  "quit",
                                                  "allow"
                                              });
                }
                catch(Exception ex) {
                    Logger.Error(ref _logMethodPostInstall,
                                 MethodBase.GetCurrentMethod().Name,
                                 ex);
                }
            }
        }

        public class NoOp : CustomCommand
        {
            private readonly string
                ClassicDir;

            public NoOp(UpdaterModel model) : base(model)
            {
            }

            public override
                Quilting.Common.QRegistry.PackageVersion
                Version
            {
                get { return new Quilting.Common.QRegistry.PackageVersion(0, 0, 1); }
            }

            public override
                bool IsInputNeeded
            {
                get { return true; }
            }

            public override
                bool IsPreInstallNeeded
            {
                get { return true; }
            }

            public override
                bool IsPostInstallNeeded
            {
                get { return true; }
            }

            public override
                System.Collections.Generic.Queue
                    <InputItem>
                Input()
            {
                return null;
            }

            public override
                void PreInstall()
            {
            }

            public override
                void PostInstall()
            {
            }
        }

        public class PackageUpdate18Command : CustomCommand
        {
            private PackageVersion _version;

            public PackageUpdate18Command(UpdaterModel model) : base(model)
            {
            }

            public override
                Quilting.Common.QRegistry.PackageVersion
                Version
            {
                get
                {
                    if (null == _version) {
                        _version = new PackageVersion(18,
                                                      2,
                                                      12); }

                    return _version;
                }
            }

            public override
                bool IsPostInstallNeeded
            {
                get { return true; }
            }

            public override
                void PostInstall()
            {
            }
        }

        public class ClassicCleanupCommand : CustomCommand
        {
            private readonly string ClassicDir;

            public ClassicCleanupCommand(UpdaterModel model) : base(model)
            {
            }

            public override
                Quilting.Common.QRegistry.PackageVersion
                Version
            {
                get { return new Quilting.Common.QRegistry.PackageVersion(18, 2, 12); }
            }

            public override
                bool IsPostInstallNeeded
            {
                get { return true; }
            }

            public override
                void PostInstall()
            {
            }
        }

        #endregion
    }
}
