using System.IO;

namespace Velnotra.SimpleSql {
    /// <summary>The SQLite file that a GameDatabaseManager names; a missing file is made from the manager's schema.</summary>
    public class SimpleSqlDatabase : Database {
        private readonly string path;

        public SimpleSqlDatabase(GameDatabaseManager manager) {
            path = manager.DatabasePath;
            if (!File.Exists(path)) {
                Connection conn = new Connection(path);
                conn.Open();
                conn.ExecuteNonQuery(manager.Schema);
                conn.Close();
            }
        }

        public override Connection RequestConnection() {
            return new Connection(path);
        }
    }
}
