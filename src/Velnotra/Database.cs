/*
 * Runs raw SQL against SQLite through Microsoft.Data.Sqlite. A Database hands out Connection
 * objects, and VelnotraUtils.ExecuteTransaction opens one, begins a transaction, runs a
 * TransactionAdapter on it, then commits or rolls back and closes it. Every reader that
 * ExecuteQuery opens is tracked by its connection, so Commit, Rollback and Close dispose it first.
 * QueryReader gives each column as text, and the helpers read one row or one value from a query.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace Velnotra {
    public enum FieldType {
        INT,
        TEXT
    }

    /// <summary>A database that hands out connections to itself.</summary>
    public abstract class Database {
        public abstract Connection RequestConnection();
    }

    /// <summary>One connection: the caller opens it, runs raw SQL inside Begin/Commit (or Rollback) and closes it.</summary>
    public class Connection {
        private readonly SqliteConnection connection;
        private SqliteTransaction transaction;
        private readonly List<SqliteDataReader> readers = new List<SqliteDataReader>();

        public Connection(string path) {
            // With pooling off, the Dispose in Close ends the underlying SQLite connection instead
            // of keeping it in a pool.
            connection = new SqliteConnection("Data Source=" + path + ";Pooling=False");
        }

        public void Open() {
            connection.Open();
        }

        public void Begin() {
            transaction = connection.BeginTransaction();
        }

        public void Commit() {
            // Begin must have run first, since transaction is null otherwise; tracked readers are
            // disposed before the transaction ends.
            CloseReaders();
            transaction.Commit();
            transaction = null;
        }

        public void Rollback() {
            CloseReaders();
            // Unlike Commit, Rollback skips quietly when no transaction is open.
            if (transaction != null) {
                transaction.Rollback();
                transaction = null;
            }
        }

        public void Close() {
            CloseReaders();
            connection.Dispose();
        }

        public void ExecuteNonQuery(string sql) {
            using (SqliteCommand command = CreateCommand(sql)) {
                command.ExecuteNonQuery();
            }
        }

        public QueryReader ExecuteQuery(string sql) {
            // The reader is kept in readers, so the connection disposes it on Commit, Rollback or
            // Close even if QueryReader.Close is never called.
            SqliteDataReader reader = CreateCommand(sql).ExecuteReader();
            readers.Add(reader);
            return new QueryReader(reader);
        }

        internal SqliteCommand CreateCommand(string sql) {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            // Commands join the current transaction; before Begin or after Commit and Rollback it
            // is null, and the command runs on its own.
            command.Transaction = transaction;
            return command;
        }

        private void CloseReaders() {
            foreach (SqliteDataReader reader in readers) {
                reader.Dispose();
            }
            readers.Clear();
        }
    }

    /// <summary>A forward-only cursor over a query's rows; every column reads as text.</summary>
    public class QueryReader {
        private readonly SqliteDataReader reader;

        internal QueryReader(SqliteDataReader reader) {
            this.reader = reader;
        }

        public bool Read() {
            return reader.Read();
        }

        /// <summary>Ends the cursor before its connection does.</summary>
        public void Close() {
            reader.Dispose();
        }

        public string GetString(int column) {
            // A SQL NULL gives null; any other value is converted with the invariant culture, so
            // the integer 42 reads as "42".
            return reader.IsDBNull(column) ? null : Convert.ToString(reader.GetValue(column), CultureInfo.InvariantCulture);
        }

        internal int FieldCount {
            get { return reader.FieldCount; }
        }

        internal string GetName(int column) {
            return reader.GetName(column);
        }
    }

    /// <summary>A work unit run inside one transaction by VelnotraUtils.ExecuteTransaction.</summary>
    public abstract class TransactionAdapter {
        public virtual void Execute(Connection conn) {
        }
    }

    /// <summary>Helpers over raw SQL on an open connection.</summary>
    public static class VelnotraUtils {
        public static bool Exists(Connection conn, string sql) {
            QueryReader reader = conn.ExecuteQuery(sql);
            bool exists = reader.Read();
            reader.Close();
            return exists;
        }

        /// <summary>The first column of the first row, or null when there is no row.</summary>
        public static string RetrieveOneValue(Connection conn, string sql, bool nullIfNone) {
            QueryReader reader = conn.ExecuteQuery(sql);
            bool found = reader.Read();
            string value = found ? reader.GetString(0) : null;
            reader.Close();
            // The reader is closed before the check so a missing row leaves no open reader; a row
            // whose first column is NULL still returns null without failing.
            Assertion.Assert(found || nullIfNone, "No row for " + sql);
            return value;
        }

        public static int GetRecordCount(Connection conn, string table) {
            // COUNT(*) yields exactly one row, so an empty table gives "0" and then 0.
            return int.Parse(RetrieveOneValue(conn, "SELECT COUNT(*) FROM " + table, true), CultureInfo.InvariantCulture);
        }

        /// <summary>Runs the adapter in one transaction (rolled back on an exception); one transaction at a time per database.</summary>
        public static void ExecuteTransaction(Database database, TransactionAdapter adapter) {
            // Locking the Database instance lets only one transaction per database run at a time
            // in this process; each call uses a new connection.
            lock (database) {
                Connection conn = database.RequestConnection();
                conn.Open();
                conn.Begin();
                try {
                    adapter.Execute(conn);
                    conn.Commit();
                } catch (Exception) {
                    // The exception is rethrown after rollback so the caller sees the adapter's
                    // failure, and the finally block still closes the connection.
                    conn.Rollback();
                    throw;
                } finally {
                    conn.Close();
                }
            }
        }
    }
}
