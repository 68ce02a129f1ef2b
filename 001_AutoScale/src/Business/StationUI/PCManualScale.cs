using System;
using System.Linq;
using AutoScale.Business.Common.SystemClass;
using AutoScale.Business.CustomModel;
using AutoScale.Model.ManualPC;
using PCManualScale.CustomScaleTemplate;
using PModel = PCManualScale.Model;

namespace ManualScaleMS
{
    /// <summary>
    /// 联机PC手工磅: the PC manual scale beside the 2412 micro-scale station (MicroScale_2412PCMS). The
    /// station hands it the hand-added lines of a container as a work order (LoadWorkOrder, the
    /// station's loadManualScaleWorkOrder) and starts it (StartMetering, startManualScaleMetering); CurrentWorkOrder.CurrentState.SystemMetering
    /// tells the station that a batch is on the scale. 031's PCManualScaleTemplate weighs the lines one
    /// after the other, each to its limits, on the platform scale of App.config's ScaleCOM
    /// (port,baud,parity,databits,stopbits) with the weighing parameters of XML/ScaleParam.xml and the
    /// lamps of device service MScale_USRIO; the weighed order (each line's WeighingValue in kg) goes
    /// back through WorkOrderBatchComplete once the scale is free.
    /// </summary>
    public class PCManualScale
    {
        public WorkOrderModel CurrentWorkOrder { get; private set; } = new WorkOrderModel();

        /// <summary>批次计量完成: the weighed work order</summary>
        public event Action<WorkOrderModel> WorkOrderBatchComplete;

        private PCManualScaleTemplate template;
        private PModel.WorkOrderModel weighed;

        public PCManualScale()
        {
            PModel.SystemSetting systemSetting = new PModel.SystemSetting() { ScanBarcodeCheck = new PModel.ScanBarcodeCheckModel() };
            string[] port = global::Common.Mtd.GetAppConfigValue("ScaleCOM").Split(',');
            if (port.Length == 5)
                systemSetting.ScaleSerialPort = new PModel.SerialPortModel() { PortName = port[0], BaudRate = int.Parse(port[1]), Parity = int.Parse(port[2]), DataBits = int.Parse(port[3]), StopBits = int.Parse(port[4]) };
            template = new PCManualScaleTemplate(systemSetting, LoadDeviceXml.listDeviceServices_1.Where(d => d.Name == "MScale_USRIO").FirstOrDefault());
            template.EBatchMeasuringComplete += order => weighed = (PModel.WorkOrderModel)order;
            // The template closes the batch and frees the scale inside its own handler of the scale's
            // upload, which runs before this one: the next order starts only after that.
            if (template.platformScale != null)
                template.platformScale.EWeightUpLoadCompleted += weight => HandBack();
            try
            {
                ManualScaleParam param = RealTimeValue.manualScaleParams;
                param.GetMSWeightParams();
                template.OnScale_SetWeighingParam(param.ZeroUpperlimit, param.ZeroLowerlimit, param.ZeroStableTimes, param.WeightStableTimes, param.IsManualTare, param.ZeroUpperlimit, param.ZeroLowerlimit);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 接收手工料工单: the work order becomes current, its header shows in CurrentState, and its lines go
        /// to the template as one batch (limits in g: the platform scale weighs in kg).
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
            PModel.WorkOrderModel order = new PModel.WorkOrderModel() { WorkOrderNo = workOrderModel.WorkOrderNo, FormulaNo = workOrderModel.FormulaNo, FormulaName = workOrderModel.FormulaName, Batch = workOrderModel.CurrentBatch, CurrentBatch = workOrderModel.CurrentBatch };
            foreach (FormulaDetail line in workOrderModel.listFormulaDetails)
                order.listFormulaDetails.Add(new PModel.FormulaDetailModel() { MaterialNo = line.MaterialNO, MaterialName = line.MaterialName, SetValue = (double)line.SetValue, Tolerance = (double)line.Tolerance, OverproofUp = (double)line.OverproofUp * 1000, OverproofDown = (double)line.OverproofDown * 1000 });
            template.CurrentWorkOrder = order;
        }

        /// <summary>
        /// 开始计量
        /// </summary>
        public void StartMetering()
        {
            CurrentWorkOrder.CurrentState.SystemMetering = true;
            template.OnS_WorkOrderStart();
        }

        /// <summary>计量完成: each line takes its weight, the scale is free, and the order goes back</summary>
        private void HandBack()
        {
            PModel.WorkOrderModel order = weighed;
            weighed = null;
            if (order == null)
                return;
            for (int i = 0; i < order.listFormulaDetails.Count; i++)
                CurrentWorkOrder.listFormulaDetails[i].WeighingValue = (decimal)order.listFormulaDetails[i].ActualValue;
            CurrentWorkOrder.CurrentState.SystemMetering = false;
            if (WorkOrderBatchComplete != null)
                WorkOrderBatchComplete(CurrentWorkOrder);
        }
    }
}
