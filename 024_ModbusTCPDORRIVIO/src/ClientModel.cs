namespace ModbusTCP.DORRIVIO
{
    /// <summary>
    /// A client connected to mbtServer: its remote end point and the bytes received from it.
    /// </summary>
    public class ClientModel
    {
        public string ClientIP { get; set; }
        public long TotalRecByte { get; set; }
    }
}
