namespace AutoScale.Business.Common.SystemClass
{
    /// <summary>
    /// ISO条件対応: what the station does when the micro scale reports a batch complete.
    /// </summary>
    public class Class1
    {
        /// <summary>
        /// Queues the batch's weighing records for the MES upload of its work order.
        /// </summary>
        public void MicroScale_BatchComplete(string key, int batch)
        {
            new AutoScale.BLL.Forms.B_WeighingRecord().UploadWeighingRecordToMES(key, batch);
        }
    }
}
