/*
 * Declares a source of SQLite.Net connections for the client's local database.
 */
using SQLite.Net;

namespace GalbeRio.Client.Interfaces
{
    public interface ISqlite
    {
        SQLiteConnection GetConnection();
    }
}
