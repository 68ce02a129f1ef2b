/*
 * Passes requests to fetch, search and save work order completion barcode data straight through to
 * one data-access object, rethrowing any exception to the caller.
 */
using System;
using System.Collections.Generic;
using AutoScale.DAL.Forms;
using System.Data;

namespace AutoScale.BLL.Forms
{
    public class B_WorkOrderCompletionBarcode
    {
         /// <summary>
         /// Created with each instance and shared by all three methods.
         /// </summary>
         D_WorkOrderCompletionBarcode dm =new D_WorkOrderCompletionBarcode ();
         public DataSet getWorkOrderCompletionBarcode()
         {
             try
             {
                 return dm.getWorkOrderCompletionBarcode();
             }
             catch (Exception ex)
             {
                 throw ex;
             }
         }
         public DataSet SearchWorkOrderCompletionBarcode(string workorderNo, string batch)
         {
             try
             {
                 // Both filter values go to the data layer unchanged.
                 return dm.SearchWorkOrderCompletionBarcode(workorderNo, batch);
             }
             catch (Exception)
             {
                 
                 // A bare throw keeps the original stack trace.
                 throw;
             }
         }
         public void SaveWorkOrderComletionBarcode(Dictionary<string,bool> dicValue)
         {
             try
             {
                 // The dictionary is handed over as is.
                 dm.SaveWorkOrderCompletionBarcode(dicValue);
             }
             catch 
             {
                 
                 throw;
             }
         }
    }
}
