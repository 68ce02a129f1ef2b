namespace AutoScale.Model.WebAPI.BELLATIA
{
    /// <summary>
    /// Alarm row for the BELLATIA service, the same shape as the MWS AlarmLog.
    /// </summary>
    public class AlarmLogModel
    {
        public string AlarmGroup { get; set; }
        public string AlarmGroupText { get; set; }
        public string AlarmCode { get; set; }
        public string AlarmMsg { get; set; }
        public string AlarmTime { get; set; }
        public string WorkOrderNo { get; set; }
        public int Batch { get; set; }
    }
}
