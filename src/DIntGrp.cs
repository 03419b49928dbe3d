/*
 * Keeps the DINTGRP table of the export, the drug interaction group of each drug code.
 * ScriptStore.Save creates it when DINTGRP.DBF is absent.
 */

namespace Agent.DL
{
    public class DIntGrp : ObjectStore
    {

        public DIntGrp(string connectionString, string dbfExportFolder)
            : base(connectionString, dbfExportFolder)
        {

        }
        public override DLResponse CreateTable()
        {
            string query = @"CREATE TABLE DINTGRP (
DCODE C(12), DINTGRP C(12)
)";
            cmdInsert.CommandText = query;
            cmdInsert.ExecuteNonQuery();

            query = @"EXECSCRIPT([SELECT 0]+CHR(13)+CHR(10)+[USE DINTGRP EXCLUSIVE]+CHR(13)+CHR(10)+[INDEX ON DCODE TAG DCODE])";
            cmdInsert.CommandText = query;
            cmdInsert.ExecuteNonQuery();
            return new DLResponse();
        }

        public override DLResponse TruncateTable()
        {
            string query = "DELETE FROM DINTGRP";
            cmdInsert.CommandText = query;
            cmdInsert.ExecuteNonQuery();
            return new DLResponse();
        }
    }
}
