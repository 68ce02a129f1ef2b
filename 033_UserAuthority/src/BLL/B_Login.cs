/*
 * Signs users in two ways: a user name and password checked against the database, or a card swipe
 * checked first through a remote user API and, when that call fails or reports failure, against
 * locally stored card data. A successful login writes the user's details and a list of quoted
 * roles into static fields on Mtd, which other classes read as the current session. The card path
 * also handles screen unlock: after the same user and machine checks, it tests whether the user's
 * roles hold the Unlock authority on menu M037 and does not save a session. Password login also
 * rewrites a small file under the roaming application-data folder that stores the user name and,
 * optionally, an encrypted password, and LoadUserAccount reads that file back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UserAuthority;
using UserAuthority.Common;
using System.Threading.Tasks;
using System.Windows.Forms;
using AutoScale.MESApi;
using AutoScale.Model;
using System.Data;
using System.Data.SqlClient;
using UserAuthority.DAL;
using UserAuthority.Model;
using System.IO;
using UserAuthority.FormsStyle2;
using Log = global::Common.Log;

namespace UserAuthority.BLL
{
    public class B_Login
    {
        /// <summary>
        /// ChkLogin and the card paths all query user and card data through this one D_Login.
        /// </summary>
        private D_Login dlg = new D_Login();

        /// <summary>
        /// Returns true or throws; it never returns false, because every failed check raises an
        /// Exception whose Source names the kind of failure and whose Message comes from
        /// pFrm.dtLang. isFingerChk skips only the password comparison, not the user lookup or the
        /// role checks.
        /// </summary>
        public bool ChkLogin(string sUser, string sPwd, bool UserChkd, bool PwdChkd, frm_template pFrm, bool isFingerChk = false)
        {
            bool rst = false;
            Mtd mtd = new Mtd();

            // The reader can return several rows for one user, one per role; the first row
            // supplies the profile, and the loop further down reads the rest only to collect their
            // roles.
            SqlDataReader dr = dlg.GetLoginInfo(sUser);

            if (dr.Read())
            {
                // A user whose first row has no group is rejected before any password check; the
                // message comes from language key 000, with a built-in text if that key is
                // missing.
                if (string.IsNullOrWhiteSpace(dr["UserGroupNo"].ToString()))
                {
                    DataRow[] rows = pFrm.dtLang.Select("ControlName='000'");
                    string msg = rows.Length > 0 ? rows[0]["ControlText"].ToString() : "用户名未添加角色！";
                    Exception ex = new Exception(msg);
                    ex.Source = "CardNo isn't valid";
                    throw ex;
                }
                // Only the first row's group is checked for menus here, so roles on later rows do
                // not receive the default menus.
                string roles = dr["UserGroupNo"].ToString();
                B_Auth ba = new B_Auth();
                DataTable dtAuth = ba.GetRoleAuthMenuByRole(roles);
                // A role with no menu rows gets all defaults in one AddDefault call; otherwise
                // each of M005, M031 and M032 that is missing is added separately. These writes
                // run before the password is compared, so they happen even when the login then
                // fails.
                if (dtAuth.Rows.Count <= 0)
                {
                    //默认添加M005 M031 M032  
                    dlg.AddDefault(roles);
                }
                else
                {
                    // Select filters the table returned by GetRoleAuthMenuByRole in memory, using
                    // its MenuNo column.
                    DataRow[] M005 = dtAuth.Select($@"MenuNo='M005'");
                    if (!(M005.Count() > 0))
                    {
                        B_Management bm = new B_Management();
                        // Uses UpdateGroupMenu's default type of 1.
                        bm.UpdateGroupMenu(roles, "M005");
                    }

                    DataRow[] M031 = dtAuth.Select($@"MenuNo='M031'");
                    if (!(M031.Count() > 0))
                    {
                        B_Management bm = new B_Management();
                        bm.UpdateGroupMenu(roles, "M031");
                    }

                    DataRow[] M032 = dtAuth.Select($@"MenuNo='M032'");
                    if (!(M032.Count() > 0))
                    {
                        B_Management bm = new B_Management();
                        bm.UpdateGroupMenu(roles, "M032");
                    }
                }

                // The stored Password column is compared with mtd.MD5 applied to the typed text,
                // so the column must hold that same encoding. When isFingerChk is set, a mismatch
                // is ignored and login continues.
                if (dr["Password"].ToString() != mtd.MD5(sPwd))
                {
                    if (!isFingerChk)
                    {
                        DataRow[] rows = pFrm.dtLang.Select("ControlName='W0067'");
                        string msg = rows.Length > 0 ? rows[0]["ControlText"].ToString() : "无效密码！";
                        Exception ex = new Exception(msg);
                        ex.Source = "password isn't valid";
                        throw ex;
                    }
                }
                // The session fields on Mtd change only from here on, so any check that throws
                // above leaves the previous session's values in place.
                Mtd.UserNo = dr["UserNo"].ToString();
                Mtd.UserName = dr["UserName"].ToString();
                Mtd.UserGroupNo = dr["UserGroupNo"].ToString();
                Mtd.UserNickName = dr["UserNickName"].ToString();

                // The stored password value is kept in the session, not the typed text.
                Mtd.PasswordEncrypt = dr["Password"].ToString();
                Mtd.LoginTime = DateTime.Now;

                //只存储数据库用户角色
                Mtd.UserRoles = "'" + dr["UserGroupNo"].ToString().Replace("'", "''") + "'";

                // Each further row appends its group in the same form, with single quotes doubled
                // in SQL-literal style; for example, groups G1 and G'2 give 'G1','G''2'.
                while (dr.Read())
                {
                    Mtd.UserRoles = Mtd.UserRoles + ",'" + dr["UserGroupNo"].ToString().Replace("'", "''") + "'";
                }
                rst = true;
                dr.Close();
            }
            else
            {
                // No row for this user name: the message comes from language key W0626.
                DataRow[] rows = pFrm.dtLang.Select("ControlName='W0626'");
                var msg = rows.Length > 0 ? rows[0]["ControlText"].ToString() : "用户名不存在！";

                Exception ex = new Exception(msg);
                ex.Source = "username doesn't exists";
                throw ex;
            }
            // The remembered-account file is rewritten after every successful login. It holds
            // "user|encrypted password" when both boxes are checked, "user|" when only the user
            // box is checked, and an empty string when UserChkd is false, which clears whatever
            // was saved before.
            try
            {
                StringBuilder _sb = new StringBuilder();
                if (UserChkd)
                {
                    _sb.Append(sUser);
                    _sb.Append("|");
                    if (PwdChkd)
                    {
                        // LoadUserAccount decrypts with the same key literal, so the two literals
                        // must match.
                        _sb.Append(Mtd.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", sPwd));
                    }
                }
                else
                {
                    _sb.Append("");
                }
                SaveUserAccount(_sb);
            }
            catch (Exception ex)
            {
                dr.Close();
                throw ex;
            }

            return rst;
        }

        /// <summary>
        /// Writes the whole builder text to Conf.dat in a fixed subfolder of the roaming
        /// application-data folder, creating the folder and the file first when they are missing.
        /// </summary>
        public void SaveUserAccount(StringBuilder sb)
        {
            string ap_path = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\PYMES.BELLATIA_V5";  //获取App路径 
            string cfg = "Conf.dat";
            if (!Directory.Exists(ap_path))
                Directory.CreateDirectory(ap_path);

            ap_path = ap_path + "\\" + cfg;

            if (!File.Exists(ap_path))
            {
                FileStream FileCfg = new FileStream(ap_path, FileMode.Create, FileAccess.Write);
                FileCfg.Close();
            }

            // StreamWriter(path) truncates the file instead of appending to it, and the finally
            // block closes the writer so the text is flushed even if Write throws.
            StreamWriter sw = new StreamWriter(ap_path);
            try
            {
                sw.Write(sb.ToString());
            }
            catch
            {
                throw;
            }
            finally
            {
                sw.Close();
            }
        }

        /// <summary>
        /// Reads only the first line and splits it on |: the part before is the user name, and the
        /// part after is decrypted with the key that SaveUserAccount used. A missing file or an
        /// empty file gives two empty strings.
        /// </summary>
        public void LoadUserAccount(ref string sUser, ref string sPwd)
        {
            string ap_path = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\PYMES.BELLATIA_V5\Conf.dat";  //获取App路径

            if (!File.Exists(ap_path))
            {
                sUser = string.Empty;
                sPwd = string.Empty;
            }
            else
            {
                StreamReader sr = new StreamReader(ap_path);
                try
                {
                    string szTemp = sr.ReadLine();
                    // ReadLine returns null for an empty file, which is what SaveUserAccount
                    // leaves when the user name was not to be remembered.
                    if (szTemp == null)
                    {
                        sUser = string.Empty;
                        sPwd = string.Empty;
                        return;
                    }
                    string[] szSubTmp = szTemp.Split('|');
                    sUser = szSubTmp[0].ToString();
                    sPwd = Mtd.Decrypt("ENCRYPTION_KEY_PLACEHOLDER", szSubTmp[1].ToString());
                }
                catch
                {
                    throw;
                }
                finally
                {
                    // The finally block also runs after the early return above, so the reader is
                    // closed on every path.
                    sr.Close();
                }
            }
        }

        public DataTable GetUser()
        {
            try
            {
                return dlg.GetUser();
            }
            catch
            {
                throw;
            }
        }

        //通過用戶戶賬號獲取角色
        public string GetUserGroupNoByUserNo(string sUser)
        {
            // Returns the first row's group, or an empty string when the user is unknown or the
            // lookup throws, because the catch below swallows every exception.
            string UserGroupNo = string.Empty;
            try
            {
                // The using block disposes the reader whether or not a row was read.
                using (SqlDataReader dr = dlg.GetLoginInfo(sUser))
                if (dr.Read())
                {
                    UserGroupNo = dr["UserGroupNo"].ToString();
                }

            }
            catch
            {

            }

            return UserGroupNo;
        }


        public bool ISGetCardNO(string CardNo)
        {
            try
            {
                // In the card-login path, this result becomes the IsTrue flag passed to
                // D_Login.UserInformation.
                return dlg.ISGetCardNO(CardNo);
            }
            catch
            {
                throw;
            }
        }

        //-----------------AutoRun授权刷卡登录、刷卡解锁    C#-----------------
        //刷卡登录或解锁流程：
        //通过刷卡接口获取卡对应的人员信息 -> 再验证人员名下的机台数据与本机机台信息是否匹配 -> 匹配则依系统参数授权判断刷卡解锁权限

        //从MES获取用户信息
        public void UserInformation(string cardNo, IcUserModel iu, string MESMachineID,
    bool IsTrue)
        {
            try
            {
                dlg.UserInformation(cardNo, iu, MESMachineID, IsTrue);
            }
            catch
            {
                throw;
            }
        }
        public DataTable SelectNorsanoUser(string CardNo)
        {
            try
            {
                // OfflineLoginisSuccess reads the columns MESMachineID, UserID, GroupNo, UserName
                // and Roles from this table and uses only its first row.
                return dlg.SelectNorsanoUser(CardNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 验证用户信息 
        /// </summary>
        /// <param name="CardNo"></param>
        /// <param name="IsLogin"></param>
        /// <returns></returns>
        public async Task<bool> VerifyUser(string CardNo, bool IsLogin)
        {
            string roles = string.Empty;
            bool pass = false;
            // The model starts empty, so its success flag can still be set when the API call
            // throws.
            IcUserModel ium = new IcUserModel();

            ArrayList arr = new ArrayList();
            try
            {
                arr.Add("获取用户信息");
                Log.GetIns().WriteReadmeLog(arr, Log.LogType.REMARK, "UserLogin");
                // Any exception from the remote lookup, including a failed connection, is logged
                // and turned into ResponseIsSuccess = false, which sends the swipe to the offline
                // check instead of failing.
                ium = await HttpHelper.GetUserByIcNo(UserAuthority.Common.Mtd.UserAuthApi, CardNo);
            }
            catch (Exception ex)
            {
                arr.Clear();
                arr.Add($@"刷卡认证接口连接异常：{ex.Message}");
                Log.GetIns().WriteReadmeLog(arr, Log.LogType.REMARK, "UserLogin");
                ium.ResponseIsSuccess = false;
            }

            arr.Clear();
            arr.Add($@"用户信息返回值 ResponseIsSuccess:{ium.ResponseIsSuccess})");
            Log.GetIns().WriteReadmeLog(arr, Log.LogType.REMARK, "UserLogin");
            // The API's own success flag also decides the path: a reply with ResponseIsSuccess
            // false falls back to local data as well.
            if (ium.ResponseIsSuccess)
            {
                arr.Clear();
                arr.Add($@"MES用户{(IsLogin == true ? "登录" : "解锁")}");
                Log.GetIns().WriteReadmeLog(arr, Log.LogType.REMARK, "UserLogin");
                // Both branches either return a result or throw an Exception marked as a card
                // problem; VerifyUser does not catch those exceptions, so they reach the caller.
                pass = MESLoginisSuccess(CardNo, ium, IsLogin);
            }
            else
            {
                arr.Clear();
                arr.Add($@"离线{(IsLogin == true ? "登录" : "解锁")}");
                Log.GetIns().WriteReadmeLog(arr, Log.LogType.REMARK, "UserLogin");
                pass = OfflineLoginisSuccess(CardNo, IsLogin);
            }

            return pass;
        }

        /// <summary>
        /// 校验卡号信息
        /// </summary>
        /// <param name="ium"></param>
        public void userIsNull(IcUserModel ium)
        {
            ArrayList arr = new ArrayList();
            try
            {

                // The checks run in this order: missing UserID, null RoleList, then roles that are
                // empty after joining or unknown to the database. Each failure logs its message
                // and throws with Source "CardNo isn't valid".
                if (string.IsNullOrWhiteSpace(ium.UserID))
                {
                    string msg = $@"该卡无用户信息！";
                    arr.Clear();
                    arr.Add(msg);
                    Log.GetIns().WriteReadmeLog(arr, Log.LogType.REMARK, "UserLogin");
                    Exception ex = new Exception(msg);
                    ex.Source = "CardNo isn't valid";
                    throw ex;
                }

                if (ium.RoleList == null)
                {
                    string msg = $@"该卡无角色信息！";
                    arr.Clear();
                    arr.Add(msg);
                    Log.GetIns().WriteReadmeLog(arr, Log.LogType.REMARK, "UserLogin");
                    Exception ex = new Exception(msg);
                    ex.Source = "CardNo isn't valid";
                    throw ex;
                }

                B_Api ba = new B_Api();
                // An empty RoleList joins to an empty string and reaches the else branch, so it is
                // rejected the same way as unknown roles.
                string roles = string.Join(",", ium.RoleList);
                if (!string.IsNullOrWhiteSpace(roles))
                {
                    // GroupNo turns roles A,B into 'A','B', the form UserGroupNoIsNull receives; a
                    // false result means the roles were not found.
                    if (!ba.UserGroupNoIsNull(this.GroupNo(roles)))
                    {
                        string msg = $@"该卡角色信息不存在！";
                        arr.Clear();
                        arr.Add(msg);
                        Log.GetIns().WriteReadmeLog(arr, Log.LogType.REMARK, "UserLogin");
                        Exception ex = new Exception(msg);
                        ex.Source = "CardNo isn't valid";
                        throw ex;
                    }
                }
                else
                {
                    string msg = $@"该卡角色信息不存在！";
                    arr.Clear();
                    arr.Add(msg);
                    Log.GetIns().WriteReadmeLog(arr, Log.LogType.REMARK, "UserLogin");
                    Exception ex = new Exception(msg);
                    ex.Source = "CardNo isn't valid";
                    throw ex;
                }

            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// 将角色名存储 在数据库里 对应的查
        /// </summary>
        /// <param name="UserGroupNo"></param>
        /// <returns></returns>
        public string GroupNo(string UserGroupNo)
        {
            // Example: "R1,R'2" gives 'R1','R''2'. Only commas split the roles, so spaces next to
            // a comma stay inside the quotes. Empty or whitespace-only input returns an empty
            // string.
            if (!string.IsNullOrWhiteSpace(UserGroupNo))
            {
                string[] roleStr = UserGroupNo.Split(',');
                for (int i = 0; i < roleStr.Length; i++)
                {
                    roleStr[i] = string.Format("'{0}'", roleStr[i].Replace("'", "''"));
                }
                return string.Join(",", roleStr);
            }
            else
            {
                return string.Empty;
            }

        }
        /// <summary>
        /// MES的登录流程
        /// </summary>
        /// <param name="CardNo"></param>
        /// <param name="ium"></param>
        /// <param name="IsLogin"></param>
        /// <returns></returns>
        public bool MESLoginisSuccess(string CardNo, IcUserModel ium, bool IsLogin)
        {
            ArrayList arr = new ArrayList();
            // The card's machine list must contain this station's Mtd.MESMachineID; the result
            // decides both the machine ID passed on and whether the swipe can succeed.
            bool pass = ium.MachineList.Contains(UserAuthority.Common.Mtd.MESMachineID);
            string MESMachineID = pass ? UserAuthority.Common.Mtd.MESMachineID : string.Empty;

            arr.Clear();
            arr.Add($@"机台号匹配:{pass},机台号:{MESMachineID}");
            Log.GetIns().WriteReadmeLog(arr, Log.LogType.REMARK, "UserLogin");

            // The card data is handed to the data layer before userIsNull validates it, and also
            // when the machine does not match, in which case an empty machine ID is passed.
            UserInformation(CardNo, MESMachineID, ium);
            // Missing-user and role errors are thrown here, before the machine result is acted on,
            // so they take priority over a machine mismatch.
            this.userIsNull(ium);
            if (pass)
            {
                // Login saves the session into Mtd; unlock checks the Unlock authority instead and
                // leaves the session unchanged.
                if (IsLogin)
                {
                    arr.Clear();
                    arr.Add($@"登录成功:{ium.UserID}");
                    Log.GetIns().WriteReadmeLog(arr, Log.LogType.REMARK, "UserLogin");
                    //用户信息保存
                    MtdUser(ium);
                    return pass;
                }
                else
                {
                    arr.Clear();
                    arr.Add($@"刷卡解锁验证");
                    Log.GetIns().WriteReadmeLog(arr, Log.LogType.REMARK, "UserLogin");
                    pass = CheckUserUnlock(ium);
                    arr.Clear();
                    arr.Add($@"解锁是否成功:{pass}");
                    Log.GetIns().WriteReadmeLog(arr, Log.LogType.REMARK, "UserLogin");
                    return pass;
                }
            }
            else
            {
                arr.Clear();
                arr.Add($@"卡号与当前机台不匹配");
                Log.GetIns().WriteReadmeLog(arr, Log.LogType.REMARK, "UserLogin");
                string msg = $@"卡号与当前机台不匹配！";

                // A machine mismatch always throws rather than returning false.
                throw (new Exception(msg) { Source = "CardNo isn't valid" });
            }
        }
        /// <summary>
        /// 获取数据库用户的信息
        /// </summary>
        /// <param name="CardNo"></param>
        /// <param name="MESMachineID"></param>
        /// <param name="ium"></param>
        public void UserInformation(string CardNo, string MESMachineID, IcUserModel ium)
        {
            try
            {
                // Checks whether the card number is already known and passes that flag, together
                // with the card data, to D_Login.
                bool IsTrue = this.ISGetCardNO(CardNo);

                dlg.UserInformation(CardNo, ium, MESMachineID, IsTrue);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// 刷卡解锁权限验证
        /// </summary>
        /// <param name="ium"></param>
        /// <returns></returns>
        public bool CheckUserUnlock(IcUserModel ium)
        {
            try
            {
                bool pass = true;
                string roles = string.Empty;
                // Roles are read from the Roles column of GetLoginInfos for the card's UserID, not
                // from ium.RoleList; if the user has no row, roles stays empty and GroupNo passes
                // an empty string on.
                using (SqlDataReader dr = dlg.GetLoginInfos(ium.UserID))
                if (dr.Read())
                {
                    roles = dr["Roles"].ToString();
                }

                B_Api ba = new B_Api();
                //數據庫中的用戶權限
                List<AuthModel> aList = ba.GetAuthByGroupNoMenuNos(this.GroupNo(roles), "M037");
                // Unlock is allowed only if some authority row for menu M037 has AuthNo exactly
                // "Unlock"; the == comparison is case-sensitive.
                if (!(aList.Where(w => w.AuthNo == "Unlock").Count() > 0))
                    pass = false;
                return pass;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 用户信息存储
        /// </summary>
        /// <param name="ium"></param>
        public void MtdUser(IcUserModel ium)
        {
            // A card session sets UserName to the card's UserID and, unlike ChkLogin, leaves
            // Mtd.UserNo and Mtd.PasswordEncrypt as they were.
            Mtd.UserName = ium.UserID;
            Mtd.UserGroupNo = ium.GroupNo;
            Mtd.UserNickName = ium.UserName;
            Mtd.LoginTime = DateTime.Now;

            string roles = string.Join(",", ium.RoleList);
            // UserRoles ends up in the same quoted, comma-separated format that ChkLogin builds.
            Mtd.UserRoles = this.GroupNo(roles);
        }
        /// <summary>
        /// 离线登录流程
        /// </summary>
        /// <param name="CardNo"></param>
        /// <param name="IsLogin"></param>
        /// <returns></returns>
        public bool OfflineLoginisSuccess(string CardNo, bool IsLogin)
        {
            ArrayList arr = new ArrayList();
            bool pass = false;

            // Only the first row is used. The stored MESMachineID must exactly equal the trimmed
            // Mtd.MESMachineID; the stored value itself is not trimmed.
            DataTable tb = SelectNorsanoUser(CardNo);
            if (tb.Rows.Count > 0)
            {
                // An empty stored machine ID is rejected outright, so a card stored with no
                // machine cannot sign in offline.
                if (string.IsNullOrWhiteSpace(tb.Rows[0]["MESMachineID"].ToString()) || !UserAuthority.Common.Mtd.MESMachineID.Trim().Equals(tb.Rows[0]["MESMachineID"].ToString()))
                {
                    string msg = $@"机台号不匹配！";
                    arr.Clear();
                    arr.Add(msg);
                    Log.GetIns().WriteReadmeLog(arr, Log.LogType.REMARK, "UserLogin");
                    Exception ex = new Exception(msg);
                    ex.Source = "CardNo isn't valid";
                    throw ex;
                }

                // The model is filled before the UserID and Roles checks, but nothing reads it
                // until those checks pass.
                IcUserModel ium = new IcUserModel();
                ium.UserID = tb.Rows[0]["UserID"].ToString();
                ium.GroupNo = tb.Rows[0]["GroupNo"].ToString();
                ium.UserName = tb.Rows[0]["UserName"].ToString();
                // Roles is stored as one comma-separated string; splitting it gives the same list
                // form that the API path joins.
                ium.RoleList = new List<string>(tb.Rows[0]["Roles"].ToString().Split(','));
                if (string.IsNullOrWhiteSpace(tb.Rows[0]["UserID"].ToString()))
                {
                    string msg = $@"该卡无用户信息！";
                    arr.Clear();
                    arr.Add(msg);
                    Log.GetIns().WriteReadmeLog(arr, Log.LogType.REMARK, "UserLogin");
                    Exception ex = new Exception(msg);
                    ex.Source = "CardNo isn't valid";
                    throw ex;
                }

                if (string.IsNullOrWhiteSpace(tb.Rows[0]["Roles"].ToString()))
                {
                    string msg = $@"该卡无角色信息！";
                    arr.Clear();
                    arr.Add(msg);
                    Log.GetIns().WriteReadmeLog(arr, Log.LogType.REMARK, "UserLogin");
                    Exception ex = new Exception(msg);
                    ex.Source = "CardNo isn't valid";
                    throw ex;
                }

                B_Api ba = new B_Api();

                // GroupNo quotes the raw Roles text directly, which gives the same result as
                // joining RoleList and then quoting it.
                if (!ba.UserGroupNoIsNull(this.GroupNo(tb.Rows[0]["Roles"].ToString())))
                {
                    string msg = $@"该卡角色信息不存在！";
                    arr.Clear();
                    arr.Add(msg);
                    Log.GetIns().WriteReadmeLog(arr, Log.LogType.REMARK, "UserLogin");
                    Exception ex = new Exception(msg);
                    ex.Source = "CardNo isn't valid";
                    throw ex;
                }

                // For login, pass stays true after the session is saved; for unlock it is replaced
                // by the result of the Unlock authority check.
                pass = true;

                if (IsLogin)
                {
                    arr.Clear();
                    arr.Add($@"登录成功:{ium.UserID}");
                    Log.GetIns().WriteReadmeLog(arr, Log.LogType.REMARK, "UserLogin");
                    MtdUser(ium);
                }
                else
                {
                    arr.Clear();
                    arr.Add($@"刷卡解锁验证");
                    Log.GetIns().WriteReadmeLog(arr, Log.LogType.REMARK, "UserLogin");
                    pass = CheckUserUnlock(ium);
                    arr.Clear();
                    arr.Add($@"解锁是否成功:{pass}");
                    Log.GetIns().WriteReadmeLog(arr, Log.LogType.REMARK, "UserLogin");
                }
            }
            else
            {
                arr.Clear();
                arr.Add($@"卡号在当前机台不存在");
                Log.GetIns().WriteReadmeLog(arr, Log.LogType.REMARK, "UserLogin");
                pass = false;

                // An unknown card throws when logging in, but when unlocking it only returns
                // false.
                if (IsLogin)
                {
                    string msg = $@"卡号在当前机台不存在！";
                    Exception ex = new Exception(msg);
                    ex.Source = "CardNo isn't valid";
                    throw ex;
                }
                else
                {
                    arr.Clear();
                    arr.Add($@"解锁是否成功:{pass}");
                    Log.GetIns().WriteReadmeLog(arr, Log.LogType.REMARK, "UserLogin");
                }
            }


            return pass;
        }
    }
}
