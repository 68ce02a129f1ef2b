namespace AutoScale.Model.WebAPI.BELLATIA
{
    /// <summary>
    /// Consumption row for BELLATIA; WeighingValue may be null.
    /// </summary>
    public class MaterialConsumptionModel
    {
        public string ConsumptionTime { get; set; }
        public string MaterialNo { get; set; }
        public decimal? WeighingValue { get; set; }
    }
}
