/*
 * Forwards daily and hourly output queries and material-usage analysis for a time range to one
 * D_Rpt_DataAnalyse held by each instance, and rethrows any error. Start and finish times are
 * strings passed on without parsing. When omitted, the optional flags take their defaults:
 * IsAddVoidValueData false and SortByPercent true.
 */
using System.Data;
//
using AutoScale.DAL.Forms;


namespace AutoScale.BLL.Forms
{
    public class B_Rpt_DataAnalyse
    {
        D_Rpt_DataAnalyse drd = new D_Rpt_DataAnalyse();
        public DataTable GetDayCrop(string StartTime,string FinishTime,bool IsAddVoidValueData=false)
        {
            try
            {
                return drd.GetDayCrop(StartTime,FinishTime,IsAddVoidValueData);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetHourCrop(string StartTime, string FinishTime, bool IsAddVoidValueData=false)
        {
            try
            {
                return drd.GetHourCrop(StartTime, FinishTime, IsAddVoidValueData);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetMaterialUseAnalyse(string StartTime, string FinishTime, bool SortByPercent = true)
        {
            try
            {
                return drd.GetMaterialUseAnalyse(StartTime, FinishTime, SortByPercent);
            }
            catch
            {
                throw;
            }
        }
    }
}
