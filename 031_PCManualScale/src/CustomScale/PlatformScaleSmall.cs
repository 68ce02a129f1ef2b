using PCManualScale.Model;

namespace PCManualScale.CustomScale
{
    /// <summary>
    /// 小称 (ScaleStateEnum.SmallScale): the platform scale on its serial port.
    /// </summary>
    public class PlatformScaleSmall : PlatformScale
    {
        public PlatformScaleSmall(SerialPortModel SerialPortModel) : base(SerialPortModel)
        {
        }
    }

    /// <summary>
    /// 大称 (ScaleStateEnum.BigScale): the platform scale on its serial port.
    /// </summary>
    public class PlatformScaleBig : PlatformScale
    {
        public PlatformScaleBig(SerialPortModel SerialPortModel) : base(SerialPortModel)
        {
        }
    }
}
