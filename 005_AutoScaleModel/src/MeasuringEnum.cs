namespace AutoScale.Model
{
    /// <summary>
    /// 物料计量状态 (FormulaDetailModel.MaterialMeteringState)
    /// </summary>
    public enum MaterialMeasuringEnum
    {
        Default,
        Idle,
        WaitDownLoadFormula,
        Preparation,
        Waiting,
        AwaitMeasuring,
        Measuring,
        WeightCompletion,
        MeasureComplete,
        MeasurementComplete
    }

    /// <summary>
    /// 工单批次计量状态 (WorkOrderBatchModel.BatchMeteringState)
    /// </summary>
    public enum WOBatchMeasuringEnum
    {
        Default,
        Preparation,
        Waiting,
        BatchMeasuring,
        Measuring,
        MeasurementComplete
    }
}
