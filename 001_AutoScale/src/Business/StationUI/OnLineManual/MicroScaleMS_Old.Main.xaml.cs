using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AutoScale.BarcodePrint;
using AutoScale.BLL.Forms;
using AutoScale.Business.Common.SystemClass;
using AutoScale.Model;
using Common;
using DeviceService;
using DeviceService.Handshake;

namespace AutoScale.Business.StationUI.OnLineManual
{
    /// <summary>
    /// The main part of the online micro-scale station with its manual scale (opened as AotoManualScale.xaml;
    /// the rest of the class is in MicroScaleMS_Old.xaml.cs and .2.xaml.cs): the container queue, the work
    /// order it runs, the printer, the manual scale (ManualScaleMS_Old on device service OnlinePCMS) and the
    /// link to the micro-scale PLC (device service MicroScaleMS in DeviceSettings.xml). The PLC raises the
    /// upload handshake (Start and Request) when a container leaves: the PC answers Receive ON, reads the
    /// twenty channel weights, records and prints the container, writes how the next container is metered
    /// with its set values (group Formula), waits for Request OFF and answers Receive OFF.
    /// </summary>
    public partial class MicroScaleMS_Old : UserControl
    {
        private string StationName = "MicroScaleMS";
        private const string MSStationName = "OnlinePCMS";

        private ArrayList arrLog = new ArrayList();

        /// <summary>the queue position of the container under each pair of channels: channels 1-2 meet the newest container, 19-20 the one that leaves</summary>
        private int[] ScaleIndex = { 9, 8, 7, 6, 5, 4, 3, 2, 1, 0 };

        /// <summary>微量秤调度队列: the containers on the line, the one that leaves next first</summary>
        public static Queue<ScaleSchedulingNotify> qScaleSchedulingModels = new Queue<ScaleSchedulingNotify>();

        /// <summary>手工磅计量队列: the containers whose manual lines wait for the manual scale</summary>
        public static Queue<ScaleSchedulingNotify> qMSScaleSchedulingModels = new Queue<ScaleSchedulingNotify>();

        /// <summary>微量完工列表 / 手工磅完工列表: batches finished on one scale, waiting for the other</summary>
        public static List<WorkOrderCompletionBarcodeModel> listWorkOrderCompletionBarcodeModels = new List<WorkOrderCompletionBarcodeModel>();
        public static List<WorkOrderCompletionBarcodeModel> listMSWorkOrderCompletionBarcodeModels = new List<WorkOrderCompletionBarcodeModel>();

        /// <summary>the work order being fed into the containers</summary>
        public static List<WorkCommandModel> listWorkCommandModels = new List<WorkCommandModel>();

        /// <summary>what the view shows of the queue</summary>
        private static ObservableCollection<ScaleSchedulingNotify> listQueue = new ObservableCollection<ScaleSchedulingNotify>();

        /// <summary>the container that entered last</summary>
        private ScaleSchedulingNotify ScaleModel;
        private MeteringControl meteringControl = MeteringControl.MeteringDefault;
        private bool isWeighingData = false;
        private bool isOutsideWeighing = false;
        private bool isAddWeighingRecordSuc = false;
        private bool isEmptyQueue = false;

        private ManualScaleMS_Old manualScaleMS;
        private Printer barcodePrinter;
        private B_WorkOrder b_WorkOrder = new B_WorkOrder();
        private B_WeighingRecord b_WeighingRecord = new B_WeighingRecord();

        private DeviceService.Device.DeviceService deviceService;
        private MicroScaleMSLink link;

        private StateMachine _MState = StateMachine.IDLE;
        public StateMachine MState
        {
            get { return _MState; }
            set
            {
                _MState = value;
                btnStart.Content = Application.Current.TryFindResource(value == StateMachine.RUNNING ? "W0512" : value == StateMachine.Error ? "W0514" : "W0510");
                btnStart.Background = value == StateMachine.RUNNING ? Brushes.Green : value == StateMachine.Error ? Brushes.Red : Brushes.Orange;
            }
        }

        public MicroScaleMS_Old()
        {
            InitializeComponent();
            dgQueue.ItemsSource = listQueue;
            MState = StateMachine.IDLE;
            try
            {
                barcodePrinter = new Printer(SysteSetting.CreateBarcode && SysteSetting.FactoryCode.ToUpper() == Mtd.FactoryCode2DBarcode ? "MicroScale012DBarcode" : "MicroScale01");
                // the line holds one container per scale position
                for (int i = 0; i < ScaleIndex.Length; i++)
                {
                    ScaleModel = new ScaleSchedulingNotify() { listFormulaModels = new List<FormulaModel>(), listOutsideFormulaModels = new List<FormulaModel>() };
                    qScaleSchedulingModels.Enqueue(ScaleModel);
                }
                manualScaleMS = new ManualScaleMS_Old(MSStationName);
                manualScaleMS.WorkOrderBatchCompplete += MSScaleBatchComplete;
                UpdateQueue();

                deviceService = LoadDeviceXml.listDeviceServices_1.Where(N => N.Name == StationName).FirstOrDefault();
                if (deviceService == null)
                    return;
                link = new MicroScaleMSLink(deviceService);
                link.FpUpLoad.ReadMixedDataComplete += FpUpLoad_ReadMixedDataComplete;
                link.FpRealTimeWeighing.ReadSeriesDataComplete += FpRealTimeWeighing_ReadSeriesDataComplete;
                GetRealTimeWeighing();
                Task.Run(link.Run);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.XMLError);
            }
        }

        /// <summary>
        /// 通知PLC下一桶: how the next container is metered and, for a container with a formula, the set value
        /// of each channel in the PLC's unit (g with the device's decimals); then the upload handshake ends.
        /// </summary>
        private void UploadDeviceRun()
        {
            WriteFormula();
            if (link != null)
                link.EndUpLoad();
        }

        private void WriteFormula()
        {
            if (link != null)
                link.WriteFormula((int)meteringControl, ScaleModel);
        }

        private void WriteSysteReady(string value)
        {
            if (link != null)
                link.WriteSystemReady(value);
        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MState == StateMachine.RUNNING)
                {
                    WriteSysteReady("0");
                    meteringControl = MeteringControl.MeasurementEnd;
                    MState = StateMachine.IDLE;
                    return;
                }
                if (!GetFormulaDetail())
                    return;
                isEmptyQueue = UpdateEndQueue();
                meteringControl = MeteringControl.DifferentMeasurementInBarrel;
                AddMSScaleSchedulingModelsIn();
                WriteFormula();
                WriteSysteReady("1");
                MState = StateMachine.RUNNING;
                UpdateQueue();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.XMLError);
            }
        }

        /// <summary>读取工单: the next ready work order of this machine becomes the one fed into the containers</summary>
        private bool GetFormulaDetail()
        {
            WorkCommandModel workCommand = WorkCommandModel.Next(b_WorkOrder);
            listWorkCommandModels.Clear();
            if (workCommand == null)
                return false;
            listWorkCommandModels.Add(workCommand);
            return true;
        }

        /// <summary>重新读取配方参数: the changed set values of the work order being fed, by channel</summary>
        private bool UpdateFormulaDetail(string workOrderNo)
        {
            DataSet ds = b_WorkOrder.GetWorkOrderUpdateParameter(workOrderNo);
            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                return false;
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                foreach (FormulaModel line in listWorkCommandModels[0].listFormulaModels.Where(f => f.ChannelNo_Sort == WorkCommandModel.Channel(row["ChannelNo"].ToString())))
                {
                    line.SetValue = Convert.ToDecimal(row["SetValue"]);
                    line.OverproofUp = Convert.ToDecimal(row["Overproof"]);
                }
            }
            listWorkCommandModels[0].UpdateFormula = false;
            return true;
        }

        /// <summary>the container that entered last gets the current batch of the work order being fed</summary>
        private bool UpdateEndQueue()
        {
            if (listWorkCommandModels.Count == 0 || qScaleSchedulingModels.Count == 0)
                return false;
            ScaleModel = qScaleSchedulingModels.Last();
            listWorkCommandModels[0].Fill(ScaleModel);
            return true;
        }

        /// <summary>the container that entered last carries nothing yet</summary>
        private void UpdateEndEmptyQueue()
        {
            UpdateQueue();
        }

        /// <summary>排队称量计划更新: the view shows the queue as it stands now (called from any thread)</summary>
        public static void UpdateQueue()
        {
            ScaleSchedulingNotify[] queue = qScaleSchedulingModels.ToArray();
            if (Application.Current != null)
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    listQueue.Clear();
                    foreach (ScaleSchedulingNotify model in queue) listQueue.Add(model);
                }));
        }

        /// <summary>插入称量记录</summary>
        private bool AddWeighingRecord(WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel)
        {
            return isAddWeighingRecordSuc = b_WeighingRecord.AddWeighingRecord(workOrderCompletionBarcodeModel);
        }

        private bool AddWeighingRecord(WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel, bool isComplete)
        {
            return isAddWeighingRecordSuc = b_WeighingRecord.AddWeighingRecord(workOrderCompletionBarcodeModel, isComplete);
        }

        private void bkPCReadyON_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
                Log.GetIns().WriteErrorLog(e.Error);
        }
    }

    /// <summary>
    /// 工单: the work order fed into the containers, read from its work-order rows (GetWorkOrder): lines on a
    /// micro-scale channel ("NO.01".."NO.20", up to "NO.24" on the 2412 station) are metered on the line, the others
    /// on the manual scale.
    /// </summary>
    public class WorkCommandModel
    {
        public string WorkOrderNo { get; set; }
        public string ProductNo { get; set; }
        public int Batch { get; set; }
        public int CurrentBatch { get; set; }
        public bool IsJump { get; set; }
        public bool UpdateFormula { get; set; }
        public bool ISFailureBarrel { get; set; }
        public List<FormulaModel> listFormulaModels { get; set; }
        public List<FormulaModel> listOutsideFormulaModels { get; set; }

        /// <summary>读取工单: the next ready work order of this machine (now in production), null when there is none</summary>
        public static WorkCommandModel Next(B_WorkOrder b_WorkOrder, int channels = 20)
        {
            DataSet ds = b_WorkOrder.GetWorkOrder((object)0);
            WorkCommandModel workCommand = ds == null || ds.Tables.Count == 0 ? null : FromWorkOrder(ds.Tables[0], channels);
            if (workCommand != null)
                b_WorkOrder.UpdateWorkOrderState(workCommand.WorkOrderNo, (int)WorkOrderStateEnum.InProduction);
            return workCommand;
        }

        /// <param name="channels">the micro-scale channels of the line; lines on another channel go to the manual scale</param>
        public static WorkCommandModel FromWorkOrder(DataTable dt, int channels = 20)
        {
            if (dt == null || dt.Rows.Count == 0)
                return null;
            DataRow first = dt.Rows[0];
            WorkCommandModel model = new WorkCommandModel()
            {
                WorkOrderNo = first["WorkOrderNo"].ToString(),
                ProductNo = first["ProductNo"].ToString(),
                Batch = Convert.ToInt32(first["Batch"]),
                CurrentBatch = Convert.ToInt32(first["CurrentBatch"]),
                IsJump = first["IsJump"] != DBNull.Value && Convert.ToBoolean(first["IsJump"]),
                listFormulaModels = new List<FormulaModel>(),
                listOutsideFormulaModels = new List<FormulaModel>()
            };
            foreach (DataRow row in dt.Rows.Cast<DataRow>().Where(r => r["WorkOrderNo"].ToString() == model.WorkOrderNo && r["MaterialNo"] != DBNull.Value))
            {
                int sort = Channel(row["ChannelNo"].ToString(), channels);
                decimal setValue = Convert.ToDecimal(row["SetValue"]);
                decimal tolerance = row["Tolerance"] == DBNull.Value ? 0 : Convert.ToDecimal(row["Tolerance"]);
                FormulaModel line = new FormulaModel()
                {
                    WorkOrderNo = model.WorkOrderNo,
                    Batch = model.Batch,
                    MaterialNo = row["MaterialNo"].ToString(),
                    MaterialName = row["MaterialName"].ToString(),
                    ChannelNo = sort > 0 ? "NO." + sort.ToString("00") : "",
                    ChannelNo_Sort = sort,
                    SetValue = setValue,
                    Overproof = tolerance,
                    OverproofUp = setValue + tolerance,
                    OverproofDown = setValue > tolerance ? setValue - tolerance : 0
                };
                if (sort > 0)
                    model.listFormulaModels.Add(line);
                else
                    model.listOutsideFormulaModels.Add(line);
            }
            return model;
        }

        /// <summary>the micro-scale channel of a formula line (3 or "NO.03"), 0 for none</summary>
        public static int Channel(string channelNo, int channels = 20)
        {
            int sort;
            return int.TryParse(channelNo.StartsWith("NO.") ? channelNo.Substring(3) : channelNo, out sort) && sort > 0 && sort <= channels ? sort : 0;
        }

        /// <summary>进桶: the container that enters carries the current batch of this work order</summary>
        public void Fill(ScaleSchedulingNotify container)
        {
            container.WorkOrderNo = WorkOrderNo;
            container.ProductNo = ProductNo;
            container.Batch = Batch;
            container.CurrentBatch = CurrentBatch;
            container.isComplete = CurrentBatch >= Batch;
            container.isWeighing = true;
            container.isEmptyBarrel = false;
            container.listFormulaModels = Lines(listFormulaModels);
            container.listOutsideFormulaModels = Lines(listOutsideFormulaModels);
        }

        /// <summary>the lines of one container: a copy of the formula lines for the current batch</summary>
        public List<FormulaModel> Lines(List<FormulaModel> lines)
        {
            return lines.Select(f => new FormulaModel()
            {
                WorkOrderNo = f.WorkOrderNo, Batch = f.Batch, CurrentBatch = CurrentBatch, MaterialNo = f.MaterialNo, MaterialName = f.MaterialName,
                ChannelNo = f.ChannelNo, ChannelNo_Sort = f.ChannelNo_Sort, SetValue = f.SetValue, Overproof = f.Overproof, OverproofUp = f.OverproofUp, OverproofDown = f.OverproofDown
            }).ToList();
        }
    }

    /// <summary>
    /// 微量秤PLC: the micro-scale PLC (Fatek) as MicroScaleMS_Old (device service MicroScaleMS) and
    /// MicroScale_2412PCMS (MMicroScale2412) drive it. Poll
    /// reads the handshake bits (group RealTime, mapped by their addresses in group Handshake) and the live
    /// scale weights (RealTimeWeighing/ScaleValue, raised by FpRealTimeWeighing). When the PLC sets
    /// DataUpLoadStart and DataUpLoadRequest the link answers DataUpLoad/Receive ON and reads the channel
    /// weights of group GetWeighings (raised by FpUpLoad); EndUpLoad waits for Request OFF and answers
    /// Receive OFF. WriteFormula writes group Formula: MeteringControl and each channel's set value.
    /// </summary>
    public class MicroScaleMSLink
    {
        private DeviceService.Device.DeviceService deviceService;
        private PLCRepuestHandshake H_DataUpLoad;
        public FatekProtocol FpUpLoad = new FatekProtocol();
        public FatekProtocol FpRealTimeWeighing = new FatekProtocol();
        private FatekProtocol FpUpLoadReceive = new FatekProtocol();
        private FatekProtocol FpFormula = new FatekProtocol();
        private FatekProtocol FpSystemReady = new FatekProtocol();
        private MoreDeviceRead MoreRealTimeValue;

        public MicroScaleMSLink(DeviceService.Device.DeviceService deviceService)
        {
            this.deviceService = deviceService;
            FpUpLoadReceive.WriteSeriesDataComplete += FpUpLoadReceive_WriteSeriesDataComplete;
            H_DataUpLoad = new PLCRepuestHandshake(deviceService.Name);
            H_DataUpLoad.StartName = string.Format("{0}-{1}", deviceService.Name, "DataUpLoad");
            H_DataUpLoad.RequestName = string.Format("{0}-{1}", deviceService.Name, "DataUpLoad");
            H_DataUpLoad.DeviceActionComplete += (e) => WriteUpLoadReceive("1");
            H_DataUpLoad.RequestActionComplete += (e) => WriteUpLoadReceive("0");
            DeviceService.Device.Group realTime = GetGroup("RealTime");
            if (realTime != null)
            {
                MoreRealTimeValue = new MoreDeviceRead(realTime.listDevices.Select(d => new MoreDeviceValue { IO_Address = d.IO_Address, Length = d.Length, Title = d.Title, Step = d.Step, DataType = d.DataType, Byte = d.Byte, DecimalDigit = d.DecimalDigit }).ToList(),
                    deviceService.IP, deviceService.Port, deviceService.StationNo);
                MoreRealTimeValue.DeviceActionComplete += MoreRealTimeValue_DeviceActionComplete;
            }
        }

        /// <summary>the PLC is told the station is not ready, then polled twice a second for as long as the program runs</summary>
        public void Run()
        {
            WriteSystemReady("0");
            while (true)
            {
                Poll();
                Thread.Sleep(500);
            }
        }

        public void Poll()
        {
            if (MoreRealTimeValue != null)
            {
                MoreRealTimeValue.Dispose();
                MoreRealTimeValue.GetMoreDeviceValue();
            }
            DeviceService.Device.Device scaleValue = GetDevice("RealTimeWeighing", "ScaleValue");
            if (scaleValue != null)
                FpRealTimeWeighing.ReadSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.ReadRegister, scaleValue.IO_Address, scaleValue.Length);
        }

        public void EndUpLoad()
        {
            H_DataUpLoad.GetRequestOFF();
        }

        private DeviceService.Device.Group GetGroup(string name)
        {
            return deviceService == null ? null : deviceService.listGroups.Where(g => g.Name == name).FirstOrDefault();
        }

        private DeviceService.Device.Device GetDevice(string group, string title)
        {
            DeviceService.Device.Group g = GetGroup(group);
            return g == null ? null : g.listDevices.Where(d => d.Title == title).FirstOrDefault();
        }

        /// <summary>the Start and Request bits of the upload handshake, by their addresses in group Handshake</summary>
        private void MoreRealTimeValue_DeviceActionComplete(List<MoreDeviceValue> moreDeviceValue)
        {
            DeviceService.Device.Group handshake = GetGroup("Handshake");
            if (handshake == null) return;
            foreach (MoreDeviceValue value in moreDeviceValue.Where(v => v.AddressValue != null))
            {
                foreach (DeviceService.Device.Device device in handshake.listDevices.Where(d => value.AddressValue.ContainsKey(d.IO_Address)))
                {
                    bool on = value.AddressValue[device.IO_Address] != "0";
                    if (device.Title == "DataUpLoadStart") H_DataUpLoad.Start = on;
                    else if (device.Title == "DataUpLoadRequest") H_DataUpLoad.Request = on;
                }
            }
        }

        private void WriteUpLoadReceive(string value)
        {
            DeviceService.Device.Device receive = GetDevice("DataUpLoad", "Receive");
            if (receive != null)
                FpUpLoadReceive.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.DoubleWord, receive.IO_Address, new string[] { value, value });
        }

        /// <summary>Receive ON is answered by reading the channel weights (group GetWeighings)</summary>
        private void FpUpLoadReceive_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            DeviceService.Device.Group weighings = GetGroup("GetWeighings");
            if (H_DataUpLoad.Start && H_DataUpLoad.Request && weighings != null)
                FpUpLoad.ReadMixedData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.Read, weighings.listDevices.Select(d => d.IO_Address).ToArray());
        }

        /// <summary>the channels of the line (group GetWeighings)</summary>
        public int Channels { get { DeviceService.Device.Group weighings = GetGroup("GetWeighings"); return weighings == null ? 0 : weighings.listDevices.Count; } }

        /// <summary>the weights read (FpUpLoad) by channel, in group GetWeighings' order, in the PLC's unit over 10 (g)</summary>
        public decimal[] Weighings(Dictionary<string, string> pointValue)
        {
            return GetGroup("GetWeighings").listDevices.Select(d => decimal.Parse(Function.GetIns().Convert16To10(pointValue[d.IO_Address]).ToString()) / 10).ToArray();
        }

        /// <summary>how the container that entered last is metered, and its set value by channel (none for a container that carries nothing)</summary>
        public void WriteFormula(int meteringControl, ScaleSchedulingNotify container)
        {
            WriteFormula(meteringControl, channelNo => container.isWeighing ? container.listFormulaModels.Where(f => f.ChannelNo == channelNo).Sum(f => f.SetValue) : 0);
        }

        /// <param name="setValue">the set value (kg) of a channel ("NO.01"); written in g with the device's decimals</param>
        public void WriteFormula(int meteringControl, Func<string, decimal> setValue)
        {
            DeviceService.Device.Group formula = GetGroup("Formula");
            if (formula == null) return;
            string[,] pointValue = new string[formula.listDevices.Count, 2];
            for (int i = 0; i < formula.listDevices.Count; i++)
            {
                DeviceService.Device.Device device = formula.listDevices[i];
                decimal value = device.Title == "MeteringControl" ? meteringControl : setValue(device.Title) * 1000 * decimal.Parse("1".PadRight(device.DecimalDigit + 1, '0'));
                pointValue[i, 0] = device.IO_Address;
                pointValue[i, 1] = Function.GetIns().Convert10To16((int)Math.Floor(value), device.IO_Address.Length == 7 ? 8 : 4);
            }
            FpFormula.WriteMixedData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.Write, pointValue);
        }

        public void WriteSystemReady(string value)
        {
            DeviceService.Device.Device ready = GetDevice("SystemReady", "01");
            if (ready != null)
                FpSystemReady.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.DoubleWord, ready.IO_Address, new string[] { value });
        }
    }
}
