namespace AutoScale.Business.StationUI
{
    /// <summary>
    /// The micro-scale station's batch completions: the machine reports each completed batch here
    /// and the window hands it on (with MES, to the weighing-record upload).
    /// </summary>
    public static class MicroScale
    {
        public delegate void BatchCompleteEventArgs(string key, int batch);

        public static event BatchCompleteEventArgs BatchComplete;

        /// <summary>
        /// 批次完成报告: key is the work order number
        /// </summary>
        public static void OnBatchComplete(string key, int batch)
        {
            if (BatchComplete != null) BatchComplete(key, batch);
        }
    }
}
