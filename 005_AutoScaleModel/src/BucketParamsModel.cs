/*
 * Groups per-bucket dosing values for one part: part number and name, bucket number, two speed
 * values, an inching value, a drop difference and a tolerance. All are plain field-backed
 * properties with no validation; decimals default to 0 and strings to null. ApiFormula in
 * MesApi.cs carries the same speed, inching, drop and tolerance set.
 */
namespace AutoScale.Model
{
    public class BucketParamsModel
    {
        private string _partno;
        private string _partname;
        private string _bucketno;
        private decimal _speed2;
        private decimal _speed3;
        private decimal _inching;
        private decimal _dropdiff;
        private decimal _tolerance;

        public string PartNo { get => _partno; set => _partno = value; }

        public string PartName { get => _partname; set => _partname = value; }

        public string BucketNo { get => _bucketno; set => _bucketno = value; }

        public decimal Speed2 { get => _speed2; set => _speed2 = value; }

        public decimal Speed3 { get => _speed3; set => _speed3 = value; }

        public decimal Inching { get => _inching; set => _inching = value; }

        public decimal DropDiff { get => _dropdiff; set => _dropdiff = value; }

        public decimal Tolerance { get => _tolerance; set => _tolerance = value; }
    }
}
