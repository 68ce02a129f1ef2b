/*
 * Business-layer entry point for roles, access levels and passwords, database clearing, default
 * and bucket parameters, menu access levels and XML-stored parameter groups. Most methods create a
 * new D_Config per call and forward their arguments. The logic added here is in the convenience
 * overloads, which supply a fixed argument (a one-item "Other" table list, or IsAdvanced false),
 * and in the choice of XML file a group is read from or written to. System parameter groups use
 * Mtd.FilePathSystemparameters, while ScrewConfig.xml, SystemConfig.xml and
 * MelvirixSystemConfig.xml are built from the application base directory. Every catch block
 * rethrows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using AutoScale.DAL.BELLATIA;
using AutoScale.Model.BELLATIA;
using AutoScale.Model.XML;
//
using AutoScale.Model;
//
using Common;

namespace AutoScale.BLL.BELLATIA
{
    public class B_Config
    {
        public DataTable GetRoles()
        {
            try
            {
                return new D_Config().GetRoles();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// LevelID and Password are passed to D_Config unchanged.
        /// </summary>
        public void UpdatePassword(string LevelID, string Password)
        {
            try
            {
                new D_Config().UpdatePassword(LevelID, Password);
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
                return new D_Config().GetLevels();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns whatever D_Config.UserLogin decides for this level and password, and no check is
        /// made in this layer.
        /// </summary>
        public bool UserLogin(string LevelID, string strPassword)
        {
            try
            {
                return new D_Config().UserLogin(LevelID, strPassword);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Clears using a one-item list that names "Other". The overload below takes the caller's
        /// own list of table names.
        /// </summary>
        public void ClearDatabase()
        {
            try
            {
                List<string> ltTables = new List<string>();
                ltTables.Add("Other");
                ClearDatabase(ltTables);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// The table name list goes to D_Config unchanged, and an empty list is not rejected here.
        /// </summary>
        public void ClearDatabase( List<string> ltTables)
        {
            try
            {
                new D_Config().ClearDatabase(ltTables);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same shape as ClearDatabase(), but routed to D_Config.ClearRemoteDatabase, again with
        /// the single name "Other".
        /// </summary>
        public void ClearRemoteDatabase()
        {
            try
            {
                List<string> ltTables = new List<string>();
                ltTables.Add("Other");
                ClearRemoteDatabase(ltTables);
            }
            catch
            {
                throw;
            }
        }
        public void ClearRemoteDatabase(List<string> ltTables)
        {
            try
            {
                new D_Config().ClearRemoteDatabase(ltTables);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetDefaultParameter()
        {
            try
            {
                return new D_Config().GetDefaultParameter();
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetBucketParameter()
        {
            try
            {
                return new D_Config().GetBucketParameter();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The DataTable and the DataGridView are handed to D_Config together, and this method
        /// reads neither of them.
        /// </summary>
        public void SaveDefaultParameter(DataTable dt, DataGridView dgv)
        {
            try
            {
                new D_Config().SaveDefaultParameter(dt, dgv);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Writes dt to the file at xmlFilePath through D_Config, and the path is not checked here.
        /// </summary>
        public void SaveDataTableToXml(DataTable dt,string xmlFilePath)
        {
            try
            {
                new D_Config().SaveDataTableToXml(dt, xmlFilePath);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Calls the bool overload with IsAdvanced false.
        /// </summary>
        public DataTable GetMenuLevels()
        {
            try
            {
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
                return new D_Config().GetMenuLevels(IsAdvanced);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Like SaveDefaultParameter, this receives both the table and the grid and forwards them
        /// together to D_Config.
        /// </summary>
        public void SaveMenuLevels(DataTable dt, DataGridView dgv)
        {
            try
            {
                new D_Config().SaveMenuLevels(dt, dgv);
            }
            catch
            {
                throw;
            }
        }
        #region System或算法XML配置文件
        //存储Dt到XmL文件
        public void SaveToXmL(string IOGroup, DataTable pDt, string Description)
        {
            try
            {
                // The target file is always Mtd.FilePathSystemparameters, and IOGroup and
                // Description are passed along to D_Config.WriteDtToXml.
                new D_Config().WriteDtToXml(IOGroup, Mtd.FilePathSystemparameters, pDt, Description);
            }
            catch
            {
                throw;
            }
        }

        //更新XML文件
        public void UpdateXml(string IOGroup, DataGridView dgv)
        {
            try
            {
                // Targets Mtd.FilePathSystemparameters. UpdateXmls below makes the same
                // D_Config.UpdateXml call against ScrewConfig.xml instead.
                new D_Config().UpdateXml(IOGroup, Mtd.FilePathSystemparameters, dgv);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public void UpdateXmls(string IOGroup, DataGridView dgv)
        {
            try
            {
                // Built from AppDomain.CurrentDomain.BaseDirectory plus XML\ScrewConfig.xml, which
                // is the same file ReadXmlTodgvs reads.
                string FilePath = AppDomain.CurrentDomain.BaseDirectory + "XML\\ScrewConfig.xml";
                new D_Config().UpdateXml(IOGroup, FilePath, dgv);
            }
            catch (Exception)
            {
                throw;
            }
        }

        //从XML文件读到窗体dgv
        public void ReadXmlTodgv(string IOGroup, DataGridView dgv)
        {
            try
            {
                // Reads IOGroup from the system parameters file into dgv. The other read methods
                // differ from this one only in the file path they pass.
                new D_Config().ReadXmlTodgv(IOGroup, Mtd.FilePathSystemparameters, dgv);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// CommType defaults to 0, so callers that omit it read SystemConfig.xml.
        /// </summary>
        public void ReadDefaultsXmlTodgv(string IOGroup, DataGridView dgv, int CommType=0)
        {
            try
            {
                string FilePath = string.Empty;
                // Types 0 and 1 both read SystemConfig.xml, and type 2 reads the Melvirix file.
                switch (CommType)
                {
                    case 0:
                        FilePath = AppDomain.CurrentDomain.BaseDirectory + "XML\\SystemConfig.xml";
                        break;
                    case 1:
                        FilePath = AppDomain.CurrentDomain.BaseDirectory + "XML\\SystemConfig.xml";
                        break;
                    case 2:
                        FilePath = AppDomain.CurrentDomain.BaseDirectory + "XML\\MelvirixSystemConfig.xml";
                        break;

                    // Any other CommType leaves FilePath as string.Empty, and that value is still
                    // passed to D_Config.ReadXmlTodgv below. No error is raised in this method.
                    default:
                        break;
                }

                new D_Config().ReadXmlTodgv(IOGroup, FilePath, dgv);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void ReadXmlTodgvs(string IOGroup, DataGridView dgv)
        {
            try
            {
                // Reads the same ScrewConfig.xml that UpdateXmls writes.
                string FilePath = AppDomain.CurrentDomain.BaseDirectory + "XML\\ScrewConfig.xml";
                new D_Config().ReadXmlTodgv(IOGroup, FilePath, dgv);
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        
    }
}
