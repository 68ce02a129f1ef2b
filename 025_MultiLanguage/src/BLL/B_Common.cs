/*
 * Exposes settings, word-code, mapping and Excel-reading calls. Each getter and ReadExcel returns
 * an empty string or a new empty DataTable, and both save methods return without touching the
 * table they are given.
 */
using System;
using System.Data;

namespace MultiLanguage.BLL
{
    public class B_Common
    {
        MultiLanguage.DAL.D_Common dc;
        public String GetSettingsOptionValue(String pOption)
        {
            return "";
        }
        public System.Data.DataTable GetWordCode()
        {
            return new DataTable();
        }

        public void SaveWordCode(System.Data.DataTable pDt)
        {

        }

        public System.Data.DataTable GetMapping()
        {
            return new DataTable();
        }
        public void SaveMapping(System.Data.DataTable pDt)
        {

        }
        MultiLanguage.DAL.D_Excel de;
        public System.Data.DataTable ReadExcel(String path)
        {
            return new DataTable();
        }
    }
}
