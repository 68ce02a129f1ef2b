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
        Measuring,
        MeasureComplete,
        MeasurementComplete,
        // the other stations' names for the same states
        AwaitMeasuring = Waiting,
        WeightCompletion = MeasurementComplete,
        待启动 = Idle,
        待计量 = AwaitMeasuring,
        称重中 = Measuring,
        计量成功 = MeasurementComplete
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
