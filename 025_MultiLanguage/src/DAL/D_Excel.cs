using System;
using System.Data;

namespace MultiLanguage.DAL
{
    /// <summary>
    /// Spreadsheet access layer for importing translations.
    /// </summary>
    public class D_Excel
    {
        public System.Data.DataTable GetExcelData(String excelFilePath)
        {
            return new DataTable();
        }
    }
}
