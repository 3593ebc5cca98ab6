// Stand-in for the maker's shared library Quilting.Common (not shipped with the updater): the logger
// that every file calls, written from its callers. It writes dated lines to the open log file.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Quilting.Common.Logging.ParameterizedLog;
using Quilting.Common.QRegistry;
using UpdateCommon;

namespace Quilting.Common.Logging
{
    public enum LogLevels
    {
        Trace,
        Debug,
        Verbose,
        Emphasized
    }

    public enum LogModes
    {
        Default
    }

    public static class FixedLog
    {
        /// <summary>
        /// Lines without a message of their own: the line carries the id's name.
        /// </summary>
        public enum FixedLogID
        {
            UpdaterStarting,
            UpdaterInitializing,
            UpdaterRequiresAdministrator,
            FILES_RESTORE_NO_FILES,
            Verb19,
            Verb87,
            Verb186,
            Verb187,
            Verb188,
            Verb249,
            Verb307,
            Verb310,
            Verb311,
            Verb326
        }
    }

    /// <summary>
    /// A call site's handle, passed by ref: the logger fills it with the calling class on first use.
    /// </summary>
    public sealed class LoggerMethod
    {
        internal LoggerMethod(string source)
        {
            Source = source;
        }

        public string Source { get; }
    }

    public class Logger
    {
        private static readonly object s_lock = new object();
        private static StreamWriter s_writer;
        private static HashSet<LogLevels> s_levels;
        private static Task s_systemInfo;

        /// <summary>
        /// Opens fileName as the log, first removing the logs of its folder older than keepDays;
        /// levels, where given, are the only levels written.
        /// </summary>
        public Logger(bool logStartup, string fileName, int keepDays, LogModes mode, LogLevels[] levels)
        {
            string path = Path.Combine(LogFolder, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            foreach (var old in Directory.GetFiles(Path.GetDirectoryName(path), "*" + Path.GetExtension(path)))
            {
                if (File.GetLastWriteTime(old) < DateTime.Now.AddDays(-keepDays))
                {
                    File.Delete(old);
                }
            }
            OpenFile(path);
            s_levels = levels == null ? null : new HashSet<LogLevels>(levels);
            if (logStartup)
            {
                LogStartup(false, false, false);
            }
        }

        public bool IsRunning
        {
            get { return IsReady; }
        }

        public static bool IsReady
        {
            get { lock (s_lock) { return s_writer != null; } }
        }

        /// <summary>
        /// Where a log named without a folder is written.
        /// </summary>
        public static string LogFolder
        {
            get { return Path.Combine(CommonConstants.ProgramData, CommonConstants.ApplicationName, "Logs"); }
        }

        public static void OpenFile(string fileName)
        {
            string path = Path.Combine(LogFolder, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var writer = new StreamWriter(path, true);
            lock (s_lock)
            {
                if (s_writer != null)
                {
                    s_writer.Dispose();
                }
                s_writer = writer;
            }
        }

        public static void Flush()
        {
            lock (s_lock)
            {
                if (s_writer != null)
                {
                    s_writer.Flush();
                }
            }
        }

        public static void ResetLogLevelSettings()
        {
            s_levels = null;
        }

        public static void Log(LogLevels level, ref LoggerMethod method, string name, FixedLog.FixedLogID id, object[] args = null)
        {
            if (IsEnabled(level))
            {
                Write(level.ToString(), Fill(ref method), name, args == null ? id.ToString() : id + " " + string.Join(" ", args));
            }
        }

        public static void LogParameters(LogLevels level, ParameterFactory factory, ref LoggerMethod method, string name, Func<object[]> parameters)
        {
            if (IsEnabled(level))
            {
                Write(level.ToString(), Fill(ref method), name, factory.Format(parameters()));
            }
        }

        public static void Error(ref LoggerMethod method, string name, Exception exception)
        {
            Write("Error", Fill(ref method), name, exception.ToString());
        }

        public static void ErrorParameters(ParameterFactory factory, ref LoggerMethod method, string name, Exception exception, Func<object[]> parameters)
        {
            Write("Error", Fill(ref method), name, factory.Format(parameters()) + " " + exception);
        }

        public static void log(string source, string message)
        {
            Write("Info", null, source, message);
        }

        public static void LogStartup(bool logSystemInfo, bool logEnvironment, bool logAssemblies)
        {
            Version version;
            LogStartup(out version, Assembly.GetEntryAssembly() == null ? null : Assembly.GetEntryAssembly().GetName().Name, logSystemInfo, logEnvironment, logAssemblies);
        }

        /// <summary>
        /// Writes the startup line with the program's version, taken from its exe's name; the system
        /// information is written in the background (WaitForSystemInfo waits for it).
        /// </summary>
        public static void LogStartup(out Version programVersion, string component, bool logSystemInfo, bool logEnvironment, bool logAssemblies)
        {
            var entry = Assembly.GetEntryAssembly();
            var package = entry == null ? null : PackageVersion.ConstructByFileName(entry.Location);
            programVersion = package == null ? null : new Version(package.Major, package.Minor, package.Build);
            log(component, "Starting version " + package);
            if (logSystemInfo)
            {
                s_systemInfo = Task.Run(() => log(component, string.Format("{0} on {1}, CLR {2}, {3}-bit",
                    Environment.MachineName, Environment.OSVersion, Environment.Version, IntPtr.Size * 8)));
            }
            if (logEnvironment)
            {
                log(component, Environment.CommandLine + " in " + Environment.CurrentDirectory);
            }
            if (logAssemblies)
            {
                log(component, string.Join(", ", AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().ToString())));
            }
        }

        public static void WaitForSystemInfo(bool flush)
        {
            if (s_systemInfo != null)
            {
                s_systemInfo.Wait();
            }
            if (flush)
            {
                Flush();
            }
        }

        private static bool IsEnabled(LogLevels level)
        {
            var levels = s_levels;
            return levels == null || levels.Contains(level);
        }

        private static LoggerMethod Fill(ref LoggerMethod method)
        {
            if (method == null)
            {
                var caller = new StackTrace().GetFrames().Select(f => f.GetMethod().DeclaringType)
                    .First(t => t != typeof(Logger));
                while (caller.DeclaringType != null && caller.Name.StartsWith("<"))
                {
                    caller = caller.DeclaringType;
                }
                method = new LoggerMethod(caller.FullName);
            }
            return method;
        }

        private static void Write(string level, LoggerMethod method, string name, string text)
        {
            lock (s_lock)
            {
                if (s_writer != null)
                {
                    s_writer.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}: {4}", DateTime.Now, level,
                        method == null ? string.Empty : method.Source + " ", name, text);
                }
            }
        }
    }
}

namespace Quilting.Common.Logging.ParameterizedLog
{
    /// <summary>
    /// Turns a line's parameters into its text: by a format ("{0}"), by the parameters' names
    /// ("a, b"), or under a message id.
    /// </summary>
    public sealed class ParameterFactory
    {
        public static readonly ParameterFactory One = new ParameterFactory(null, 1);
        public static readonly ParameterFactory Two = new ParameterFactory(null, 2);

        private readonly string _format;
        private readonly int _id;
        private readonly int _count;

        public ParameterFactory(string format, int count)
        {
            _format = format;
            _count = count;
        }

        public ParameterFactory(int id, int count)
        {
            _id = id;
            _count = count;
        }

        public string Format(object[] parameters)
        {
            var values = new object[Math.Max(_count, parameters == null ? 0 : parameters.Length)];
            if (parameters != null)
            {
                parameters.CopyTo(values, 0);
            }
            if (_format != null && _format.Contains("{0"))
            {
                return string.Format(_format, values);
            }
            var names = _format == null ? new string[0] : _format.Split(',').Select(n => n.Trim()).ToArray();
            var text = string.Join(" ", values.Select((v, i) => i < names.Length ? names[i] + "=" + v : Convert.ToString(v)));
            return _id == 0 ? text : "#" + _id.ToString("X") + " " + text;
        }
    }
}
