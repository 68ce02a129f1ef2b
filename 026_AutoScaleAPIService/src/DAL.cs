/*
 * Reads and marks work orders in t_MFG_WorkOrder for an upload run. GetUploadWorkOrder lists the
 * pending rows. The caller then records each outcome with UpdateWorkOrderSucFlag or
 * UpdateWorkOrderErrorMsg, both keyed by WorkOrderNo. A row is pending when OrderState is 3, it
 * has a customer work order number, and Retain1 is '0' or '-1'. Success sets Retain1 to '1', which
 * drops the row from the list; failure sets '-1', which keeps it listed on later runs until it is
 * 15 days old.
 */
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace AutoScale.APIService
{
    public class DAL
    {
        #region AboutWorkOrder

        public DataTable GetUploadWorkOrder()
        {
            try
            {
                DB db = new DB();
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(@" select [WorkOrderNo],[ProductNo],pWorkOrderNo from [t_MFG_WorkOrder]");
                sb.AppendLine(@" where OrderState=3 and [CusWorkOrderNo] is not null and (Retain1='0' or Retain1='-1') and [CreateTime] > DATEADD(day,-15, GETDATE())");
                // A parent number is excluded if any row sharing it is in another state: if P1 has
                // one order in state 3 and one in state 2, neither is listed until both reach
                // state 3.
                sb.AppendLine(@" and pWorkOrderNo not in ( select pWorkOrderNo from [t_MFG_WorkOrder] where OrderState!=3 and pWorkOrderNo is not null group by pWorkOrderNo )");
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }


        public bool UpdateWorkOrderSucFlag(string wo)
        {
            try
            {
                DB db = new DB();
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(@" update [t_MFG_WorkOrder] set Retain1='1',Retain2 = NULL");
                // Both updates repeat the pending filter, so a row already marked '1' or no longer
                // in state 3 is left untouched and the method returns false.
                sb.AppendLine(@" where OrderState=3 and [CusWorkOrderNo] is not null and (Retain1='0' or Retain1='-1') ");
                sb.AppendLine(@" and WorkOrderNo=@wo");
                SqlParameter[] parameters = {
                    new SqlParameter("@wo", wo ?? string.Empty)
                };
                int result = db.ExecuteNonQuery(sb.ToString(), CommandType.Text, parameters);
                return result > 0;
            }
            catch
            {
                throw;
            }
        }


        public bool UpdateWorkOrderErrorMsg(string wo, string errormsg)
        {
            try
            {
                DB db = new DB();
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(@" update [t_MFG_WorkOrder] ");
                sb.AppendLine(@" set Retain1='-1', Retain2=@errormsg");
                sb.AppendLine(@" where OrderState=3 and [CusWorkOrderNo] is not null and (Retain1='0' or Retain1='-1') ");
                sb.AppendLine(@" and WorkOrderNo=@wo");
                SqlParameter[] parameters = {
                    new SqlParameter("@errormsg", errormsg ?? string.Empty),
                    new SqlParameter("@wo", wo ?? string.Empty)
                };
                int result = db.ExecuteNonQuery(sb.ToString(), CommandType.Text, parameters);
                return result > 0;
            }
            catch
            {
                throw;
            }
        }

        #endregion
    }
}
