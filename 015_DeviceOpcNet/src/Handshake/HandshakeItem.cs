namespace DeviceOpcNet.Handshake
{
    /// <summary>
    /// 握手点位: the ClientHandle of each point of a handshake group (Start and Request set by the
    /// requesting side, Receive and Complete by the answering side)
    /// </summary>
    public enum HandshakeItem
    {
        Start = 1,
        Request = 2,
        Receive = 3,
        Complete = 4
    }
}
