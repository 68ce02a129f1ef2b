using System.Collections.Generic;
using AutoScale.Model.ManualPC;

namespace AutoScale.Business.StationUI
{
    /// <summary>
    /// One container on the online micro-scale line, as the MS stations queue it (qScaleSchedulingModels,
    /// qMSScaleSchedulingModels): the work order batch it carries, its micro-scale lines (listFormulaModels)
    /// and its lines for the online manual scale (listOutsideFormulaModels). An empty container or a
    /// placeholder has isWeighing false.
    /// </summary>
    public class ScaleSchedulingNotify
    {
        public string WorkOrderNo { get; set; } = "";
        public string ProductNo { get; set; } = "";
        public string FormulaNo { get; set; } = "";
        public string FormulaName { get; set; } = "";
        /// <summary>planned batches of the work order</summary>
        public int Batch { get; set; }
        /// <summary>the batch this container carries</summary>
        public int CurrentBatch { get; set; }
        public bool isWeighing { get; set; }
        public bool isEmptyBarrel { get; set; }
        /// <summary>the work order is finished with its last batch</summary>
        public bool isComplete { get; set; }
        public List<FormulaModel> listFormulaModels { get; set; }
        public List<FormulaModel> listOutsideFormulaModels { get; set; }
        public List<AlarmInformationModel> listAlarmInformationModels { get; set; }
    }

    /// <summary>One formula line of a container: set and weighed values in kg, per channel or for the manual scale.</summary>
    public class FormulaModel
    {
        public string WorkOrderNo { get; set; } = "";
        public int Batch { get; set; }
        public int CurrentBatch { get; set; }
        public string MaterialNo { get; set; } = "";
        public string MaterialName { get; set; } = "";
        public string ChannelNo { get; set; } = "";
        public int ChannelNo_Sort { get; set; }
        public decimal SetValue { get; set; }
        public decimal WeighingValue { get; set; }
        public decimal Overproof { get; set; }
        public decimal OverproofUp { get; set; }
        public decimal OverproofDown { get; set; }
        public MaterialMeteringStateEnum MaterialMeteringState { get; set; } = MaterialMeteringStateEnum.DownLoad;
    }

    /// <summary>An alarm of a container (BarrelStateEnum value) at the channel it was raised on.</summary>
    public class AlarmInformationModel
    {
        public int AlarmType { get; set; }
        public int ChannelNo_Sort { get; set; }
    }
}
