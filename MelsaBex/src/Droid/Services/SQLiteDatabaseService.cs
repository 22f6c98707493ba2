/*
 * Builds the database location by joining the platform's MyDocuments folder with a fixed name;
 * nothing is created.
 */
using System;
using System.IO;
using MelsaBex.Services;

namespace MelsaBex.Droid.Services
{
    class SQLiteDatabaseService : ISQLiteDatabaseService
    {
        public string GetDatabasePath()
        {
            var documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            return Path.Combine(documentsPath, "Dorsanor");
        }
    }
}
