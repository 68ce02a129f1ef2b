/*
 * Sends one custom-function-code Modbus command to a machine on a background worker. The worker
 * looks up the machine's IP attribute and sends to port 502, the standard Modbus TCP port, with
 * fixed unit, data and count arguments. Any failure goes to the error log and is not passed back
 * to the caller, so the caller never learns whether the command was delivered.
 */
using AutoScale.Model;
using Common;
using MBDeviceService;
using System;
using System.ComponentModel;

namespace AutoScale.BLL
{
    public class B_Common
    {
        public void SendRefreshWorkOrder(string Corp,string MachineID)
        {
            using (BackgroundWorker backgroundWkr = new BackgroundWorker())
            {
                backgroundWkr.DoWork += (send, args) =>
                {
                    try
                    {
                        // The IP is looked up inside the worker, so a failed lookup is logged like
                        // a failed send.
                        string ip = ServiceHelper.GetMachineAttributeValue(Corp, MachineID.ToString(), MachineAttribute.IP);
                        YHModbusProtocol yhProtocol = new YHModbusProtocol();
                        yhProtocol.TxCustomFunCode(ip,502,"1",CommandCode.命令0X41_顷倒允许或顷倒复位允许或PAUSE允许,"01",1);
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.FastForRec);
                    }
                };
                backgroundWkr.RunWorkerCompleted += (send, args) =>
                {
                    backgroundWkr.Dispose();
                };
                backgroundWkr.RunWorkerAsync();
            }
        }
    }
}
