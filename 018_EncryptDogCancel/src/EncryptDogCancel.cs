/*
 * Reports whether this machine's name, read from the computername environment variable, matches
 * ServiceTag, ignoring letter case.
 */
using System;

namespace EncryptDogCancel
{
    public class EncryptDogCancel
    {
        private string ServiceTag = "";

        public bool ISEncrypt()
        {
            bool Enc = false;
            try
            {
                //获取环境变量的值 
                string strEV = System.Environment.GetEnvironmentVariable("computername");
                // An unset variable gives null, so ToUpper throws and the catch below returns
                // false.
                if (strEV.ToUpper() == ServiceTag.ToUpper())
                {
                    Enc = true;
                }
            }
            catch (Exception ex)
            { Enc = false; }

            return Enc;
        }
    }
}
