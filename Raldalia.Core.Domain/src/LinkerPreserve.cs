/*
 * The static constructor names the Akavache SQLite blob cache type and throws an exception if the
 * class is ever initialized.
 */
using System;

namespace Raldalia.Core.Domain
{
	/// <summary>
	/// Linker preserve-dependent DLLs.
	/// </summary>
	[LinkerPreserve.PreserveAttribute]
	public static class LinkerPreserve
	{
        class PreserveAttribute : Attribute { }

#pragma warning disable 414
		static LinkerPreserve()
		{
			throw new Exception(typeof(Akavache.Sqlite3.SQLitePersistentBlobCache).FullName);
		}
#pragma warning restore 414
	}
}
