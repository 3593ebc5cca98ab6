using System;
using System.IO;
using Quilting.Common.Logging;
using Quilting.Common.Logging.ParameterizedLog;
using Quilting.Common.QRegistry;
using Xunit;
using static TestSetup;

public class SharedCodeTests
{
    [Fact]
    public void VersionsOrderByNumberAndNullComesFirst()
    {
        var versions = new[] { new PackageVersion(18, 2, 12), null, new PackageVersion(2, 0, 0), new PackageVersion(18, 2, 9) };

        Array.Sort(versions);

        Assert.Equal(new[] { null, "2.0.0", "18.2.9", "18.2.12" }, Array.ConvertAll(versions, v => v?.ToString()));
        Assert.True(versions[3] > versions[2] && versions[0] < versions[1] && versions[0] != versions[1]);
        Assert.True(new PackageVersion(1, 2, 3) == new PackageVersion(1, 2, 3) && (PackageVersion)null == null);
    }

    [Fact]
    public void TheVersionComesFromTheFileName()
    {
        Assert.Equal(new PackageVersion(18, 2, 12), PackageVersion.ConstructByFileName(Path.Combine("C:", "x.1", "Updater_18.2.12.exe")));
        Assert.Null(PackageVersion.ConstructByFileName("Updater.exe"));
    }

    [Fact]
    public void TheLoggerWritesDatedLinesOfTheLevelsItKeepsAndRemovesOldLogs()
    {
        string folder = NewFolder();
        string old = WriteFile(folder, "old.log", "old");
        File.SetLastWriteTime(old, DateTime.Now.AddDays(-10));
        string path = Path.Combine(folder, "updater.log");
        LoggerMethod method = null;
        bool formatted = false;

        new Logger(false, path, 5, LogModes.Default, new[] { LogLevels.Verbose });
        Logger.LogParameters(LogLevels.Verbose, new ParameterFactory("Changing from Step {0} ({1})", 2), ref method, "Step", () => new object[] { "Welcome", 1 });
        Logger.LogParameters(LogLevels.Debug, ParameterFactory.One, ref method, "Hidden", () => { formatted = true; return new object[0]; });
        Logger.Log(LogLevels.Verbose, ref method, "Done", FixedLog.FixedLogID.Verb19);
        Logger.ResetLogLevelSettings();
        Logger.Flush();

        string[] lines = File.ReadAllLines(path);
        Assert.False(File.Exists(old));
        Assert.False(formatted);
        Assert.Equal(2, lines.Length);
        Assert.StartsWith(DateTime.Now.ToString("yyyy-MM-dd"), lines[0]);
        Assert.EndsWith("[Verbose] SharedCodeTests Step: Changing from Step Welcome (1)", lines[0]);
        Assert.EndsWith("Done: Verb19", lines[1]);
    }
}
