using System.Data;
using System.Data.SqlClient;
using dbHelper;

namespace AutoScale.DAL.Forms
{
    /// <summary>
    /// The manual scale's buckets and work-order schedule.
    /// </summary>
    public class D_ManualScale
    {
        private static string Prefix
        {
            get { return Common.Mtd.IntegratedDbMode ? "LineInventory.dbo." : string.Empty; }
        }

        /// <summary>
        /// The buckets of this machine (number and material).
        /// </summary>
        public DataTable GetBucketsInfo()
        {
            return new DB().ExecuteDataTable(string.Format("select CAST(RIGHT(BucketNo,2) AS INT) BucketNo,PartNo from {0}t_BAS_Buckets where MachineID=@MachineID order by BucketNo", Prefix),
                CommandType.Text, new SqlParameter[] { new SqlParameter("@MachineID", Common.Mtd.MachineID) });
        }

        /// <summary>
        /// The open work orders of a machine in their order of production.
        /// </summary>
        public DataSet GetWorkOrderSchedule(string MachineID)
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(new DB().ExecuteDataTable("select WorkOrderNo,ProductNo,TargetBatchNum,FinishBatchNum,OrderState,SortID from t_MFG_WorkOrder where MachineID=@MachineID and OrderState<3 order by OrderState desc,SortID,WorkOrderNo",
                CommandType.Text, new SqlParameter[] { new SqlParameter("@MachineID", MachineID ?? string.Empty) }));
            return ds;
        }

        public DataTable GetWOSchedule()
        {
            return GetWorkOrderSchedule(Common.Mtd.MachineID).Tables[0];
        }
    }
}
