/*
 * Holds one dispensed script and its Drug, which is the data ScriptStore.Save exports.
 */
using System;

namespace Agent.Models
{
    /// <summary>
    /// A dispensed script as ScriptStore writes it to SCRIPT.
    /// </summary>
    public class Script
    {
        public int ScriptNumber { get; set; }
        public int PatientId { get; set; }
        /// <summary>
        /// Save leaves a script with a null dispensed date out of SCRIPT, as ScriptStoreTests
        /// checks for 1003.
        /// </summary>
        public DateTime? DateDispensed { get; set; }
        public DateTime? DateScripted { get; set; }
        public string DrugCode { get; set; }
        public string DrugName { get; set; }
        /// <summary>
        /// Save matches this against PPP's DRUG table, so AUSTR 12345 turns code LOCAL1 into PPP's
        /// 00123.
        /// </summary>
        public string AUSTR { get; set; }
        public string Barcode { get; set; }
        public string Direction1 { get; set; }
        public string Status { get; set; }
        public string Type { get; set; }
        public string PreviousScriptNumber { get; set; }
        public decimal Qty { get; set; }
        public int NumOfRepeats { get; set; }
        public int DispenseNo { get; set; }
        public Drug Drug { get; set; }
    }
}
