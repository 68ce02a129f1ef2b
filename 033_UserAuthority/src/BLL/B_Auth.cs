/*
 * A business-layer pass-through over D_Auth for resetting role authorities and for reading
 * role/menu authority tables; every method forwards to one D_Auth field and rethrows any exception
 * unchanged. B_Login.ChkLogin calls GetRoleAuthMenuByRole during password login to find which
 * menus a role already has.
 */
using System.Data;
using System.Data.SqlClient;
using UserAuthority.Common;
using UserAuthority.DAL;
using UserAuthority.Model;

namespace UserAuthority.BLL
{
    public class B_Auth
    {
        private D_Auth da = new D_Auth();



        public bool ResetSaAuth()
        {
            try
            {
                return da.ResetSaAuth();
            }
            catch
            {
                throw;
            }
        }

        public bool Reset()
        {
            try
            {
                return da.Reset();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// B_Login.ChkLogin filters this table by its MenuNo column and treats zero rows as a role
        /// with no menus at all.
        /// </summary>
        public DataTable GetRoleAuthMenuByRole(string RoleNo)
        {
            try
            {
                return da.GetRoleAuthMenuByRole(RoleNo);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetRoleAuthByRole(string RoleNo, string MenuNo)
        {
            try
            {
                return da.GetRoleAuthByRole(RoleNo, MenuNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// When no argument is given, the menu number defaults to the literal M035, which is passed
        /// to D_Auth unchanged.
        /// </summary>
        public DataTable GetLoginRoleAuth(string pMenuNo = "M035")
        {
            try
            {
                return da.GetLoginRoleAuth(pMenuNo);
            }
            catch
            {
                throw;
            }
        }

        public bool ResetAllRoleHaveMenuAuth()
        {
            try
            {
                return da.ResetAllRoleHaveMenuAuth();
            }
            catch
            {
                throw;
            }
        }
    }
}
