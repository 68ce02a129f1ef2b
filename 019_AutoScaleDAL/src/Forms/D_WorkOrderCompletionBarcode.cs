/*
 * Builds SQL text for the t_MFG_WorkOrderCompletionBarcode table and runs it on a new dbHelper.DB
 * instance. Two methods read barcode rows into a DataSet, and one writes print flags back as a
 * batch of UPDATE statements. When Common.Mtd.IntegratedDbMode is set, the reads are limited to
 * the current Corp and MachineID and sorted by Barcode. Text values are quoted with any single
 * quote doubled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace AutoScale.DAL.Forms
{
    public class D_WorkOrderCompletionBarcode
    {
        dbHelper.DB db = new dbHelper.DB();

        /// <summary>
        /// 根据当前入库模式读取工单barcode数据
        /// </summary>
        /// <returns></returns>
        public DataSet getWorkOrderCompletionBarcode()
        {
            try
            {
                StringBuilder sb = new StringBuilder();

                //增加batch限制条件
                sb.AppendLine("select WorkOrderNo,Batch,Barcode,CreateTime,IsPrint");

                sb.AppendLine("from t_MFG_WorkOrderCompletionBarcode");
                // IsPrint is compared with the text 'false'. Work orders starting with M are
                // dropped. Outside integrated mode there is no ORDER BY, so row order is left to
                // the database.
                sb.AppendLine("where IsPrint = 'false'");
                //去掉非完工状态
                sb.AppendLine(" and WorkOrderNo not like 'M%' ");

                if (Common.Mtd.IntegratedDbMode)
                {
                    sb.AppendLine(string.Format(" \tand Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                    sb.AppendLine("order by Barcode ");//升序
                }

                return new dbHelper.DB().Query(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 根据输入的工单号或批次查询barcode列表
        /// </summary>
        /// <param name="workorderNo"></param>
        /// <param name="batch"></param>
        /// <returns></returns>
        public DataSet SearchWorkOrderCompletionBarcode(string workorderNo, string batch)
        {
            try
            {
                StringBuilder sb = new StringBuilder();

                // Empty workorderNo returns every unprinted row. Any other value returns that
                // order's rows whatever their IsPrint. A null workorderNo or batch throws
                // NullReferenceException here or at the batch check.
                if (workorderNo.Equals(""))
                {
                    sb.AppendLine("select WorkOrderNo,Batch,Barcode,CreateTime,IsPrint ");
                    sb.AppendLine("from t_MFG_WorkOrderCompletionBarcode");
                    sb.AppendLine("where IsPrint = 'false'");
                    //去掉非完工状态
                    sb.AppendLine(" and WorkOrderNo not like 'M%' ");
                }
                else
                {
                    sb.AppendLine("select WorkOrderNo,Batch,Barcode,CreateTime,IsPrint ");
                    sb.AppendLine("from t_MFG_WorkOrderCompletionBarcode");
                    sb.AppendLine(string.Format(" where WorkOrderNo = '{0}'", workorderNo.Replace("'", "''")));
                    //去掉非完工状态
                    sb.AppendLine(" and WorkOrderNo not like 'M%' ");
                }

                if (!batch.Equals(""))
                {
                    // Batch is written unquoted after Convert.ToInt32, so "12" gives "and Batch =
                    // 12" and non-numeric text throws FormatException.
                    sb.AppendLine(string.Format("  and Batch = {0}", Convert.ToInt32(batch)));
                }

                if (Common.Mtd.IntegratedDbMode)
                {
                    // The barcode must also contain the work order text. For an empty workorderNo
                    // this becomes like '%%', which matches every non-null barcode.
                    sb.AppendLine(string.Format("   and Barcode like '%{0}%' ", workorderNo.Replace("'", "''")));
                    sb.AppendLine(string.Format(" \tand Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                    sb.AppendLine("order by Barcode ");//升序
                }


                return new dbHelper.DB().Query(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 保存当前Barcode的打印状态
        /// </summary>
        /// <returns></returns>
        public void SaveWorkOrderCompletionBarcode(Dictionary<string, bool> dicValue)
        {
            try
            {
                ArrayList strArray = new ArrayList();
                StringBuilder sb = new StringBuilder();
                // Each key becomes one UPDATE, with true written as 1 and false as 0. An empty
                // dictionary passes an empty list.
                foreach (string key in dicValue.Keys)
                {
                    // A fresh builder per key keeps each statement separate instead of
                    // accumulating earlier ones.
                    sb = new StringBuilder();
                    bool value = dicValue[key];
                    sb.AppendLine("update t_MFG_WorkOrderCompletionBarcode ");
                    sb.AppendLine(string.Format(" set IsPrint = {0}", value?1:0));
                    sb.AppendLine(string.Format(" where Barcode = '{0}'", key.Replace("'", "''")));
                    strArray.Add(sb.ToString());
                }

                // All statements go to ExecuteSqlTran together rather than being run one by one.
                new dbHelper.DB().ExecuteSqlTran(strArray);
            }
            catch
            {
                throw;
            }
        }
    }
}
