using System;

namespace MBDeviceService.Operation
{
    /// <summary>
    /// The rest of FunctionHelper: the two helpers its ASCII conversions call, which the sibling
    /// NetModule.Operation.Common.FunctionHelper (030) holds.
    /// </summary>
    public partial class FunctionHelper
    {
        public String ConvertASCIIToString(string strValue)
        {
            return NetModule.Operation.Common.FunctionHelper.GetIns().ConvertASCIIToString(strValue);
        }

        public string[] SplitLength(string strValue, int count)
        {
            return NetModule.Operation.Common.FunctionHelper.GetIns().SplitLength(strValue, count);
        }
    }
}
