using QuareFen.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace QuareFen.Configuration.LocalStorageSettings
{
    /// <summary>
    /// String settings kept in an XML file (&lt;settings&gt;&lt;add key=".." value=".."/&gt;&lt;/settings&gt;).
    /// Every write is saved at once; KeysChanged reports the keys whose values changed, by this
    /// instance or, through a file watcher, by another process or instance on the same file.
    /// </summary>
    public class LocalSettingsStore : IDisposable
    {
        private static readonly string TAG = nameof(LocalSettingsStore);
        /// <summary>
        /// A file being written by someone else is locked or incomplete for a moment, so reads
        /// and writes are tried this many times, RetryDelayMs apart.
        /// </summary>
        private const int Attempts = 10;
        private const int RetryDelayMs = 50;
        private readonly string filePath;
        private readonly object sync = new object();
        private readonly FileSystemWatcher watcher;
        private Dictionary<string, string> values;
        private bool disposed;

        public LocalSettingsStore(string filePath)
        {
            this.filePath = Path.GetFullPath(filePath);
            string directory = Path.GetDirectoryName(this.filePath);
            Directory.CreateDirectory(directory);
            values = WithRetries(ReadFile);

            watcher = new FileSystemWatcher(directory, Path.GetFileName(this.filePath));
            watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size | NotifyFilters.FileName | NotifyFilters.CreationTime;
            watcher.Changed += OnFileChanged;
            watcher.Created += OnFileChanged;
            watcher.Renamed += OnFileChanged;
            watcher.Deleted += OnFileChanged;
            watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Raised with the changed keys; for another writer's changes on a watcher thread.
        /// </summary>
        public event Action<IEnumerable<string>> KeysChanged;

        public bool TryGetValue(string key, out string value)
        {
            lock (sync)
            {
                return values.TryGetValue(key, out value);
            }
        }

        /// <summary>
        /// Saves at once; a null value removes the key. The file is read again under an exclusive
        /// open before the change, so values written meanwhile by another writer are kept.
        /// </summary>
        public void SetValue(string key, string value)
        {
            List<string> changed;
            lock (sync)
            {
                changed = WithRetries(lastAttempt =>
                {
                    using (var stream = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                    {
                        Dictionary<string, string> current = stream.Length == 0
                            ? new Dictionary<string, string>()
                            : Parse(stream, lastAttempt);
                        if (value == null)
                        {
                            current.Remove(key);
                        }
                        else
                        {
                            current[key] = value;
                        }
                        stream.SetLength(0);
                        Write(stream, current);
                        return Replace(current);
                    }
                });
            }
            Raise(changed);
        }

        public void Dispose()
        {
            lock (sync)
            {
                disposed = true;
            }
            watcher.EnableRaisingEvents = false;
            watcher.Dispose();
        }

        private void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            try
            {
                List<string> changed;
                lock (sync)
                {
                    if (disposed)
                    {
                        return;
                    }
                    changed = Replace(WithRetries(ReadFile));
                }
                Raise(changed);
            }
            catch (Exception ex)
            {
                // Runs on a watcher thread, where an exception would end the process.
                Log.WriteRelease(TAG, "Reloading {0} failed: {1}", filePath, ex);
            }
        }

        private Dictionary<string, string> ReadFile(bool lastAttempt)
        {
            if (!File.Exists(filePath))
            {
                return new Dictionary<string, string>();
            }
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return Parse(stream, lastAttempt);
            }
        }

        /// <summary>
        /// Takes the new values and returns the keys whose values differ from the old ones.
        /// </summary>
        private List<string> Replace(Dictionary<string, string> newValues)
        {
            List<string> changed = values.Keys.Union(newValues.Keys)
                .Where(key =>
                {
                    string oldValue, newValue;
                    values.TryGetValue(key, out oldValue);
                    newValues.TryGetValue(key, out newValue);
                    return oldValue != newValue;
                })
                .ToList();
            values = newValues;
            return changed;
        }

        private void Raise(List<string> changed)
        {
            if (changed.Count > 0)
            {
                KeysChanged?.Invoke(changed);
            }
        }

        /// <summary>
        /// An empty or cut-off file throws XmlException, which is retried; when it is still
        /// unreadable on the last attempt it is logged and read as empty, to be replaced on the
        /// next write.
        /// </summary>
        private Dictionary<string, string> Parse(Stream stream, bool lastAttempt)
        {
            try
            {
                var settings = new Dictionary<string, string>();
                foreach (XElement add in XDocument.Load(stream).Root.Elements("add"))
                {
                    settings[(string) add.Attribute("key")] = (string) add.Attribute("value") ?? string.Empty;
                }
                return settings;
            }
            catch (XmlException e) when (lastAttempt)
            {
                Log.WriteRelease(TAG, "Settings file {0} is unreadable, read as empty: {1}", filePath, e.Message);
                return new Dictionary<string, string>();
            }
        }

        private static void Write(Stream stream, Dictionary<string, string> settings)
        {
            var document = new XDocument(new XElement("settings",
                settings.Select(pair => new XElement("add", new XAttribute("key", pair.Key), new XAttribute("value", pair.Value)))));
            document.Save(stream);
        }

        private static T WithRetries<T>(Func<bool, T> action)
        {
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    return action(attempt == Attempts);
                }
                catch (Exception e) when ((e is IOException || e is XmlException) && attempt < Attempts)
                {
                    Thread.Sleep(RetryDelayMs);
                }
            }
        }
    }
}
