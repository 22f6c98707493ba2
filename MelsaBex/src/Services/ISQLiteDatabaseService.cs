namespace MelsaBex.Services;

public interface ISQLiteDatabaseService
{
    /// <summary>
    /// LocalDatabaseAccess.GetConnection opens and creates its SQLite file at this path.
    /// </summary>
    string GetDatabasePath();
}
