using AutoScale.BLL.MSG;
using AutoScale.Model;
using Common;
using Xunit;

namespace AutoScale.Tests.BLL
{
    /// <summary>
    /// The field checks in MSG that every interface call runs before it touches the database.
    /// Messages are built from the word bank, so the expected text is built the same way.
    /// </summary>
    public class MessageTests
    {
        /// <summary>
        /// The word is optional because some alarms, such as A0029, carry no placeholder.
        /// </summary>
        private static string W(string alarm, string word = null)
        {
            return word == null ? Mtd.GetWordByCode(alarm) : string.Format(Mtd.GetWordByCode(alarm), Mtd.GetWordByCode(word));
        }

        private static WorkOrderModel Order()
        {
            return new WorkOrderModel { WorkOrderNo = "WO-001", FormDate = "2024-03-01", ProductNo = "P1", OrderBatchNum = 5, FunctionType = 3, MachineType = 20, LineNo = "A" };
        }

        [Fact]
        public void WorkOrderNeedsItsNumberInEveryModeAndTheRestOnlyToAddOrUpdate()
        {
            WorkOrderModel wo = Order();
            // A blank number counts as missing (A0003). A space inside the number counts as
            // irregular (A0001).
            wo.WorkOrderNo = " ";
            Assert.Equal(W("A0003", "W0002"), B_WorkOrderMsg.CheckParams(wo, OperateMode.Del, EquipType.MWS));
            wo.WorkOrderNo = "WO 001";
            Assert.Equal(W("A0001", "W0002"), B_WorkOrderMsg.CheckParams(wo, OperateMode.Del, EquipType.MWS));

            // A delete needs only the number. An update asks for the form date (W0017) first.
            wo = new WorkOrderModel { WorkOrderNo = "WO-001" };
            Assert.Equal("", B_WorkOrderMsg.CheckParams(wo, OperateMode.Del, EquipType.MWS));
            Assert.Equal(W("A0003", "W0017"), B_WorkOrderMsg.CheckParams(wo, OperateMode.Upt, EquipType.MWS));
            // A date that is not a real calendar date is reported as malformed (A0002), not as
            // missing.
            wo.FormDate = "2024-13-45";
            Assert.Equal(W("A0002", "W0017"), B_WorkOrderMsg.CheckParams(wo, OperateMode.Add, EquipType.MWS));
            wo.FormDate = "2024-03-01";
            // With the date valid, the next missing field reported is the product number (W0001).
            Assert.Equal(W("A0003", "W0001"), B_WorkOrderMsg.CheckParams(wo, OperateMode.Add, EquipType.MWS));
            wo.ProductNo = "P1";
            // An OrderBatchNum of zero is reported with A0004 against W0007.
            wo.OrderBatchNum = 0;
            Assert.Equal(W("A0004", "W0007"), B_WorkOrderMsg.CheckParams(wo, OperateMode.Add, EquipType.MWS));
        }

        [Fact]
        public void BatchCapOfTenHoldsOnlyForBELLATIAFunctionType3AndLineForDWS()
        {
            WorkOrderModel wo = Order();
            wo.OrderBatchNum = 10;
            // Ten batches is the largest count allowed on BELLATIA for machine type 20 with
            // function type 3. Eleven is refused with A0029.
            Assert.Equal("", B_WorkOrderMsg.CheckParams(wo, OperateMode.Add, EquipType.BELLATIA));
            wo.OrderBatchNum = 11;
            Assert.Equal(W("A0029"), B_WorkOrderMsg.CheckParams(wo, OperateMode.Add, EquipType.BELLATIA));
            // With machine type 99, eleven batches pass.
            wo.MachineType = 99;
            Assert.Equal("", B_WorkOrderMsg.CheckParams(wo, OperateMode.Add, EquipType.BELLATIA));
            wo.MachineType = 20;
            // With function type 1, eleven batches pass, checked here on an update.
            wo.FunctionType = 1;
            Assert.Equal("", B_WorkOrderMsg.CheckParams(wo, OperateMode.Upt, EquipType.BELLATIA));

            // Line C is refused on DWS (A0028) but accepted on WMSPS. Line B is accepted on DWS.
            wo.LineNo = "C";
            Assert.Equal(W("A0028"), B_WorkOrderMsg.CheckParams(wo, OperateMode.Add, EquipType.DWS));
            Assert.Equal("", B_WorkOrderMsg.CheckParams(wo, OperateMode.Add, EquipType.WMSPS));
            wo.LineNo = "B";
            Assert.Equal("", B_WorkOrderMsg.CheckParams(wo, OperateMode.Add, EquipType.DWS));
        }

        [Fact]
        public void PartMustBeClassFiveWithANumericWeight()
        {
            PartsModel pm = new PartsModel { PartNo = "M-01", PartName = "Oil", PartClass = "1", UnitBarcodeWeight = 20 };
            // A part class of "1" is refused with A0012. A class of "5" is accepted.
            Assert.Equal(W("A0012"), B_PartsMsg.CheckParams(pm, OperateMode.Add, EquipType.MWS));
            pm.PartClass = "5";
            Assert.Equal("", B_PartsMsg.CheckParams(pm, OperateMode.Upt, EquipType.MWS));
            pm.UnitBarcodeWeight = null;
            Assert.Equal(W("A0004", "W0011"), B_PartsMsg.CheckParams(pm, OperateMode.Add, EquipType.MWS));
            // Delete needs the part number only.
            Assert.Equal("", B_PartsMsg.CheckParams(new PartsModel { PartNo = "M-01" }, OperateMode.Del, EquipType.NULL));
        }

        [Fact]
        public void FormulaEntriesAreCheckedPerEquipment()
        {
            FormulaModel fm = new FormulaModel { FormulaCode = "F1", FormulaName = "Base", FormulaEntrys = "not json" };
            // Entries that are not JSON give A0015. An empty array counts as missing entries
            // (W0016).
            Assert.Equal(W("A0015"), B_FormulaMsg.CheckParams(fm, OperateMode.Add, EquipType.All));
            fm.FormulaEntrys = "[]";
            Assert.Equal(W("A0003", "W0016"), B_FormulaMsg.CheckParams(fm, OperateMode.Add, EquipType.All));
            fm.FormulaEntrys = "[{\"MaterialNo\":\"M1\",\"MaterialWeight\":0}]";
            // A0017 names the material that has a zero weight, here M1.
            Assert.Equal(string.Format(W("A0017"), "M1"), B_FormulaMsg.CheckParams(fm, OperateMode.Add, EquipType.All));

            // A step number of 0 is refused on the WMSPS station only.
            fm.FormulaEntrys = "[{\"MaterialNo\":\"M1\",\"MaterialWeight\":1.5,\"StepNo\":1},{\"MaterialNo\":\"M2\",\"MaterialWeight\":2,\"StepNo\":0}]";
            // The alarm names the offending material, here M2, the entry with step 0.
            Assert.Equal(string.Format(W("A0019"), "M2"), B_FormulaMsg.CheckParams(fm, OperateMode.Add, EquipType.WMSPS));
            Assert.Equal("", B_FormulaMsg.CheckParams(fm, OperateMode.Add, EquipType.Mixing));
            // A material twice is refused on the batch mixer only.
            fm.FormulaEntrys = "[{\"MaterialNo\":\"M1\",\"MaterialWeight\":1,\"StepNo\":1},{\"MaterialNo\":\"M1\",\"MaterialWeight\":2,\"StepNo\":2}]";
            Assert.Equal(string.Format(W("A0018"), "M1"), B_FormulaMsg.CheckParams(fm, OperateMode.Upt, EquipType.BatchMixer));
            Assert.Equal("", B_FormulaMsg.CheckParams(fm, OperateMode.Upt, EquipType.WMSPS));
        }

        [Fact]
        public void AlarmGroupsDependOnTheEquipment()
        {
            AlarmLogSearchModel am = new AlarmLogSearchModel { AlarmGroup = "E2", AlarmTimeFrom = "2024-03-01", AlarmTimeTo = "2024-03-02" };
            // Group "E2" is accepted for BELLATIA but refused as malformed for MWS. MWS accepts
            // "10".
            Assert.Equal("", B_SearchParamsMsg.CheckSearchAlarmParams(am, EquipType.BELLATIA));
            Assert.Equal(W("A0002", "W0006"), B_SearchParamsMsg.CheckSearchAlarmParams(am, EquipType.MWS));
            am.AlarmGroup = "10";
            Assert.Equal("", B_SearchParamsMsg.CheckSearchAlarmParams(am, EquipType.MWS));
            // A missing end time is reported as missing W0004.
            am.AlarmTimeTo = null;
            Assert.Equal(W("A0003", "W0004"), B_SearchParamsMsg.CheckSearchAlarmParams(am, EquipType.MWS));
        }
    }
}
