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
    public void InstallFilesCopiesThePackageAndTheVersionCheckFindsIt()
    {
        string package = NewFolder(), install = NewFolder();
        WriteFile(package, "a.txt", "a");
        WriteFile(package, Path.Combine("sub", "b.txt"), "b");
        SetRegistry("InstallerPath", package);
        SetRegistry("StandardInstallationFolder", install);
        SetRegistry("InstalledVersion", null);
        Assert.Null(RunTask(_model, new VersionCheckTask()).Pkg);

        RunTask(_model, new WorkerTask(WorkerTask.TaskKind.INSTALLFILES));

        Assert.Equal("b", File.ReadAllText(Path.Combine(install, "sub", "b.txt")));
        PackageEntry found = RunTask(_model, new VersionCheckTask()).Pkg;
        Assert.Equal(_model.Version, found.TinyPackage);
        Assert.Equal(install, found.Directory);
    }

    [Fact]
    public void RollbackRemovesWhatTheNewerVersionAdded()
    {
        string package = NewFolder(), install = NewFolder();
        WriteFile(package, Path.Combine("bin", "kept.dll"), "old");
        string kept = WriteFile(install, Path.Combine("bin", "kept.dll"), "new");
        string added = WriteFile(install, Path.Combine("bin", "added.dll"), "new");
        SetRegistry("InstallerPath", package);

        RunTask(_model, new RollbackTask(_model.Version, install));

        Assert.True(File.Exists(kept));
        Assert.False(File.Exists(added));
    }

    [Fact]
    public void CustomCommandPhasesRunOnlyOnTheCommandsThatNeedThem()
    {
        var log = new List<string>();
        var commands = new List<CustomCommand> { new RecordingCommand(_model, log, "all", true), new RecordingCommand(_model, log, "post", false) };

        foreach (var kind in new[] { WorkerTask.TaskKind.BuildRecovery, WorkerTask.TaskKind.SaveFiles, WorkerTask.TaskKind.PreInstall, WorkerTask.TaskKind.DeleteFiles, WorkerTask.TaskKind.PostInstall })
        {
            RunTask(_model, new CustomCommandTask(kind, commands));
        }

        Assert.Equal(new[] { "all BuildRecovery", "all SaveFiles", "all PreInstall", "all DeleteFiles", "all PostInstall", "post PostInstall" }, log);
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
    public void CopyUpdaterCopiesTheExe()
    {
        string folder = NewFolder();
        SetRegistry("UpdaterStandardExeFolder", folder);

        RunTask(_model, new WorkerTask(WorkerTask.TaskKind.CopyUpdater));

        Assert.True(File.Exists(Path.Combine(folder, "Updater_18.2.12.exe")));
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
