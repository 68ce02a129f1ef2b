using System.Collections.Generic;
using System.Data;
//
using AutoScale.Model;
using AutoScale.DAL;

namespace AutoScale.BLL
{
    /// <summary>
    /// Thin business-layer facade over D_MainForm; every method builds a new data-layer object per
    /// call, so no connection or state is kept between calls.
    /// </summary>
    public class B_MainForm
    {
        public void TestDBConn()
        {
            try
            {
                // Any connection failure propagates to the caller unchanged; this method never
                // reports failure by return value.
                new D_MainForm().TestDBConn();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// ErrorNo is written by the data layer and passed back through ref, so callers must read
        /// it after the call rather than relying only on the returned list.
        /// </summary>
        public List<BarcodeScanningModel> IsValidBarcode(string BarcodeNO, ref int ErrorNo)
        {
            try
            {
                return new D_MainForm().IsValidBarcode(BarcodeNO, ref ErrorNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// AliarmLog
        /// </summary>
        /// <param name="am"></param>
        public void AddAlarmLog(AlarmModel am)
        {
            try
            {
                new D_MainForm().AddAlarmLog(am);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 向物料桶中添加物料条码
        /// </summary>
        /// <param name="mbm"></param>
        public void AddBarcodeToBucket(MaterialBarcodeModel mbm)
        {
            try
            {
                new D_MainForm().AddBarcodeToBucket(mbm);
            }
            catch
            {
                throw;
            }
        }

        public DataTable getAMMWSSize()
        {
            try
            {
                return new D_MainForm().getAMMWSSize();
            }
            catch
            {
                throw;
            }
        }
    }
}
