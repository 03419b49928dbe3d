/*
 * Stand-in for the OLE DB command: finds the command's table, translates the FoxPro that the
 * project's SQL uses into SQLite, binds the positional "?" parameters in the order they were
 * added, and runs it on that table's file.
 */
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbCommand : IDisposable
    {
        private static readonly Regex tableName = new Regex(@"\b(?:TABLE|FROM|INTO|UPDATE|USE)\s+(\w+)", RegexOptions.IgnoreCase);
        private static readonly Regex createTable = new Regex(@"^\s*CREATE\s+TABLE\b", RegexOptions.IgnoreCase);
        private static readonly Regex characterColumn = new Regex(@"\bC\(\d+\)", RegexOptions.IgnoreCase);
        private static readonly Regex indexScript = new Regex(@"^\s*EXECSCRIPT\(.*\[USE (\w+) EXCLUSIVE\].*\[INDEX ON (\w+) TAG (\w+)\]\)\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex placeholder = new Regex(@"'[^']*'|\?");

        private readonly OleDbConnection connection;

        internal OleDbCommand(OleDbConnection connection)
        {
            this.connection = connection;
            Parameters = new OleDbParameterCollection();
        }

        public string CommandText { get; set; }

        public OleDbParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            SqliteCommand command = prepare();
            using (SqliteConnection file = command.Connection)
            using (command)
            {
                return command.ExecuteNonQuery();
            }
        }

        public OleDbDataReader ExecuteReader()
        {
            SqliteCommand command = prepare();
            try
            {
                // The reader closes the table's file when it is closed.
                return new OleDbDataReader(command.ExecuteReader(CommandBehavior.CloseConnection));
            }
            catch
            {
                command.Connection.Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            Parameters.Clear();
        }

        private SqliteCommand prepare()
        {
            if (connection.State != ConnectionState.Open)
                throw new InvalidOperationException("The connection is not open.");

            Match table = tableName.Match(CommandText);
            if (!table.Success)
                throw new InvalidOperationException(string.Format("No table named in: {0}", CommandText));

            string sql = characterColumn.Replace(CommandText, "TEXT");
            sql = indexScript.Replace(sql, "CREATE INDEX $3 ON $1 ($2)");

            int position = 0;
            sql = placeholder.Replace(sql, m => m.Value == "?" ? "@p" + (++position) : m.Value);

            var command = new SqliteCommand(sql);
            for (int i = 0; i < Parameters.Items.Count; i++)
            {
                OleDbParameter parameter = Parameters.Items[i];
                // As with OLE DB, a parameter that was never given a value fails the command.
                if (parameter.Value == null)
                    throw new InvalidOperationException(string.Format("Parameter {0} has no default value.", parameter.ParameterName));
                command.Parameters.AddWithValue("@p" + (i + 1), parameter.Value);
            }
            // The table's file is opened last, so a command that fails above leaves nothing open.
            command.Connection = connection.OpenTable(table.Groups[1].Value, createTable.IsMatch(sql));
            return command;
        }
    }
}
