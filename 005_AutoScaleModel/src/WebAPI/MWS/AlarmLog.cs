/*
 * Alarm row with group, code, message and a time held as text, tied to a work order; Batch is an
 * int, so it reads 0 when unset.
 */
namespace AutoScale.Model.WebAPI.MWS
{
    public class AlarmLog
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
