/*
 * Stand-in for the OLE DB connection of the Visual FoxPro provider and of the PPP database, both
 * Windows-only COM servers. The Data Source names a folder; each table is its own SQLite database
 * file <folder>/<TABLE>.DBF, opened for one command at a time.
 */
using System.Data.Common;
using System.IO;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection : IDisposable
    {
        private readonly string folder;

        public OleDbConnection(string connectionString)
        {
            var builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            folder = builder.TryGetValue("Data Source", out object value) ? value.ToString() : "";
        }

        public ConnectionState State { get; private set; }

        public void Open()
        {
            if (!Directory.Exists(folder))
                throw new DirectoryNotFoundException(string.Format("Invalid path: {0}", folder));
            State = ConnectionState.Open;
        }

        public void Close()
        {
            State = ConnectionState.Closed;
        }

        public void Dispose()
        {
            Close();
        }

        public OleDbCommand CreateCommand()
        {
            return new OleDbCommand(this);
        }

        /// <summary>
        /// Opens the table's file; only CREATE TABLE may make a new one, so a missing table fails.
        /// </summary>
        internal SqliteConnection OpenTable(string table, bool create)
        {
            var builder = new SqliteConnectionStringBuilder();
            builder.DataSource = Path.Combine(folder, table.ToUpperInvariant() + ".DBF");
            builder.Mode = create ? SqliteOpenMode.ReadWriteCreate : SqliteOpenMode.ReadWrite;
            builder.Pooling = false;

            var file = new SqliteConnection(builder.ToString());
            file.Open();
            // FoxPro's LEN: the length of the text.
            file.CreateFunction("LEN", (string text) => text == null ? (int?)null : text.Length);
            return file;
        }
    }
}
