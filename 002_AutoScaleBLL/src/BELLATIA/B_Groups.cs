/*
 * Forwards group listing, existence and deletability checks, inserts and deletes to one D_Groups
 * instance created with each B_Groups object, and rethrows any error. AddGroups and DeleteGroups
 * do no checks of their own. isGroupExisting and CanBeDeleteGroups are the separate calls for
 * those checks.
 */
using System.Data;
//
using AutoScale.DAL.BELLATIA;
using AutoScale.Model;
//
using Common;

namespace AutoScale.BLL.BELLATIA
{
    public class B_Groups
    {
        /// <summary>
        /// One data-access object serves every call on this instance.
        /// </summary>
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
