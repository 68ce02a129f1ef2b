/*
 * Shapes a work-order response: a success flag and a message around a list of work orders, each
 * with its own list of material and weight lines.
 */
using System.Collections.Generic;

namespace AutoScale.Model.MesApi
{
    public class MesApi
    {
        public bool success { get; set; }
        public string MsgContent { get; set; }
        /// <summary>
        /// Null until it is assigned; callers must check for null before reading it when success is
        /// false.
        /// </summary>
        public List<ApiWorkOrder> data { get; set; }
    }

    public class ApiWorkOrder
    {
        public string plant { get; set; }
        public int machineId { get; set; }
        public string workOrderNo { get; set; }
        public string workOrderDate { get; set; }
        public string formulaCode { get; set; }
        public int batch { get; set; }
        /// <summary>
        /// Each entry pairs a MaterialNo with a MaterialWeight that cannot be null; this list is
        /// also null until assigned.
        /// </summary>
        public List<ApiFormula> boms { get; set; }
    }

    public class ApiFormula
    {
        public string MaterialNo { get; set; }
        public decimal MaterialWeight { get; set; }
    }
}
