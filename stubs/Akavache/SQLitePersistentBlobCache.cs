// Replacement of Akavache (not served by any registry): the persistent cache (one JSON file per key; the name is kept from Akavache.Sqlite3).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace Akavache.Sqlite3
{
    /// <summary>
    /// A cache that survives restarts: entries are held in memory and each is also kept as a JSON file in one folder.
    /// </summary>
    public class SQLitePersistentBlobCache : InMemoryBlobCache
    {
        /// <summary>
        /// Opens (creating if needed) the cache kept in <paramref name="directory"/> and loads its entries.
        /// </summary>
        public SQLitePersistentBlobCache(string directory)
            : this(directory, false)
        {
        }

        private protected SQLitePersistentBlobCache(string directory, bool userOnly)
            : base(new FileEntryStore(directory, userOnly))
        {
        }
    }

    /// <summary>
    /// The secure cache: a persistent cache whose folder and files only the user may read or write.
    /// </summary>
    internal sealed class SecureBlobCache : SQLitePersistentBlobCache, ISecureBlobCache
    {
        public SecureBlobCache(string directory)
            : base(directory, true)
        {
        }
    }

    /// <summary>
    /// Keeps cache entries as <c>&lt;escaped key&gt;.json</c> files, each written through a temporary file and a rename.
    /// </summary>
    internal sealed class FileEntryStore
    {
        private static readonly JsonSerializerSettings ReadSettings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
        private readonly string _directory;
        private readonly bool _userOnly;

        public FileEntryStore(string directory, bool userOnly)
        {
            _directory = Path.GetFullPath(directory);
            _userOnly = userOnly;
            CreateDirectory();
        }

        public IEnumerable<CacheEntry> Load()
        {
            foreach (var file in Directory.GetFiles(_directory, "*.json"))
            {
                CacheEntry entry = null;
                try
                {
                    entry = JsonConvert.DeserializeObject<CacheEntry>(File.ReadAllText(file), ReadSettings);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine($"Akavache: skipping unreadable cache file {file}: {e.Message}");
                }
                if (entry?.Key != null)
                {
                    yield return entry;
                }
            }
        }

        public void Save(CacheEntry entry)
        {
            CreateDirectory();
            var path = PathOf(entry.Key);
            var temporary = path + ".tmp";
            File.WriteAllText(temporary, JsonConvert.SerializeObject(entry));
            Restrict(temporary, UnixFileMode.UserRead | UnixFileMode.UserWrite);
            File.Move(temporary, path, true);
        }

        public void Remove(string key)
        {
            File.Delete(PathOf(key));
        }

        public void Clear()
        {
            if (Directory.Exists(_directory))
            {
                foreach (var file in Directory.GetFiles(_directory, "*.json"))
                {
                    File.Delete(file);
                }
            }
        }

        private void CreateDirectory()
        {
            Directory.CreateDirectory(_directory);
            Restrict(_directory, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        }

        private void Restrict(string path, UnixFileMode mode)
        {
            if (_userOnly && !OperatingSystem.IsWindows())
            {
                File.SetUnixFileMode(path, mode);
            }
        }

        private string PathOf(string key)
        {
            var name = Uri.EscapeDataString(key);
            if (name.Length > 200)
            {
                name = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(key)));
            }
            return Path.Combine(_directory, name + ".json");
        }
    }
}
