using System;
using System.Collections.Generic;
using System.Linq;
using PCManualScale.Common;
using DeviceService.Device;
using PCManualScale.Model;

namespace PCManualScale.CustomIOTemplate
{
    using DeviceService = global::DeviceService.Device.DeviceService;

    /// <summary>
    /// 手工称IO模板: the lights and the weight-confirm button of a manual scale station. The
    /// device group holds one device per light, titled as its WeighingLightSignalEnum value
    /// (GreenLight, YellowLight, RedLight, BarcodeSuc, BarcodeError), and a WeightConfirm input.
    /// IOManualScale reaches them through the IO module, PLCManualScale through the PLC.
    /// </summary>
    public abstract class ManualScale : IDisposable
    {
        public delegate bool ScaleMeteringEventArgs();
        public delegate void RealTimeStateEventArgs(bool value);
        public delegate void WeightConfirmEventArgs();
        public delegate void WeighingLightEventArgs(WeighingLightSignalEnum weighingLightSignal);

        public event ScaleMeteringEventArgs EScaleMetering;//计量状态
        public event RealTimeStateEventArgs EPLCRealState;//连线状态
        public event WeightConfirmEventArgs EWeightConfirm;//重量确认
        public event WeighingLightEventArgs EWeighingLight;//界面信号灯

        protected SystemSetting systemSetting;
        protected DeviceService deviceService;
        protected List<Device> lightDevices = new List<Device>();
        protected Device confirmDevice;

        private System.Threading.Timer readTimer;
        private bool confirmValue = false;
        private int offLineTimes = 0;

        protected ManualScale(SystemSetting _systemSetting, DeviceService _deviceService)
        {
            systemSetting = _systemSetting;
            deviceService = _deviceService;
            if (deviceService != null && deviceService.listGroups != null)
            {
                List<Device> devices = deviceService.listGroups.Where(g => g.listDevices != null).SelectMany(g => g.listDevices).ToList();
                lightDevices = devices.Where(d => Enum.IsDefined(typeof(WeighingLightSignalEnum), d.Title ?? "")).ToList();
                confirmDevice = devices.FirstOrDefault(d => d.Title == "WeightConfirm");
            }
        }

        /// <summary>
        /// Starts reading the confirm input every 200 ms.
        /// </summary>
        protected void StartRead()
        {
            readTimer = new System.Threading.Timer(s => { if (++offLineTimes > 15) OnPLCRealState(false); ReadConfirm(); }, null, 0, 200);
        }

        /// <summary>
        /// 改变称量指示灯: the light titled as the signal goes on, the others off.
        /// </summary>
        public void ChangeWeighingLightSignal(WeighingLightSignalEnum weighingLightSignal)
        {
            if (EWeighingLight != null)
                EWeighingLight(weighingLightSignal);
            foreach (Device device in lightDevices)
                WriteLight(device, (WeighingLightSignalEnum)Enum.Parse(typeof(WeighingLightSignalEnum), device.Title) == weighingLightSignal && weighingLightSignal != WeighingLightSignalEnum.AllLightOFF);
        }

        /// <summary>
        /// 状态灯全灭
        /// </summary>
        public void StateLightOff()
        {
            ChangeWeighingLightSignal(WeighingLightSignalEnum.AllLightOFF);
        }

        /// <summary>
        /// A reply from the device: it is on line, and a rising confirm input confirms the weight
        /// while the scale is metering.
        /// </summary>
        protected void OnConfirmRead(bool value)
        {
            offLineTimes = 0;
            OnPLCRealState(true);
            bool rising = value && !confirmValue;
            confirmValue = value;
            if (rising && EScaleMetering != null && EScaleMetering() && EWeightConfirm != null)
                EWeightConfirm();
        }

        protected void OnPLCRealState(bool state)
        {
            if (EPLCRealState != null)
                EPLCRealState(state);
        }

        protected abstract void WriteLight(Device device, bool on);

        protected abstract void ReadConfirm();

        public virtual void Dispose()
        {
            if (readTimer != null)
                readTimer.Dispose();
        }
    }
}
