/*
 * Forwards system settings, passwords, login checks, menu levels and database cleanup to the data
 * layer, using a new D_SystemConfig or D_Config per call. IO, machine-parameter, role, level and
 * password work goes to D_SystemConfig. Menu levels, the cleanup methods and shrinking go to
 * D_Config. Grid saves pass the DataTable with its DataGridView, and each catch only rethrows.
 */
using System.Data;
using System.Collections.Generic;
using AutoScale.Model;
using AutoScale.DAL.Forms;
using System.Windows.Forms;
using AutoScale.DAL.BELLATIA;


namespace AutoScale.BLL.Forms
{
    /// <summary>
    /// B层系统配置用类。
    /// </summary>
    public class B_SystemConfig
    {
        public DataTable GetIO_Config(string IOTableNo, string IOGroup)
        {
            try
            {
                return new D_SystemConfig().GetIO_Config(IOTableNo, IOGroup);
            }
            catch
            {
                throw;
            }
        }

        public void SaveIO_Config(string IOTableNo, DataTable dt, DataGridView dgv)
        {
            try
            {
                D_SystemConfig db = new D_SystemConfig();
                // Saves under IOTableNo. IOGroup, which the read takes, is not part of this call.
                db.SaveIO_Config(IOTableNo, dt, dgv);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetFactoryConfig(string IOGroup)
        {
            try
            {
                D_SystemConfig db = new D_SystemConfig();
                return db.GetFactoryConfig(IOGroup);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetMachineParameter()
        {
            try
            {
                D_SystemConfig db = new D_SystemConfig();
                return db.GetMachineParameter();
            }
            catch
            {
                throw;
            }
        }

        public void SaveMachineParameter(List<MachineParametersModel> ltMpm)
        {
            try
            {
                D_SystemConfig db = new D_SystemConfig();
                // Sends only machine parameters. SaveFactoryConfig sends them together with IO
                // settings.
                db.SaveMachineParameter(ltMpm);
            }
            catch
            {
                throw;
            }
        }

        public void SaveFactoryConfig(List<IOConfigModel> ltIO, List<MachineParametersModel> ltMpm)
        {
            try
            {
                D_SystemConfig db = new D_SystemConfig();
                // IO settings and machine parameters go down together in one data-layer call.
                db.SaveFactoryConfig(ltIO, ltMpm);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetRoles()
        {
            try
            {
                D_SystemConfig db = new D_SystemConfig();
                return db.GetRoles();
            }
            catch
            {
                throw;
            }
        }

        public void UpdatePassword(string LevelID, string Password)
        {
            try
            {
                D_SystemConfig db = new D_SystemConfig();
                // LevelID and Password are passed as received. No hashing or rule check happens in
                // this layer.
                db.UpdatePassword(LevelID, Password);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetLevels()
        {
            try
            {
                D_SystemConfig db = new D_SystemConfig();
                return db.GetLevels();
            }
            catch
            {
                throw;
            }
        }

        public bool UserLogin(string LevelID, string strPassword)
        {
            try
            {
                D_SystemConfig db = new D_SystemConfig();
                // Returns the data layer's verdict for LevelID and strPassword unchanged. The
                // comparison is not done here.
                return db.UserLogin(LevelID, strPassword);
            }
            catch
            {
                throw;
            }
        }

        public void ClearDatabase(List<string> ltTables)
        {
            try
            {
                D_SystemConfig db = new D_SystemConfig();
                // The list of table names is handed on as is, without checks or filtering here.
                db.ClearDatabase(ltTables);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetMenuLevels()
        {
            try
            {
                // The parameterless form makes the same call as GetMenuLevels(false).
                return GetMenuLevels(false);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetMenuLevels(bool IsAdvanced)
        {
            try
            {
                D_Config db = new D_Config();
                return db.GetMenuLevels(IsAdvanced);
            }
            catch
            {
                throw;
            }
        }

        public void SaveMenuLevels(DataTable dt, DataGridView dgv)
        {
            try
            {
                D_Config db = new D_Config();
                // Table and grid are forwarded together, as in the IO config save.
                db.SaveMenuLevels(dt, dgv);
            }
            catch
            {
                throw;
            }
        }

        public void DataBaseClean(string sDtf, bool bM, bool bW, bool bF)
        {
            try
            {
                D_Config Db = new  D_Config();
                // sDtf and the three flags go to D_Config as given. For example,
                // CleanMaterialBarcodeandStock(x) makes the same call as DataBaseClean(x, true,
                // false, false).
                Db.DataBaseClean(sDtf, bM, bW, bF);
            }
            catch
            {
                throw;
            }
        }

        public void CleanMaterialBarcodeandStock(string sDtf)
        {
            try
            {
                // Uses the general DataBaseClean with bM set and bW, bF cleared, whereas
                // CleanWeighingRecord and CleanFinishWorkorderRecord have their own data-layer
                // methods.
                D_Config Db = new D_Config();
                // This cleans material barcode and stock data older than the cutoff.
                Db.DataBaseClean(sDtf, true, false, false);
            }
            catch
            {
                throw;
            }
        }

        public void CleanWeighingRecord(string sDtf)
        {
            try
            {
                D_Config Db = new D_Config();
                // sDtf is forwarded unchanged to the dedicated data-layer method.
                Db.CleanWeighingRecord(sDtf);
            }
            catch
            {
                throw;
            }
        }

        public void CleanFinishWorkorderRecord(string sDtf)
        {
            try
            {
                D_Config Db = new D_Config();
                Db.CleanFinishWorkorderRecord(sDtf);
            }
            catch
            {
                throw;
            }
        }

        public void ShrinkDataBase(string sDataBaseName)
        {
            try
            {
                D_Config Db = new D_Config();
                // The database name is forwarded as given to D_Config.
                Db.ShrinkDataBase(sDataBaseName);
            }
            catch
            {
                throw;
            }
        }

    }
}
