/*
 * Loads every application configuration row from the data layer into the shared static list
 * Common.Mtd.AppConfigList, replacing its previous contents, so later code can read settings from
 * memory instead of querying again.
 */
using AutoScale.Model;
using AutoScale.DAL.Forms;
using System.Data;


namespace AutoScale.BLL.Forms
{
    public class B_AppConfig
    {
        private D_AppConfig dAppConfig = new D_AppConfig();

        public void GetAppConfigList()
        {
            try
            {
                // The query runs before the list is cleared, so if the query fails the previous
                // list is left untouched.
                DataTable dt = dAppConfig.GetAppConfig("");
                Common.Mtd.AppConfigList.Clear();

                foreach (DataRow dr in dt.Rows)
                {
                    AppConfigModel tempAppConfigModel = new AppConfigModel();

                    // int.Parse throws on a non-numeric id, and a database null prints as an empty
                    // string, which also fails here; either case aborts the loop and leaves the
                    // list only partly rebuilt.
                    tempAppConfigModel.id = int.Parse(dr["id"].ToString());
                    tempAppConfigModel.GroupCode = dr["GroupCode"].ToString();
                    tempAppConfigModel.ConfigItem = dr["ConfigItem"].ToString();
                    tempAppConfigModel.ConfigTitle = dr["ConfigTitle"].ToString();
                    tempAppConfigModel.ConfigValue = dr["ConfigValue"].ToString();
                    tempAppConfigModel.SerialNumber = dr["SerialNumber"].ToString();
                    tempAppConfigModel.LanguageWordCode = dr["LanguageWordCode"].ToString();

                    Common.Mtd.AppConfigList.Add(tempAppConfigModel);
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
