/*
 * Keys for the state snapshot that RSPort reports, the output channels it switches or queries, and
 * its on/off write values. The trailing members are aliases that share earlier values.
 */
namespace RS4In4Out
{
    public enum StateID
    {
        /// <summary>
        /// 典型数据错误
        /// </summary>
        Error,
        Input1,
        Input2,
        Input3,
        Input4,
        Output1,
        Output2,
        Output3,
        Output4, I5 = Input1, I6 = Input2, I7 = Input3, I8 = Input4
    }

    public enum OutputNo
    {
        All,
        One,
        Two,
        Three,
        Four, O1 = One, O2 = Two, O3 = Three, O4 = Four
    }

    public enum WriteState
    {
        OFF,
        ON, Off = OFF, On = ON
    }
}
