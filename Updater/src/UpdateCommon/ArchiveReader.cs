using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Updater;

namespace UpdateCommon
{
    /// <summary>
    /// Reads the defaults archive: one manifest a brand, chosen by the flags UpdaterModel.OemType sets.
    /// A manifest's first line is the kind of its task; each further line names a step of UpdateStep
    /// and its settings ("MachineTypeStep MachineType=Alribex"), made with the step's parameterless
    /// constructor and its setters. Blank lines and lines starting with '#' are skipped.
    /// </summary>
    public sealed class ArchiveReader : IDisposable
    {
        public static bool isValteLor;
        public static bool isPeltetor;
        public static bool isSMP;
        public static bool isVelraTo;

        private readonly ZipArchive _archive;

        public ArchiveReader(Stream stream)
        {
            _archive = new ZipArchive(stream, ZipArchiveMode.Read);
        }

        public WorkerTask GetManifest()
        {
            string name = isValteLor ? "ValteLor" : isPeltetor ? "Peltetor" : isSMP ? "Alribex" : isVelraTo ? "VelraTo" : null;
            ZipArchiveEntry entry = name == null ? null : _archive.GetEntry(name + ".manifest");
            if (entry == null)
            {
                throw new InvalidDataException("No defaults manifest for the brand " + (name ?? "Undefined"));
            }

            using (var reader = new StreamReader(entry.Open()))
            {
                var lines = reader.ReadToEnd().Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")).ToList();
                var kind = (WorkerTask.TaskKind)Enum.Parse(typeof(WorkerTask.TaskKind), lines[0]);
                return new ManifestTask(kind, lines.Skip(1).Select(CreateStep));
            }
        }

        private static UpdateStep CreateStep(string line)
        {
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            Type type = typeof(UpdateStep).GetNestedType(words[0]);
            if (type == null)
            {
                throw new InvalidDataException("Unknown step in the defaults manifest: " + words[0]);
            }

            var step = (UpdateStep)Activator.CreateInstance(type);
            foreach (string setting in words.Skip(1))
            {
                string[] pair = setting.Split(new[] { '=' }, 2);
                var setter = type.GetMethod("Set" + pair[0]);
                Type valueType = setter.GetParameters()[0].ParameterType;
                object value = valueType.IsEnum ? Enum.Parse(valueType, pair[1]) : Convert.ChangeType(pair[1], valueType, CultureInfo.InvariantCulture);
                setter.Invoke(step, new[] { value });
            }
            return step;
        }

        public void Dispose()
        {
            _archive.Dispose();
        }
    }
}
