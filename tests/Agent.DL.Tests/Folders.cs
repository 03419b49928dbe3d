/*
 * Gives each test its own folder tree, with export and ppp under a GUID-named root. The tree is
 * made in the constructor and deleted with all its contents by Dispose. Execute and Column each
 * open a fresh connection per call and bind values as positional parameters in the given order, so
 * tests hold no connection between statements.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;

namespace Agent.DL.Tests
{
    /// <summary>
    /// A test's own export and PPP folders, and plain SQL on their tables.
    /// </summary>
    internal sealed class Folders : IDisposable
    {
        /// <summary>
        /// The root is fixed once per instance, so every path property below points into the same
        /// tree.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "agent-dl-" + Guid.NewGuid().ToString("N"));

        public Folders()
        {
            Directory.CreateDirectory(Export);
            Directory.CreateDirectory(Ppp);
        }

        public string Export { get { return Path.Combine(root, "export"); } }
        public string Ppp { get { return Path.Combine(root, "ppp"); } }
        public string ExportConnection { get { return "Data Source=" + Export; } }
        public string PppConnection { get { return "Data Source=" + Ppp; } }

        /// <summary>
        /// PPP's DRUG table with one drug: code 00123, AUSTR 12345, APNCODE 9300000000011.
        /// </summary>
        public void AddPppDrug()
        {
            // This creates DRUG, so AddPppDrug runs once per Folders; a second call would try to
            // create the table again.
            Execute(PppConnection, "CREATE TABLE DRUG (DRUGID N(10,0), CODE C(12), DNAME C(42), STRENGTH C(20), AUSTR C(20), APNCODE C(50))");
            Execute(PppConnection, "INSERT INTO DRUG (DRUGID, CODE, DNAME, STRENGTH, AUSTR, APNCODE) VALUES (?, ?, ?, ?, ?, ?)",
                1, "00123", "PARACETAMOL", "500MG", "12345", "9300000000011");
        }

        public void Execute(string connectionString, string sql, params object[] values)
        {
            using (var conn = new OleDbConnection(connectionString))
            using (OleDbCommand cmd = conn.CreateCommand())
            {
                // The connection is opened after the command is made; the command only needs it
                // open once it runs.
                conn.Open();
                cmd.CommandText = sql;
                foreach (object value in values)
                    cmd.Parameters.AddWithValue("?", value);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The first column of each row, as text.
        /// </summary>
        public List<string> Column(string connectionString, string sql)
        {
            var values = new List<string>();
            using (var conn = new OleDbConnection(connectionString))
            using (OleDbCommand cmd = conn.CreateCommand())
            {
                conn.Open();
                cmd.CommandText = sql;
                using (OleDbDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                        values.Add(reader.GetString(0));
                }
            }
            return values;
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }
    }
}
