/*
 * Keeps the DRUG table of the export, the drug list of which DRUGPRIV is the private counterpart.
 * ScriptStore.Save creates it when DRUG.DBF is absent.
 */

namespace Agent.DL
{
    public class DrugStore : ObjectStore
    {

        public DrugStore(string connectionString, string dbfExportFolder)
            : base(connectionString, dbfExportFolder)
        {

        }
        public override DLResponse CreateTable()
        {
            string query = @"CREATE TABLE DRUG (
DCODE C(12), DNAME C(42), DFORMABB C(20), DSTRENGTH C(20), DGLCODE C(12), DGENNAME C(42), DSTATUS C(1), DSCHEDULE C(4), DAPNCODE1 C(50), DPACKSIZE N(10,2), DAUSREGNO C(20)
)";
            cmdInsert.CommandText = query;
            cmdInsert.ExecuteNonQuery();

            query = @"EXECSCRIPT([SELECT 0]+CHR(13)+CHR(10)+[USE DRUG EXCLUSIVE]+CHR(13)+CHR(10)+[INDEX ON DCODE TAG DCODE])";
            cmdInsert.CommandText = query;
            cmdInsert.ExecuteNonQuery();
            return new DLResponse();
        }

        public override DLResponse TruncateTable()
        {
            string query = "DELETE FROM DRUG";
            cmdInsert.CommandText = query;
            cmdInsert.ExecuteNonQuery();
            return new DLResponse();
        }
    }
}
