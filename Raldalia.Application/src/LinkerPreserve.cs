using System;
using Akavache.Sqlite3;
using Raldalia.Core.Domain.Ftu.Model;
using Raldalia.Core.Domain.Presets.Model;

namespace Raldalia.Application
{
    /// <summary>
    /// PreserveAttribute is matched by name, which keeps the class from being stripped even though
    /// it is private and never used.
    /// </summary>
    [Preserve]
    public static class LinkerPreserve
    {
        // Stops iOS removing assembly due to linker. Need to explicitly reference the dependency
        // or the Akavache.SQLite3 bootstrapper gets linked out
        static LinkerPreserve()
        {
            // Never called. The typeof reference alone keeps the type; running the constructor
            // would throw.
            throw new Exception(typeof(SQLitePersistentBlobCache).FullName);
        }

        private class PreserveAttribute : Attribute
        {
        }
    }
}
