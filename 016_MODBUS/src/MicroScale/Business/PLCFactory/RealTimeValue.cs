using MODBUS.MicroScale.Business.PropertyUI;

namespace MODBUS.MicroScale.Business.PLCFactory
{
    /// <summary>
    /// 实时值: the one set of live hopper weights and lock flags that the read loop fills and the
    /// screens bind to.
    /// </summary>
    public static class RealTimeValue
    {
        public static RealTimeWeighingNotify RealTimeWeighing = new RealTimeWeighingNotify();
    }
}
