/*
 * Forwards the management centre's requests to list server databases, back them up and restore
 * them to one D_PCDataBackAndRestore object, and returns its results unchanged. All three methods
 * share that object, which is created with this class. Each method rethrows any exception instead
 * of handling it, so callers must catch failures themselves.
 */
using System;
using System.Collections;
using AutoScale.DAL.Forms;
using System.Data;

namespace AutoScale.BLL.Forms
{
    /// <summary>
    /// 管理中心 --->服务器数据备份与还原
    /// </summary>
    public class B_PCDataBackAndRestore
    {
        /// <summary>
        /// Created once for each instance and shared by every method, so all calls on one object go
        /// through the same data-access object.
        /// </summary>
        D_PCDataBackAndRestore dm = new D_PCDataBackAndRestore();
        #region 查询数据库
        /// <summary>
        /// 查询数据库
        /// </summary>
        /// <returns></returns>
        public DataTable GetSysDataBase()
        {
            try
            {
                return dm.GetSysDataBase();
            }
            catch
            {
                throw;
            }
        }

        #endregion
        #region 数据库备份
        /// <summary>
        /// 数据备份
        /// </summary>
        /// <param name="DataBaseNameList">数据名称</param>
        /// <param name="BackupPath">路径名称</param>
        /// <param name="dTime">备份时间</param>
        public bool DataBaseBackup(ArrayList DataBaseNameList, string BackupPath,DateTime dTime)
        {
            try
            {
                // The data layer's bool result is returned as it is, and an exception propagates
                // instead of being turned into false.
                return dm.DataBaseBackup(DataBaseNameList, BackupPath, dTime);
            }
            catch
            {

                throw;
            }           
        }
        #endregion
        #region 数据还原
        /// <summary>
        /// 数据还原
        /// </summary>
        /// <param name="bakFile">备份文件名</param>
        /// <param name="dataBaseName">数据名称</param>
        /// <param name="restorePath">路径名称</param>
        public bool RestoreDataBase(string bakFile, string dataBaseName, string restorePath)
        {
            try
            {
                // The arguments are forwarded in the same order: backup file, target database
                // name, then restore path.
                return dm.RestoreDataBase(bakFile, dataBaseName, restorePath);
            }
            catch
            {
                throw;
            }           
        }
        #endregion
    }
}
