/*
 * Entry point that hands one ScaleDataAutoUpload instance to the Windows service control manager,
 * which then drives its OnStart and OnStop.
 */
using System.ServiceProcess;

namespace AutoScale.APIService {
    static class Program {
        static void Main() {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
            { 
                new ScaleDataAutoUpload()                 
            };
            ServiceBase.Run(ServicesToRun);
        }     
    }
}
