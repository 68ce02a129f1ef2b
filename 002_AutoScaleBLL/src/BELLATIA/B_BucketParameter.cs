/*
 * Passes bucket metering parameter reads and updates straight through to a new D_BucketParameter
 * created for each call, adding no logic of its own.
 */
using AutoScale.DAL.BELLATIA;
using AutoScale.Model;
using System.Data;
using System.Collections.Generic;

namespace AutoScale.BLL.BELLATIA
{
    public class B_BucketParameter
    {
        public DataTable GetBucketMeteringParameter()
        {
            try
            {
                return new D_BucketParameter().GetBucketMeteringParameter();
            }
            catch
            {
                // A bare throw rethrows the caught exception and keeps its original stack trace.
                throw;
            }
        }

        public bool UpdateBucketMeteringParameter(List<MachineParametersModel> MachineParametersModelList)
        {
            try
            {
                // The list and the boolean result pass through unchanged.
                return new D_BucketParameter().UpdateBucketMeteringParameter(MachineParametersModelList);
            }
            catch
            {
                throw;
            }
        }
    }
}
