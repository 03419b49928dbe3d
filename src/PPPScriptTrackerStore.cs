/*
 * Reads the script numbers of all tracking rows whose status is not 'Z', using the connection and
 * command set up by ObjectStore; table creation and truncation are not supported and throw.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using NLog;
using Agent.Models;

namespace Agent.DL
{
    public class PPPScriptTrackerStore : ObjectStore
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public PPPScriptTrackerStore(string connectionString, string dbfExportFolder)
            :base(connectionString, dbfExportFolder)
        {
            logger.Debug("init PPPScriptTrackerStore");
        }

        public List<PPPScriptTracker> GetAllNotCeasedScripts()
        {
            logger.Debug("enter  PPPScriptTrackerStore.FindDrug");
            List<PPPScriptTracker> ls = new List<PPPScriptTracker>();

            try
            {
                // Under SQL comparison rules, rows with a null SCRIPT_STATUS do not satisfy <>, so
                // they are left out along with status 'Z'.
                string sql = @"SELECT SCRIPT_NUM FROM SCRIPT_TRACKING WHERE SCRIPT_STATUS <> 'Z' ";

                cmdInsert.CommandText = sql;
                // Disposed at the end of the try even when a read throws, so the reader never stays
                // open on the shared connection.
                using OleDbDataReader reader = cmdInsert.ExecuteReader();

                while (reader.Read())
                {
                    PPPScriptTracker m = new PPPScriptTracker();

                    // SCRIPT_NUM is read as a 32-bit integer and is the only field set on each
                    // tracker.
                    m.ScriptNumber = reader.GetInt32(0);

                    ls.Add(m);
                }
                reader.Close();
                reader.Dispose();
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the returned list holds whatever rows
                // were read before the failure, possibly none.
                logger.Error(ex.Message);
            }
            return ls;
        }


        /// <summary>
        /// Unlike PPPDrugStore, which returns an empty DLResponse, this store throws for both table
        /// operations.
        /// </summary>
        public override DLResponse CreateTable()
        {
            throw new NotSupportedException();
        }

        public override DLResponse TruncateTable()
        {
            throw new NotSupportedException();
        }
    }
}
