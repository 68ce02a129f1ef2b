namespace ModbusTCP.DORRIVIO
{
    /// <summary>
    /// One point of the server's tables (RealTimeValueClass): its table address ("00001" coil,
    /// "10001" input, "30001" input register, "40001" holding register) and its value.
    /// </summary>
    public class IOModel
    {
        public string IOAddress { get; set; }
        public DataClass.DataType ValueDataType { get; set; }
        public bool BitValue { get; set; }
        public int Int16Value { get; set; }
        public int IntValue { get; set; }
        public float FloatValue { get; set; }
        public string StringValue { get; set; }
    }
}
