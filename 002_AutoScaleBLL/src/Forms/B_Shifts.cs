/*
 * Forwards shift and shift-entry operations to one D_Shifts instance kept in a field, rethrowing
 * every data-layer exception with its stack intact. Shifts are addressed two ways: the existence
 * and deletability checks take a ShiftNo, while entry lookup, deletion, the default and effect
 * flags, and name checks take a ShiftGuid. Entries can be added one at a time, removed by
 * ShiftEntryID, or saved as a whole list.
 */
using System.Collections.Generic;
using AutoScale.DAL.Forms;
using System.Data;
using AutoScale.Model;

namespace AutoScale.BLL.Forms
{
    public class B_Shifts
    {
        D_Shifts dm = new D_Shifts();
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
        public DataTable GetShiftEntry(string ShiftGuid)
        {
            try
            {
                return dm.GetShiftEntry(ShiftGuid);
            }
            catch
            {
                throw;
            }
        }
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
        /// Does not call isShiftExisting or isShiftNameExisting, so the caller must make any
        /// duplicate checks first.
        /// </summary>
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
        /// Takes a ShiftNo while DeleteShifts takes a ShiftGuid, so a caller that checks before
        /// deleting needs both keys for the same shift.
        /// </summary>
        public bool CanBeDeleteShifts(string ShiftNo)
        {
            try
            {
                return dm.CanBeDeleteShifts(ShiftNo);
            }
            catch
            {
                throw;
            }
        }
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
        /// Sets the flag only through D_Shifts; nothing in this method clears the default on any
        /// other shift.
        /// </summary>
        public void SetShiftDefault(string ShiftGuid, bool isDefault)
        {
            try
            {
                dm.SetShiftDefault(ShiftGuid, isDefault);
            }
            catch
            {
                throw;
            }
        }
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
        public bool isShiftNameExisting(string ShiftGuid, string ShiftName)
        {
            try
            {
                return dm.isShiftNameExisting(ShiftGuid, ShiftName);
            }
            catch
            {
                throw;
            }
        }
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
        /// Hands the whole list to D_Shifts in one call, unlike AddShiftEntry, which takes a single
        /// entry; the list is not checked here for null or emptiness.
        /// </summary>
        public void SaveShiftEntry(List<ShiftsEntryModel> ShiftEntryList)
        {
            try
            {
                dm.SaveShiftEntry(ShiftEntryList);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Takes no date argument, so the date that entries are filtered by is chosen inside
        /// D_Shifts.
        /// </summary>
        public DataTable GetShiftEntryByDate()
        {
            try
            {
                return dm.GetShiftEntryByDate();
            }
            catch
            {
                throw;
            }
        }
    }
}
