/*
 * Runs ScriptStore.Save against a seeded PPP folder and reads the export tables back. The Save
 * helper opens a store, collects each Updated message, and disposes the store before any table is
 * read. The tests cover PPP codes replacing local ones, unknown drugs going to DRUGPRIV, undated
 * scripts being skipped, missing DBF files being created, and a second Save replacing the first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Agent.Models;
using Xunit;

namespace Agent.DL.Tests
{
    public class ScriptStoreTests
    {
        /// <summary>
        /// DateScripted is left null here, and the script's drug code doubles as its Drug.Code.
        /// </summary>
        private static Script NewScript(int number, string drugCode, string drugName, string austr, DateTime? dispensed)
        {
            var drug = new Drug { Code = drugCode, DrugName = drugName, Form = "TAB", Strength = "", AltName = "", Schedule = "S4", Barcode = "", AUSTR = austr, PackSize = 30 };
            return new Script
            {
                ScriptNumber = number, PatientId = 7, DateDispensed = dispensed, DateScripted = null,
                DrugCode = drugCode, DrugName = drugName, AUSTR = austr, Barcode = "", Direction1 = "ONE DAILY",
                Status = "A", Type = "PBS", PreviousScriptNumber = "", Qty = 30, NumOfRepeats = 5, DispenseNo = 1, Drug = drug
            };
        }

        private static List<string> Save(Folders folders, params Script[] scripts)
        {
            var messages = new List<string>();
            using (var store = new ScriptStore(folders.ExportConnection, folders.Export))
            {
                // The handler is attached before Save so that every progress message is captured.
                store.Updated += (sender, e) => messages.Add(((PAgentEventArgs)e).Message);
                store.Save(new List<Script>(scripts), folders.PppConnection);
            }
            return messages;
        }

        [Fact]
        public void Save_WritesDatedScriptsWithPppCodesAndKeepsUnknownDrugsPrivate()
        {
            using (var folders = new Folders())
            {
                folders.AddPppDrug();

                List<string> messages = Save(folders,
                    NewScript(1001, "LOCAL1", "PARACETAMOL 500MG", "12345", DateTime.Today),
                    NewScript(1002, "P1002", "ROSUVASTATIN 10MG", "99999", DateTime.Today),
                    NewScript(1003, "P1003", "METFORMIN 500MG", "88888", null));

                // 1001's AUSTR 12345 matches PPP drug 00123, which replaces LOCAL1; 1002's AUSTR
                // 99999 matches nothing and keeps P1002; undated 1003 is absent.
                Assert.Equal(new[] { "00123", "P1002" }, folders.Column(folders.ExportConnection, "SELECT SDRUGCODE FROM SCRIPT ORDER BY SRXNO"));
                List<string> privateDrugs = folders.Column(folders.ExportConnection, "SELECT DCODE FROM DRUGPRIV");
                Assert.Contains("P1002", privateDrugs);
                // A drug found in PPP is not copied into DRUGPRIV under its local code.
                Assert.DoesNotContain("LOCAL1", privateDrugs);
                // Save creates each of these table files when it is missing.
                foreach (string file in new[] { "DINTGRP.DBF", "DRUG.DBF", "DRUGPRIV.DBF" })
                    Assert.True(File.Exists(Path.Combine(folders.Export, file)), file);
                // There is one message per script, including undated 1003, numbered from 0 out of
                // the total of 3.
                Assert.Equal(3, messages.Count);
                Assert.Equal("0/3 Writing script PARACETAMOL 500MG", messages[0]);
            }
        }

        [Fact]
        public void Save_SecondTimeReplacesScriptsAndUpdatesPrivateDrug()
        {
            using (var folders = new Folders())
            {
                folders.AddPppDrug();
                Save(folders, NewScript(1001, "P1", "ROSUVASTATIN 10MG", "99999", DateTime.Today));

                // Same drug code P1 with a new name and a new script number.
                Save(folders, NewScript(2001, "P1", "ROSUVASTATIN 20MG", "99999", DateTime.Today));

                // Only 2001 remains, so the second Save replaced the first script rather than
                // adding to it.
                Assert.Equal(new[] { "2001" }, folders.Column(folders.ExportConnection, "SELECT SRXNO FROM SCRIPT"));
                // DRUGPRIV keeps a single row for P1, now carrying the newer name rather than a
                // duplicate.
                Assert.Equal(new[] { "ROSUVASTATIN 20MG" }, folders.Column(folders.ExportConnection, "SELECT DNAME FROM DRUGPRIV"));
            }
        }
    }
}
