/*
 * Reads and writes rows of the t_SYS_UploadTasks table by building SQL text and running it through
 * a new DB object on each call. GetUploadTasks lists tasks by filters taken from an
 * UploadTasksModel, AddUploadTasks inserts one, and UpdateUploadTasks either marks a task finished
 * or only records notes on it. Every value placed into the SQL first passes through SqlText.
 */
using System;
using System.Linq;
using System.Text;
using dbHelper;
using System.Data;
using AutoScale.Model;

namespace AutoScale.DAL.Forms {
    public class D_TransferDataWS {
        /// <summary>
        /// 获取任务
        /// </summary>
        /// <param name="uploadTasksModel"></param>
        /// <returns></returns>
        public DataTable GetUploadTasks(UploadTasksModel uploadTasksModel) {
            try {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine(" select id,TaskCode,Parameter1,Parameter2,Parameter3,Parameter4,Parameter5 ");
                sbSql.AppendLine(" ,IsFinished,Convert(nvarchar(50),FinishTime,20) FinishTime,Notes,TaskType ");
                sbSql.AppendLine(" from t_SYS_UploadTasks ");
                // When IsFinished is true, the query keeps both unfinished and finished rows and
                // may narrow them to a FinishTime range; when false it keeps only rows with
                // IsFinished=0. The later filters all begin with "and", so one of these where
                // clauses must come first.
                if (uploadTasksModel.IsFinished) {
                    sbSql.AppendLine(" where (IsFinished=0 or IsFinished=1) ");
                    if (!string.IsNullOrWhiteSpace(uploadTasksModel.FinishTimeFrom.ToString()) && !string.IsNullOrWhiteSpace(uploadTasksModel.FinishTimeTo.ToString()))
                        sbSql.AppendLine(string.Format(" and (FinishTime >='{0}' and FinishTime <='{1}') ", SqlText(uploadTasksModel.FinishTimeFrom), SqlText(uploadTasksModel.FinishTimeTo)));
                } else
                    sbSql.AppendLine(" where IsFinished=0 "); //默认查询未执行任务
                // TaskCode matches as a substring through like with % on both sides, so "A1" finds
                // "XA1Y".
                if (!string.IsNullOrWhiteSpace(uploadTasksModel.TaskCode))
                    sbSql.AppendLine(string.Format(" and TaskCode like '%{0}%'", SqlText(uploadTasksModel.TaskCode)));
                if (!string.IsNullOrWhiteSpace(uploadTasksModel.TaskType))
                    sbSql.AppendLine(string.Format(" and TaskType='{0}'", SqlText(uploadTasksModel.TaskType)));
                return new DB().ExecuteDataTable(sbSql.ToString());
            } catch {
                throw;
            }
        }
        /// <summary>
        /// 更新任务 
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="Notes"></param>
        public void UpdateUploadTasks(string taskID, string Notes) {
            try {
                StringBuilder sbSql = new StringBuilder();
                // Blank or whitespace Notes means the task is done: it sets IsFinished=1, stamps
                // the server's current time and clears Notes. Otherwise only Notes changes, and
                // IsFinished and FinishTime stay as they were.
                if (string.IsNullOrWhiteSpace(Notes))
                    sbSql.AppendLine(string.Format(" update t_SYS_UploadTasks set IsFinished=1,FinishTime=getdate(),Notes='' where id='{0}'", SqlText(taskID)));
                else
                    sbSql.AppendLine(string.Format(" update t_SYS_UploadTasks set Notes='{0}' where id='{1}'", SqlText(Notes), SqlText(taskID)));
                new DB().ExecuteNonQuery(sbSql.ToString());
            } catch {
                throw;
            }
        }
        /// <summary>
        /// 添加未完成任务
        /// </summary>
        /// <param name="uploadTasksModel"></param>
        /// <returns></returns>
        public void AddUploadTasks(UploadTasksModel uploadTasksModel) {
            try {
                DB db = new DB();
                StringBuilder sbSql = new StringBuilder();
                // The columns id, IsFinished and FinishTime get no value from this insert.
                sbSql.Append("insert into t_SYS_UploadTasks(TaskCode,Parameter1,Parameter2,Parameter3,Parameter4,Parameter5,Notes,TaskType) values");
                // Each value is written inside quotes. A null field becomes '' because SqlText
                // returns null and AppendFormat writes null as empty text.
                sbSql.AppendFormat("('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}')", SqlText(uploadTasksModel.TaskCode), SqlText(uploadTasksModel.Parameter1), SqlText(uploadTasksModel.Parameter2),
                    SqlText(uploadTasksModel.Parameter3), SqlText(uploadTasksModel.Parameter4), SqlText(uploadTasksModel.Parameter5), SqlText(uploadTasksModel.Notes), SqlText(uploadTasksModel.TaskType));
                db.ExecuteNonQuery(sbSql.ToString());
            } catch {
                throw;
            }
        }
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlText(object value) {
            // Null is passed on as null rather than turned into text.
            if (value == null)
                return null;
            // Each single quote is doubled so that it stays inside the quoted SQL literal, e.g.
            // it's becomes it''s.
            return value.ToString().Replace("'", "''");
        }
    }
}
