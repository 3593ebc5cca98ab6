using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Quilting.Common.QRegistry;
using Updater;
using Updater.Model;
using Xunit;

// The tests share the registry (kept where MONO_REGISTRY_PATH points), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

internal static class TestSetup
{
    /// <summary>
    /// Sets a value under the updater's registry key; null removes it.
    /// </summary>
    public static void SetRegistry(string name, object value)
    {
        using (var key = Registry.LocalMachine.CreateSubKey(RegistryUtilities.KeyPath))
        {
            if (value == null)
            {
                key.DeleteValue(name, false);
            }
            else
            {
                key.SetValue(name, value);
            }
        }
    }

    public static string NewFolder()
    {
        string path = Path.Combine(Path.GetTempPath(), "updater-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }

    public static string WriteFile(string folder, string relativePath, string text)
    {
        string path = Path.Combine(folder, relativePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        return path;
    }

    /// <summary>
    /// Runs the task on the program's worker and hands back what the controller's completed handler reads.
    /// </summary>
    public static RunWorkerCompletedEventArgs RunOnWorker(UpdateWorker worker, WorkerTask task)
    {
        RunWorkerCompletedEventArgs completed = null;
        using (var done = new ManualResetEventSlim())
        {
            worker.RunWorkerCompleted += (sender, e) => { completed = e; done.Set(); };
            worker.RunWorkerAsync(task);
            Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "the worker did not finish");
        }
        Assert.Null(completed.Error);
        return completed;
    }

    public static T RunTask<T>(UpdaterModel model, T task) where T : WorkerTask
    {
        var completed = RunOnWorker(new UpdateWorker { Model = model }, task);
        Assert.False(completed.Cancelled);
        return (T)((DoWorkEventArgs)completed.Result).Argument;
    }
}
