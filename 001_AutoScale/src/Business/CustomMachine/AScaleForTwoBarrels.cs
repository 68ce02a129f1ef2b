using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common;
using CustomScale;
using CustomScale.Business.Common.SystemManage.SystemClass;
using DeviceService;
using DeviceService.Device;
using PrintBarcode = AutoScale.BarcodePrint.SystemClass.PrintBarcode;
using FormulaDetailModel = CustomScale.Business.CustomModel.FormulaDetailModel;

namespace OPC.MicroScale.Business.CustomMachine
{
    /// <summary>
    /// M0804 (4 scales x 2 buckets, two barrels): 007's template over the PLC of the OPC server.
    /// Each request is written to the group of its name in the channel of the machine's line
    /// (LineNo = MachineID); without a connected OPC server it is only logged.
    /// </summary>
    public class AScaleForTwoBarrels : CustomTemplate
    {
        private readonly IOPCServer opcServer;
        private readonly DeviceServer deviceServer;
        private readonly Dictionary<string, IOPCGroup> groups = new Dictionary<string, IOPCGroup>();
        private readonly Dictionary<string, Action> written = new Dictionary<string, Action>();

        public AScaleForTwoBarrels(IOPCServer OPCServer, DeviceServer deviceService, PrintBarcode printBarcode, PrintBarcode printErrorBarcode, SystemSetting setting)
            : base(printBarcode, printErrorBarcode, setting)
        {
            opcServer = OPCServer;
            deviceServer = deviceService;
        }

        /// <summary>
        /// 写配方给PLC: each point of FormulaWrite takes the model's value of the same name.
        /// </summary>
        public override void ON_CM_FormulaWrite(FormulaDetailModel FormulaDetailModel)
        {
            Write("FormulaWrite", item =>
            {
                var property = typeof(FormulaDetailModel).GetProperty(item.Name ?? "");
                if (property != null) item.Value = Convert.ToString(property.GetValue(FormulaDetailModel, null), System.Globalization.CultureInfo.InvariantCulture);
            }, () => { });
        }

        /// <summary>
        /// PC复归: every point of SystemReset is written 0; once the PLC has taken it, the station
        /// restarts (IDLE, or MANUAL in manual mode).
        /// </summary>
        public void PCControlReset()
        {
            Write("SystemReset", item => item.Value = "0", ON_CM_SystemRestartComplete);
        }

        /// <summary>
        /// 自动/手动切换: point 1 of PCControlAutoManual is the auto signal, point 2 the manual one.
        /// </summary>
        public void AutoManualMode()
        {
            bool auto = !MachineParametersNotify.Auto;
            Write("PCControlAutoManual", item =>
            {
                if (item.ClientHandle == 1) item.Value = auto ? "1" : "0";
                if (item.ClientHandle == 2) item.Value = auto ? "0" : "1";
            }, () =>
            {
                MachineParametersNotify.Auto = auto;
                MachineParametersNotify.Manual = !auto;
            });
        }

        /// <summary>
        /// 完工报告: a completed batch is reported to the station's BatchComplete.
        /// </summary>
        public override bool UpdateWorkOrderBatch(string strWorkOrderNO, int Batch, bool isComplete)
        {
            bool result = base.UpdateWorkOrderBatch(strWorkOrderNO, Batch, isComplete);
            if (isComplete) AutoScale.Business.StationUI.MicroScale.OnBatchComplete(strWorkOrderNO, Batch);
            return result;
        }

        private void Write(string groupName, Action<Item> setValue, Action done)
        {
            try
            {
                IOPCGroup group = Group(groupName);
                if (group == null)
                {
                    Log.GetIns().WriteReadmeLog(new ArrayList { groupName + ": no OPC server connected for this line" }, Log.LogType.OPCDrive);
                    return;
                }
                group.DeviceGroup.ListItems.ForEach(setValue);
                written[groupName] = done;
                group.AsyncWrite(group.DeviceGroup.ListItems.ToArray(), group.DeviceGroup.TransactionID);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCDrive);
            }
        }

        private IOPCGroup Group(string groupName)
        {
            if (opcServer == null || !opcServer.ConnectionStatus || deviceServer == null || deviceServer.ListItems == null) return null;
            IOPCGroup group;
            if (!groups.TryGetValue(groupName, out group))
            {
                Channel<Group<Item>> channel = deviceServer.ListItems.FirstOrDefault(c => c.LineNo == systemSetting.MachineID.ToString());
                if (channel == null) return null;
                group = opcServer.CreateGroup(channel, groupName, (subscriptionHandle, requestHandle, values) => { });
                // The PLC's reply: done (on the window's thread) only when every point was taken
                group.AsyncWriteComplete += (ItemValues, requestHandle) =>
                {
                    if (ItemValues != null && ItemValues.All(v => v.ResultID)) Dispatcher.BeginInvoke(written[groupName]);
                    else Log.GetIns().WriteReadmeLog(new ArrayList { groupName + ": write failed" }, Log.LogType.OPCDrive);
                };
                groups[groupName] = group;
            }
            return group;
        }
    }
}
