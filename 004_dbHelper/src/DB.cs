using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Common;

namespace dbHelper
{
    /// <summary>
    /// SQL Server helper of the DAL, in the shape of OracleDBHelper: each call opens and closes its own connection.
    /// </summary>
    public class DB
    {
        #region Public Data Member

        private string connstring;
        private string DBIP;

        /// <summary>
        /// The decrypted connstring setting is a format string whose {0} takes the database address and {1} the timeout.
        /// It is decrypted with the key of the station program's Common (ServiceHelper, Mtd.TestConnection), which reads the same setting.
        /// </summary>
        private string connectionString
        {
            get
            {
                return string.Format(Mtd.Decrypt("DECRYPTION_KEY_PLACEHOLDER", connstring ?? Mtd.GetAppConfigValue("connstring")), DBIP ?? Mtd.GetAppConfigValue("DBIP"), 15);
            }
        }

        #endregion

        public DB()
        {
        }

        public DB(string DBIP)
        {
            this.DBIP = DBIP;
        }

        public DB(string connstring, string DBIP)
        {
            this.connstring = connstring;
            this.DBIP = DBIP;
        }

        #region DataTable

        public DataTable ExecuteDataTable(string sql)
        {
            return ExecuteDataTable(sql, CommandType.Text, null);
        }

        public DataTable ExecuteDataTable(string sql, CommandType commandType)
        {
            return ExecuteDataTable(sql, commandType, null);
        }

        public DataTable ExecuteDataTable(string sql, CommandType commandtype, SqlParameter[] parameters)
        {
            DataTable dtb = new DataTable();
            using (SqlConnection conn = new SqlConnection(connectionString))
            using (SqlCommand cmd = CreateCommand(sql, conn, commandtype, parameters))
            {
                new SqlDataAdapter(cmd).Fill(dtb);
            }
            return dtb;
        }

        public DataSet Query(string SQLString)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                DataSet ds = new DataSet();
                try
                {
                    connection.Open();
                    new SqlDataAdapter(SQLString, connection).Fill(ds, "ds");
                }
                catch (SqlException ex)
                {
                    throw new Exception(ex.Message);
                }
                return ds;
            }
        }

        #endregion

        #region SqlDataReader

        public SqlDataReader ExecuteReader(string sql)
        {
            return ExecuteReader(sql, CommandType.Text, null);
        }

        /// <summary>
        /// The connection closes when the caller closes the returned reader.
        /// </summary>
        public SqlDataReader ExecuteReader(string sql, CommandType commandType, SqlParameter[] parameters)
        {
            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand cmd = CreateCommand(sql, conn, commandType, parameters);
            conn.Open();
            try
            {
                return cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                conn.Close();
                throw;
            }
        }

        #endregion

        #region ExecuteScalar

        public object ExecuteScalar(string sql)
        {
            return ExecuteScalar(sql, CommandType.Text, null);
        }

        public object ExecuteScalar(string sql, CommandType commandType)
        {
            return ExecuteScalar(sql, commandType, null);
        }

        /// <summary>
        /// Returns null when the query yields no rows, and DBNull when the first cell is NULL.
        /// </summary>
        public object ExecuteScalar(string sql, CommandType commandType, SqlParameter[] parameters)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            using (SqlCommand command = CreateCommand(sql, connection, commandType, parameters))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        #endregion

        #region SqlConn

        /// <summary>
        /// Throws when the server cannot be reached.
        /// </summary>
        public void TestDBConn()
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
            }
        }

        #endregion

        #region ExecuteNonQuery

        public int ExecuteNonQuery(string sql)
        {
            return ExecuteNonQuery(sql, CommandType.Text, null);
        }

        public int ExecuteNonQuery(string sql, CommandType commandType)
        {
            return ExecuteNonQuery(sql, commandType, null);
        }

        /// <summary>
        /// Returns the number of rows affected.
        /// </summary>
        public int ExecuteNonQuery(string sql, CommandType commandType, SqlParameter[] parameters)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            using (SqlCommand command = CreateCommand(sql, connection, commandType, parameters))
            {
                connection.Open();
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs a restore script (it switches to master itself); false when SQL Server refuses it.
        /// </summary>
        public bool DataBaseRestore(string sql)
        {
            try
            {
                ExecuteNonQuery(sql);
                return true;
            }
            catch (SqlException)
            {
                return false;
            }
        }

        private static SqlCommand CreateCommand(string sql, SqlConnection conn, CommandType commandType, SqlParameter[] parameters)
        {
            SqlCommand cmd = new SqlCommand(sql, conn);
            cmd.CommandType = commandType;
            if (parameters != null)
            {
                cmd.Parameters.AddRange(parameters);
            }
            return cmd;
        }

        #endregion

        #region GetSchema

        public DataTable GetTables()
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                return conn.GetSchema("Tables");
            }
        }

        #endregion

        #region Transaction

        public void ExecuteSqlTran(ArrayList SqlList)
        {
            RunTran(SqlList);
        }

        /// <summary>
        /// Same as ExecuteSqlTran but returns true on commit; failure throws.
        /// </summary>
        public bool ExecuteSqlTran_1(ArrayList SqlList)
        {
            RunTran(SqlList);
            return true;
        }

        public void ExecuteSqlTran(List<string> SqlList)
        {
            RunTran(SqlList);
        }

        /// <summary>
        /// The statements that a transaction runs: entries of one character or less after trimming are skipped.
        /// </summary>
        private static List<string> TranStatements(IList SqlList)
        {
            List<string> list = new List<string>();
            foreach (object sql in SqlList)
            {
                string strsql = sql.ToString();
                if (strsql.Trim().Length > 1)
                {
                    list.Add(strsql);
                }
            }
            return list;
        }

        /// <summary>
        /// Runs every statement in one transaction: all commit or, on a SqlException, all roll back.
        /// </summary>
        private void RunTran(IList SqlList)
        {
            List<string> statements = TranStatements(SqlList);
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                SqlTransaction tx = conn.BeginTransaction();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                cmd.Transaction = tx;
                try
                {
                    foreach (string strsql in statements)
                    {
                        cmd.CommandText = strsql;
                        cmd.ExecuteNonQuery();
                    }
                    tx.Commit();
                }
                catch (SqlException)
                {
                    tx.Rollback();
                    throw;
                }
            }
        }

        #endregion

        #region SaveData

        /// <summary>
        /// The select text lets SqlCommandBuilder generate insert, update and delete commands; it
        /// needs the select to return a primary key or unique column.
        /// </summary>
        public void SaveDataTableToDB(string sql, DataTable dt)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                SqlDataAdapter Adp = new SqlDataAdapter(sql, conn);
                SqlCommandBuilder Builder = new SqlCommandBuilder(Adp);
                Adp.Update(dt);
            }
        }

        /// <summary>
        /// Writes changed rows of the table back, then repaints the grid.
        /// </summary>
        public void SaveDgvChg(string sql, DataTable dt, DataGridView dgv)
        {
            SaveDataTableToDB(sql, dt);
            dgv.Update();
        }

        public void SaveDgvChg(string sql, DataTable dt)
        {
            SaveDataTableToDB(sql, dt);
        }

        #endregion
    }
}

namespace AutoScale.dbHelper
{
    /// <summary>
    /// The name under which part of the DAL reaches dbHelper.DB.
    /// </summary>
    public class DB : global::dbHelper.DB
    {
        public DB() { }
        public DB(string DBIP) : base(DBIP) { }
        public DB(string connstring, string DBIP) : base(connstring, DBIP) { }
    }

    /// <summary>
    /// The DB that D_ApiService uploads from.
    /// </summary>
    public class DB_ApiSrv : DB { }
}
