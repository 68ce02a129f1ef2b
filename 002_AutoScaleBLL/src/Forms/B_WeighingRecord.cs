/*
 * Passes weighing records, barcode requests, print data and scale-check data from the forms
 * screens to a new AutoScale.DAL.Forms.D_WeighingRecord created for each call, so nothing is kept
 * between calls. Error handling differs by method. Most methods rethrow. The WeighingRecordModel
 * overload of AddWeighingRecord saves on a background worker and reports failures afterwards. The
 * manual and online real-time variants show a message box at once. AddRealTimeWeighingRecord
 * discards failures. Only AddMESWeighingRecord, UpdateCompletionBarcode and
 * AddWeighingRecordBarcode return the data layer's own bool; the other bool methods return true or
 * throw.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;

namespace AutoScale.BLL.Forms
{
    public class B_WeighingRecord
    {
        /// <summary>
        /// Returns true only after the data-layer call returns; any exception is rethrown, so this
        /// overload never returns false.
        /// </summary>
        public bool AddWeighingRecord(AutoScale.Model.WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel)
        {
            try
            {
                new AutoScale.DAL.Forms.D_WeighingRecord().AddWeighingRecord(workOrderCompletionBarcodeModel);
                return true;
            }
            catch (Exception e)
            {
                // throw e rethrows the same exception object, but its stack trace restarts at this
                // line, so the frames inside the data layer no longer appear in it.
                throw e;
            }
        }

        /// <summary>
        /// The result comes straight from the data layer; isExecuteIFUploadTasks defaults to true
        /// when omitted and is forwarded unchanged.
        /// </summary>
        public bool AddMESWeighingRecord(string batchBarcode,  bool isExecuteIFUploadTasks=true)
        {
            try
            {
                return new AutoScale.DAL.Forms.D_WeighingRecord().AddMESWeighingRecord(batchBarcode, isExecuteIFUploadTasks);
            }
            catch
            {
                // A bare throw keeps the original stack trace, unlike the throw e used by several
                // other methods in this class.
                throw;
            }
        }


        /// <summary>
        /// There is no try block here, so a data-layer exception reaches the caller directly and
        /// true is returned only on success; isComplete is forwarded as given.
        /// </summary>
        public bool AddWeighingRecord(AutoScale.Model.WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel, bool isComplete)
        {
            new AutoScale.DAL.Forms.D_WeighingRecord().AddWeighingRecord(workOrderCompletionBarcodeModel, isComplete);
            return true;
        }

        /// <summary>
        /// 添加WorkOrderWeighingRecord
        /// </summary>
        /// <param name="weighingRecordModel"></param>
        /// <returns></returns>
        public bool AddWeighingRecord(AutoScale.Model.WeighingRecordModel weighingRecordModel)
        {
            // The insert runs on a worker thread and this method returns before the record is
            // written, so a caller that reads the record back right away may not find it yet.
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (send, args) =>
            {
                try
                {
                    new AutoScale.DAL.Forms.D_WeighingRecord().AddWeighingRecord(weighingRecordModel);
                }
                catch (Exception)
                { 
                    // Rethrowing lets BackgroundWorker catch the exception itself and hand it to
                    // RunWorkerCompleted as args.Error instead of it being lost on the worker
                    // thread.
                    throw;
                }
            };
            bw.RunWorkerCompleted += (send, args) =>
            {
                // RunWorkerCompleted is raised on the synchronization context captured by
                // RunWorkerAsync, so when this is started from a UI thread the message box appears
                // on that thread.
                if (args.Error != null)
                {
                    MessageBox.Show(args.Error.Message);
                }
                // Disposing in the completed handler releases the worker after its single run;
                // each call creates its own worker, and none is reused.
                bw.Dispose();
            };
            bw.RunWorkerAsync();
            // True only means the save was queued. Failures inside DoWork are shown in a message
            // box when the worker completes.
            return true;
        }

        /// <summary>
        /// 添加WorkOrderWeighingRecord
        /// </summary>
        /// <param name="weighingRecordModel"></param>
        /// <returns></returns>
        public bool AddRealTimeWeighingRecord(AutoScale.Model.WeighingRecordModel weighingRecordModel)
        {
            // Any data-layer exception is discarded and true is still returned, so a failed
            // real-time insert gives the caller no sign at all.
            try
            {
                new AutoScale.DAL.Forms.D_WeighingRecord().AddRealTimeWeighingRecord(weighingRecordModel);
            }
            catch (Exception)
            {
            }

            return true;
        }

        public bool AddManualRealTimeWeighingRecord(AutoScale.Model.WeighingRecordModel weighingRecordModel)
        {
            try
            {
                new AutoScale.DAL.Forms.D_WeighingRecord().AddManualRealTimeWeighingRecord(weighingRecordModel);
            }
            catch (Exception ex)
            {
                // The error text is shown in a modal message box that blocks until dismissed;
                // execution then continues and true is returned, so the result cannot tell success
                // from failure.
                MessageBox.Show(ex.Message);
            }

            return true;
        }

        public bool AddOnlineManualRealTimeWeighingRecord(AutoScale.Model.WeighingRecordModel weighingRecordModel)
        {
            try
            {
                new AutoScale.DAL.Forms.D_WeighingRecord().AddOnlineManualRealTimeWeighingRecord(weighingRecordModel);
            }
            catch (Exception ex)
            {
                // Same handling as AddManualRealTimeWeighingRecord: the error is shown, then true
                // is returned anyway.
                MessageBox.Show(ex.Message);
            }

            return true;
        }
        public bool AddManualWeighingRecord(AutoScale.Model.WeighingRecordModel weighingRecordModel)
        {
            try
            {
                new AutoScale.DAL.Forms.D_WeighingRecord().AddManualWeighingRecord(weighingRecordModel);
            }
            catch (Exception ex)
            {
                // Same show-and-continue handling, so this method also returns true after a failed
                // insert.
                MessageBox.Show(ex.Message);
            }

            return true;
        }

        /// <summary>
        /// 查看工单配料记录
        /// </summary>
        /// <param name="workOrderCompletionBarcodeModel"></param>
        /// <returns></returns>
        public DataSet GetWorkOrderWeighingRecord(AutoScale.Model.WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel)
        {
            try
            {
                return new AutoScale.DAL.Forms.D_WeighingRecord().GetWorkOrderWeighingRecord(workOrderCompletionBarcodeModel);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 把称量记录上传给MES 对应的工单
        /// </summary>
        /// <param name="WorkOrderNo">工单号</param>
        /// <param name="BatchNo">批次号</param>
        public void UploadWeighingRecordToMES(string WorkOrderNo, int BatchNo)
        {
            try
            {
                // There is no return value, so a propagated exception is the only failure signal
                // the caller gets.
                new AutoScale.DAL.Forms.D_WeighingRecord().UploadWeighingRecordToMES(WorkOrderNo, BatchNo);
            }
            catch(Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 获取Barcode
        /// </summary>
        /// <param name="FactoryType">Line1Line2</param>
        /// <param name="BarcodeType">原料条码:1fei:2,大包条码:5,大袋条码:6,物料条码:47,出料条码:8,托盘条码:9，补料小袋条码:10,补料称量条码:11,色母覆盖率：12,2000型精秤小袋箱码：13,2000型称量批次码：14</param>
        /// <returns></returns>
        public string GetBarcode(string FactoryType, string BarcodeType)
        {
            try
            {
                return new AutoScale.DAL.Forms.D_WeighingRecord().GetBarcode(FactoryType, BarcodeType);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        ///得到整机条码
        /// </summary>
        /// <param name="BarcodeHead">1
        /// </param>
        /// <param name="BarcodeType">8 </param>
        /// <param name="WaterCode">1 </param>
        /// <returns></returns>
        public string GetHostBarcode(string BarcodeHead, string BarcodeType, int WaterCode, string TimeType = "YYMMDD")
        {
            try
            {
                // TimeType defaults to "YYMMDD" when omitted; all four values go to the data layer
                // unchanged and the returned string is not altered here.
                return new AutoScale.DAL.Forms.D_WeighingRecord().GetHostBarcode(BarcodeHead, BarcodeType, WaterCode, TimeType);
            }
            catch (Exception e1)
            {
                throw e1;
            }
        }

        public DataSet GetPrintBarcode(string TimeType, string BarcodeType)
        {
            try
            {
                return new AutoScale.DAL.Forms.D_WeighingRecord().GetPrintBarcode(TimeType, BarcodeType);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        public DataTable GetPrintBarcodeWO(string PrintBarcodeWorkOrderNo = "")
        {
            try
            {
                // Calling without an argument passes an empty string, not null, to the data layer.
                return new AutoScale.DAL.Forms.D_WeighingRecord().GetPrintBarcodeWO(PrintBarcodeWorkOrderNo);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        public bool UpdateCompletionBarcode(string WorkOrderNo, int Batch, decimal MaterialWeight, string Barcode)
        {
            try
            {
                // The boolean is the data layer's own result; exceptions are rethrown with a
                // restarted stack trace.
                return new AutoScale.DAL.Forms.D_WeighingRecord().UpdateCompletionBarcode(WorkOrderNo, Batch, MaterialWeight,Barcode);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 条码检查开启时，记录完成批次的条码
        /// </summary>
        public bool AddWeighingRecordBarcode(AutoScale.Model.WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel)
        {
            try
            {
                return new AutoScale.DAL.Forms.D_WeighingRecord().AddWeighingRecordBarcode(workOrderCompletionBarcodeModel);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 二维条码打印数据（工单、批次）
        /// </summary>
        public DataTable GetPrint2DBarcode(string WorkOrderNo, int Batch)
        {
            try
            {
                return new AutoScale.DAL.Forms.D_WeighingRecord().GetPrint2DBarcode(WorkOrderNo, Batch);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 保存空桶检查数据；IsUpdateEndTime 为 true 时只更新结束时间
        /// </summary>
        public void SaveScaleCheckDataToDB(AutoScale.Model.ScaleCheckModel scm, bool IsUpdateEndTime)
        {
            try
            {
                // IsUpdateEndTime is forwarded unchanged; there is no result, so an exception is
                // the only sign of failure.
                new AutoScale.DAL.Forms.D_WeighingRecord().SaveScaleCheckDataToDB(scm, IsUpdateEndTime);
            }
            catch
            {
                throw;
            }
        }
    }
}
