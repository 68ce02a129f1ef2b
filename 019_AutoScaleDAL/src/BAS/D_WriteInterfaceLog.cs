using AutoScale.dbHelper;
using AutoScale.Model;
using System;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text;

namespace AutoScale.DAL.BAS
{
    /// <summary>
    /// Writes interface call records and trims entries older than one month.
    /// </summary>
    public class D_WriteInterfaceLog
    {
        /// <summary>
        /// 定义IP地址
        /// </summary>
        public string DBIP { get; set; }

        /// <summary>
        /// 插入接口日志
        /// </summary>
        public void AddInterfaceLog(InterfaceLogModel IFModel)
        {
            try
            {
                //定义IP
                DB db = new DB(DBIP);
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Insert into t_SYS_InterfaceLog (IFType,IFCode,IFParams,IFState,Notes,Corp,MachineID)");
                // Every string goes through Escape. MachineID is written unquoted, so it has to
                // render as a bare number.
                sb.AppendLine(" values ('" + Escape(IFModel.IFType) + "','" + Escape(IFModel.IFCode) + "','" + Escape(IFModel.IFParams) + "','" + Escape(IFModel.IFState) + "','" + Escape(IFModel.Notes) + "','" + Escape(IFModel.Corp) + "'," + IFModel.MachineID + ")");
                db.ExecuteNonQuery(sb.ToString());
                sb.Clear();
                // Pruning runs on every insert and keeps one month of entries. The date is written
                // in a culture-independent format that SQL Server parses the same way under any
                // language setting.
                sb.AppendFormat(" delete from t_SYS_InterfaceLog where CreateTime < '{0}'", DateTime.Now.AddMonths(-1).ToString("yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture));
                db.ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// A null becomes '' rather than SQL NULL. Single quotes are doubled so the value stays
        /// inside its string literal.
        /// </summary>
        private static string Escape(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }
    }
    
}
