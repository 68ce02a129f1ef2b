using AutoScale.Model.ManualPC;

namespace ManualScaleMS
{
    /// <summary>
    /// 联机PC手工磅: the PC manual scale beside the 2412 micro-scale station (MicroScale_2412PCMS). The
    /// station hands it the hand-added lines of a container as a work order (LoadWorkOrder, the
    /// station's bmf) and starts it (StartMetering, bmg); CurrentWorkOrder.CurrentState.SystemMetering
    /// tells the station that a batch is on the scale. The weighing screen that hands the weighed work
    /// order back to MicroScale_2412PCMS.MSScaleBatchComplete is not in the repository.
    /// </summary>
    public class PCManualScale
    {
        public WorkOrderModel CurrentWorkOrder { get; private set; } = new WorkOrderModel();

        /// <summary>
        /// 接收手工料工单: the work order becomes current and its header shows in CurrentState.
        /// </summary>
        public void LoadWorkOrder(WorkOrderModel workOrderModel)
        {
            workOrderModel.CurrentState = new StateModel()
            {
                WorkOrderNo = workOrderModel.WorkOrderNo,
                FormulaNo = workOrderModel.FormulaNo,
                FormulaName = workOrderModel.FormulaName,
                CurrentBatch = workOrderModel.CurrentBatch.ToString(),
            };
            CurrentWorkOrder = workOrderModel;
        }

        /// <summary>
        /// 开始计量
        /// </summary>
        public void StartMetering()
        {
            CurrentWorkOrder.CurrentState.SystemMetering = true;
        }
    }
}
