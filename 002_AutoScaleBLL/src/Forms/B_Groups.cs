/*
 * Forwards group lookups, existence checks, inserts and deletions to one D_Groups instance held
 * for the object's lifetime, rethrowing any data-layer exception with its stack intact.
 */
using AutoScale.DAL.Forms;
using AutoScale.Model;
using System.Data;

namespace AutoScale.BLL.Forms
{
    public class B_Groups
    {
        D_Groups dm = new D_Groups();
        public DataTable GetGroups()
        {
            try
            {
                return dm.GetGroups();
            }
            catch
            {
                throw;
            }
        }
        public bool isGroupExisting(string GroupNo)
        {
            try
            {
                return dm.isGroupExisting(GroupNo);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Does not call isGroupExisting, so a caller that must avoid duplicate GroupNo values has
        /// to check first.
        /// </summary>
        public void AddGroups(GroupsModel gm)
        {
            try
            {
                dm.AddGroups(gm);
            }
            catch
            {
                throw;
            }
        }
        public bool CanBeDeleteGroups(string GroupNo)
        {
            try
            {
                return dm.CanBeDeleteGroups(GroupNo);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Does not consult CanBeDeleteGroups; callers need to run that check themselves before
        /// deleting.
        /// </summary>
        public void DeleteGroups(string GroupNo)
        {
            try
            {
                dm.DeleteGroups(GroupNo);
            }
            catch
            {
                throw;
            }
        }
    }
}
