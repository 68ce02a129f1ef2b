/*
 * Declares the contracts for PLC handshakes and point monitoring. One contract is for the PC as
 * the active side that triggers a device action. Another is for the PLC as the requester: it
 * exposes Start and Request flags, methods to turn them back OFF, and methods to set a receive
 * acknowledgement ON and OFF. The third watches one named point. Each reports progress only
 * through DeviceActionEventArgs events that carry a plain object, and each is disposable.
 */
using System;

namespace DeviceService.Handshake
{
    /// <summary>
    /// 请求处理接口，PC->PLC，主动方
    /// </summary>
    public interface IPCRequestHandshake : IDisposable
    {
        event NetWork.ReceiveEvent.DeviceActionEventArgs DeviceActionComplete;
        void DeviceAction();//执行客户端设备触发
        void Refresh();
    }

    /// <summary>
    /// 请求处理接口，PC<-PLC，被动方
    /// </summary>
    public interface IPLCRepuestHandshake : IDisposable
    {
        bool Start { get; set; }
        bool Request { get; set; }
        event NetWork.ReceiveEvent.DeviceActionEventArgs DeviceActionComplete;
        /// <summary>
        /// Each OFF or ON method below has its own completion event, so a caller can wait for one
        /// step to be confirmed before starting the next.
        /// </summary>
        event NetWork.ReceiveEvent.DeviceActionEventArgs RequestOFFComplete;
        event NetWork.ReceiveEvent.DeviceActionEventArgs StartOFFComplete;
        event NetWork.ReceiveEvent.DeviceActionEventArgs ReceiveONComplete;
        event NetWork.ReceiveEvent.DeviceActionEventArgs ReceiveOFFComplete; 

        void GetRequestOFF();       //把PLC接到的Request改回OFF
        void GetStartOFF();         //把PLC接到的Start改回OFF
        void ReceiveON();           //要求PLC接收请求并回复收到
        void ReceiveOFF();
        void Refresh(); 
    }

    /// <summary>
    /// 监视一个握手点位: each change of DeviceValue is raised as "1" or "0"
    /// </summary>
    public interface IMonitorDevice : IDisposable
    {
        event NetWork.ReceiveEvent.DeviceActionEventArgs DeviceActionComplete;
        string MonitorName { get; set; }
        bool DeviceValue { get; set; }
    }
}
