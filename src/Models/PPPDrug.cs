namespace Agent.Models
{
    /// <summary>
    /// A row of PPP's DRUG table, as PPPDrugStore.FindDrug reads it.
    /// </summary>
    public class PPPDrug
    {
        public int ID { get; set; }
        public string DrugCode { get; set; }
        public string DrugName { get; set; }
        public string Strength { get; set; }
        public string AUSTR { get; set; }
        public string Barcode { get; set; }
    }
}
