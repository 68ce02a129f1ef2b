using AutoScale.Model.ManualPC;
using Xunit;

namespace AutoScale.Tests.MS2412
{
    /// <summary>
    /// The 2412 station hands a container's hand-added lines to its PC manual scale as
    /// MicroScale_2412PCMS.MSScaleMetering builds them (a new work order, its detail list cleared and
    /// filled, then bmf and bmg), and reads CurrentWorkOrder.CurrentState.SystemMetering to know that
    /// the scale is busy.
    /// </summary>
    public class PCManualScaleHandoffTests
    {
        [Fact]
        public void HandedWorkOrderBecomesCurrentAndMarksTheScaleBusy()
        {
            var scale = new ManualScaleMS.PCManualScale();
            Assert.False(scale.CurrentWorkOrder.CurrentState.SystemMetering);

            WorkOrderModel workOrderModel = new WorkOrderModel();
            workOrderModel.WorkOrderNo = "WO2412";
            workOrderModel.CurrentBatch = 3;
            workOrderModel.listFormulaDetails.Clear();
            workOrderModel.listFormulaDetails.Add(new FormulaDetail { MaterialNO = "M01", SetValue = 0.25m });

            scale.LoadWorkOrder(workOrderModel);
            scale.StartMetering();

            Assert.Same(workOrderModel, scale.CurrentWorkOrder);
            Assert.Equal("WO2412", scale.CurrentWorkOrder.CurrentState.WorkOrderNo);
            Assert.Equal("3", scale.CurrentWorkOrder.CurrentState.CurrentBatch);
            Assert.Equal("M01", scale.CurrentWorkOrder.listFormulaDetails[0].MaterialNO);
            Assert.True(scale.CurrentWorkOrder.CurrentState.SystemMetering);
        }
    }
}
