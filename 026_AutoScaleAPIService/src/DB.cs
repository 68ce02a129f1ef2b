/*
 * Wraps SQL Server access through ADO.NET for the service. Every method builds its own
 * SqlConnection from connectionString, so no connection is shared between calls. The short
 * overloads fill in CommandType.Text and no parameters, then forward to the three-argument forms,
 * which attach the parameters, run the command and close the connection. ExecuteReader is the
 * exception: it hands back an open reader that holds its connection until the caller closes it.
 * The remaining methods run statement lists inside one transaction, list schema tables and write
 * DataTable changes back through a generated adapter.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
namespace AutoScale.APIService
{
    public class DB
    {
        #region Public Data Member

        /// <summary>
        /// The string is rebuilt on every access: the "connstring" setting is decrypted and then
        /// formatted with the "DBIP" setting as {0} and 15 as {1}. Since GetAppConfigValue reads
        /// the config file on each call, every new connection rereads the file twice. If decryption
        /// fails, Mtd.Decrypt returns an empty string and the resulting connection string is empty
        /// as well.
        /// </summary>
        private string connectionString
        {
            get
            {
                return string.Format(Mtd.Decrypt("YOUR_DES_KEY", Mtd.GetAppConfigValue("connstring")), Mtd.GetAppConfigValue("DBIP"), 15);

            }
        }

        #endregion

        public DB()
        {
        }

        #region DataTable

        #region Excute

        public DataTable ExecuteDataTable(string sql, CommandType commandType)
        {
            try
            {
                return ExecuteDataTable(sql, commandType, null);
            }
            catch
            {
                throw;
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

        public DataTable ExecuteDataTable(string sql, CommandType commandtype, SqlParameter[] parameters)
        {
            DataTable dtb = new DataTable();
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                using (SqlCommand cmd = new SqlCommand(sql, conn))
                {
                    try
                    {
                        cmd.CommandType = commandtype;
                        // SqlClient rejects an SqlParameter that already belongs to another
                        // command's collection, so callers pass a freshly built array on each
                        // call, as DAL does.
                        if (parameters != null)
                        {
                            foreach (SqlParameter paran in parameters)
                            {
                                cmd.Parameters.Add(paran);
                            }
                        }

                        // Fill opens the closed connection itself and closes it again, so no
                        // explicit Open is needed here; a query with no rows yields an empty
                        // table.
                        SqlDataAdapter objAdapter = new SqlDataAdapter(cmd);
                        objAdapter.Fill(dtb);
                    }
                    catch (SqlException ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        conn.Close();
                        cmd.Connection.Close();
                    }
                }
            }
            return dtb;
        }
        /// <summary>
        /// Runs a text command without parameters and stores the result in a table named "ds"
        /// inside the returned DataSet.
        /// </summary>
        public DataSet Query(string SQLString)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                DataSet ds = new DataSet();
                try
                {
                    connection.Open();
                    SqlDataAdapter command = new SqlDataAdapter(SQLString, connection);
                    command.Fill(ds, "ds");
                }
                catch (System.Data.SqlClient.SqlException ex)
                {

                    // A SqlException is replaced by a plain Exception carrying only its message,
                    // so callers catching SqlException will not catch failures from this method.
                    throw new Exception(ex.Message);

                }
                return ds;
            }
        }

        #endregion

        #endregion

        #region SqlDataReader

        #region Public
        public SqlDataReader ExecuteReader(string sql)
        {
            try
            {
                return ExecuteReader(sql, CommandType.Text, null);
            }
            catch
            {
                throw;
            }
        }

        public SqlDataReader ExecuteReader(string sql, CommandType commandType)
        {
            try
            {
                return ExecuteReader(sql, commandType, null);
            }
            catch
            {
                throw;
            }
        }

        public SqlDataReader ExecuteReader(string sql, CommandType commandType, SqlParameter[] parameters)
        {
            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand(sql, conn);
            cmd.CommandType = commandType;
            if (parameters != null)
            {
                foreach (SqlParameter paran in parameters)
                {
                    cmd.Parameters.Add(paran);
                }
            }
            try
            {
                conn.Open();
                // CloseConnection ties the connection to the reader: closing or disposing the
                // returned reader closes the connection, and until then the connection stays open.
                return cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (SqlException ex)
            {
                // On failure there is no reader to own the connection, so it is closed here before
                // the exception is rethrown.
                conn.Close();
                throw ex;
            }
        }

        #endregion
        #endregion

        #region ExecuteScalar

        #region Public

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

        public object ExecuteScalar(string sql, CommandType commandType)
        {
            try
            {
                return ExecuteScalar(sql, commandType, null);
            }
            catch
            {
                throw;
            }
        }

        public object ExecuteScalar(string sql, CommandType commandType, SqlParameter[] parameters)
        {
            object obj = null;
            SqlConnection connection = new SqlConnection(connectionString);
            SqlCommand command = new SqlCommand(sql, connection);
            command.CommandType = commandType;
            if (parameters != null)
            {
                foreach (SqlParameter paran in parameters)
                {
                    command.Parameters.Add(paran);
                }
            }
            try
            {
                connection.Open();
                // ExecuteScalar returns the first column of the first row, null when there are no
                // rows, and DBNull.Value when that cell is NULL.
                obj = command.ExecuteScalar();
            }
            catch (SqlException ex)
            {
                throw ex;
            }
            finally
            {
                connection.Close();
                command.Connection.Close();
            }
            return obj;
        }
        #endregion

        #endregion

        #region SqlConn

        /// <summary>
        /// Returns silently when the database accepts a connection and lets the open failure
        /// propagate otherwise, so it works as a connectivity probe.
        /// </summary>
        public void TestDBConn()
        {
            SqlConnection conn = new SqlConnection(connectionString);
            try
            {
                conn.Open();
            }
            catch
            {
                throw;
            }
            finally
            {
                conn.Close();
            }
        }

        #endregion

        #region ExecuteNonQuery

        #region public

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

        public int ExecuteNonQuery(string sql, CommandType commandType)
        {
            try
            {
                return ExecuteNonQuery(sql, commandType, null);
            }
            catch
            {
                throw;
            }
        }

        public int ExecuteNonQuery(string sql, CommandType commandType, SqlParameter[] parameters)
        {
            int result = 0;
            SqlConnection connection = new SqlConnection(connectionString);
            SqlCommand command = new SqlCommand(sql, connection);
            command.CommandType = commandType;
            if (parameters != null)
            {
                foreach (SqlParameter paran in parameters)
                {
                    command.Parameters.Add(paran);
                }
            }
            try
            {
                connection.Open();
                // Returns the number of rows affected; DAL's update methods count any value above
                // 0 as success.
                result = command.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw ex;
            }
            finally
            {
                connection.Close();
            }
            return result;
        }

        #endregion

        #endregion

        #region GetSchema

        public DataTable GetTables()
        {
            DataTable dt = null;
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                // GetSchema("Tables") returns one row per table and view visible to the
                // connection, with catalog, schema, name and type columns.
                dt = conn.GetSchema("Tables");
            }
            return dt;
        }

        #endregion

        #region Transaction_Use!!!!!!!!!!

        /// <summary>
        /// Runs the statements in list order on one connection inside one transaction: either all
        /// are committed or, on a SqlException, the transaction is rolled back and the exception
        /// rethrown.
        /// </summary>
        public void ExecuteSqlTran(ArrayList SqlList)
        {
            SqlConnection conn = new SqlConnection(connectionString);
            conn.Open();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            SqlTransaction tx = conn.BeginTransaction();
            cmd.Transaction = tx;
            try
            {
                for (int n = 0; n < SqlList.Count; n++)
                {
                    string strsql = SqlList[n].ToString();
                    // Entries whose trimmed text is one character or shorter, such as "" or ";",
                    // are skipped rather than sent.
                    if (strsql.Trim().Length > 1)
                    {
                        cmd.CommandText = strsql;
                        cmd.ExecuteNonQuery();
                    }
                }
                tx.Commit();
            }
            catch (SqlException ex)
            {
                // Only a SqlException triggers this explicit rollback; any other exception goes
                // straight to finally, and the transaction is never committed.
                tx.Rollback();
                throw ex;
            }
            finally
            {
                conn.Close();
                cmd.Connection.Close();
            }
        }

        /// <summary>
        /// Runs the same transaction logic but returns true after the commit; a failure still
        /// throws, so false is never returned.
        /// </summary>
        public bool ExecuteSqlTran_1(ArrayList SqlList)
        {
            SqlConnection conn = new SqlConnection(connectionString);
            conn.Open();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            SqlTransaction tx = conn.BeginTransaction();
            cmd.Transaction = tx;
            try
            {
                for (int n = 0; n < SqlList.Count; n++)
                {
                    string strsql = SqlList[n].ToString();
                    if (strsql.Trim().Length > 1)
                    {
                        cmd.CommandText = strsql;
                        cmd.ExecuteNonQuery();
                    }
                }
                tx.Commit();
                return true;
            }
            catch (SqlException ex)
            {
                tx.Rollback();
                throw ex;
            }
            finally
            {
                conn.Close();
                cmd.Connection.Close();
            }
        }

        public void ExecuteSqlTran(List<string> SqlList)
        {
            SqlConnection conn = new SqlConnection(connectionString);
            conn.Open();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            SqlTransaction tx = conn.BeginTransaction();
            cmd.Transaction = tx;
            try
            {
                for (int n = 0; n < SqlList.Count; n++)
                {
                    string strsql = SqlList[n].ToString();
                    if (strsql.Trim().Length > 1)
                    {
                        cmd.CommandText = strsql;
                        cmd.ExecuteNonQuery();
                    }
                }
                tx.Commit();
            }
            catch (SqlException ex)
            {
                tx.Rollback();
                throw ex;
            }
            finally
            {
                conn.Close();
                cmd.Connection.Close();
            }
        }

        #endregion

        #region SaveData

        /// <summary>
        /// Writes the pending changes of dt back to the table behind sql. SqlCommandBuilder derives
        /// INSERT, UPDATE and DELETE commands from that SELECT, and Update runs the matching one
        /// for each Added, Modified or Deleted row.
        /// </summary>
        public void SaveDataTableToDB(string sql, DataTable dt)
        {
            SqlConnection conn = new SqlConnection(connectionString);
            try
            {
                //生命一个sqladapter
                SqlDataAdapter Adp = new SqlDataAdapter(sql, conn);
                //自动生成sqladapter的更新方法
                SqlCommandBuilder Builder = new SqlCommandBuilder(Adp);
                // The builder can derive UPDATE and DELETE only when the SELECT returns a primary
                // key or unique column. Update opens and closes the connection itself and marks
                // successfully written rows as Unchanged.
                Adp.Update(dt);
            }
            catch (SqlException ex)
            {
                throw ex;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }

        public void SaveDgvChg(string sql, DataTable dt, DataGridView dgv)
        {
            SqlConnection conn = new SqlConnection(connectionString);
            try
            {
                //生命一个sqladapter
                SqlDataAdapter Adp = new SqlDataAdapter(sql, conn);
                //自动生成sqladapter的更新方法
                SqlCommandBuilder Builder = new SqlCommandBuilder(Adp);
                Adp.Update(dt);
                // Control.Update only repaints the grid's invalidated area; it does not reload any
                // data from the database.
                dgv.Update();
            }
            catch (SqlException ex)
            {
                throw ex;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Performs the same write as SaveDataTableToDB, without touching a grid.
        /// </summary>
        public void SaveDgvChg(string sql, DataTable dt)
        {
            SqlConnection conn = new SqlConnection(connectionString);
            try
            {
                //生命一个sqladapter
                SqlDataAdapter Adp = new SqlDataAdapter(sql, conn);
                //自动生成sqladapter的更新方法
                SqlCommandBuilder Builder = new SqlCommandBuilder(Adp);
                Adp.Update(dt);
            }
            catch (SqlException ex)
            {
                throw ex;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }

        #endregion
    }
}
