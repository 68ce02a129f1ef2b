using System.Collections;

namespace DBAutoBackupWS
{
    /// <summary>
    /// STAND-IN for the host: on Windows a share is mapped to a drive letter by the system (WNetAddConnection2),
    /// which this machine has not. This keeps the letters mapped in this process and answers with the same
    /// result codes: 0 done, 85 letter already in use, 2250 letter not mapped.
    /// </summary>
    public class NetworkConnection
    {
        static Hashtable drives = new Hashtable();

        public string CreateDrive(string localName, string remoteName, string userName, string password)
        {
            lock (drives)
            {
                if (drives.ContainsKey(localName)) return "85";
                drives[localName] = remoteName;
                return "0";
            }
        }

        public string DisconnectDrive(string localName)
        {
            lock (drives)
            {
                if (!drives.ContainsKey(localName)) return "2250";
                drives.Remove(localName);
                return "0";
            }
        }
    }
}
