/*
 * Holds the serial port and receive state for one link used by NetRs232Client. data gathers a
 * reply's bytes until the frame is complete. Close shuts an open port and drops the reference, so
 * the next send builds a new one.
 */
using System;
using System.Net.Sockets;
using System.IO.Ports;

namespace MBDeviceService.Operation.NetWork
{
    public class Rs232Client
    {
        private string _Name = "";
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        private int length;

        public int Length
        {
            get { return length; }
            set { length = value; }
        }

        private int transactionID;

        public int TransactionID
        {
            get { return transactionID; }
            set { transactionID = value; }
        }

        private SerialPort _SerialPort = null;
        public SerialPort SerialPort
        {
            get { return _SerialPort; }
            set { _SerialPort = value; }
        }

        public byte[] buffer = new byte[1024];

        byte[] _Data;
        /// <summary>
        /// Bytes of the reply gathered so far. Null means no partial frame is held.
        /// </summary>
        public byte[] data
        {
            get { return _Data; }
            set { _Data = value; }
        }

        string _resultData;
        public string resultData
        {
            get { return _resultData; }
            set { _resultData = value; }
        }

        public void Close()
        {
            try
            {
                if (this.SerialPort != null)
                {
                    if (this.SerialPort.IsOpen)
                    {
                        // The base stream closes before the port. Name and SerialPort are cleared
                        // only when the port was open, so an existing port that is already closed
                        // stays referenced.
                        this.SerialPort.BaseStream.Close(); 
                        this.SerialPort.Close();
                        this.Name = "";
                        this.SerialPort = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so Dispose and the finalizer never throw
                // from here.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }

        /// <summary>
        /// Same as Close. Repeated calls skip a port that is already closed or cleared.
        /// </summary>
        public void Dispose()
        {
            this.Close();
        }

        ~Rs232Client()
        {
            this.Close();
        }
    }
}
