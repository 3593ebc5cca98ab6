using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Quilting.Common.Enumerations;
using Quilting.Common.QRegistry;
using UpdateCommon;
using Updater;
using Updater.Custom;
using Updater.Model;
using Xunit;
using static TestSetup;

public class WorkerTests
{
    private readonly UpdaterModel _model = UpdaterModel.ConstructTestModel();

    [Fact]
    public void AWizardRunRollsBackTheNewerInstallationRunsTheCommandsInstallsAndCopiesTheUpdater()
    {
        string package = NewFolder(), install = NewFolder(), updater = NewFolder();
        WriteFile(package, Path.Combine("bin", "kept.dll"), "12.8.12");
        string added = WriteFile(install, Path.Combine("bin", "added.dll"), "19.0.0");
        WriteFile(install, Path.Combine("bin", "kept.dll"), "19.0.0");
        SetRegistry("InstallerPath", package);
        SetRegistry("StandardInstallationFolder", install);
        SetRegistry("UpdaterStandardExeFolder", updater);
        RegistryUtilities.InstalledPackage = new PackageEntry(new PackageVersion(19, 0, 0), install);
        var log = new List<string>();
        var commands = new List<CustomCommand> { new RecordingCommand(_model, log, "all", true), new RecordingCommand(_model, log, "post", false) };

        PackageEntry installed = RunTask(_model, new VersionCheckTask()).Pkg;
        Assert.True(installed.TinyPackage > _model.Version);
        RunTask(_model, new RollbackTask(_model.Version, installed.Directory));
        Assert.False(File.Exists(added));
        foreach (var kind in new[] { WorkerTask.TaskKind.BuildRecovery, WorkerTask.TaskKind.SaveFiles, WorkerTask.TaskKind.PreInstall, WorkerTask.TaskKind.DeleteFiles })
        {
            RunTask(_model, new CustomCommandTask(kind, commands));
        }
        RunTask(_model, new WorkerTask(WorkerTask.TaskKind.INSTALLFILES));
        RunTask(_model, new CustomCommandTask(WorkerTask.TaskKind.PostInstall, commands));
        RunTask(_model, new WorkerTask(WorkerTask.TaskKind.CopyUpdater));

        Assert.Equal("12.8.12", File.ReadAllText(Path.Combine(install, "bin", "kept.dll")));
        Assert.Equal(new[] { "all BuildRecovery", "all SaveFiles", "all PreInstall", "all DeleteFiles", "all PostInstall", "post PostInstall" }, log);
        Assert.True(File.Exists(Path.Combine(updater, "Updater_18.2.12.exe")));
        installed = RunTask(_model, new VersionCheckTask()).Pkg;
        Assert.Equal(_model.Version, installed.TinyPackage);
        Assert.Equal(install, installed.Directory);
    }

    [Fact]
    public void AWorkerRunWithoutATaskLeavesNoResult()
    {
        Assert.Null(RunOnWorker(new UpdateWorker { Model = _model }, null).Result);
    }

    [Fact]
    public void NothingInstalledIsFoundAsNoPackage()
    {
        SetRegistry("InstalledVersion", null);

        Assert.Null(RunTask(_model, new VersionCheckTask()).Pkg);
    }

    [Fact]
    public void CancellingStopsTheTaskBetweenCommands()
    {
        var log = new List<string>();
        var worker = new UpdateWorker { Model = _model };
        var commands = new List<CustomCommand> { new RecordingCommand(_model, log, "first", true) { PostInstalled = worker.CancelAsync }, new RecordingCommand(_model, log, "second", true) };

        var completed = RunOnWorker(worker, new CustomCommandTask(WorkerTask.TaskKind.PostInstall, commands));

        Assert.True(completed.Cancelled);
        Assert.Equal(new[] { "first PostInstall" }, log);
    }

    [Fact]
    public void KillProcessEndsTheProcessesOfThatName()
    {
        string program = Path.Combine(NewFolder(), "updsleep");
        File.Copy("/bin/sleep", program);
        using (var process = Process.Start(program, "60"))
        {
            RunTask(_model, new KillProcessTask(new[] { "updsleep" }));

            Assert.True(process.WaitForExit(5000));
        }
    }

    [Fact]
    public void TheBrandsDefaultsManifestIsReadFromTheEmbeddedZipAndApplied()
    {
        RegistryUtilities.OemType = OemTypes.ValteLor;
        RegistryUtilities.MachineType = MachineTypes.InternationalNew;
        _model.OemType = OemTypes.Alribex;

        WorkerTask task;
        using (var archive = new ArchiveReader(typeof(UpdaterModel).Assembly.GetManifestResourceStream("Updater.defaults.zip")))
        {
            task = archive.GetManifest();
        }
        RunTask(_model, task);

        Assert.Equal(WorkerTask.TaskKind.UpdateRegistry, task.WorkType);
        Assert.Equal(OemTypes.Alribex, RegistryUtilities.OemType);
        Assert.Equal(MachineTypes.Alribex, RegistryUtilities.MachineType);
    }

    private sealed class RecordingCommand : CustomCommand
    {
        private readonly List<string> _log;
        private readonly string _name;
        private readonly bool _all;

        public RecordingCommand(UpdaterModel model, List<string> log, string name, bool all) : base(model)
        {
            _log = log;
            _name = name;
            _all = all;
        }

        public System.Action PostInstalled { get; set; }

        public override PackageVersion Version => new PackageVersion(1, 0, 0);
        public override bool IsRecoveryNeeded => _all;
        public override bool IsPreInstallNeeded => _all;
        public override bool IsPostInstallNeeded => true;
        protected override string[] DeleteFileList => _all ? new string[0] : null;

        public override void BuildRecovery() => _log.Add(_name + " BuildRecovery");
        public override void SaveFiles() => _log.Add(_name + " SaveFiles");
        public override void PreInstall() => _log.Add(_name + " PreInstall");
        public override void DeleteFiles() => _log.Add(_name + " DeleteFiles");

        public override void PostInstall()
        {
            _log.Add(_name + " PostInstall");
            PostInstalled?.Invoke();
        }
    }
}
