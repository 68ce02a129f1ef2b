/*
 * One shared static object that callers lock on to run sections one at a time.
 */
using System;

namespace AutoScale.BarcodePrint.SystemClass
{
    public static class lockClass
    {
        public static object lockres = new Object();
    }
}
