/*
 * Marks a material's metering stage: recipe downloaded, weighing, then finished.
 */
namespace AutoScale.Model.ManualPC
{
    public enum MaterialMeteringStateEnum
    {
        DownLoad = 1 , //配方已下载
        Metering = 2 , //物料正在称量
        MeterComplete = 3  //物料称量已经结束
    }
}
