using SQLite;

namespace LorroTix.SQLLIteDB
{
    /// <summary>
    /// Implemented by the head and registered with DependencyService: the app's SQLite database.
    /// </summary>
    public interface ISQLConnection
    {
        SQLiteConnection GetConnection();
    }
}
