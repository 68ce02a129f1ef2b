/*
 * Reads login and card-user data from SQL Server and writes card-user records, building every
 * statement as a formatted string run through the shared DB helper. EscapeSql is applied to each
 * text value before it is placed inside a quoted SQL literal. A card login would typically call
 * ISGetCardNO first and pass the answer to UserInformation as isTure, so that a new card gets an
 * INSERT and a known card gets an UPDATE. SelectNorsanoUser and GetLoginInfos read those stored
 * rows back, by card number and by user ID.
 */
using AutoScale.MESApi;
using AutoScale.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using UserAuthority.Common;
using UserAuthority.dbHelper;


namespace UserAuthority.DAL
{
    public class D_Login : D_Common
    {
        private DB db = new DB();

        /// <summary>
        /// Doubles each single quote so a value like O'Brien becomes O''Brien, which SQL Server
        /// reads as one quote inside the literal; null stays null, and string.Format then inserts
        /// it as an empty string.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// The left join still returns a user who has no group mapping, with UserGroupNo null, and
        /// returns one row per group for a user in several groups. The caller owns the returned
        /// reader.
        /// </summary>
        public SqlDataReader GetLoginInfo(string sUser)
        {
            SqlDataReader sqlDataReader = db.ExecuteReader(string.Format(@"
 select UserNo,t1.UserName,Password,UserNickName,t2.UserGroupNo from t_SYS_User t1
 left join t_SYS_UserGroupMapping t2 
 on t1.UserName=t2.UserName
  where t1.UserName='{0}' and t1.IsValid=1", EscapeSql(sUser)));

            return sqlDataReader;
        }
        /// <summary>
        /// Looks up the stored card-login record by UserID rather than by card number, so one row
        /// comes back for each card saved under that user.
        /// </summary>
        public SqlDataReader GetLoginInfos(string sUser)
        {
            SqlDataReader sqlDataReader = db.ExecuteReader(string.Format(@"SELECT [IcNo],[UserID],[UserName],[GroupNo] ,[Roles],[WorkAreas],[PlantAreas],[Factorys] ,[WorkShops] ,[MESMachineID] ,[IsSuccess],[ErrMsg] ,[Notes],[CreateTime]
           FROM [t_SYS_NorsanoUser] where UserID='{0}'", EscapeSql(sUser)));

            return sqlDataReader;
        }
        public DataTable GetUser()
        {
            try
            {
                StringBuilder strSqlcmd = new StringBuilder();
                // Users with no group mapping are dropped, because their null UserGroupNo makes
                // "!= 'sa'" unknown rather than true. A user in 'sa' and in another group still
                // appears through the other row, and DISTINCT merges repeats.
                strSqlcmd.AppendLine(@"
    select distinct t1.UserName from t_sys_user t1
    left join t_SYS_UserGroupMapping t2 
    on t1.UserName=t2.UserName
    where t2.UserGroupNo != 'sa'
");
                return db.ExecuteDataTable(strSqlcmd.ToString());
            }
            catch
            {
                // A bare throw rethrows the same exception with its stack trace unchanged, so this
                // catch adds nothing beyond the try body.
                throw;
            }
        }
        public void AddDefault(string UserGroupNo)
        {
            StringBuilder strSqlcmd = new StringBuilder();
            // Copies every authority row of the default group to the new group, stamped with the
            // current time. If no group has IsDefault=1, the subquery gives NULL and no rows are
            // inserted. If several do, TOP(1) without ORDER BY picks any one of them.
            strSqlcmd.AppendFormat(@"
    insert into [t_SYS_UserGroupAuthority] (
    [UserGroupNo]
      ,[MenuNo]
      ,[AuthNo]
      ,[Notes]
      ,[CreateTime]
      ,[AuthType] ) select 
    '{0}'
      ,[MenuNo]
      ,[AuthNo]
      ,[Notes]
      ,getdate()
      ,[AuthType]
 from t_SYS_UserGroupAuthority where UserGroupNo = (
    select top(1) UserGroupNo from t_SYS_UserGroup where IsDefault=1
)
", EscapeSql(UserGroupNo));
            db.ExecuteNonQuery(strSqlcmd.ToString());
        }
        public bool ISGetCardNO(string CardNo)
        {
            try
            {
                StringBuilder strSqlcmd = new StringBuilder();
                // AppendLine ends the first part with a newline, so "where" is not glued to the
                // table name.
                strSqlcmd.AppendLine(" select count(id)  FROM [dbo].[t_SYS_NorsanoUser]");
                strSqlcmd.AppendFormat("where [IcNo] = '{0}'",  EscapeSql(CardNo));

                // ExecuteScalar returns the COUNT, which is parsed back to int; any matching row
                // makes the card count as known.
                return int.Parse(this.db.ExecuteScalar(strSqlcmd.ToString()).ToString()) > 0;
                
            }
            catch
            {
                throw;
            }
        }
        public void UserInformation(string cardNo, IcUserModel iu, string MESMachineID,bool isTure)
        {
            try
            {
                StringBuilder strSqlcmd = new StringBuilder();
                // Allowed roles come from the comma-separated Mtd.RoleList. For example, with
                // "A,B" and a user holding [A, C], C is removed below and Roles is stored as "A".
                List<string> roles = new List<string>(UserAuthority.Common.Mtd.RoleList.Split(','));
                // Walks backwards so removing an item does not shift the indexes still to be
                // visited. This loop also changes the caller's RoleList. A null RoleList is
                // skipped here.
                for (int i = (iu.RoleList == null ? 0 : iu.RoleList.Count) - 1; i >= 0; i--)
                {
                    if (!roles.Contains(iu.RoleList[i]))
                    {
                        iu.RoleList.Remove(iu.RoleList[i]);
                    }
                }
                // A null list is stored as an empty string rather than NULL, and the same holds
                // for the other list columns below.
                var roleList = iu.RoleList == null ? string.Empty : string.Join(",", iu.RoleList);
                // isTure false means the card has no row yet, so an INSERT is built. Otherwise the
                // existing row keyed by IcNo is overwritten.
                if (!isTure)
                {
                    strSqlcmd.AppendLine("INSERT INTO [dbo].[t_SYS_NorsanoUser]([IcNo],[UserID],[UserName],[GroupNo] ,[Roles],[WorkAreas],[PlantAreas] ,[Factorys] ,[WorkShops],[MESMachineID],[IsSuccess]) ");
                    strSqlcmd.AppendLine(string.Format(@"VALUES('{0}','{1}','{2}','{3}','{4}','{5}'", EscapeSql(cardNo), EscapeSql(iu.UserID), EscapeSql(iu.UserName),
                                   EscapeSql(iu.GroupNo), EscapeSql(roleList), EscapeSql(iu.WorkAreaList == null ? string.Empty : string.Join(",", iu.WorkAreaList))));
                    // This completes the VALUES list begun on the previous statement; the two
                    // parts together supply the eleven values matching the eleven columns named in
                    // the INSERT.
                    strSqlcmd.AppendLine(string.Format(@",'{0}','{1}','{2}','{3}','{4}')",
                       EscapeSql(iu.PlantAreaList == null ? string.Empty : string.Join(",", iu.PlantAreaList)),
                       EscapeSql(iu.FactoryList == null ? string.Empty : string.Join(",", iu.FactoryList)),
                       EscapeSql(iu.WorkShopList == null ? string.Empty : string.Join(",", iu.WorkShopList)),
                       EscapeSql(MESMachineID), iu.ResponseIsSuccess));
                }
                else
                {
                    // Every column except IcNo is replaced, and UpdateTime takes DateTime.Now
                    // formatted as text by string.Format.
                    strSqlcmd.AppendLine(string.Format(@"UPDATE [dbo].[t_SYS_NorsanoUser] SET [UserID] = '{0}',[UserName] = '{1}',[GroupNo] = '{2}',[Roles] = '{3}',[WorkAreas] = '{4}' ,[PlantAreas] = '{5}' ,[Factorys] = '{6}',[WorkShops] ='{7}'
                   ,[MESMachineID] = '{8}',[IsSuccess] ='{9}' ,UpdateTime = '{10}'WHERE  IcNo = '{11}' ", EscapeSql(iu.UserID), EscapeSql(iu.UserName),
                   EscapeSql(iu.GroupNo), EscapeSql(roleList),
                   EscapeSql(iu.WorkAreaList == null ? string.Empty : string.Join(", ", iu.WorkAreaList)),
                   EscapeSql(iu.PlantAreaList == null ? string.Empty : string.Join(",", iu.PlantAreaList)),
                   EscapeSql(iu.FactoryList == null ? string.Empty : string.Join(",", iu.FactoryList)), EscapeSql(iu.WorkShopList == null ? string.Empty : string.Join(",", iu.WorkShopList)),
                   EscapeSql(MESMachineID), iu.ResponseIsSuccess, DateTime.Now, EscapeSql(cardNo)));
                }
                
                this.db.ExecuteNonQuery(strSqlcmd.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 查询lesso用户
        /// </summary>
        /// <param name="CardNo"></param>
        /// <returns></returns>
        public DataTable SelectNorsanoUser(string CardNo)
        {
            try
            {
                StringBuilder strSqlcmd = new StringBuilder();
                // Returns every column of the card's row; an unknown card gives a table with no
                // rows.
                strSqlcmd.AppendLine(string.Format(@"select * from [dbo].[t_SYS_NorsanoUser] where IcNo = '{0}'  ", EscapeSql(CardNo)));
                return this.db.ExecuteDataTable(strSqlcmd.ToString());
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
