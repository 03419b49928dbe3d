/*
 * Writes a batch of Script records into a SCRIPT.DBF table through OLE DB, rebuilding that table
 * on each Save. Save first creates the DINTGRP, DRUG and DRUGPRIV tables when their files are
 * absent, then drops and recreates SCRIPT. For each script it looks up the drug through
 * PPPDrugStore and records unknown drugs in PrivateDrugStore. It then inserts or updates the row
 * by SRXNO using the inherited cmdSelect, cmdInsert and cmdUpdate commands, whose parameter lists
 * addParameters builds once per Save. A failing script is logged and does not stop the batch.
 */
using System;
using System.Linq;
using Agent.Models;
using System.Collections.Generic;
using System.Data.OleDb;
using NLog;

namespace Agent.DL
{
    /// <summary>
    /// Relies on the base class for the shared commands, the connection string, the export folder,
    /// the DBF file checks and the progress and update events.
    /// </summary>
    public class ScriptStore : ObjectStore
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        public ScriptStore(string connectionString, string dbfExportFolder)
            : base(connectionString, dbfExportFolder)
        {
            logger.Debug("init ScriptStore");
        }

        public override DLResponse CreateTable()
        {
            // Column types are xBase ones: N(p,s) is numeric with scale, D is a date and C(n) is
            // fixed-width character, so SDRUGDESC and SALTDESC hold at most 42 characters.
            string sql = @"CREATE TABLE SCRIPT (
SRXNO N(10,0), SPATNO N(10,0), SDISPDATE D, SDRUGCODE C(50), SDRUGDESC C(42), 
SALTDESC C(42), SSIGS C(100), SSTATUS C(1), SQTY N(10,2), SRPTNO C(6),
SRPTRXNO N(10,0), SMAXDISP N(4,0), SDISPNO N(4,0), STYPE C(4), SORIGRXNO C(10),
AUSTR C(20), BARCODE C(50), SGENCODE C(12), SRXDATE D
)";
            cmdInsert.CommandText = sql;
            cmdInsert.ExecuteNonQuery();

            //add index
            sql = "EXECSCRIPT([SELECT 0]+CHR(13)+CHR(10)+[USE SCRIPT EXCLUSIVE]+CHR(13)+CHR(10)+[INDEX ON SRXNO TAG SRXNO])";
            // EXECSCRIPT runs the CHR(13)+CHR(10)-separated lines as one script, opening SCRIPT
            // exclusively so a SRXNO index tag can be built on the column isNewRow searches.
            cmdInsert.CommandText = sql;
            cmdInsert.ExecuteNonQuery();

            return new DLResponse();
        }

        /// <summary>
        /// Removes every row but keeps the table and its SRXNO index.
        /// </summary>
        public override DLResponse TruncateTable()
        {
            string sql = "DELETE FROM SCRIPT";
            cmdInsert.CommandText = sql;
            cmdInsert.ExecuteNonQuery();
            return new DLResponse();
        }

        /// <summary>
        /// Returns true when no SCRIPT row has this ScriptNumber. Save empties the table first, so
        /// a row is found only when an earlier script in the same batch had the same number: with
        /// two scripts numbered 5, the first is inserted and the second updates it.
        /// </summary>
        private bool isNewRow(Script p)
        {
            bool isNew = true;

            cmdSelect.CommandText = "select SRXNO FROM SCRIPT WHERE SRXNO = ?";
            cmdSelect.Parameters.Clear();
            cmdSelect.Parameters.AddWithValue("SRXNO", p.ScriptNumber);

            OleDbDataReader res = cmdSelect.ExecuteReader();
            if (res.Read())
            {
                isNew = false;
            }
            // The reader is closed before returning so the shared cmdSelect can run again for the
            // next script.
            res.Close();
            res.Dispose();
            res = null;

            return isNew;
        }

        /// <summary>
        /// Returns ReturnCode 1 and the last exception message if any script failed;
        /// SQLConnectionString is used only for the PPPDrugStore lookup.
        /// </summary>
        public DLResponse Save(List<Script> scripts, string SQLConnectionString)
        {
            logger.Debug("enter ScriptStore.Save");

            //make sure related tables are created
            if (!isDBFFileExists("DINTGRP.DBF"))
            {
                var store = new DIntGrp(_connectionString, _dbfExportFolder);
                store.CreateTable();
                store.Dispose();
                store = null;
            }
            if (!isDBFFileExists("DRUG.DBF"))
            {
                var store = new DrugStore(_connectionString, _dbfExportFolder);
                store.CreateTable();
                store.Dispose();
                store = null;
            }
            if (!isDBFFileExists("DRUGPRIV.DBF"))
            {
                var store = new PrivateDrugStore(_connectionString, _dbfExportFolder);
                store.CreateTable();
                store.Dispose();
                store = null;
            }

            //always clean up dbf file
            dropDBFFiles("SCRIPT");
            // After dropDBFFiles removes the SCRIPT files the table is recreated, and
            // TruncateTable clears any rows left if the file still existed, so each Save starts
            // from an empty table.
            if (!isDBFFileExists("SCRIPT.DBF"))
            {
                CreateTable();
            }
            TruncateTable();

            var msd = new PPPDrugStore(SQLConnectionString, _dbfExportFolder);
            if (msd == null)
            {
                logger.Error("msd OR cmd is NULL");
                return new DLResponse();
            }

            //write record
            string sql = @"INSERT INTO SCRIPT (
SRXNO, SPATNO, SDISPDATE, SDRUGCODE, SDRUGDESC, 
SALTDESC, SSIGS, SSTATUS, SQTY, SRPTNO,
 SMAXDISP, SDISPNO, STYPE, SORIGRXNO,
AUSTR, BARCODE, SRXDATE
) VALUES (
?, ?, ?, ?, ?,
?, ?, ?, ?, ?,
 ?, ?, ?, ?,
?, ?, ?
)";
            // OLE DB binds ? placeholders by position, not name: SRXNO is first in INSERT but last
            // in UPDATE to match the WHERE clause. SRPTRXNO and SGENCODE appear in neither
            // statement and keep their defaults on insert.
            string updateSql = @"UPDATE SCRIPT SET
SPATNO=?, SDISPDATE=?, SDRUGCODE=?, SDRUGDESC=?, 
SALTDESC=?, SSIGS=?, SSTATUS=?, SQTY=?, SRPTNO=?,
 SMAXDISP=?, SDISPNO=?, STYPE=?, SORIGRXNO=?,
AUSTR=?, BARCODE=?, SRXDATE=? WHERE SRXNO=?";
            cmdInsert.CommandText = sql;
            cmdUpdate.CommandText = updateSql;

            // The parameter collections are built once here; setValueToCmd only changes their
            // values for each script.
            addParameters(cmdInsert, true);
            addParameters(cmdUpdate, false);

            var privateDrugStore = new PrivateDrugStore(_connectionString, _dbfExportFolder);
            // Progress moves once for every script, including skipped and failing ones, so it ends
            // at scripts.Count.
            _resetProgressbar(scripts.Count());
            var response = new DLResponse();

            foreach (Script f in scripts)
            {
                OnUpdated(_postMessage(string.Format("Writing script {0}", f.DrugName)));
                _moveProgressbar();

                try
                {
                    // A drug missing from the PPP table is added to the private drug table; a drug
                    // that is found overrides the script's DrugCode before the row is written.
                    PPPDrug drugInMSD = msd.FindDrug(f);                    
                    if (drugInMSD == null)
                    {
                        privateDrugStore.Add(f.Drug);
                    }
                    else
                    {//assume PPPDrug table is always updated
                        f.DrugCode = drugInMSD.DrugCode;                                            
                    }

                    // When a script is skipped here, the unknown-drug add above has already
                    // happened; the skip also guards the DateDispensed.Value read in
                    // setValueToCmd.
                    if (!f.DateDispensed.HasValue)//can NOT find date dispensed
                    {
                        logger.Debug("script missing dateDispensed. skip {0}", f.ScriptNumber);
                        continue;
                    }
                    var isNew = isNewRow(f);

                    if (isNew)
                    {
                        setValueToCmd(cmdInsert, f, isNew);
                    }
                    else
                    {
                        setValueToCmd(cmdUpdate, f, isNew);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are handled per script: the loop goes on, and Message keeps only the
                    // most recent failure.
                    logger.Error(ex.Message);
                    logger.Debug(f.ToString());
                    response.ReturnCode = 1;
                    response.Message = ex.Message;
                }                
            }
            privateDrugStore.Dispose();
            return response;
        }

        /// <summary>
        /// Fills the parameters by name and runs the command. The order of the assignments does not
        /// matter, because addParameters fixed the binding order.
        /// </summary>
        private void setValueToCmd(OleDbCommand cmd, Script f, bool isNew)
        {
            if (isNew)
            {
                cmd.Parameters["SRXNO"].Value = f.ScriptNumber;
            }

            cmd.Parameters["SPATNO"].Value = f.PatientId;
            // .Date drops the time of day, so a dispense at 14:30 is written as midnight of that
            // day.
            cmd.Parameters["SDISPDATE"].Value = f.DateDispensed.Value.Date;
            cmd.Parameters["SDRUGCODE"].Value = f.DrugCode;
            cmd.Parameters["SDRUGDESC"].Value = f.DrugName;
            cmd.Parameters["SALTDESC"].Value = f.Drug.AltName;
            cmd.Parameters["SSIGS"].Value = f.Direction1;
            cmd.Parameters["SSTATUS"].Value = f.Status;
            cmd.Parameters["SQTY"].Value = f.Qty;
            // SRPTNO is always written as an empty string.
            cmd.Parameters["SRPTNO"].Value = "";
            cmd.Parameters["SMAXDISP"].Value = f.NumOfRepeats;
            cmd.Parameters["SDISPNO"].Value = f.DispenseNo;
            cmd.Parameters["STYPE"].Value = f.Type;
            cmd.Parameters["SORIGRXNO"].Value = f.PreviousScriptNumber;
            cmd.Parameters["AUSTR"].Value = f.AUSTR;
            cmd.Parameters["BARCODE"].Value = f.Barcode;
            // A null DateScripted writes a fixed early date instead of leaving SRXDATE empty.
            if (f.DateScripted != null)
                cmd.Parameters["SRXDATE"].Value = f.DateScripted.Value.Date;
            else
                cmd.Parameters["SRXDATE"].Value = new DateTime(1899, 12, 31);

            if (!isNew)
            {
                cmd.Parameters["SRXNO"].Value = f.ScriptNumber;
            }

            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Builds the parameters in the exact order of the matching statement's placeholders, with
        /// SRXNO leading for INSERT and trailing for UPDATE. Adding, removing or reordering a
        /// column means changing both SQL strings and this list together.
        /// </summary>
        private void addParameters(OleDbCommand cmd, bool isNew)
        {
            cmd.Parameters.Clear();

            if (isNew)
            {
                cmd.Parameters.Add(new OleDbParameter("SRXNO", OleDbType.Decimal));
            }
            cmd.Parameters.Add(new OleDbParameter("SPATNO", OleDbType.Decimal));
            cmd.Parameters.Add(new OleDbParameter("SDISPDATE", OleDbType.Date));
            cmd.Parameters.Add(new OleDbParameter("SDRUGCODE", OleDbType.VarChar));
            cmd.Parameters.Add(new OleDbParameter("SDRUGDESC", OleDbType.VarChar));
            cmd.Parameters.Add(new OleDbParameter("SALTDESC", OleDbType.VarChar));
            cmd.Parameters.Add(new OleDbParameter("SSIGS", OleDbType.VarChar));
            cmd.Parameters.Add(new OleDbParameter("SSTATUS", OleDbType.VarChar));
            cmd.Parameters.Add(new OleDbParameter("SQTY", OleDbType.Decimal));
            cmd.Parameters.Add(new OleDbParameter("SRPTNO", OleDbType.VarChar));

            cmd.Parameters.Add(new OleDbParameter("SMAXDISP", OleDbType.Decimal));
            cmd.Parameters.Add(new OleDbParameter("SDISPNO", OleDbType.Decimal));
            cmd.Parameters.Add(new OleDbParameter("STYPE", OleDbType.VarChar));
            cmd.Parameters.Add(new OleDbParameter("SORIGRXNO", OleDbType.VarChar));
            cmd.Parameters.Add(new OleDbParameter("AUSTR", OleDbType.VarChar));
            cmd.Parameters.Add(new OleDbParameter("BARCODE", OleDbType.VarChar));
            cmd.Parameters.Add(new OleDbParameter("SRXDATE", OleDbType.Date));

            if (!isNew)
            {
                cmd.Parameters.Add(new OleDbParameter("SRXNO", OleDbType.Decimal));
            }
        }
    }
}
