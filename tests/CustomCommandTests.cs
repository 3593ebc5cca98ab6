using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quilting.Common.QRegistry;
using Updater;
using Updater.Custom;
using Updater.Model;
using Xunit;
using static TestSetup;

public class CustomCommandTests
{
    private readonly UpdaterModel _model = UpdaterModel.ConstructTestModel();

    [Fact]
    public void SaveDeleteAndRestoreFilesKeepACopyUnderTheRecoveryPath()
    {
        string root = NewFolder();
        string file = WriteFile(root, Path.Combine("C$", "app", "settings.xml"), "mine");
        string missing = Path.Combine(root, "C$", "app", "missing.xml");
        var command = new FileCommand(_model, Path.Combine(root, "recovery"), new[] { file, missing });

        command.SaveFiles();
        Assert.Equal("mine", File.ReadAllText(Path.Combine(root, "recovery", "app", "settings.xml")));

        command.DeleteFiles();
        Assert.False(File.Exists(file));

        command.RestoreFiles();
        Assert.Equal("mine", File.ReadAllText(file));
        Assert.False(File.Exists(missing));
    }

    [Fact]
    public void CommandsCompareByVersionWithCommandsEntriesAndVersionsOnly()
    {
        var commands = new List<CustomCommand> { new CustomCommand.PackageUpdate18Command(_model), new CustomCommand.NoOp(_model), new CustomCommand.EvergreenInstallCommand(_model) };

        commands.Sort();

        Assert.Equal(new[] { "0.0.0", "0.0.1", "18.2.12" }, commands.Select(c => c.Version.ToString()));
        Assert.Equal(0, commands[2].CompareTo(new PackageEntry(new PackageVersion(18, 2, 12), "dir")));
        Assert.True(commands[1].CompareTo(new PackageVersion(0, 0, 2)) < 0);
        var error = Assert.Throws<ApplicationException>(() => commands[0].CompareTo("18.2.12"));
        Assert.Equal(string.Format(LocalConstants.ErrorIncorrectVersionType, "System.String"), error.Message);
    }

    private sealed class FileCommand : CustomCommand
    {
        private readonly string[] _files;

        public FileCommand(UpdaterModel model, string recoveryPath, string[] files) : base(model)
        {
            MyRecoveryPath = recoveryPath;
            _files = files;
        }

        public override PackageVersion Version => new PackageVersion(1, 0, 0);

        protected override string[] DeleteFileList => _files;
    }
}
