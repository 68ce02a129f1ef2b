namespace OPC.MicroScale.Business.CustomScale
{
    /// <summary>
    /// The line-controller link SemiAutoScale opens for CommType 1: the station's one SemiScale.
    /// </summary>
    public class SemiScale : AutoScale.Business.CustomScale.SemiScale
    {
    }
}
