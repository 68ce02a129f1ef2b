namespace AutoScale.BarcodePrint
{
    /// <summary>
    /// The values of WeighingRecordModel.PrintError that the stations set: 1 for the record shown
    /// as the row alarm, 2 for a channel out of tolerance (0 for neither).
    /// </summary>
    public static class PrintErrorType
    {
        public const int Row = 1;
        public const int Channel = 2;
    }
}
