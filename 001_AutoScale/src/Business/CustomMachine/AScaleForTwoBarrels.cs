using System;
using CustomScale;
using CustomScale.Business.Common.SystemManage.SystemClass;
using DeviceService;
using DeviceService.Device;
using OPC.MicroScale.Business.CustomScale;
using PrintBarcode = AutoScale.BarcodePrint.SystemClass.PrintBarcode;
using FormulaDetailModel = CustomScale.Business.CustomModel.FormulaDetailModel;

namespace OPC.MicroScale.Business.CustomMachine
{
    /// <summary>
    /// M0804 (4 scales x 2 buckets, two barrels): 007's template over the PLC of the OPC server,
    /// through its PLC link TwoBarrelsScale on the channel of the machine's line (LineNo = MachineID).
    /// The PLC's reports reach the template's hooks on the window's thread; without a connected OPC
    /// server the requests are only logged.
    /// </summary>
    public class AScaleForTwoBarrels : CustomTemplate
    {
        private readonly TwoBarrelsScale scale;

        public AScaleForTwoBarrels(IOPCServer OPCServer, DeviceServer deviceService, PrintBarcode printBarcode, PrintBarcode printErrorBarcode, SystemSetting setting)
            : base(printBarcode, printErrorBarcode, setting)
        {
            scale = new TwoBarrelsScale(OPCServer, deviceService, setting.MachineID, MeasuringRealValue);
            // after layout: the link state leaves Error only once the template is applied
            scale.EConnectionRealTime += value => Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(() => ON_CM_ConnectionComplete(value)));
            scale.EFormulaRequest += () => Dispatcher.BeginInvoke(new Action(ON_CM_FormualToChoose));
            scale.ESystemRunComplete += () => Dispatcher.BeginInvoke(new Action(ON_CM_SystemRunComplete));
            scale.EAlarmRealTime += dicValue => Dispatcher.BeginInvoke(new Action(() => ON_CM_AlarmRealTime(dicValue)));
        }

        /// <summary>
        /// 写配方给PLC
        /// </summary>
        public override void ON_CM_FormulaWrite(FormulaDetailModel FormulaDetailModel)
        {
            scale.FormulaWrite(FormulaDetailModel);
        }

        /// <summary>
        /// PC复归: once the PLC has taken it, the station restarts (IDLE, or MANUAL in manual mode).
        /// </summary>
        public void PCControlReset()
        {
            scale.SystemReset(() => Dispatcher.BeginInvoke(new Action(ON_CM_SystemRestartComplete)));
        }

        /// <summary>
        /// 自动/手动切换
        /// </summary>
        public void AutoManualMode()
        {
            bool auto = !MachineParametersNotify.Auto;
            scale.AutoManual(auto, () => Dispatcher.BeginInvoke(new Action(() =>
            {
                MachineParametersNotify.Auto = auto;
                MachineParametersNotify.Manual = !auto;
            })));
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
    }
}
