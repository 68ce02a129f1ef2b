/*
 * Business-layer front for operator and checker records in a word bank: it forwards each request
 * (existence checks, adding, listing, saving, deleting operators, and checker password setup,
 * verification and change) to one data-access object and returns its result as is. No method adds
 * logic, validation or state of its own.
 */
using System.Data;
using AutoScale.Model;
using AutoScale.DAL;
using System.Windows.Forms;
using AutoScale.DAL.BELLATIA;

namespace AutoScale.BLL.BELLATIA
{
    public class B_Operator
    {
        /// <summary>
        /// Created with each B_Operator and shared by all its methods, so every call on one
        /// instance goes through the same D_Operator.
        /// </summary>
        D_Operator dop = new D_Operator();

        public bool ExistingOP(WordBankModel wbm)
        {
            // Each bare throw rethrows the original exception with its stack trace unchanged, so
            // callers see data-layer failures exactly as D_Operator raised them.
            try
            {
                return dop.ExistingOP(wbm);
            }
            catch
            {

                throw;
            }
        }

        public void AddOperator(WordBankModel wbm)
        {
            try
            {
                dop.AddOperator(wbm);
            }
            catch
            {

                throw;
            }
        }

        public void IniCheckerPwd(WordBankModel wbm)
        {
            try
            {
                dop.IniCheckerPwd(wbm);
            }
            catch
            {

                throw;
            }
        }

        /// <summary>
        /// Callers that omit the group get the "op" group.
        /// </summary>
        public DataTable GetOperator(string WordGroup = "op")
        {
            try
            {
                return dop.GetOperator(WordGroup);
            }
            catch
            {

                throw;
            }
        }

        /// <summary>
        /// The table and grid pass down untouched; D_Operator.SaveOperator decides what is stored
        /// from each.
        /// </summary>
        public void SaveOperator(DataTable dt, DataGridView dgv)
        {
            try
            {
                dop.SaveOperator(dt, dgv);
            }
            catch
            {

                throw;
            }
        }

        public void DeleteOperator(int id)
        {
            try
            {
                dop.DeleteOperator(id);
            }
            catch
            {

                throw;
            }
        }

        public bool CorrectCheckerOldPwd(WordBankModel wbm)
        {
            try
            {
                return dop.CorrectCheckerOldPwd(wbm);
            }
            catch
            {

                throw;
            }
        }

        public void ModifyCheckerPwd(WordBankModel wbm)
        {
            try
            {
                dop.ModifyCheckerPwd(wbm);
            }
            catch
            {

                throw;
            }
        }

        public DataTable GetCheckers()
        {
            try
            {
                return dop.GetCheckers();
            }
            catch
            {

                throw;
            }
        }
    }
}
