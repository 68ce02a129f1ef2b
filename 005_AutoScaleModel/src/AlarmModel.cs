namespace AutoScale.Model
{
    /// <summary>
    /// 报警 (t_SYS_AlarmLog), and an active device alarm on the station screen.
    /// </summary>
    public class AlarmModel
    {
        public string AlarmGroup { get; set; }
        public string AlarmCode { get; set; }
        public string AlarmMsg { get; set; }
        public string AlarmNote { get; set; }
        public string WorkOrderNo { get; set; }
        public int Batch { get; set; }
        public int ClientHandle { get; set; }
        public int AlarmType { get; set; }
        public int Type { get; set; }
        public string LanguageCode { get; set; }
        public string Description { get; set; }
    }
}
