using System;
using Akavache.Sqlite3;

namespace Raldalia.Droid
{
    /// <summary>
    /// The attribute keeps this type from being stripped by the linker.
    /// </summary>
    [LinkerPreserve.Preserve]
    public static class LinkerPreserve
    {
        static LinkerPreserve()
        {
            // The typeof reference keeps the Akavache SQLite cache type in the build; the
            // constructor is not meant to run, so touching this class throws.
            throw new Exception(typeof(SQLitePersistentBlobCache).FullName);
        }

        /// <summary>
        /// Preserve attribute ensures that the Linker doesn't remove types which are 
        /// not referenced, but needed anyway.
        /// </summary>
        private sealed class PreserveAttribute : Attribute
        {
        }
    }
}
