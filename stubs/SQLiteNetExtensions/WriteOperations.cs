// Stand-in for SQLiteNetExtensions.Extensions (the SQLiteNetExtensions library): DeleteAll, the write
// extension method the code calls, deleting each given row by its primary key in one transaction.
using System.Collections;
using System.Linq;
using SQLite;

namespace SQLiteNetExtensions.Extensions
{
    public static class WriteOperations
    {
        public static void DeleteAll(this SQLiteConnection conn, IEnumerable objects)
        {
            // The rows are read to the end first, so a table query is not read while its rows go.
            var rows = objects.Cast<object>().ToList();
            conn.RunInTransaction(() =>
            {
                foreach (var row in rows)
                    conn.Delete(row);
            });
        }
    }
}
