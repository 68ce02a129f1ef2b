/*
 * Formula request with a header and entry lines. Each entry's MaterialWeight is nullable, but
 * StepNo is a plain int, so an entry without a step reads 0.
 */
using System.Collections.Generic;

namespace AutoScale.Model.WebAPI.MWS
{
    public class FormulaModel
    {
        public string option { get; set; }
        public string plant { get; set; }
        public int? machineId { get; set; }
        public string formulaCode { get; set; }
        public string formulaName { get; set; }
        public List<FormulaEntry> FormulaEntryList { get; set; }
    }

    public class FormulaEntry
    {
        public string MaterialNo { get; set; }
        public decimal? MaterialWeight { get; set; }
        public int StepNo { get; set; }
    }
}
