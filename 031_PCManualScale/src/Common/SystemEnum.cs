namespace PCManualScale.Common
{
    /// <summary>
    /// 称量指示灯. Green, Yellow, Red and Default are the names the station program reads.
    /// </summary>
    public enum WeighingLightSignalEnum
    {
        AllLightOFF = 0,
        GreenLight = 1,
        YellowLight = 2,
        RedLight = 3,
        BarcodeSuc = 4,
        BarcodeError = 5,
        Default = AllLightOFF,
        Green = GreenLight,
        Yellow = YellowLight,
        Red = RedLight
    }

    /// <summary>
    /// 原料计量状态
    /// </summary>
    public enum MaterialMeasuringEnum
    {
        WaitDownLoadFormula = 0,
        Measuring = 1,
        MeasurementComplete = 2
    }

    /// <summary>
    /// 条码扫描状态
    /// </summary>
    public enum BarcodeScanEnum
    {
        NotScanning = 0,
        WaitScanning = 1,
        CheckScanning = 2,
        ScanComplete = 3
    }
}
