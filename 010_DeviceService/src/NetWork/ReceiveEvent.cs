using System;	
using System.Collections.Generic;
using DeviceService.Device;
namespace DeviceService.NetWork
{
    /// <summary>
    /// Holds the delegate types shared by the network, group and handshake contracts; it carries no
    /// state, and instances are not needed to use the nested delegates.
    /// </summary>
    public class ReceiveEvent
    {

        /// <summary>
        /// Public parameterless constructor; the nested delegate types can be referenced without
        /// creating an instance.
        /// </summary>
        public ReceiveEvent()
        { }

        /// <summary>
        /// Event handler (delegates) for the GlobalDataChange event
        /// </summary>
        /// <param name="TransactionID">IN - the transaction ID</param>
        /// <param name="GroupHandle">IN - the group handle</param>
        /// <param name="NumItems">IN - the number of data items</param>
        /// <param name="ClientHandles">IN - the client handles of the updated items</param>
        /// <param name="ItemValues">IN - the updated values</param>
        /// <param name="Qualities">IN - the new quality</param>
        /// <param name="TimeStamps">IN - the timestampfor the changes</param>
        public delegate void GlobalDataChangeEventHandler(
            Int32 TransactionID,
            Int32 GroupHandle,
            Int32 NumItems,
            Array ClientHandles,
            Array ItemValues,
            Array Qualities,
            Array TimeStamps);

        /// <summary>
        /// Event handler (delegates) for the AsyncReadComplete event
        /// </summary>
        /// <param name="ItemValues"> item value</param>
        /// <param name="requestHandle"></param>
        public delegate void AsyncReadCompleteEventHandler(
            DeviceService.Device.Item[] ItemValues,
            object requestHandle);

        /// <summary>
        /// wruite result
        /// </summary>
        /// <param name="ItemValues">item value</param>
        /// <param name="requestHandle"></param>
        public delegate void AsyncWriteCompleteEventHandler(
            DeviceService.Device.Item[] ItemValues,
            object requestHandle);

        /// <summary>
        /// Event handler (delegates) for the DataChanged event of a sub-server group
        /// </summary>
        public delegate void DataChangedEventHandler(DeviceService.Device.Item[] ItemValues, object requestHandle);

        /// <summary>
        /// Event handler (delegates) for the DataChange event
        /// </summary>
        /// <param name="subscriptionHandle"></param>
        /// <param name="requestHandle"></param>
        /// <param name="values"></param>
        public delegate void DataChangeEventHandler(
            object subscriptionHandle,
            object requestHandle,
            DeviceService.Device.Item[] values);

        /// <summary>
        /// Event handler (PLC Reply)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue">address to value read, or for a write the start address to its status code</param>
        public delegate void PLCRespondHandler(object sender, Dictionary<string, string> pointValue);

        /// <summary>
        /// Event handler (delegate) For recive Loop back message
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="loopBackCurrent">loop back value</param>
        /// <param name="TransactionID"></param>
        /// <param name="Errors"></param>
        public delegate void PLCloopBackHandler(object sender, string loopBackCurrent, int TransactionID, int Errors);

        /// <summary>
        /// Event handler (delegates) for the event about telling shutdown reason
        /// </summary>
        /// <param name="Reason"></param>
        public delegate void ServerShutDownArgs(string Reason);

        /// <summary>
        /// Event handler (delegates) for the event about receiving the states of plc and pc 
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        public delegate void DeviceActionEventArgs(object ActionEventArgs);


        /// <summary>
        /// Event handler (delegates) for the event about receiving the states of plc and pc 
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        public delegate void DountdownEventArgs(     object[] ActionEventArgs);

        /// <summary>
        /// Event handler (delegate) for a line of text received on a serial port
        /// </summary>
        public delegate void StringDataReceivedHandler(object sender, string data);
    }
}
