/*
 * Wraps a System.IO.Ports serial port for the weighing machine. The constructor configures the
 * port and hooks its receive event, Open and Close switch it on and off, and SendData writes bytes
 * or text and reports the result as a bool instead of throwing. Incoming bytes are split into
 * carriage-return-terminated lines, and each line is passed to DataReceived subscribers on a
 * thread-pool thread. Close raises a flag that makes the receive handler ignore further events
 * until Open clears it, and Dispose and the finalizer both go through Close.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Threading;
using PCManualScale.Common;
namespace PCManualScale
{
    //Weighing machine COM port
    public class NetRs232 : IDisposable
    {
        //Serial Port
        private SerialPort ComDevice;

        //Whether receiving data
        private bool m_IsReceiving = false;

        //Whether trying to close the port
        private bool m_IsTryToClosePort = false;

        //Constructing function
        //PortName Serial Port name
        //BaudRate  Baudrate
        //Parity    Parity
        //DataBits  Data bits
        //StopBits  Stop bits

        public NetRs232(string PortName, int BaudRate, Parity Parity, int DataBits, StopBits StopBits)
        {
            // A failure here is swallowed and leaves ComDevice null; the later methods then fail
            // inside their own try blocks, so SendData and Open return false and Close does
            // nothing.
            try
            {
                ComDevice = new SerialPort(PortName, BaudRate, Parity, DataBits, StopBits);
                ComDevice.PortName = PortName;
                ComDevice.BaudRate = BaudRate;
                ComDevice.Parity = Parity;
                ComDevice.DataBits = DataBits;
                // ReadLine gives up after 10 ms when no carriage return arrives, which ends the
                // read loop in Com_DataReceived instead of holding the port's event thread.
                ComDevice.ReadTimeout = 10;
                // ReadLine splits input at a carriage return and strips it, so each string handed
                // to subscribers is one frame without its terminator.
                ComDevice.NewLine = "\r";
                ComDevice.DataReceived += new SerialDataReceivedEventHandler(Com_DataReceived);
            }
            catch (Exception)
            {
            }
        }

        //Send data through serial port
        //data:Data to send  ，ture:Sending success，false:Sending failure

        public bool SendData(byte[] data)
        {
            try
            {
                // A port that was never opened, or has been closed, returns false without writing.
                if (ComDevice.IsOpen)
                {
                    //Write sending serial port
                    try
                    {
                        ComDevice.Write(data, 0, data.Length);
                        return true;
                    }
                    catch (Exception exception)
                    {
                        return false;
                    }

                }
                else
                { return false; }
            }
            catch (Exception exception)
            {
                return false;
            }
        }
        //Serial port send data
        public bool SendData(string data)
        {
            try
            {
                if (ComDevice.IsOpen)
                {
                    //C# directly send string information
                    try
                    {
                        // Write(string) encodes with the port's Encoding and appends no NewLine,
                        // so callers supply their own terminator.
                        ComDevice.Write(data);
                        return true;
                    }
                    catch (Exception exception)
                    {
                        return false;
                    }
                }
                else { return false; }
            }
            catch (Exception exception)
            {
                return false;
            }
        }
        //Define the event handler delegate

        public event DelegateEventHandler.DataReceivedArgs DataReceived;

        //Serial port receives a data trigger event of execution
        private void Com_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // After Close, events still raised by the port are dropped here instead of reading
            // from a closing port.
            if (m_IsTryToClosePort == true)
            {
                return;
            }

            m_IsReceiving = true;
            try
            {
                SerialPort port = (SerialPort)sender;
                // With no subscribers nothing is read, so the bytes stay in the port's input
                // buffer for a later event.
                if (DataReceived != null)
                {
                    List<string> lines = new List<string>();
                    try
                    {
                        // Drains every complete line currently buffered; two frames arriving
                        // together give two entries from one event.
                        do
                        {
                            lines.Add(port.ReadLine());
                        } while (port.BytesToRead > 0);
                    }
                    catch (TimeoutException)
                    {
                    }
                    // A timeout on the first read, with only a partial frame buffered, leaves the
                    // list empty, so nothing is raised.
                    if (lines.Count > 0)
                    {
                        // The local copy makes the queued work call the subscribers present at
                        // read time, even if the event changes before the pool thread runs.
                        DelegateEventHandler.DataReceivedArgs handler = DataReceived;
                        // Subscribers run on a thread-pool thread so the serial event
                        // thread is not held by parsing or UI work.
                        ThreadPool.QueueUserWorkItem(state =>
                        {
                            // Lines are delivered in arrival order, one call each; an exception
                            // from a subscriber is swallowed per line so the remaining lines still
                            // go out.
                            foreach (string data in lines)
                            {
                                try
                                {
                                    handler(this, data);
                                }
                                catch (Exception)
                                {
                                }
                            }
                        });
                    }
                }
            }
            catch (Exception exception)
            {

            }
            finally
            {
                m_IsReceiving = false;
            }
        }
        //Open the serial port
        //true：open successful，false:open fail

        public bool Open()
        {
            try
            {
                // Clearing the flag first lets received data be processed again; calling Open on a
                // port that is already open just returns true.
                m_IsTryToClosePort = false;
                if (!ComDevice.IsOpen)
                {
                    ComDevice.Open();
                }
                return true;
            }
            catch (Exception exception)
            {
                return false;
            }
        }
        //Close the serial port

        public void Close()
        {
            try
            {
                // Set before closing so a receive event firing during Close returns early.
                m_IsTryToClosePort = true;
                if (ComDevice.IsOpen)
                {
                    ComDevice.Close();
                }
            }
            catch (Exception exception)
            {
            }

        }

        //Manual dispose
        public void Dispose()
        {
            Close();
        }

        //Destructor
        ~NetRs232()
        {
            Close();
        }
    }
}
