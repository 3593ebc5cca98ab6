using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Quilting.Common.Logging;
using Quilting.Common.Logging.ParameterizedLog;
using Quilting.Common.QRegistry;
using Updater.Custom;

namespace Updater
{
    /// <summary>
    /// One piece of the wizard's work, run by the UpdateWorker. The plain task installs the package's
    /// files (INSTALLFILES) or copies the updater (CopyUpdater).
    /// </summary>
    public class WorkerTask
    {
        private static LoggerMethod s_logMethod;

        public enum TaskKind
        {
            FINDUPDATES,
            KillProcess,
            Rollback,
            BuildRecovery,
            SaveFiles,
            PreInstall,
            DeleteFiles,
            INSTALLFILES,
            PostInstall,
            CopyUpdater,
            UpdateRegistry,
            UpdateShortcut,
            UpdateQuickLink
        }

        public WorkerTask()
        {
        }

        public WorkerTask(TaskKind kind)
        {
            WorkType = kind;
        }

        public TaskKind WorkType { get; set; }

        internal virtual void Run(UpdateWorker worker)
        {
            switch (WorkType)
            {
                case TaskKind.INSTALLFILES:
                    InstallFiles(worker);
                    break;
                case TaskKind.CopyUpdater:
                    CopyFile(Assembly.GetExecutingAssembly().Location, RegistryUtilities.UpdaterStandardExeFolder);
                    break;
            }
        }

        /// <summary>
        /// Copies this package into the installation folder and records what is installed there.
        /// </summary>
        private static void InstallFiles(UpdateWorker worker)
        {
            string source = RegistryUtilities.InstallerPath;
            string target = RegistryUtilities.StandardInstallationFolder;
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                if (worker.CancellationPending)
                {
                    return;
                }
                CopyFile(file, Path.GetDirectoryName(Path.Combine(target, RelativePath(source, file))));
            }
            RegistryUtilities.InstalledPackage = new PackageEntry(worker.Model.Version, target);
        }

        private static void CopyFile(string file, string folder)
        {
            Logger.LogParameters(LogLevels.Verbose, ParameterFactory.Two, ref s_logMethod, "CopyFile", () => new object[] { file, folder });
            Directory.CreateDirectory(folder);
            File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
        }

        protected static string RelativePath(string folder, string file)
        {
            return file.Substring(folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Length + 1);
        }
    }

    /// <summary>
    /// Finds the installed package: Pkg is null when nothing is installed.
    /// </summary>
    public class VersionCheckTask : WorkerTask
    {
        public PackageEntry Pkg { get; private set; }

        internal override void Run(UpdateWorker worker)
        {
            Pkg = RegistryUtilities.InstalledPackage;
        }
    }

    /// <summary>
    /// Ends the running processes of the given names.
    /// </summary>
    public class KillProcessTask : WorkerTask
    {
        private static LoggerMethod s_logMethod;
        private readonly string[] _names;

        public KillProcessTask(string[] names) : base(TaskKind.KillProcess)
        {
            _names = names;
        }

        internal override void Run(UpdateWorker worker)
        {
            foreach (string name in _names)
            {
                if (worker.CancellationPending)
                {
                    return;
                }
                foreach (Process process in Process.GetProcessesByName(name))
                {
                    try
                    {
                        process.Kill();
                        process.WaitForExit();
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ref s_logMethod, "KillProcess " + name, ex);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes from a newer installation what this package doesn't ship, so that INSTALLFILES lays this
    /// version over the rest.
    /// </summary>
    public class RollbackTask : WorkerTask
    {
        private static LoggerMethod s_logMethod;
        private readonly PackageVersion _version;
        private readonly string _directory;

        public RollbackTask(PackageVersion version, string directory) : base(TaskKind.Rollback)
        {
            _version = version;
            _directory = directory;
        }

        internal override void Run(UpdateWorker worker)
        {
            string package = RegistryUtilities.InstallerPath;
            foreach (string file in Directory.GetFiles(_directory, "*", SearchOption.AllDirectories))
            {
                if (worker.CancellationPending)
                {
                    return;
                }
                if (!File.Exists(Path.Combine(package, RelativePath(_directory, file))))
                {
                    Logger.LogParameters(LogLevels.Verbose, ParameterFactory.Two, ref s_logMethod, "Rollback to " + _version, () => new object[] { "Removing", file });
                    File.Delete(file);
                }
            }
        }
    }

    /// <summary>
    /// Runs one phase on each command that needs it.
    /// </summary>
    public class CustomCommandTask : WorkerTask
    {
        private readonly IEnumerable<CustomCommand> _commands;

        public CustomCommandTask(TaskKind kind, IEnumerable<CustomCommand> commands) : base(kind)
        {
            _commands = commands;
        }

        internal override void Run(UpdateWorker worker)
        {
            foreach (CustomCommand command in _commands)
            {
                if (worker.CancellationPending)
                {
                    return;
                }
                switch (WorkType)
                {
                    case TaskKind.BuildRecovery:
                        if (command.IsRecoveryNeeded)
                        {
                            command.BuildRecovery();
                        }
                        break;
                    case TaskKind.SaveFiles:
                        if (command.IsDeleteNeeded)
                        {
                            command.SaveFiles();
                        }
                        break;
                    case TaskKind.PreInstall:
                        if (command.IsPreInstallNeeded)
                        {
                            command.PreInstall();
                        }
                        break;
                    case TaskKind.DeleteFiles:
                        if (command.IsDeleteNeeded)
                        {
                            command.DeleteFiles();
                        }
                        break;
                    case TaskKind.PostInstall:
                        if (command.IsPostInstallNeeded)
                        {
                            command.PostInstall();
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// The steps a brand's defaults manifest lists, each handed the model and run.
    /// </summary>
    public class ManifestTask : WorkerTask
    {
        public ManifestTask(TaskKind kind, IEnumerable<UpdateStep> steps) : base(kind)
        {
            Steps = steps.ToList();
        }

        public List<UpdateStep> Steps { get; }

        internal override void Run(UpdateWorker worker)
        {
            foreach (UpdateStep step in Steps)
            {
                if (worker.CancellationPending)
                {
                    return;
                }
                step.SetModel(worker.Model);
                step.Run();
            }
        }
    }
}
