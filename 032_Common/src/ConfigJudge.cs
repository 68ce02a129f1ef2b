/*
 * Decides whether an empty-bucket reset is due, from a mode string such as "EveryWeek_2" and the
 * first row of a "dec" table loaded from judgeConfig.xml in the application folder. The static
 * constructor loads that XML once into a shared DataSet. GetEmptyBucketCheckScaleMode reads that
 * row's isEnd flag and date. SaveEmptyBucketCheckScaleMode overwrites both fields and rewrites the
 * file, so later checks see the new values without reloading. Any exception in either method gives
 * false.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Text.RegularExpressions;
using System.IO;

namespace Common
{
    /// <summary>
    /// 判断方式：每天，每周，每月，每年，总是，每分钟
    /// 方便用户进行判断
    /// </summary>
    public class ConfigJudge
    {
        //空桶清零配置信息
        private static DataSet ds=new DataSet();
        /// <summary>
        /// 构造函数，初始化配置文件
        /// </summary>
        static ConfigJudge()
        {
            
            // If the file is absent the DataSet stays empty, so every later check and save returns
            // false.
            if (File.Exists(Application.StartupPath + @"\judgeConfig.xml"))
            {
                ds.ReadXml(Application.StartupPath + @"\judgeConfig.xml");
            }
        }

        /// <summary>
        /// 获取调判断配置文件
        /// </summary>
        /// <param name="EmptyBucketCheckScaleMode">空桶清零校验方式</param>
        /// <returns></returns>
        public static bool GetEmptyBucketCheckScaleMode(string EmptyBucketCheckScaleMode)
        {
            bool IsOK = false;
            try
            {
                // The pattern is not anchored, so it only requires some word characters, an
                // underscore and digits somewhere in the string; a bare "Always" fails it and
                // returns false.
                Regex r = new Regex(@"(\w+)(_)([0-9]+)");
                if (r.IsMatch(EmptyBucketCheckScaleMode) && ds.Tables.Count > 0 && ds.Tables.Contains("dec") && ds.Tables["dec"].Rows.Count > 0)
                {
                    // The mode is the text before the first underscore; a mode not listed below
                    // leaves IsOK false.
                    string checkTxt = EmptyBucketCheckScaleMode.Substring(0, EmptyBucketCheckScaleMode.IndexOf("_"));
                    int checkTime = 0;
                    switch (checkTxt)
                    {
                        // Returns false without reading the stored row.
                        case "Always":
                            IsOK = false;
                            break;
                        case "EveryDay":
                            //如果标志已结束执行空桶初始化操作
                            if (ds.Tables["dec"].Rows[0]["isEnd"].ToString().Trim() == "true")
                                IsOK = true;
                            break;
                        case "EveryMinute":
                            //如果时间超过设定小时数执行空桶初始化操作
                            if (ds.Tables["dec"].Rows[0]["isEnd"].ToString().Trim() == "true")
                            {
                                IsOK = true;
                                break;
                            }
                            // The number after the underscore is compared as hours: with
                            // "EveryMinute_3" and a stored date 4 hours ago, TotalHours is 4 > 3,
                            // so the result is true. A non-numeric suffix or unparsable date
                            // throws and yields false.
                            checkTime = Int32.Parse(EmptyBucketCheckScaleMode.Substring(EmptyBucketCheckScaleMode.IndexOf("_") + 1));
                            DateTime dDate = DateTime.Parse(ds.Tables["dec"].Rows[0]["date"].ToString().Trim());
                            TimeSpan tt = DateTime.Now - dDate;
                            if (tt.TotalHours > checkTime)
                                IsOK = true;
                            break;
                        case "EveryWeek":
                            if (ds.Tables["dec"].Rows[0]["isEnd"].ToString().Trim() == "true")
                            {
                                IsOK = true;
                                break;
                            }
                            checkTime = Int32.Parse(EmptyBucketCheckScaleMode.Substring(EmptyBucketCheckScaleMode.IndexOf("_") + 1));
                            DateTime dDate1 = DateTime.Parse(ds.Tables["dec"].Rows[0]["date"].ToString().Trim());
                            TimeSpan tt1 = DateTime.Now - dDate1;
                            // Days counts whole elapsed days and the test is inclusive, so
                            // "EveryWeek_7" turns true once 7 full days have passed.
                            if (tt1.Days >= checkTime)
                                IsOK = true;
                            break;
                        case "EveryMonth":
                            if (ds.Tables["dec"].Rows[0]["isEnd"].ToString().Trim() == "true")
                            {
                                IsOK = true;
                                break;
                            }
                            checkTime = Int32.Parse(EmptyBucketCheckScaleMode.Substring(EmptyBucketCheckScaleMode.IndexOf("_") + 1));
                            DateTime dDate2 = DateTime.Parse(ds.Tables["dec"].Rows[0]["date"].ToString().Trim());
                            // This counts calendar month changes, not elapsed time: a date in
                            // month 3 checked in month 5 of the same year gives 2, which is true
                            // only when N is 0 or 1.
                            if (DateTime.Now > dDate2 && (DateTime.Now.Year - dDate2.Year) * 12 + DateTime.Now.Month - dDate2.Month > checkTime)
                                IsOK = true;
                            break;
                        case "EveryYear":
                            if (ds.Tables["dec"].Rows[0]["isEnd"].ToString().Trim() == "true")
                            {
                                IsOK = true;
                                break;
                            }
                            checkTime = Int32.Parse(EmptyBucketCheckScaleMode.Substring(EmptyBucketCheckScaleMode.IndexOf("_") + 1));
                            DateTime dDate3 = DateTime.Parse(ds.Tables["dec"].Rows[0]["date"].ToString().Trim());
                            // Only the difference in calendar years counts, and it must exceed N;
                            // with N at 0, any later year qualifies.
                            if (DateTime.Now > dDate3 && DateTime.Now.Year - dDate3.Year > checkTime)
                                IsOK = true;
                            break;
                    }
                }
                return IsOK;
            }
            catch (Exception)
            {
                 return false;
            }
        }

        /// <summary>
        /// 保存配置信息
        /// </summary>
        /// <param name="IsOK"></param>
        /// <returns></returns>
        public static bool SaveEmptyBucketCheckScaleMode(bool IsOK)
        {
            try
            {
                if (ds.Tables.Count > 0 && ds.Tables.Contains("dec") && ds.Tables["dec"].Rows.Count>0)
                {
                    //保存标志是否结束
                    ds.Tables["dec"].Rows[0]["isEnd"] = IsOK? "false":"true";
                    //保存执行操作时间
                    ds.Tables["dec"].Rows[0]["date"] = DateTime.Now.ToString();

                    ds.WriteXml(Application.StartupPath + @"\judgeConfig.xml");
                    return true;
                }
                // With no "dec" row nothing is changed or saved.
                return false;
            }
            catch (Exception) { 
                return false;
            }
        }
    }
}
