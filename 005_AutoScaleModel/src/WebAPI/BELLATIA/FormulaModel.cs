using System.Collections.Generic;

namespace AutoScale.Model.WebAPI.BELLATIA
{
    /// <summary>
    /// Formula payload for BELLATIA; unlike MWS, its entries carry no StepNo.
    /// </summary>
    public class FormulaModel
    {
        public string option { get; set; }
        public string plant { get; set; }
        public int? machineId { get; set; }
        public string formulaCode { get; set; }
        public string formulaName { get; set; }
        public List<FormulaEntry> FormulaEntryList { get; set; }
    }

    /// <summary>
    /// Material and weight only; weight may be null.
    /// </summary>
    public class FormulaEntry
    {
        public string MaterialNo { get; set; }
        public decimal? MaterialWeight { get; set; }
    }
}
