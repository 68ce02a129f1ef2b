using System.ComponentModel;

namespace PCManualScale.Common
{
    /// <summary>
    /// Values are explicit; AllLightOFF is 99 and has no Description, unlike the two scale states.
    /// </summary>
    public enum ScaleStateEnum 
    {
        /// <summary>
        /// 小称
        /// </summary> 
        [Description("小称-0")]
        SmallScale=0,
        /// <summary>
        /// 大称
        /// </summary> 
        [Description("大称-1")]
        BigScale = 1,
        /// <summary>
        /// 小皮带所有指示灯关闭
        /// </summary> 
        AllLightOFF = 99

    }
    
  
}
