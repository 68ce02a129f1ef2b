using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using AutoScale.BarcodePrint;
using AutoScale.BLL.Forms;
using AutoScale.Model;
using WorkOrderModel = AutoScale.Model.ManualPC.WorkOrderModel;

namespace AutoScale.Business.StationUI
{
    /// <summary>
    /// The main part of the 2412 micro-scale station with its PC manual scale (opened as
    /// AotoManualScale2412.xaml): the queues, completion lists, printer and manual scale that the
    /// station's online manual-scale code (MicroScale_2412PCMS.xaml.cs) works on. Its view hosts the
    /// hopper barcode scanner (ucBarcodeScan_2412MS), which talks to the PLC of device service
    /// MMicroScale2412.
    /// </summary>
    public partial class MicroScale_2412PCMS : UserControl
    {
        /// <summary>微量秤调度队列: the containers in the order they entered</summary>
        public Queue<ScaleSchedulingNotify> qScaleSchedulingModels = new Queue<ScaleSchedulingNotify>();

        /// <summary>手工磅计量队列: the containers whose hand-added lines wait for the manual scale</summary>
        public Queue<ScaleSchedulingNotify> qMSScaleSchedulingModels = new Queue<ScaleSchedulingNotify>();

        /// <summary>微量完工列表: batches finished on the micro scale, waiting for their manual lines</summary>
        public List<WorkOrderCompletionBarcodeModel> listWorkOrderCompletionBarcodeModels = new List<WorkOrderCompletionBarcodeModel>();

        /// <summary>手工磅完工列表: batches finished on the manual scale first</summary>
        public List<WorkOrderCompletionBarcodeModel> listMSWorkOrderCompletionBarcodeModels = new List<WorkOrderCompletionBarcodeModel>();

        private ArrayList arrLog = new ArrayList();

        /// <summary>手工磅: the manual lines of a container go to the PC manual scale (bmf), which is then started (bmg)</summary>
        private ManualScaleMS.PCManualScale PCManualScale = new ManualScaleMS.PCManualScale();
        private Action<WorkOrderModel> bmf;
        private Action bmg;

        private Printer barcodePrinter = new Printer("MMicroScale2412");
        private AutoScale.BarcodePrint.SystemClass.PrintBarcode printService;

        private B_WorkOrder b_WorkOrder = new B_WorkOrder();
        private B_WeighingRecord b_WeighingRecord = new B_WeighingRecord();

        public MicroScale_2412PCMS()
        {
            InitializeComponent();
            printService = barcodePrinter.printService;
            bmf = PCManualScale.LoadWorkOrder;
            bmg = PCManualScale.StartMetering;
        }

        /// <summary>
        /// 排队称量计划更新: the view shows both queues as they stand now (called from any thread).
        /// </summary>
        public void UpdateQueue()
        {
            ScaleSchedulingNotify[] scaleQueue = qScaleSchedulingModels.ToArray();
            ScaleSchedulingNotify[] msScaleQueue = qMSScaleSchedulingModels.ToArray();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                lbScaleQueue.ItemsSource = scaleQueue;
                lbMSScaleQueue.ItemsSource = msScaleQueue;
            }));
        }

        /// <summary>
        /// 插入称量记录
        /// </summary>
        private void AddWeighingRecord(WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel, bool isComplete)
        {
            b_WeighingRecord.AddWeighingRecord(workOrderCompletionBarcodeModel, isComplete);
        }
    }
}
