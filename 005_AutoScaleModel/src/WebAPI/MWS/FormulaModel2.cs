/*
 * Key-only formula request: option, plant, machineId and formulaCode, with no name or entries.
 */
namespace AutoScale.Model.WebAPI.MWS
{
    public class FormulaModel2
    {
        public string option { get; set; }
        public string plant { get; set; }
        public int? machineId { get; set; }
        public string formulaCode { get; set; }
    }
}
