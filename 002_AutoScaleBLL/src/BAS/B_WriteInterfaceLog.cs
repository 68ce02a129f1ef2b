/*
 * Saves an interface log record on a background worker so the caller does not wait for the
 * database. The worker looks up the machine's DBIP attribute, assigns it to the shared data-access
 * object, then saves the record. Any exception inside the worker goes to the error log and is not
 * passed back to the caller.
 */
using AutoScale.DAL.BAS;
using AutoScale.Model;
using Common;
using System;
using System.ComponentModel;

namespace AutoScale.BLL.BAS
{
    public class B_WriteInterfaceLog
    {
        D_WriteInterfaceLog dm = new D_WriteInterfaceLog();

        public void AddInterfaceLog(InterfaceLogModel IFModel)
        {
            try
            {
                using (BackgroundWorker backgroundWkr = new BackgroundWorker())
                {
                    backgroundWkr.DoWork += (send, args) =>
                    {
                        try
                        {
                            dm.DBIP = ServiceHelper.GetMachineAttributeValue(IFModel.Corp, IFModel.MachineID.ToString(), MachineAttribute.DBIP);
                            dm.AddInterfaceLog(IFModel);
                        }
                        catch (Exception ex)
                        {
                            // Failures are only logged, so the caller gets no sign that the record
                            // was not saved.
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
            catch
            {
                throw;
            }
        }

    }
}
