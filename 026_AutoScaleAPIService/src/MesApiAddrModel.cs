/*
 * Loads MES API address settings into process-wide static properties from the first row of the
 * "MesApiAddr" table returned by XMLHelper.GetXmlToDataTable. Only the exact text "Y" sets
 * isMesLocalAddr to true. A null or empty table leaves all properties at their previous values,
 * and a missing column throws to the caller.
 */
using System.Data;

namespace AutoScale.APIService
{
    public class MesApiAddrModel
    {
        public static bool isMesLocalAddr { get; set; }
        public static string MesLocalAddr { get; set; }
        public static string MesRemoteAddr { get; set; }
        public static string GetWoMesApi { get; set; }
        public static string UploadWoMesApi { get; set; }

        public static void GetMESApiParam()
        {
            try
            {
                DataTable dt = XMLHelper.GetXmlToDataTable("MesApiAddr");
                if (dt != null && dt.Rows.Count > 0)
                {
                    isMesLocalAddr = dt.Rows[0]["isMesLocalAddr"].ToString() == "Y";
                    MesLocalAddr = dt.Rows[0]["MesLocalAddr"].ToString();
                    MesRemoteAddr = dt.Rows[0]["MesRemoteAddr"].ToString();
                    GetWoMesApi = dt.Rows[0]["GetWoMesApi"].ToString();
                    UploadWoMesApi = dt.Rows[0]["UploadWoMesApi"].ToString();
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
