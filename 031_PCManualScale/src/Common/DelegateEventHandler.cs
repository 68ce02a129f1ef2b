/*
 * Defines four delegate signatures for event callbacks: a decimal weight, received text with its
 * sender, a boolean state, or any object.
 */
namespace PCManualScale.Common
{
    /// <summary>
    /// 事件委托(2013-11-07)
    /// </summary>
    public class DelegateEventHandler
    {
        public delegate void WeightArgs(decimal weight);
        public delegate void DataReceivedArgs(object sender, string data);
        public delegate void StateArgs(bool state);
        public delegate void CommonArgs(object obj);
    }
}
