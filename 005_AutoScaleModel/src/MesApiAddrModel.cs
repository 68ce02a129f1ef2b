/*
 * Holds the MES connection settings in static properties shared by the whole process, filled from
 * the MesApiAddr section of the XML config. GetMESApiParam must run before these are read: until
 * then the strings are null and isMesLocalAddr is false. Only the first row of the section is
 * used, and a null or empty result leaves earlier values unchanged.
 */
using Common;

namespace AutoScale.Model
{
    public class MesApiAddrModel
    {
        /// <summary>
        /// [true：MES在本地]；[false：MES在远程]
        /// </summary>
        public static bool isMesLocalAddr { get; set; }
        /// <summary>
        /// MES本地URL
        /// </summary>
        public static string MesLocalAddr { get; set; }
        /// <summary>
        /// MES远程URL
        /// </summary>
        public static string MesRemoteAddr { get; set; }
        /// <summary>
        /// 定时获取工单
        /// </summary>
        public static string GetWoMesApi { get; set; }
        /// <summary>
        /// 手动获取工单
        /// </summary>
        public static string GetAllWoMesApi { get; set; }
        /// <summary>
        /// 上传工单完成数量
        /// </summary>
        public static string UploadWoMesApi { get; set; }

        /// <summary>
        /// 从config中获取MES网址参数
        /// </summary>
        public static void GetMESApiParam()
        {
            try
            {
                var dt = XMLHelper.GetXmlToDataTable("MesApiAddr");
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Only the exact text "Y" selects the local address; "y", "Yes" or an empty
                    // value selects the remote one.
                    isMesLocalAddr = dt.Rows[0]["isMesLocalAddr"].ToString() == "Y";
                    MesLocalAddr = dt.Rows[0]["MesLocalAddr"].ToString();
                    MesRemoteAddr = dt.Rows[0]["MesRemoteAddr"].ToString();
                    GetWoMesApi = dt.Rows[0]["GetWoMesApi"].ToString();
                    UploadWoMesApi = dt.Rows[0]["UploadWoMesApi"].ToString();
                    GetAllWoMesApi = dt.Rows[0]["GetAllWoMesApi"].ToString();
                }
            }
            catch
            {
                // Rethrows as is, so a failed config read or a missing column reaches the caller
                // with its original stack trace.
                throw;
            }
        }
    }
}
