using AutoScale.BLL;
using AutoScale.Model;
using Common;
using Xunit;

namespace AutoScale.Tests.BLL
{
    public class WorkOrderTests
    {
        [Fact]
        public void FinishingAnOrderRefreshesTheScreensSubscribedOnTheMainForm()
        {
            int refreshed = 0;
            // The screens subscribe on AutoScale.BLL.B_MainForm, and M0804_1 raises the refresh there
            // after it has set the order complete.
            B_MainForm.ParamEventArgs pa = new B_MainForm.ParamEventArgs(() => refreshed++);
            B_MainForm.RefreshWorkOrder += pa;
            try
            {
                B_MainForm.RefreshWorkOrderList();
                Assert.Equal(1, refreshed);
            }
            finally
            {
                B_MainForm.RefreshWorkOrder -= pa;
            }
            B_MainForm.RefreshWorkOrderList();
            Assert.Equal(1, refreshed);
        }

        [Fact]
        public void InterfaceOrderTakesTheMachineSettingsAndStopsAtTheCommonCheck()
        {
            Machines.Ensure();
            WorkOrderModel wo = new WorkOrderModel { Corp = Machines.Corp, MachineID = 7, WorkOrderNo = "WO-001", ScaleType = "1" };
            AutoScale.BLL.MWS.B_WorkOrder bll = new AutoScale.BLL.MWS.B_WorkOrder(wo);
            Assert.Equal(99, wo.MachineType);
            Assert.Equal("2", wo.ScaleType);
            Assert.True(wo.UseAutomaticControl);

            // Machine 7 has no database address: nothing is written and the link is marked down.
            Assert.False(bll.AddWorkOrder());
            Assert.Equal(Mtd.GetWordByCode("A0005"), bll.Msg);
            Assert.False(bll.isDBCon);

            // A machine number that is missing or not positive is refused before the machine list is read.
            AutoScale.BLL.MWS.B_WorkOrder none = new AutoScale.BLL.MWS.B_WorkOrder(new WorkOrderModel { Corp = Machines.Corp, WorkOrderNo = "WO-001" });
            Assert.False(none.DeleteWorkOrder());
            Assert.Equal(string.Format(Mtd.GetWordByCode("A0003"), Mtd.GetWordByCode("W0008")), none.Msg);
            AutoScale.BLL.MWS.B_WorkOrder zero = new AutoScale.BLL.MWS.B_WorkOrder(new WorkOrderModel { Corp = Machines.Corp, MachineID = 0, WorkOrderNo = "WO-001" });
            Assert.False(zero.UpdateWorkOrder());
            Assert.Equal(string.Format(Mtd.GetWordByCode("A0004"), Mtd.GetWordByCode("W0008")), zero.Msg);
            Assert.False(zero.isDBCon);
        }
    }
}
