// Stand-in for the encryption dongle (the USB licence key) that the station program checks at its
// start. The dongle is a device that is not attached to this machine: the check finds no dongle and
// refuses, every time. There is no key, setting or mode that makes it pass.
using System;

namespace AutoScaleEncryptDogMtd
{
    public class EncryptDogMtd
    {
        /// <summary>
        /// Checks for the dongle. None is present, so this throws; App_Startup shows the message and
        /// shuts the program down.
        /// </summary>
        public static void AppEncryptDogCheck()
        {
            throw new InvalidOperationException("Encryption dongle not found.");
        }
    }
}
