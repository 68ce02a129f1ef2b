namespace AutoScale.Model
{
    /// <summary>
    /// 班组 (t_BAS_Groups)
    /// </summary>
    public class GroupsModel
    {
        public string GroupNo { get; set; }
        public string Notes { get; set; }
    }

    /// <summary>
    /// 班次 (t_BAS_Shifts)
    /// </summary>
    public class ShiftsModel
    {
        public string ShiftNo { get; set; }
        public string Notes { get; set; }
    }

    /// <summary>
    /// 班次时段 (t_BAS_ShiftsEntry): times as "HH:mm" and as minutes of the day; IsMorrow when
    /// the shift ends on the next day.
    /// </summary>
    public class ShiftsEntryModel
    {
        public int ID { get; set; }
        public string ShiftGuid { get; set; }
        public string ShiftName { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public int StartTimeMinutes { get; set; }
        public int EndTimeMinutes { get; set; }
        public bool IsMorrow { get; set; }
        public string GroupNo { get; set; }
    }
}
