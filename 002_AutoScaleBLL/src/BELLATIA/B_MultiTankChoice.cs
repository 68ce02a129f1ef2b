/*
 * Reads and saves which tanks are chosen for a material, and lists or updates multi-tank entries.
 * Each call goes to a new D_MultiTankChoice, and errors are rethrown. SaveMultiTankChoice hands
 * the material number and the full list of tank entries to the data layer in one call.
 */
using System.Collections.Generic;
using System.Data;
using AutoScale.DAL.BELLATIA;
using AutoScale.Model.BELLATIA;
using AutoScale.Model.XML;


namespace AutoScale.BLL.BELLATIA
{
    public class B_MultiTankChoice
    {
        #region 从无至有生成XML
        public DataTable GetMultiTanks(string MaterialNo)
        {
            try
            {
                return new D_MultiTankChoice().GetMultiTanks(MaterialNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 先删除，后添加
        /// </summary>
        /// <param name="MaterialNo"></param>
        /// <param name="lt"></param>
        public void SaveMultiTankChoice(string MaterialNo, List<string> lt)
        {
            try
            {
                new D_MultiTankChoice().SaveMultiTankChoice(MaterialNo, lt);
            }
            catch
            {
                throw;
            }
        }
        #endregion
        
        #region XML读取、写入、流程配方捆绑
        /// <summary>
        /// Takes no filter, unlike GetMultiTanks, which is keyed by MaterialNo.
        /// </summary>
        public  DataTable GetMultiTanksList()
        {
            try
            {
                return new D_MultiTankChoice().GetMultiTanksList();
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// id, ChannelType and MaterialNo are forwarded unchanged, and no existence check is made
        /// here.
        /// </summary>
        public void UpdateMultiTanks(int id, int ChannelType, string MaterialNo)
        {
            try
            {
                new D_MultiTankChoice().UpdateMultiTanks(id, ChannelType,MaterialNo);
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }
}
