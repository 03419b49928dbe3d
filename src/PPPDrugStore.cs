/*
 * Looks up a single drug row in the DRUG table by the AUSTR code or barcode taken from a script,
 * reusing the connection and commands opened by ObjectStore. CreateTable and TruncateTable do
 * nothing here and return an empty DLResponse.
 */
using System;
using System.Data.OleDb;
using NLog;

using Agent.Models;
using Agent.Utility;

namespace Agent.DL
{
    public class PPPDrugStore : ObjectStore
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public PPPDrugStore(string connectionString, string dbfExportFolder)
            :base(connectionString, dbfExportFolder)
        {
            logger.Debug("init PPPDrugStore");
        }

        public override DLResponse CreateTable()
        {
            return new DLResponse();
        }

        public override DLResponse TruncateTable()
        {
            return new DLResponse();
        }

        public PPPDrug FindDrug(Script script)
        {
            logger.Debug("enter  PPPDrugStore.FindDrug");
            PPPDrug drug = null;

            // Both early exits return null without querying. The second requires an AUSTR of at
            // least three characters after trimming, so a barcode alone never triggers a lookup:
            // an AUSTR of "12" returns null even when a barcode is present.
            if (string.IsNullOrEmpty(script.AUSTR) && string.IsNullOrEmpty(script.Barcode))
                return drug;

            if (script.AUSTR == null || script.AUSTR.Trim().Length < 3)
                return drug;

            try
            {
                // A row qualifies only when both AUSTR and APNCODE are longer than one character,
                // and it matches on either column.
                string sql = @"SELECT DRUGID, CODE, DNAME, STRENGTH, AUSTR, APNCODE FROM DRUG WHERE 
LEN(AUSTR)>1 AND LEN(APNCODE)>1 AND (AUSTR = ? OR APNCODE = ?) ";

                cmdInsert.CommandText = sql;
                cmdInsert.Parameters.Clear();
                // OleDb binds ? placeholders by position, not by the names given here, so these
                // two parameters must stay in the SQL's order, AUSTR first and then APNCODE.
                cmdInsert.Parameters.AddWithValue("@austr", Toolkit.Trim(script.AUSTR) ?? string.Empty);
                cmdInsert.Parameters.AddWithValue("@apncode", Toolkit.Trim(script.Barcode) ?? string.Empty);
                using OleDbDataReader reader = cmdInsert.ExecuteReader();

                // Only the first matching row is used, because break ends the loop after it; null
                // columns leave the matching drug properties at their defaults.
                while (reader.Read())
                {
                    drug = new PPPDrug();

                    drug.ID = reader.GetInt32(0);

                    if (!reader.IsDBNull(1))
                        drug.DrugCode = reader.GetString(1);
                    
                    if (!reader.IsDBNull(2))
                        drug.DrugName = reader.GetString(2);
                    
                    if (!reader.IsDBNull(3))
                        drug.Strength = reader.GetString(3);
                    
                    if (!reader.IsDBNull(4))
                        drug.AUSTR = reader.GetString(4);
                    
                    if (!reader.IsDBNull(5))
                        drug.Barcode = reader.GetString(5);

                    break;
                }

                reader.Close();
                reader.Dispose();
                // Clearing the parameters leaves the shared command empty for its next use.
                cmdInsert.Parameters.Clear();
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so callers see no exception from a failed
                // query.
                logger.Error(ex.Message);
            }
            return drug;
        }
    }
}
