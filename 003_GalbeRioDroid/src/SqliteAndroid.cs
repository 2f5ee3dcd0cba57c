/*
 * Opens the app's SQLite database file in the personal folder, creating a new connection on each
 * call.
 */
using System;
using System.IO;
using SQLite.Net;
using SQLite.Net.Interop;
using SQLite.Net.Platform.XamarinAndroid;
using GalbeRio.Client.Interfaces;

namespace GalbeRio.Droid
{
    public class SqliteAndroid : ISqlite
    {
        private const string sqliteFilename = "qmunicate.db3";

        public SqliteAndroid()
        {
        }

        /// <summary>
        /// Each call returns a new connection that the caller owns and must dispose. DateTime
        /// values are stored as ticks, so every connection to this file must use that same setting.
        /// </summary>
        public SQLiteConnection GetConnection()
        {
            var documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var path = Path.Combine (documentsPath, sqliteFilename);
            // Create the connection
            var conn = new SQLiteConnection(new SQLitePlatformAndroid(), path, storeDateTimeAsTicks: true);
            // Return the database connection 
            return conn;
        }
    }
}
