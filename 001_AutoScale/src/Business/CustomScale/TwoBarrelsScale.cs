using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Common;
using DeviceService;
using DeviceService.Device;
using DeviceService.Handshake;
using MeasuringScaleRealValueNotify = CustomScale.Business.BIZ.MeasuringScaleRealValueNotify;
using FormulaDetailModel = CustomScale.Business.CustomModel.FormulaDetailModel;

namespace OPC.MicroScale.Business.CustomScale
{
    /// <summary>
    /// PLC操作类 of M0804 (AScaleForTwoBarrels) over the OPC server: the groups of the channel whose
    /// LineNo is the machine's. It writes the station's requests (FormulaWrite, SystemReset,
    /// PCControlAutoManual) and raises what the PLC's groups report: DeviceState point 1 the link,
    /// the FormulaRequest handshake a request for a formula, SystemRun point 1 a completed run, Alarm
    /// a bit per alarm number (its ClientHandle); RealTime fills the scale cells' values, each point
    /// named after its member. Without a connected OPC server nothing is made and requests are logged.
    /// </summary>
    public class TwoBarrelsScale
    {
        public delegate void RealTimeStateEventArgs(bool value);
        public delegate void RealTimeValueEventArgs(Dictionary<int, bool> dicValue);
        public delegate void DeviceActionEventArgs();

        public event RealTimeStateEventArgs EConnectionRealTime;
        public event DeviceActionEventArgs EFormulaRequest;
        public event DeviceActionEventArgs ESystemRunComplete;
        public event RealTimeValueEventArgs EAlarmRealTime;

        private readonly IOPCServer opcServer;
        private readonly Channel<Group<Item>> channel;
        private readonly MeasuringScaleRealValueNotify realValue;
        private readonly Dictionary<string, IOPCGroup> groups = new Dictionary<string, IOPCGroup>();
        private readonly Dictionary<string, Action> written = new Dictionary<string, Action>();
        private readonly IPLCRepuestHandshake formulaRequest;

        public TwoBarrelsScale(IOPCServer OPCServer, DeviceServer deviceService, int MachineID, MeasuringScaleRealValueNotify realValue)
        {
            opcServer = OPCServer;
            this.realValue = realValue;
            if (opcServer == null || !opcServer.ConnectionStatus || deviceService == null || deviceService.ListItems == null) return;
            channel = deviceService.ListItems.FirstOrDefault(c => c.LineNo == MachineID.ToString());
            if (channel == null) return;
            Read("DeviceState", items =>
            {
                Item link = items.FirstOrDefault(i => i.ResultID && i.ClientHandle == 1);
                if (link != null && EConnectionRealTime != null) EConnectionRealTime(link.BooleanValue);
            });
            Read("SystemRun", items =>
            {
                if (items.Any(i => i.ResultID && i.ClientHandle == 1 && i.BooleanValue) && ESystemRunComplete != null) ESystemRunComplete();
            });
            Read("Alarm", items =>
            {
                if (EAlarmRealTime != null) EAlarmRealTime(items.Where(i => i.ResultID).ToDictionary(i => i.ClientHandle, i => i.BooleanValue));
            });
            Read("RealTime", items =>
            {
                List<Item> points = channel.ListItems.First(g => g.Name == "RealTime").ListItems;
                foreach (Item item in items.Where(i => i.ResultID))
                {
                    Item point = points.FirstOrDefault(p => p.ClientHandle == item.ClientHandle);
                    var property = point == null ? null : typeof(MeasuringScaleRealValueNotify).GetProperty(point.Name ?? "");
                    if (property == null) continue;
                    if (property.PropertyType == typeof(bool)) property.SetValue(realValue, item.BooleanValue, null);
                    else property.SetValue(realValue, item.Byte == 1 || item.Byte == 2
                        ? (item.DecimalValue / Math.Pow(10, item.DecimalDigit)).ToString("F" + item.DecimalDigit, CultureInfo.InvariantCulture) : item.Value, null);
                }
            });
            // The PLC asks for a formula: answer ON, wait for its request to fall, answer OFF, then report
            formulaRequest = opcServer.CreatePLCRepuestHandshake(channel, "FormulaRequest");
            formulaRequest.DeviceActionComplete += a => formulaRequest.ReceiveON();
            formulaRequest.ReceiveONComplete += a => formulaRequest.GetRequestOFF();
            formulaRequest.RequestOFFComplete += a => formulaRequest.ReceiveOFF();
            formulaRequest.ReceiveOFFComplete += a => { if (EFormulaRequest != null) EFormulaRequest(); };
        }

        /// <summary>
        /// 写配方给PLC: each point of FormulaWrite takes the model's value of the same name.
        /// </summary>
        public void FormulaWrite(FormulaDetailModel FormulaDetailModel)
        {
            Write("FormulaWrite", item =>
            {
                var property = typeof(FormulaDetailModel).GetProperty(item.Name ?? "");
                if (property != null) item.Value = Convert.ToString(property.GetValue(FormulaDetailModel, null), CultureInfo.InvariantCulture);
            }, () => { });
        }

        /// <summary>
        /// PC复归: every point of SystemReset is written 0; done once the PLC has taken it.
        /// </summary>
        public void SystemReset(Action done)
        {
            Write("SystemReset", item => item.Value = "0", done);
        }

        /// <summary>
        /// 自动/手动切换: point 1 of PCControlAutoManual is the auto signal, point 2 the manual one.
        /// </summary>
        public void AutoManual(bool auto, Action done)
        {
            Write("PCControlAutoManual", item =>
            {
                if (item.ClientHandle == 1) item.Value = auto ? "1" : "0";
                if (item.ClientHandle == 2) item.Value = auto ? "0" : "1";
            }, done);
        }

        private void Read(string groupName, Action<Item[]> changed)
        {
            opcServer.CreateGroup(channel, groupName, (subscriptionHandle, requestHandle, values) =>
            {
                try { changed(values); }
                catch (Exception ex) { Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCDrive); }
            });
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
            if (channel == null) return null;
            IOPCGroup group;
            if (!groups.TryGetValue(groupName, out group))
            {
                group = opcServer.CreateGroup(channel, groupName, (subscriptionHandle, requestHandle, values) => { });
                // The PLC's reply: done only when every point was taken
                group.AsyncWriteComplete += (ItemValues, requestHandle) =>
                {
                    if (ItemValues != null && ItemValues.All(v => v.ResultID)) written[groupName]();
                    else Log.GetIns().WriteReadmeLog(new ArrayList { groupName + ": write failed" }, Log.LogType.OPCDrive);
                };
                groups[groupName] = group;
            }
            return group;
        }
    }
}
