/*
 * Runs SQL against an Oracle database and returns the results as DataTable, DataSet, reader,
 * scalar or affected-row count; it also runs multi-statement transactions, writes edited
 * DataTables back, and reads Excel sheets through OLE DB. Every call opens its own connection from
 * the configured connection string and closes it before returning, so no state is shared between
 * calls. The one exception is the reader, whose connection stays open until the caller closes the
 * reader. The shorter overloads only fill in CommandType.Text and null parameters and forward to
 * the three-argument versions, which do the work.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Oracle.DataAccess;
using Oracle.DataAccess.Client;
using System.IO;
using System.Collections;
using System.Windows.Forms;

namespace dbHelper
{
    public class OracleDBHelper
    {
        #region 用于创建数据源对象
        /// <summary>
        /// Re-read from the ORCLconnstring app setting on every access, so each method sees the
        /// current configuration; if the key is missing, the ToString call throws a
        /// NullReferenceException before any connection is built.
        /// </summary>
        private string connectionString
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["ORCLconnstring"].ToString();
            }
        }
        #endregion
        #region 构造函数
        public OracleDBHelper()
        {

        }
        #endregion

        #region 方法

        /// <summary>
        /// 查询数据，返回结果集DataTable
        /// </summary>
        /// <param name="sql">Sql执行的查询语句</param>
        /// <param name="commandType">命令类型</param>
        /// <returns></returns>
        public DataTable ExecuteDataTable(string sql, CommandType commandType)
        {
            try
            {
                // Passing null parameters skips the parameter loop in the full overload, so the
                // SQL must contain no bind variables.
                return ExecuteDataTable(sql, commandType, null);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 查询数据，返回结果集DataTable
        /// </summary>
        /// <param name="sql">Sql执行的查询语句</param>
        /// <returns></returns>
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
        /// 查询数据，返回结果集DataTable
        /// </summary>
        /// <param name="sql">Sql执行的查询语句</param>
        /// <param name="commandtype">命令类型</param>
        /// <param name="parameters">Sql语句中的查询参数集合</param>
        /// <returns></returns>
        public DataTable ExecuteDataTable(string sql, CommandType commandtype, OracleParameter[] parameters)
        {
            // The table is created before the connection so that an empty result still returns a
            // table with its columns and zero rows, rather than null.
            DataTable dt = new DataTable();
            using (OracleConnection conn = new OracleConnection(connectionString))
            {
                using (OracleCommand odCommand = new OracleCommand(sql, conn))
                {
                    try
                    {
                        // Setting CommandType.StoredProcedure makes sql the procedure name; with
                        // Text it is run as a statement.
                        odCommand.CommandType = commandtype;
                        if (parameters != null)
                        {
                            foreach (OracleParameter p in parameters)
                            {
                                odCommand.Parameters.Add(p);
                            }
                        }
                        // The connection is never opened explicitly: Fill opens a closed
                        // connection itself and returns it to the closed state afterwards.
                        OracleDataAdapter oda = new OracleDataAdapter(odCommand);
                        oda.Fill(dt);
                    }
                    catch(OracleException oex)
                    {
                        throw oex;
                    }
                    finally
                    {
                        // Both calls close the same connection object, and the using blocks
                        // dispose it again, so the connection is released on success and on
                        // failure.
                        conn.Close();
                        odCommand.Connection.Close();
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Returns all rows of SQLString in a DataSet whose single table is named "ds", so callers
        /// read it as ds.Tables["ds"] or ds.Tables[0].
        /// </summary>
        public DataSet Query(string SQLString)
        {
            using (OracleConnection connection = new OracleConnection(connectionString))
            {
                DataSet ds = new DataSet();
                try
                {
                    connection.Open();
                    OracleDataAdapter command = new OracleDataAdapter(SQLString, connection);
                    command.Fill(ds, "ds");
                }
                catch (OracleException ex)
                {
                    // Only the Oracle message text is kept; the error code and inner exception are
                    // not carried into the new Exception.
                    throw new Exception(ex.Message);
                }
                return ds;
            }
        }

        /// <summary>
        /// 根据sql返回数据可插拨reader，注意关闭
        /// </summary>
        /// <param name="sql"></param>     
        /// <returns></returns>
        public OracleDataReader ExecuteReader(string sql)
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
        /// <summary>
        /// 根据sql返回数据可插拨reader，注意关闭
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="commandType"></param>
        /// <returns></returns>
        public OracleDataReader ExecuteReader(string sql, CommandType commandType)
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
        /// <summary>
        /// 根据sql返回数据可插拨reader，注意关闭
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="commandType"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public OracleDataReader ExecuteReader(string sql, CommandType commandType, OracleParameter[] parameters)
        {
            // Neither the connection nor the command is in a using block here, because the
            // returned reader still needs the open connection.
            OracleConnection conn = new OracleConnection(connectionString);
            OracleCommand odCommand = new OracleCommand(sql, conn);
            odCommand.CommandType = commandType;
            if (parameters != null)
            {
                foreach (OracleParameter p in parameters)
                {
                   odCommand.Parameters.Add(p);
                }
            }
            try
            {
                conn.Open();
                // CloseConnection ties the connection's lifetime to the reader: the caller must
                // close or dispose the reader, and that is what closes the connection.
                return odCommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (OracleException ex)
            {
                // When opening or executing fails, no reader exists to own the connection, so it
                // is closed here before the error is rethrown.
                conn.Close();
                throw ex;
            }
        }

        /// <summary>
        /// 执行Sql语句返回结果集中的第一行第一列
        /// </summary>
        /// <param name="sql">Sql语句</param>
        /// <returns>结果集中的第一行第一列</returns>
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
        /// 执行Sql语句返回结果集中的第一行第一列
        /// </summary>
        /// <param name="sql">Sql语句</param>
        /// <param name="commandType">命令类型</param>
        /// <returns>结果集中的第一行第一列</returns>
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
        /// <summary>
        /// 执行Sql语句返回结果集中的第一行第一列
        /// </summary>
        /// <param name="sql">Sql语句</param>
        /// <param name="commandType">命令类型</param>
        /// <param name="parameters">Sql语句中的查询参数集合</param>
        /// <returns>结果集中的第一行第一列</returns>
        public object ExecuteScalar(string sql, CommandType commandType, OracleParameter[] parameters)
        {
            // Stays null if the open or the execute throws; otherwise it holds the first column of
            // the first row, or null when the query returns no rows.
            object ob = null;
            OracleConnection conn = new OracleConnection(connectionString);
            OracleCommand odCommand = new OracleCommand(sql, conn);
            odCommand.CommandType = commandType;
            if (parameters != null)
            {
                foreach (OracleParameter p in parameters)
                {
                    odCommand.Parameters.Add(p);
                }
            }
            try
            {
                conn.Open();
                // For a query such as SELECT COUNT(*) FROM t, the result comes back as a boxed
                // Oracle numeric value, so the caller converts it, for example with
                // Convert.ToInt32.
                ob = odCommand.ExecuteScalar();
            }
            catch (OracleException ex)
            {
                throw ex;
            }
            finally
            {
                conn.Close();
                odCommand.Connection.Close();
            }
            return ob;
        }


        /// <summary>
        /// Only checks that the configured connection can be opened: success returns normally, and
        /// any open failure propagates to the caller.
        /// </summary>
        public void TestDBConn()
        {
            OracleConnection conn = new OracleConnection(connectionString);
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

        /// <summary>
        /// 执行Sql语句，返回受影响的行数
        /// </summary>
        /// <param name="sql">Sql语句</param>
        /// <returns>受影响的行数</returns>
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
        /// 执行Sql语句，返回受影响的行数
        /// </summary>
        /// <param name="sql">Sql语句</param>
        /// <param name="commandType">命令类型</param>
        /// <returns>受影响的行数</returns>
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
        /// <summary>
        /// 执行Sql语句，返回受影响的行数
        /// </summary>
        /// <param name="sql">Sql语句</param>
        /// <param name="commandType"></param>
        /// <param name="parameters">Sql语句中的查询参数集合</param>
        /// <returns>受影响的行数</returns>
        public int ExecuteNonQuery(string sql, CommandType commandType, OracleParameter[] parameters)
        {
            // Stays 0 if execution throws; for statements that change no rows, such as DDL,
            // ExecuteNonQuery usually also yields 0 or -1.
            int result = 0;
            OracleConnection conn = new OracleConnection(connectionString);
            OracleCommand odCommand = new OracleCommand(sql, conn);
            odCommand.CommandType = commandType;
            if (parameters != null)
            {
                foreach (OracleParameter p in parameters)
                {
                    odCommand.Parameters.Add(p);
                }
            }
            try
            {
                conn.Open();
                // The count covers only the rows touched by this one statement, for example 3 for
                // an UPDATE that matches three rows.
                result = odCommand.ExecuteNonQuery();
            }
            catch (OracleException ex)
            {
                throw ex;
            }
            finally
            {
                conn.Close();
            }
            return result;
        }

        /// <summary>
        /// 获取数据库表
        /// </summary>
        /// <returns></returns>
        public DataTable GetTables()
        {
            DataTable ds = null;
            using (OracleConnection conn = new OracleConnection(connectionString))
            {
                conn.Open();
                // Returns a schema DataTable listing the tables visible to the connected user, one
                // row per table with owner and name columns.
                ds = conn.GetSchema("Tables");
            }
            return ds;
        }

        /// <summary>
        /// 执行多条SQL语句，实现数据库事务。
        /// </summary>
        /// <param name="SqlList">多条SQL语句</param>		
        public void ExecuteSqlTran(ArrayList SqlList)
        {
            // The connection is opened before the try block, so a failure to connect throws
            // directly and no transaction is started.
            OracleConnection conn = new OracleConnection(connectionString);
            conn.Open();
            OracleCommand cmd = new OracleCommand();
            cmd.Connection = conn;
            // One transaction and one command are reused for every statement, so all the
            // statements commit together or roll back together.
            OracleTransaction tx = conn.BeginTransaction();
            cmd.Transaction = tx;
            try
            {
                for (int n = 0; n < SqlList.Count; n++)
                {
                    string strsql = SqlList[n].ToString();
                    // Entries whose trimmed text is shorter than two characters are skipped: an
                    // empty string, spaces or a lone ";" (whose trimmed length is 1) never reach
                    // the database.
                    if (strsql.Trim().Length > 1)
                    {
                        cmd.CommandText = strsql;
                        cmd.ExecuteNonQuery();
                    }
                }
                // Commit runs only after every non-skipped statement succeeded, in list order; a
                // failure on the third of five statements leaves the first two to be undone by the
                // rollback.
                tx.Commit();
            }
            catch (OracleException E)
            {
                // Rollback is called only for OracleException; other exceptions skip it and go
                // straight to the finally block that closes the connection.
                tx.Rollback();
                throw E;
            }
            finally
            {
                conn.Close();
                cmd.Connection.Close();
            }
        }


        /// <summary>
        /// Same batch logic as the ArrayList overload of ExecuteSqlTran, but it reports success
        /// with a return value; the return value is true whenever it returns, because a failure
        /// rolls back and throws instead.
        /// </summary>
        public bool ExecuteSqlTran_1(ArrayList SqlList)
        {
            OracleConnection conn = new OracleConnection(connectionString);
            conn.Open();
            OracleCommand cmd = new OracleCommand();
            cmd.Connection = conn;
            OracleTransaction tx = conn.BeginTransaction();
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
            catch (OracleException E)
            {
                tx.Rollback();
                throw E;
            }
            finally
            {
                conn.Close();
                cmd.Connection.Close();
            }
        }

        /// <summary>
        /// 执行多条SQL语句，实现数据库事务。
        /// </summary>
        /// <param name="SqlList">多条SQL语句</param>
        public void ExecuteSqlTran(List<String> SqlList)
        {
            // Same as the ArrayList overload but typed to strings, so the ToString call on each
            // element simply returns the string itself.
            OracleConnection conn = new OracleConnection(connectionString);
            conn.Open();
            OracleCommand cmd = new OracleCommand();
            cmd.Connection = conn;
            OracleTransaction tx = conn.BeginTransaction();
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
            catch (OracleException ex)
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
        public void SaveDataTableToDB(string sql, DataTable dt)
        {
            OracleConnection conn = new OracleConnection(connectionString);
            try
            {
                OracleDataAdapter odp = new OracleDataAdapter(sql, conn);
                // The builder is never used directly, but constructing it binds it to the adapter,
                // which can then generate the INSERT, UPDATE and DELETE commands from the SELECT
                // in sql. That SELECT must cover a single table and include its primary key, or
                // the update and delete commands cannot be built.
                OracleCommandBuilder ocb = new OracleCommandBuilder(odp);
                // Each row is sent according to its RowState: Added rows are inserted, Modified
                // rows are updated and Deleted rows are deleted. Update opens and closes the
                // connection itself and then accepts the changes, so a second call with no new
                // edits sends nothing.
                odp.Update(dt);
            }
            catch (OracleException ee)
            {
                throw ee;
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
        /// Same write-back as SaveDataTableToDB, followed by a repaint of the grid that shows the
        /// table.
        /// </summary>
        public void SaveDgvChg(string sql, DataTable dt, DataGridView dgv)
        {
            OracleConnection conn = new OracleConnection(connectionString);
            try
            {
                OracleDataAdapter odp = new OracleDataAdapter(sql, conn);
                OracleCommandBuilder ocb = new OracleCommandBuilder(odp);
                odp.Update(dt);
                // Control.Update only redraws the grid's invalidated area; it does not rebind or
                // reload data from the database.
                dgv.Update();
            }
            catch (OracleException ee)
            {
                throw ee;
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
        /// Identical to SaveDataTableToDB; it writes the table's pending row changes through the
        /// generated commands.
        /// </summary>
        public void SaveDgvChg(string sql, DataTable dt)
        {
            OracleConnection conn = new OracleConnection(connectionString);
            try
            {
                OracleDataAdapter odp = new OracleDataAdapter(sql, conn);
                OracleCommandBuilder ocb = new OracleCommandBuilder(odp);
                odp.Update(dt);
            }
            catch (OracleException ee)
            {
                throw ee;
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
        /// Runs strSQL against an Excel workbook through OLE DB, where sheets are addressed as
        /// tables, for example SELECT * FROM [Sheet1$].
        /// </summary>
        public System.Data.DataTable  GetExcelSheetData(string ExcelPath, string strSQL)
        {

            string  datasourceExe=""; 
            string extionName = Path.GetExtension(ExcelPath);
            // Because version is fixed at 11.0, the first branch is taken, and the Jet 4.0
            // provider with the Excel 8.0 format (.xls) is used for every path.
            double version = 11.0; //Office应用程序版本
            if (version<= 11.0) // 2003及以下版本
            {
                // HDR=Yes turns the sheet's first row into column names, and IMEX=1 reads columns
                // with mixed types as text.
                datasourceExe = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source =" + ExcelPath + ";Extended Properties='Excel 8.0;HDR=Yes;IMEX=1'";
            }
            else
            {
                datasourceExe = "Provider=Microsoft.ACE.OLEDB.12.0; Data Source =" + ExcelPath + ";Extended Properties='Excel 12.0;HDR=Yes;IMEX=1'";
            }


            // The OLE DB connection is built from the file path alone; opening it fails if the
            // provider is not installed or the file cannot be read.
            System.Data.OleDb.OleDbConnection excelConn = new System.Data.OleDb.OleDbConnection(datasourceExe);
            System.Data.DataTable dt = new System.Data.DataTable();
            try
            {
                excelConn.Open();

                // strSQL runs as plain text with no parameters, and every row it returns fills the
                // table that is returned; a sheet with only a header row yields columns and no
                // rows.
                System.Data.OleDb.OleDbCommand excelCmd = new System.Data.OleDb.OleDbCommand(strSQL, excelConn);
                //创建一个数据适配器
                System.Data.OleDb.OleDbDataAdapter da = new System.Data.OleDb.OleDbDataAdapter(excelCmd);
                //创建数据表DataTable，并通过数据适配器填充
                da.Fill(dt);
            }
            catch
            {
                throw;
            }
            finally
            {
                excelConn.Close();
            }

            return dt;
        }

        #endregion

    }
}
