/*
 * Business-layer front for shift (班次) data: shift headers, their entries, default and enabled
 * flags, date-based scheduling, and the name of the shift for the current time. Unlike the sibling
 * classes, every call goes through one D_Shifts held in a field and created with this object. All
 * calls on the same B_Shifts therefore share that data-layer instance and any state it keeps. Each
 * method forwards its arguments unchanged and rethrows failures with the original stack trace.
 */
using System.Collections.Generic;

using AutoScale.Model;
using System.Data;
using AutoScale.DAL.BELLATIA;

namespace AutoScale.BLL.BELLATIA
{
    public class B_Shifts
    {
        /// <summary>
        /// Initialised when B_Shifts is constructed and never reassigned by any method here.
        /// </summary>
        private D_Shifts dm = new D_Shifts();
        /// <summary>
        /// 获取班次
        /// </summary>
        /// <returns></returns>
        public DataTable GetShifts()
        {
            try
            {
                return dm.GetShifts();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 根据班次获取班次录入
        /// </summary>
        /// <param name="ShiftGuid"></param>
        /// <returns></returns>
        public DataTable GetShiftEntry(string ShiftGuid)
        {
            try
            {
                // Entries are fetched by ShiftGuid, while the existence and deletability checks
                // below use ShiftNo, so callers need both identifiers of a shift.
                return dm.GetShiftEntry(ShiftGuid);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 查询此班次号是否存在
        /// </summary>
        /// <param name="ShiftNo"></param>
        /// <returns></returns>
        public bool isShiftExisting(string ShiftNo)
        {
            try
            {
                return dm.isShiftExisting(ShiftNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 添加班次
        /// </summary>
        /// <param name="sm"></param>
        public void AddShifts(ShiftsModel sm)
        {
            try
            {
                dm.AddShifts(sm);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 是否可以删除班次
        /// </summary>
        /// <param name="ShiftNo"></param>
        /// <returns></returns>
        public bool CanBeDeleteShifts(string ShiftNo)
        {
            try
            {
                // Takes a ShiftNo, while DeleteShifts takes a ShiftGuid. DeleteShifts does not
                // call this check at this layer.
                return dm.CanBeDeleteShifts(ShiftNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除班次（删除班次的同时删除班次条目）
        /// </summary>
        /// <param name="ShiftGuid"></param>
        public void DeleteShifts(string ShiftGuid)
        {
            try
            {
                dm.DeleteShifts(ShiftGuid);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 设置班次为默认班次
        /// </summary>
        /// <param name="ShiftGuid"></param>
        /// <param name="isDefault"></param>
        public void SetShiftDefault(string ShiftGuid, bool isDefault)
        {
            try
            {
                // The flag is forwarded as given, so one method both sets and clears the default.
                // Any rule about how many shifts may be default is left to D_Shifts.
                dm.SetShiftDefault(ShiftGuid, isDefault);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 设置班次为启用
        /// </summary>
        /// <param name="ShiftGuid"></param>
        /// <param name="isEffect"></param>
        public void SetShiftEffect(string ShiftGuid, bool isEffect)
        {
            try
            {
                dm.SetShiftEffect(ShiftGuid, isEffect);
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// 判断此班次名称是否已经录入
        /// </summary>
        /// <param name="ShiftGuid"></param>
        /// <param name="ShiftName"></param>
        /// <returns></returns>
        public bool isShiftNameExisting(string ShiftGuid, string ShiftName)
        {
            try
            {
                // Takes the shift's Guid along with the name. How the Guid affects the name check
                // is decided by D_Shifts.
                return dm.isShiftNameExisting(ShiftGuid, ShiftName);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 添加班次条目
        /// </summary>
        /// <param name="sem"></param>
        public void AddShiftEntry(ShiftsEntryModel sem)
        {
            try
            {
                dm.AddShiftEntry(sem);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除班次条目
        /// </summary>
        /// <param name="ShiftEntryID"></param>
        public void DeleteShiftEntry(string ShiftEntryID)
        {
            try
            {
                dm.DeleteShiftEntry(ShiftEntryID);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 保存班次条目
        /// </summary>
        /// <param name="ShiftEntryList"></param>
        public void SaveShiftEntry(List<ShiftsEntryModel> ShiftEntryList)
        {
            try
            {
                // The whole list goes to the data layer in a single call, and an empty list is
                // passed on as is.
                dm.SaveShiftEntry(ShiftEntryList); 
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 班次日期排班录入
        /// </summary>
        /// <returns></returns>
        public DataTable GetShiftEntryByDate()
        {
            try
            {
                // Takes no date argument, so which dates are returned is chosen by D_Shifts.
                return dm.GetShiftEntryByDate();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The caller supplies no time, so the time used to pick the shift is determined inside
        /// D_Shifts.
        /// </summary>
        public string GetShiftNameByCurTime()
        {
            try
            {
                return dm.GetShiftNameByCurTime();
            }
            catch
            {
                throw;
            }
        }
    }
}
