/*
 * One static object, lockres, that callers can lock on to share a single monitor.
 */
using System;

namespace AutoScale.BarcodePrint.SystemClass
{
    public static class lockClass
    {
        public static Object lockres = new Object();
    }    
}
