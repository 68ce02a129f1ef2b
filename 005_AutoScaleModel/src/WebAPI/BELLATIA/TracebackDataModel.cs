/*
 * One traceback row, joining a work-order batch and its barcode with one weighed material, its
 * barcode, lot and weigh time; every number is nullable.
 */
namespace AutoScale.Model.WebAPI.BELLATIA
{
    public class TracebackDataModel
    {
        public string WorkOrderNo { get; set; }
        public int? Batch { get; set; }
        public decimal? BatchWeight { get; set; }
        public string Barcode { get; set; }

        public string MaterialNo { get; set; }
        public decimal? WeighingValue { get; set; }
        public string MaterialBarcode { get; set; }
        public string LotNo { get; set; }
        public string WeighTime { get; set; }
    }
}
