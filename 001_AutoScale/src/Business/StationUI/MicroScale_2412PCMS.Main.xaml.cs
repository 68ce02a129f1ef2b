using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using AutoScale.BarcodePrint;
using AutoScale.BLL.Forms;
using AutoScale.Business.Common.SystemClass;
using AutoScale.Business.StationUI.OnLineManual;
using AutoScale.Model;
using MSWorkOrderNotify = CustomScale.Business.PropertyUI.MS_WorkOrderNotify;
using WorkOrderModel = AutoScale.Model.ManualPC.WorkOrderModel;

namespace AutoScale.Business.StationUI
{
    /// <summary>
    /// The 2412 micro-scale station with its PC manual scale (the station's online manual-scale code is
    /// MicroScale_2412PCMS.xaml.cs; its view, MicroScale_2412PCMSView, is opened as AotoManualScale2412.xaml).
    /// Like MicroScaleMS_Old it drives the line's PLC through MicroScaleMSLink, here on device service
    /// MMicroScale2412 of DeviceSettings.xml, with one container under each pair of channels (group
    /// GetWeighings). Run feeds the next ready work order into the container that enters, one batch a
    /// container; each upload handshake reads the channel weights into the containers, records the one that
    /// leaves and lets the next one enter. The hand-added lines of a container are weighed on the PC manual
    /// scale (loadManualScaleWorkOrder, startManualScaleMetering; the weighed order comes back to MSScaleBatchComplete) once it has entered or once it has
    /// left, as OnLineManualScaleType says; the batch is labelled and recorded when both halves are in.
    /// </summary>
    public partial class MicroScale_2412PCMS
    {
        private const string StationName = "MMicroScale2412";

        /// <summary>微量秤调度队列: the containers on the line, the one that leaves next first</summary>
        public Queue<ScaleSchedulingNotify> qScaleSchedulingModels = new Queue<ScaleSchedulingNotify>();

        /// <summary>手工磅计量队列: the containers whose hand-added lines wait for the manual scale</summary>
        public Queue<ScaleSchedulingNotify> qMSScaleSchedulingModels = new Queue<ScaleSchedulingNotify>();

        /// <summary>微量完工列表: batches finished on the micro scale, waiting for their manual lines</summary>
        public List<WorkOrderCompletionBarcodeModel> listWorkOrderCompletionBarcodeModels = new List<WorkOrderCompletionBarcodeModel>();

        /// <summary>手工磅完工列表: batches finished on the manual scale first</summary>
        public List<WorkOrderCompletionBarcodeModel> listMSWorkOrderCompletionBarcodeModels = new List<WorkOrderCompletionBarcodeModel>();

        private ArrayList arrLog = new ArrayList();

        /// <summary>手工磅: the manual lines of a container go to the PC manual scale (loadManualScaleWorkOrder), which is then started (startManualScaleMetering)</summary>
        private ManualScaleMS.PCManualScale PCManualScale = new ManualScaleMS.PCManualScale();
        private Action<WorkOrderModel> loadManualScaleWorkOrder;
        private Action startManualScaleMetering;

        private Printer barcodePrinter = new Printer(StationName);
        private AutoScale.BarcodePrint.SystemClass.PrintBarcode printService;

        private B_WorkOrder b_WorkOrder = new B_WorkOrder();
        private B_WeighingRecord b_WeighingRecord = new B_WeighingRecord();

        private MicroScaleMSLink link;
        /// <summary>the work order being fed into the containers, and the container that entered last</summary>
        private WorkCommandModel workCommand;
        private ScaleSchedulingNotify ScaleModel;
        private MeteringControl meteringControl = MeteringControl.MeteringDefault;

        public bool Running { get; private set; }

        /// <summary>raised when the queues change (on the thread that changed them)</summary>
        public event Action QueueChanged;

        public MicroScale_2412PCMS()
        {
            printService = barcodePrinter.printService;
            loadManualScaleWorkOrder = PCManualScale.LoadWorkOrder;
            startManualScaleMetering = PCManualScale.StartMetering;
            PCManualScale.WorkOrderBatchComplete += MSScaleBatchComplete;
            DeviceService.Device.DeviceService deviceService = LoadDeviceXml.listDeviceServices_1.Where(d => d.Name == StationName).FirstOrDefault();
            if (deviceService == null)
                return;
            link = new MicroScaleMSLink(deviceService);
            for (int i = 0; i < (link.Channels + 1) / 2; i++)
                qScaleSchedulingModels.Enqueue(Empty());
            link.FpUpLoad.ReadMixedDataComplete += FpUpLoad_ReadMixedDataComplete;
            Task.Run(link.Run);
        }

        private static ScaleSchedulingNotify Empty()
        {
            return new ScaleSchedulingNotify() { listFormulaModels = new List<FormulaModel>(), listOutsideFormulaModels = new List<FormulaModel>() };
        }

        /// <summary>
        /// 启动/停止: from idle the next ready work order enters the line and the PLC is told the station is
        /// ready; running, it is told the station stops.
        /// </summary>
        public bool Run()
        {
            if (link != null && !Running && Feed(WorkCommandModel.Next(b_WorkOrder, link.Channels)))
            {
                link.WriteFormula((int)meteringControl, ScaleModel);
                link.WriteSystemReady("1");
                return Running = true;
            }
            if (Running)
            {
                meteringControl = MeteringControl.MeasurementEnd;
                link.WriteSystemReady("0");
            }
            return Running = false;
        }

        /// <summary>
        /// 进桶: the container that entered last takes the current batch of the given work order (the same order's
        /// next batch, or another order) and, as AddMSScaleSchedulingModelsIn says, joins the manual scale's queue;
        /// without an order it stays empty.
        /// </summary>
        private bool Feed(WorkCommandModel next)
        {
            meteringControl = next == null ? MeteringControl.EmptyBarrel : next == workCommand ? MeteringControl.SameMeasurementInBarrel : MeteringControl.DifferentMeasurementInBarrel;
            workCommand = next;
            if (next == null || qScaleSchedulingModels.Count == 0)
                return false;
            ScaleModel = qScaleSchedulingModels.Last();
            next.Fill(ScaleModel);
            AddMSScaleSchedulingModelsIn();
            UpdateQueue();
            return true;
        }

        /// <summary>
        /// 出桶 (upload handshake): the channel weights go to the containers under the scales (channels 1-2 to the
        /// one that entered last, the last pair to the one that leaves); the container that leaves is completed, a
        /// new one enters with the next batch (with ContinuousProduction, the next ready work order), the PLC is
        /// told how to meter it and the handshake ends.
        /// </summary>
        private void FpUpLoad_ReadMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                decimal[] weights = link.Weighings(pointValue);
                for (int channel = 1; channel <= weights.Length; channel++)
                    GetWeighingValue(channel, qScaleSchedulingModels.Count - 1 - (channel - 1) / 2, "NO." + channel.ToString("00"), weights[channel - 1]);
                ScaleSchedulingNotify leaving = qScaleSchedulingModels.Dequeue();
                if (leaving.isWeighing && leaving.WorkOrderNo != "")
                    BatchComplete(leaving);
                qScaleSchedulingModels.Enqueue(ScaleModel = Empty());
                WorkCommandModel next = workCommand;
                if (next != null && next.CurrentBatch < next.Batch)
                    next.CurrentBatch++;
                else
                    next = Running && SysteSetting.ContinuousProduction ? WorkCommandModel.Next(b_WorkOrder, link.Channels) : null;
                Feed(next);
                UpdateQueue();
                link.WriteFormula((int)meteringControl, ScaleModel);
                link.EndUpLoad();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Platform);
            }
        }

        /// <summary>
        /// 微量完工: the batch of the container that left, with its channel weights in kg. While its hand-added
        /// lines are still to be weighed it waits in listWorkOrderCompletionBarcodeModels for MSScaleBatchComplete
        /// (its container queued for the manual scale by AddMSScaleSchedulingModelsOut); otherwise, with the lines
        /// the manual scale weighed first (listMSWorkOrderCompletionBarcodeModels) or with none, it is labelled
        /// and recorded now.
        /// </summary>
        private void BatchComplete(ScaleSchedulingNotify container)
        {
            WorkOrderCompletionBarcodeModel done = new WorkOrderCompletionBarcodeModel()
            {
                WorkOrderNo = container.WorkOrderNo,
                ProductNo = container.ProductNo,
                Batch = container.CurrentBatch,
                OperatorID = UserAuthority.Common.Mtd.UserName,
                Barcode = container.WorkOrderNo + SysteSetting.MachineID + container.CurrentBatch.ToString("0000"),
                listWeighingRecordModels = container.listFormulaModels.Where(f => f.WeighingValue > 0).Select(f => new WeighingRecordModel()
                {
                    Batch = container.CurrentBatch, MaterialNo = f.MaterialNo, MaterialName = f.MaterialName, ChannelNo = f.ChannelNo,
                    ChannelNo_Sort = f.ChannelNo_Sort, SetValue = f.SetValue, WeighingValue = f.WeighingValue / 1000
                }).ToList(),
                listOutsideWeighingRecordModels = new List<WeighingRecordModel>()
            };
            bool outside = container.listOutsideFormulaModels.Count > 0;
            if (outside)
            {
                AddWeighingRecord(done, false);
                WorkOrderCompletionBarcodeModel manual = listMSWorkOrderCompletionBarcodeModels.Where(m => m.WorkOrderNo == done.WorkOrderNo).OrderBy(m => m.Batch).FirstOrDefault();
                if (manual == null)
                {
                    listWorkOrderCompletionBarcodeModels.Add(done);
                    RealTimeValue_2412MS.listWorkOrderNotifys.Add(new MSWorkOrderNotify() { WorkOrderNo = done.WorkOrderNo, Batch = done.Batch });
                    AddMSScaleSchedulingModelsOut(container);
                    return;
                }
                listMSWorkOrderCompletionBarcodeModels.Remove(manual);
                RealTimeValue_2412MS.listMSWorkOrderNotifys.Remove(RealTimeValue_2412MS.listMSWorkOrderNotifys.Where(n => n.WorkOrderNo == manual.WorkOrderNo && n.Batch == manual.Batch).FirstOrDefault());
                done.listOutsideWeighingRecordModels = manual.listOutsideWeighingRecordModels.Where(w => w.WeighingValue > 0).ToList();
            }
            barcodePrinter.PrintBarcode(done.WorkOrderNo, done.Batch.ToString(), done.ProductNo, (double)(done.listWeighingRecordModels.Concat(done.listOutsideWeighingRecordModels).Sum(w => w.WeighingValue) * 1000), done.Barcode, done);
            if (outside)
                done.listWeighingRecordModels = new List<WeighingRecordModel>();
            AddWeighingRecord(done, true);
            if (container.Batch == container.CurrentBatch)
            {
                b_WorkOrder.UpdateWorkOrderState(container.WorkOrderNo, container.isComplete ? (int)global::Common.WorkOrderStateEnum.Complete : (int)global::Common.WorkOrderStateEnum.Ready);
                if (container.isComplete)
                    b_WorkOrder.BucketStockWorkOrder(container.WorkOrderNo, 1);
            }
        }

        /// <summary>
        /// 排队称量计划更新: the view shows both queues as they stand now.
        /// </summary>
        public void UpdateQueue()
        {
            if (QueueChanged != null)
                QueueChanged();
        }

        /// <summary>
        /// 插入称量记录
        /// </summary>
        private void AddWeighingRecord(WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel, bool isComplete)
        {
            b_WeighingRecord.AddWeighingRecord(workOrderCompletionBarcodeModel, isComplete);
        }
    }

    /// <summary>
    /// The 2412 station's view (AotoManualScale2412.xaml): the start button, the container queue, the manual
    /// scale's queue, and the hopper barcode scanner (ucBarcodeScan_2412MS, on the same PLC).
    /// </summary>
    public partial class MicroScale_2412PCMSView : UserControl
    {
        private MicroScale_2412PCMS station = new MicroScale_2412PCMS();

        public MicroScale_2412PCMSView()
        {
            InitializeComponent();
            station.QueueChanged += () =>
            {
                ScaleSchedulingNotify[] scaleQueue = station.qScaleSchedulingModels.ToArray();
                ScaleSchedulingNotify[] msScaleQueue = station.qMSScaleSchedulingModels.ToArray();
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    lbScaleQueue.ItemsSource = scaleQueue;
                    lbMSScaleQueue.ItemsSource = msScaleQueue;
                    btnStart.Content = Application.Current.TryFindResource(station.Running ? "W0512" : "W0510");
                }));
            };
            station.UpdateQueue();
        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            station.Run();
            station.UpdateQueue();
        }
    }
}
