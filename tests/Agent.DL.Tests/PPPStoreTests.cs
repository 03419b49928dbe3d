/*
 * Checks the two PPP read stores against a seeded PPP folder: FindDrug's matching rules, that
 * GetAllNotCeasedScripts leaves out status Z, and that the tracker store refuses to create or
 * truncate PPP's table.
 */
using System;
using Agent.Models;
using Xunit;

namespace Agent.DL.Tests
{
    public class PPPStoreTests
    {
        [Fact]
        public void FindDrug_MatchesAustrOrBarcodeAndNeedsAustrOfThreeCharacters()
        {
            using (var folders = new Folders())
            using (var store = new PPPDrugStore(folders.PppConnection, folders.Export))
            {
                // Seeding after the store is built shows the store does not need the table until
                // FindDrug runs.
                folders.AddPppDrug();

                // The blanks around 12345 are trimmed before matching.
                Assert.Equal("00123", store.FindDrug(new Script { AUSTR = " 12345 " }).DrugCode);
                // AUSTR 999 matches no row, so the barcode finds the drug.
                Assert.Equal("00123", store.FindDrug(new Script { AUSTR = "999", Barcode = "9300000000011" }).DrugCode);
                // An AUSTR that is empty or shorter than three characters gives null, even though
                // the barcode alone would match.
                Assert.Null(store.FindDrug(new Script { AUSTR = "", Barcode = "9300000000011" }));
                Assert.Null(store.FindDrug(new Script { AUSTR = "12", Barcode = "9300000000011" }));
            }
        }

        [Fact]
        public void GetAllNotCeasedScripts_LeavesOutStatusZ()
        {
            using (var folders = new Folders())
            using (var store = new PPPScriptTrackerStore(folders.PppConnection, folders.Export))
            {
                folders.Execute(folders.PppConnection, "CREATE TABLE SCRIPT_TRACKING (SCRIPT_NUM N(10,0), SCRIPT_STATUS C(1))");
                foreach (object[] row in new[] { new object[] { 1, "A" }, new object[] { 2, "Z" }, new object[] { 3, "A" } })
                    folders.Execute(folders.PppConnection, "INSERT INTO SCRIPT_TRACKING (SCRIPT_NUM, SCRIPT_STATUS) VALUES (?, ?)", row);

                // Rows come back in insertion order, minus 2, whose status is Z.
                Assert.Equal(new[] { 1, 3 }, store.GetAllNotCeasedScripts().ConvertAll(s => s.ScriptNumber));
            }
        }

        [Fact]
        public void ScriptTrackerStore_RefusesCreateAndTruncate()
        {
            using (var folders = new Folders())
            using (var store = new PPPScriptTrackerStore(folders.PppConnection, folders.Export))
            {
                Assert.Throws<NotSupportedException>(() => store.CreateTable());
                Assert.Throws<NotSupportedException>(() => store.TruncateTable());
            }
        }
    }
}
