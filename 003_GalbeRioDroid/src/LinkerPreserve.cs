/*
 * Names the Akavache SQLite blob cache type in code so the linker keeps it.
 */
using System;

namespace GalbeRio.Droid
{
    [PreserveAttribute]
    public static class LinkerPreserve
    {
        static LinkerPreserve()
        {
            // The static constructor throws, so LinkerPreserve must never actually be used at
            // runtime.
            throw new System.Exception(typeof(Akavache.Sqlite3.SQLitePersistentBlobCache).FullName);
        }
    }

    public class PreserveAttribute : Attribute
    {
    }
}
