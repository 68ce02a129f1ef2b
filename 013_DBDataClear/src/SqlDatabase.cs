/*
 * Wraps ADO.NET calls to SQL Server using Windows integrated security. The server comes from the
 * static DBIP, and the optional catalog comes from the per-instance DBName. Each call opens its
 * own connection and closes it before returning. Pooling is disabled, so every call makes a new
 * physical connection. ExecuteSqlTransaction runs a list of scripts inside one transaction.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

namespace DBDataClear
{
    public class SqlDatabase
    {
        /// <summary>
        /// Static, so it is shared by every instance. It must be set before any query runs, because
        /// every connection string is built from it.
        /// </summary>
        public static string DBIP { get; set; }

        public string DBName { get; set; }

        /// <summary>
        /// Rebuilt on every read. A null or blank DBName leaves out Initial Catalog, so the
        /// server's default database is used. DBName is inserted unquoted.
        /// </summary>
        private string _dbConnectionString
        {
            get
            {
                if (string.IsNullOrWhiteSpace(DBName))
                    return String.Format(@"Server={0};Integrated Security=SSPI;Pooling=False;", DBIP);
                else
                    return String.Format(@"Server={0};Initial Catalog={1};Integrated Security=SSPI;Pooling=False;", DBIP, DBName);
            }
        }


        public DataTable ExecuteDataTable(string sql)
        {
            try
            {
                return ExecuteDataTable(sql, CommandType.Text, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// SqlDataAdapter.Fill opens the closed connection itself and closes it again. A query with
        /// no rows returns an empty DataTable, not null.
        /// </summary>
        public DataTable ExecuteDataTable(string sql, CommandType commandtype, SqlParameter[] parameters)
        {
            DataTable RtnDT = new DataTable();
            using (SqlConnection conn = new SqlConnection(_dbConnectionString))
            {
                using (SqlCommand cmd = new SqlCommand(sql, conn))
                {
                    try
                    {
                        cmd.CommandType = commandtype;

                        if (parameters != null)
                            foreach (SqlParameter para in parameters)
                                cmd.Parameters.Add(para);

                        SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                        adapter.Fill(RtnDT);
                    }
                    catch (SqlException sqlEx)
                    {
                        throw sqlEx;
                    }
                    finally
                    {
                        conn.Close();
                        cmd.Connection.Close();
                    }
                }
            }

            return RtnDT;
        }

        public int ExecuteNonQuery(string sql)
        {
            try
            {
                return ExecuteNonQuery(sql, CommandType.Text, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Opens the connection explicitly and returns the rows-affected count reported by the
        /// command. The finally block closes the connection whether or not the command succeeded.
        /// </summary>
        public int ExecuteNonQuery(string sql, CommandType commandType, SqlParameter[] parameters)
        {
            int RtnResult = 0;
            SqlConnection conn = new SqlConnection(_dbConnectionString);
            SqlCommand cmd = new SqlCommand(sql, conn);
            cmd.CommandType = commandType;

            if (parameters != null)
                foreach (SqlParameter para in parameters)
                    cmd.Parameters.Add(para);

            try
            {
                conn.Open();
                RtnResult = cmd.ExecuteNonQuery();
            }
            catch (SqlException sqlEx)
            {
                throw sqlEx;
            }
            finally
            {
                conn.Close();
            }

            return RtnResult;
        }

        public object ExecuteScalar(string sql)
        {
            try
            {
                return ExecuteScalar(sql, CommandType.Text, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the first column of the first row, or null when the query returns no rows.
        /// </summary>
        public object ExecuteScalar(string sql, CommandType commandType, SqlParameter[] parameters)
        {
            object RtnObj = null;
            SqlConnection conn = new SqlConnection(_dbConnectionString);
            SqlCommand cmd = new SqlCommand(sql, conn);
            cmd.CommandType = commandType;

            if (parameters != null)
                foreach (SqlParameter para in parameters)
                    cmd.Parameters.Add(para);

            try
            {
                conn.Open();
                RtnObj = cmd.ExecuteScalar();
            }
            catch (SqlException sqlEx)
            {
                throw sqlEx;
            }
            finally
            {
                conn.Close();
                cmd.Connection.Close();
            }

            return RtnObj;
        }

        #region 執行SQL_異動 交易1
        /// <summary>
        /// 執行SQL_異動 交易1
        /// </summary>
        /// <param name="SqlList"></param>
        /// <returns></returns>
        public bool ExecuteSqlTransaction(ArrayList SqlList)
        {

            using (SqlConnection conn = new SqlConnection(_dbConnectionString))
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                SqlTransaction tran = conn.BeginTransaction();
                cmd.Transaction = tran;

                try
                {
                    for (int n = 0; n < SqlList.Count; n++)
                    {
                        string strsql = SqlList[n].ToString();
                        // Entries that trim to zero or one character are skipped rather than sent.
                        if (strsql.Trim().Length > 1)
                        {
                            cmd.CommandText = strsql;
                            cmd.ExecuteNonQuery();
                        }
                    }
                    // Commit happens only after every script has run. The method either returns
                    // true or throws; it never returns false.
                    tran.Commit();
                    return true;
                }
                catch (SqlException E)
                {
                    // Rollback runs on a SqlException, and the exception is then rethrown to the
                    // caller.
                    tran.Rollback();
                    throw E;
                }
                finally
                {
                    conn.Close();
                    cmd.Connection.Close();
                }
            }
        }
        #endregion


    }
}
