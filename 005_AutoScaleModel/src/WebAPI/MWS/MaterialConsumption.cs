/*
 * Consumption row: a time held as text, a material, and a nullable weighed value.
 */
namespace AutoScale.Model.WebAPI.MWS
{
    public class MaterialConsumption
    {
        public string ConsumptionTime { get; set; }
        public string MaterialNo { get; set; }
        public decimal? WeighingValue { get; set; }
    }
}
