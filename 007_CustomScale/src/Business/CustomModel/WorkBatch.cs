using System;
using System.Collections.Generic;
using AutoScale.Model.ManualPC;

namespace CustomScale.Business.CustomModel
{
    /// <summary>
    /// 称量批: one batch of a work order in the station's queue. Saved with the queue while the
    /// station is under repair, so it is serializable.
    /// </summary>
    [Serializable]
    public class WorkBatch
    {
        public string WorkOrderNo { get; set; } = "";
        public string FormulaNo { get; set; }
        public string ProductNo { get; set; }
        /// <summary>
        /// 目标批数
        /// </summary>
        public int Batch { get; set; }
        /// <summary>
        /// 当前批次
        /// </summary>
        public int CurrentBatch { get; set; }
        /// <summary>
        /// 完成批数
        /// </summary>
        public int FinishBatch { get; set; }
        public bool isComplete { get; set; }
        public bool isWeighing { get; set; }
        public bool isEmptyBarrel { get; set; }
        public bool BatchAlarm { get; set; }
        /// <summary>
        /// 桶外料: the materials of this batch weighed on the manual scale
        /// </summary>
        public List<OutBucketFormula> listOutBucketFormulas { get; set; }
    }

    /// <summary>
    /// 桶外料配方明细
    /// </summary>
    [Serializable]
    public class OutBucketFormula
    {
        public string MaterialNo { get; set; }
        public string MaterialName { get; set; }
        /// <summary>
        /// 料道编号
        /// </summary>
        public string ConduitNo { get; set; }
        public int CurrentBatch { get; set; }
        public decimal SetValue { get; set; }
        public decimal ActualValue { get; set; }
        public decimal OverproofUp { get; set; }
        public decimal OverproofDown { get; set; }
        public decimal Tolerance { get; set; }
        public MaterialMeteringStateEnum MaterialMeteringState { get; set; }
    }

    /// <summary>
    /// 当前生产单
    /// </summary>
    [Serializable]
    public class WorkOrderModel : IDisposable
    {
        public string WorkOrderNo { get; set; } = "";
        public int CurrentBatch { get; set; }
        public int FinishBatch { get; set; }
        public bool isComplete { get; set; }
        public bool IsFailureBarrel { get; set; }
        /// <summary>
        /// 中控修改了配比, to be written again before the next batch
        /// </summary>
        public bool isUpdateFormula { get; set; }

        public void Dispose()
        {
            WorkOrderNo = "";
            CurrentBatch = 0;
            FinishBatch = 0;
            isComplete = false;
            IsFailureBarrel = false;
            isUpdateFormula = false;
        }
    }

    /// <summary>
    /// 自动化数据上传记录
    /// </summary>
    public class GetDataCompleteModel
    {
    }

    /// <summary>
    /// 料道设定
    /// </summary>
    public class ConduitModel
    {
    }
}
