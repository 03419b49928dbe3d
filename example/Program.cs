/*
 * Builds a throwaway PPP folder and export folder under the temp directory, then seeds PPP's DRUG
 * and SCRIPT_TRACKING tables with positional-parameter inserts. It reads those rows back through
 * PPPScriptTrackerStore and PPPDrugStore. It then runs ScriptStore.Save on three scripts, printing
 * each Updated message, and prints what landed in SCRIPT and DRUGPRIV. Each step opens and
 * disposes its own connection or store, and the folder tree is deleted only after all of them are
 * closed.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using Agent.DL;
using Agent.Models;

namespace Agent.DL.Example
{
    /// <summary>
    /// Fills a PPP folder as the PPP server would hold it, reads it through the PPP stores, then
    /// exports three scripts and prints what the export tables hold.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // The "N" GUID format gives 32 hex digits without hyphens, so each run gets a fresh
            // root that cannot collide with an earlier one.
            string root = Path.Combine(Path.GetTempPath(), "agent-dl-example-" + Guid.NewGuid().ToString("N"));
            string export = Directory.CreateDirectory(Path.Combine(root, "export")).FullName;
            string ppp = Directory.CreateDirectory(Path.Combine(root, "ppp")).FullName;
            // Both connection strings name only a folder as the Data Source, and the tables are
            // looked up inside that folder.
            string exportConnection = "Data Source=" + export;
            string pppConnection = "Data Source=" + ppp;

            using (var conn = new OleDbConnection(pppConnection))
            {
                conn.Open();
                // The "?" placeholders are positional, so the values passed to Execute must follow
                // the column list's order.
                string insertDrug = "INSERT INTO DRUG (DRUGID, CODE, DNAME, STRENGTH, AUSTR, APNCODE) VALUES (?, ?, ?, ?, ?, ?)";
                string insertTracking = "INSERT INTO SCRIPT_TRACKING (SCRIPT_NUM, SCRIPT_STATUS) VALUES (?, ?)";
                Execute(conn, "CREATE TABLE DRUG (DRUGID N(10,0), CODE C(12), DNAME C(42), STRENGTH C(20), AUSTR C(20), APNCODE C(50))");
                Execute(conn, insertDrug, 1, "00123", "PARACETAMOL", "500MG", "12345", "9300000000011");
                Execute(conn, insertDrug, 2, "00456", "AMOXICILLIN", "250MG", "67890", "9300000000028");
                Execute(conn, "CREATE TABLE SCRIPT_TRACKING (SCRIPT_NUM N(10,0), SCRIPT_STATUS C(1))");
                // Script 1002 gets status Z, which GetAllNotCeasedScripts leaves out, so the loop
                // below prints 1001 and 1003.
                Execute(conn, insertTracking, 1001, "A");
                Execute(conn, insertTracking, 1002, "Z");
                Execute(conn, insertTracking, 1003, "A");
            }

            using (var tracker = new PPPScriptTrackerStore(pppConnection, export))
            {
                foreach (PPPScriptTracker script in tracker.GetAllNotCeasedScripts())
                    Console.WriteLine("Not ceased: {0}", script.ScriptNumber);
            }

            using (var drugs = new PPPDrugStore(pppConnection, export))
            {
                // AUSTR 12345 matches the PPPDrugStore row with DRUGID 1, so this prints 00123
                // PARACETAMOL 500MG.
                PPPDrug drug = drugs.FindDrug(new Script { AUSTR = "12345" });
                Console.WriteLine("Found AUSTR 12345: {0} {1} {2}", drug.DrugCode, drug.DrugName, drug.Strength);
            }

            // The three scripts cover one case each: 1001 matches a PPP drug by AUSTR, 1003's
            // AUSTR 99999 is unknown to PPP, and 1004 has no dispensed date.
            var scripts = new List<Script>
            {
                NewScript(1001, "PARACETAMOL 500MG", "12345", DateTime.Today),
                NewScript(1003, "ROSUVASTATIN 10MG", "99999", DateTime.Today),
                NewScript(1004, "METFORMIN 500MG", "88888", null)
            };
            using (var store = new ScriptStore(exportConnection, export))
            {
                // Updated is declared with plain EventArgs, so the message is read by casting to
                // PAgentEventArgs; one message is raised per script.
                store.Updated += (sender, e) => Console.WriteLine(((PAgentEventArgs)e).Message);
                // The PPP connection lets Save look each script's drug up in PPP's DRUG table.
                store.Save(scripts, pppConnection);
            }

            using (var conn = new OleDbConnection(exportConnection))
            {
                conn.Open();
                Print(conn, "SELECT SRXNO, SDRUGCODE, SDRUGDESC FROM SCRIPT", "SCRIPT");
                Print(conn, "SELECT DCODE, DNAME, DAUSREGNO FROM DRUGPRIV", "DRUGPRIV");
            }
            // Recursive delete of both folders and their table files.
            Directory.Delete(root, true);
        }

        /// <summary>
        /// The drug code is "P" plus the script number, so 1003 gets P1003; the script's DrugCode
        /// and its Drug.Code are the same value.
        /// </summary>
        private static Script NewScript(int number, string drugName, string austr, DateTime? dispensed)
        {
            var drug = new Drug { Code = "P" + number, DrugName = drugName, Form = "TAB", Strength = "", AltName = "", Schedule = "S4", Barcode = "", AUSTR = austr, PackSize = 30 };
            return new Script
            {
                ScriptNumber = number, PatientId = 7, DateDispensed = dispensed, DateScripted = DateTime.Today,
                DrugCode = drug.Code, DrugName = drugName, AUSTR = austr, Barcode = "", Direction1 = "ONE DAILY",
                Status = "A", Type = "PBS", PreviousScriptNumber = "", Qty = 30, NumOfRepeats = 5, DispenseNo = 1, Drug = drug
            };
        }

        /// <summary>
        /// Each value is bound as a "?" parameter in the order given.
        /// </summary>
        private static void Execute(OleDbConnection conn, string sql, params object[] values)
        {
            using (OleDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = sql;
                foreach (object value in values)
                    cmd.Parameters.AddWithValue("?", value);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Expects a query of exactly three columns and reads each one as text.
        /// </summary>
        private static void Print(OleDbConnection conn, string sql, string table)
        {
            using (OleDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = sql;
                using (OleDbDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                        Console.WriteLine("{0}: {1} {2} {3}", table, reader.GetString(0), reader.GetString(1), reader.GetString(2));
                }
            }
        }
    }
}
