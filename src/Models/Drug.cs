namespace Agent.Models
{
    /// <summary>
    /// The drug of a script, as PrivateDrugStore keeps it in DRUGPRIV.
    /// </summary>
    public class Drug
    {
        public string Code { get; set; }
        public string DrugName { get; set; }
        public string Form { get; set; }
        public string Strength { get; set; }
        public string AltName { get; set; }
        public string Schedule { get; set; }
        public string Barcode { get; set; }
        public string AUSTR { get; set; }
        public decimal PackSize { get; set; }
    }
}
