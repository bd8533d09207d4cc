using System.Configuration.Install;
using System.ServiceProcess;

namespace DSRAdapterDataConduITIntegrator
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;

            ServicesToRun = new ServiceBase[] 
			{ 
				new WinService() 
			};

            // Blocks until the service control manager stops the service. The executable must be
            // started by the service control manager, not run directly.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
