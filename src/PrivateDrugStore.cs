/*
 * Keeps the DRUGPRIV drug table through the OLE DB commands inherited from ObjectStore (cmdInsert,
 * cmdSelect, cmdUpdate). CreateTable builds the table and then its DCODE index, and TruncateTable
 * deletes all rows. Add does an upsert: it rebuilds the parameter lists of both write commands,
 * probes for an existing row with the drug's code, then fills and runs either the INSERT or the
 * UPDATE. The statements use positional "?" placeholders, so the order in which addParameters adds
 * parameters must match the placeholder order in each SQL string.
 */
using System;

using Agent.Models;
using System.Data.OleDb;
namespace Agent.DL
{
    public class PrivateDrugStore : ObjectStore
    {

        public PrivateDrugStore(string connectionString, string dbfExportFolder)
            : base(connectionString, dbfExportFolder)
        {

        }
        public override DLResponse CreateTable()
        {
            string query = @"CREATE TABLE DRUGPRIV (
DCODE C(12), DNAME C(42), DFORMABB C(20), DSTRENGTH C(20), DGLCODE C(12), DGENNAME C(42), DSTATUS C(1), DSCHEDULE C(4), DAPNCODE1 C(50), DPACKSIZE N(10,2), DAUSREGNO C(20)
)";
            // cmdInsert is reused here for the table definition, which overwrites its CommandText;
            // Add resets it on every call.
            cmdInsert.CommandText = query;
            cmdInsert.ExecuteNonQuery();


            // EXECSCRIPT runs a multi-line FoxPro script, joined with CR/LF: SELECT 0 picks a free
            // work area, the table is opened EXCLUSIVE for indexing, and a PRIVDCODE tag is built
            // on DCODE. It must run after the CREATE TABLE above.
            query = @"EXECSCRIPT([SELECT 0]+CHR(13)+CHR(10)+[USE DRUGPRIV EXCLUSIVE]+CHR(13)+CHR(10)+[INDEX ON DCODE TAG PRIVDCODE])";
            cmdInsert.CommandText = query;
            cmdInsert.ExecuteNonQuery();
            return new DLResponse();
        }

        public override DLResponse TruncateTable()
        {
            string query = "DELETE FROM DRUGPRIV";
            cmdInsert.CommandText = query;
            cmdInsert.ExecuteNonQuery();
            return new DLResponse();            
        }

        /// <summary>
        /// Returns true when no DRUGPRIV row has the drug's trimmed code, and false when one or
        /// more rows match.
        /// </summary>
        private bool isNewRow(Drug p)
        {
            bool isNew = true;
            cmdSelect.CommandText = "SELECT DCODE FROM DRUGPRIV WHERE DCODE = ?";
            cmdSelect.Parameters.Clear();
            cmdSelect.Parameters.Add(new OleDbParameter("DCODE", OleDbType.VarChar)).Value = p.Code.Trim();
            OleDbDataReader reader = cmdSelect.ExecuteReader();
            if (reader.Read())
            {
                isNew = false;
            }
            
            // The reader is closed before returning so that the shared connection can run the
            // write command that follows.
            reader.Close();
            reader.Dispose();
            reader = null;

            return isNew;
        }
        internal void Add(Drug drug)
        {
            string insert = @"INSERT INTO DRUGPRIV (
DCODE, DNAME, DFORMABB, DSTRENGTH, DGLCODE, 
DGENNAME, DSTATUS, DSCHEDULE, DAPNCODE1, DPACKSIZE, 
DAUSREGNO
) VALUES (
?, ?, ?, ?, ?,
?, ?, ?, ?, ?,
?
)";
            string update = @"UPDATE DRUGPRIV SET
DNAME=?, DFORMABB=?, DSTRENGTH=?, DGLCODE=?, 
DGENNAME=?, DSTATUS=?, DSCHEDULE=?, DAPNCODE1=?, DPACKSIZE=?, 
DAUSREGNO=? WHERE DCODE=?";

            cmdInsert.CommandText = insert;
            cmdUpdate.CommandText = update;

            // Both parameter lists are rebuilt on each call because setValueToCmd looks parameters
            // up by name and fails if they are missing.
            addParameters(cmdInsert, true);
            addParameters(cmdUpdate, false);

            bool isNew = isNewRow(drug);

            if (isNew)
            {
                setValueToCmd(cmdInsert, drug, isNew);
            }
            else
            {
                setValueToCmd(cmdUpdate, drug, isNew);
            }
        }


        /// <summary>
        /// Values are assigned by parameter name, so the order of these assignments does not
        /// matter; only the order of the collection does. DGLCODE is always written empty and
        /// DSTATUS always "A".
        /// </summary>
        void setValueToCmd(OleDbCommand cmd, Drug f, bool isNew)
        {
            if (isNew)
            {
                cmd.Parameters["DCODE"].Value = f.Code;
            }
            cmd.Parameters["DNAME"].Value = f.DrugName;
            cmd.Parameters["DFORMABB"].Value = f.Form;
            cmd.Parameters["DSTRENGTH"].Value = f.Strength;
            cmd.Parameters["DGLCODE"].Value = "";
            cmd.Parameters["DGENNAME"].Value = f.AltName;
            cmd.Parameters["DSTATUS"].Value = "A";
            cmd.Parameters["DSCHEDULE"].Value = f.Schedule;
            cmd.Parameters["DAPNCODE1"].Value = f.Barcode;
            cmd.Parameters["DPACKSIZE"].Value = f.PackSize;
            cmd.Parameters["DAUSREGNO"].Value = f.AUSTR;
            if (!isNew)
            {
                cmd.Parameters["DCODE"].Value = f.Code;
            }
            cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// For the insert, DCODE is the first of 11 parameters, matching the INSERT column list.
        /// For the update, the first 10 parameters fill the SET clause from DNAME to DAUSREGNO, and
        /// DCODE comes 11th for the WHERE clause.
        /// </summary>
        void addParameters(OleDbCommand cmd, bool isNew)
        {
            cmd.Parameters.Clear();
            if (isNew)
            {
                cmd.Parameters.Add(new OleDbParameter("DCODE", OleDbType.VarChar));
            }
            cmd.Parameters.Add(new OleDbParameter("DNAME", OleDbType.VarChar));
            cmd.Parameters.Add(new OleDbParameter("DFORMABB", OleDbType.VarChar));
            cmd.Parameters.Add(new OleDbParameter("DSTRENGTH", OleDbType.VarChar));
            cmd.Parameters.Add(new OleDbParameter("DGLCODE", OleDbType.VarChar));
            cmd.Parameters.Add(new OleDbParameter("DGENNAME", OleDbType.VarChar));
            cmd.Parameters.Add(new OleDbParameter("DSTATUS", OleDbType.VarChar));
            cmd.Parameters.Add(new OleDbParameter("DSCHEDULE", OleDbType.VarChar));
            cmd.Parameters.Add(new OleDbParameter("DAPNCODE1", OleDbType.VarChar));
            cmd.Parameters.Add(new OleDbParameter("DPACKSIZE", OleDbType.Decimal));
            cmd.Parameters.Add(new OleDbParameter("DAUSREGNO", OleDbType.VarChar));
            
            if (!isNew)
            {
                cmd.Parameters.Add(new OleDbParameter("DCODE", OleDbType.VarChar));
            }
        }
    }
}
