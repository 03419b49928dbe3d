/*
 * Checks the table lifecycle the export stores share: each store creates its table, takes a row,
 * and is emptied by TruncateTable. DrugStore finds and drops its DBF file, and a missing export
 * folder makes construction fail.
 */
using System;
using System.IO;
using Xunit;

namespace Agent.DL.Tests
{
    public class ExportStoreTests
    {
        [Theory]
        [InlineData(typeof(ScriptStore), "SCRIPT", "SRXNO")]
        [InlineData(typeof(PrivateDrugStore), "DRUGPRIV", "DCODE")]
        [InlineData(typeof(DrugStore), "DRUG", "DCODE")]
        [InlineData(typeof(DIntGrp), "DINTGRP", "DCODE")]
        public void CreateTable_MakesTheTableAndTruncateTable_EmptiesIt(Type storeType, string table, string column)
        {
            using (var folders = new Folders())
            using (var store = (ObjectStore)Activator.CreateInstance(storeType, folders.ExportConnection, folders.Export))
            {
                store.CreateTable();
                // A one-row insert into the key column shows the table exists with that column.
                folders.Execute(folders.ExportConnection, string.Format("INSERT INTO {0} ({1}) VALUES (?)", table, column), "1");
                Assert.Single(folders.Column(folders.ExportConnection, "SELECT " + column + " FROM " + table));

                store.TruncateTable();

                Assert.Empty(folders.Column(folders.ExportConnection, "SELECT " + column + " FROM " + table));
            }
        }

        [Fact]
        public void DbfFiles_AreSeenInTheExportFolderAndDropped()
        {
            using (var folders = new Folders())
            using (var store = new DrugStore(folders.ExportConnection, folders.Export))
            {
                store.CreateTable();
                // isDBFFileExists takes the file name with its extension, while dropDBFFiles takes
                // the bare table name.
                Assert.True(store.isDBFFileExists("DRUG.DBF"));

                Assert.True(store.dropDBFFiles("DRUG"));

                Assert.False(store.isDBFFileExists("DRUG.DBF"));
                Assert.False(File.Exists(Path.Combine(folders.Export, "DRUG.DBF")));
            }
        }

        [Fact]
        public void Constructor_ThrowsWhenTheExportFolderIsMissing()
        {
            string missing = Path.Combine(Path.GetTempPath(), "agent-dl-missing-" + Guid.NewGuid().ToString("N"));

            // The folder is never created; ThrowsAny passes on any exception type.
            Assert.ThrowsAny<Exception>(() => new ScriptStore("Data Source=" + missing, missing));
        }
    }
}
