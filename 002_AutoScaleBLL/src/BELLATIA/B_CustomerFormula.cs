/*
 * Passes customer and customer-formula requests to a data-layer object and returns its results
 * unchanged. Each method forwards its arguments to the same-named method on one D_CustomerFormula
 * instance held per object, so all calls on one B_CustomerFormula share that instance. Every
 * try/catch rethrows with a bare throw, so data-layer exceptions reach the caller with their
 * original stack trace.
 */
using AutoScale.BLL.BELLATIA;
using System.Data;
using System.Data.SqlClient;

namespace AutoScale.BLL.BELLATIA
{
    public class B_CustomerFormula
    {
        /// <summary>
        /// Created with the object and never replaced; every method below goes through it.
        /// </summary>
        AutoScale.DAL.BELLATIA.D_CustomerFormula dCustomerFormula = new DAL.BELLATIA.D_CustomerFormula();

        public bool isCustomerExist(string CusCode)
        {
            try
            {
                return dCustomerFormula.isCustomerExist(CusCode);
            }
            catch
            {
                throw;
            }
        }

        public void AddCustomers(string CusCode, string CusName)
        {
            try
            {
                dCustomerFormula.AddCustomers(CusCode, CusName);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// HasNull defaults to false and is passed through as given; what it changes in the
        /// returned table is decided by the data layer.
        /// </summary>
        public DataTable GetCustomers(bool HasNull = false)
        {
            try
            {
                return dCustomerFormula.GetCustomers(HasNull);
            }
            catch
            {
                throw;
            }

        }

        public DataTable GetCusFormulas(string CusCode)
        {
            try
            {
                return dCustomerFormula.GetCusFormulas(CusCode);
            }
            catch
            {
                throw;
            }
        }

        public bool CanBeDelCustomer(string CusCode)
        {
            try
            {
                return dCustomerFormula.CanBeDelCustomer(CusCode);
            }
            catch
            {
                throw;
            }
        }



        public bool DelCustomer(string CusCode)
        {
            try
            {
                return dCustomerFormula.DelCustomer(CusCode);
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// Both the table and the grid are handed to the data layer as they are; this layer neither
        /// reads nor changes either one.
        /// </summary>
        public void SaveCusName(DataTable dt, System.Windows.Forms.DataGridView dgv)
        {
            try
            {
                dCustomerFormula.SaveCusName(dt, dgv);
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// FormualGuid keeps that spelling here and is passed as the second argument, in the same
        /// position as FormulaGuid in the methods below.
        /// </summary>
        public bool isCustomerFormulaExist(string CusCode, string FormualGuid)
        {
            try
            {
                return dCustomerFormula.isCustomerFormulaExist(CusCode, FormualGuid);
            }
            catch
            {
                throw;
            }
        }

        public bool AddCusFormulas(string CusCode, string FormulaGuid)
        {
            try
            {
                return dCustomerFormula.AddCusFormulas(CusCode, FormulaGuid);
            }
            catch
            {
                throw;
            }
        }


        public bool DelCusFormula(string CusCode, string FormulaGuid)
        {
            try
            {
                return dCustomerFormula.DelCusFormula(CusCode, FormulaGuid);
            }
            catch
            {
                throw;
            }
        }



        /// <summary>
        /// Returns the table the data layer builds for the given work order number, with no
        /// filtering or checks added here.
        /// </summary>
        public DataTable GetCustomersByWO(string WorkOrderNo)
        {
            try
            {
                return dCustomerFormula.GetCustomersByWO(WorkOrderNo);
            }
            catch
            {
                throw;
            }
        }


    }
}
