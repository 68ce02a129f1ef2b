/*
 * Lists upload tasks that match uploadTasksModel and updates a task's notes by taskID, through one
 * D_TransferDataWS held by the instance.
 */
using System.Data;
using AutoScale.Model;
using AutoScale.DAL.Forms;

namespace AutoScale.BLL.Forms
{
    public class B_TransferDataWS
    {
        /// <summary>
        /// Shared by both methods for the life of this object.
        /// </summary>
        D_TransferDataWS dm = new D_TransferDataWS();

        public DataTable GetUploadTasks(UploadTasksModel uploadTasksModel)
        {
            try
            {
                return dm.GetUploadTasks(uploadTasksModel);
            }
            catch
            {
                throw;
            }
        }

        public void UpdateUploadTasks(string taskID, string Notes)
        {
            try
            {
                // The task is picked by its string taskID, and Notes is written as given.
                dm.UpdateUploadTasks(taskID, Notes);
            }
            catch
            {
                throw;
            }
        }
    }
}
