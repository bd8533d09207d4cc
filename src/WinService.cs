/*
 * On start, the Windows service configures logging, starts the WMI watchers and opens the WCF host
 * for DSRDataProviderService; on stop, it undoes both.
 */
using log4net;
using System.Timers;
using System.ServiceModel;
using System.ServiceProcess;
using DSRAdapterDataConduITIntegrator.DataConduIT;
using DSRAdapterDataConduITIntegrator.DataServices;

namespace DSRAdapterDataConduITIntegrator
{
    public partial class WinService : ServiceBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(WinService));
        private ServiceHost dataProviderHost;

        public WinService()
            : base()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            // Logging is configured first so that messages from the watchers started below are
            // written.
            log4net.Config.XmlConfigurator.Configure();
            log.Info("DSR Adapter- DataConduIT Integrator Service started.");
            // StartWatchers logs its own failures, so the WCF host is still opened when the
            // OnGuard connection fails.
            EventWatcher.StartWatchers();
            // The endpoint is configured in system.serviceModel.
            dataProviderHost = new ServiceHost(typeof(DSRDataProviderService));
            dataProviderHost.Open();
        }

        protected override void OnStop()
        {
            log.Info("DSR Adapter- DataConduIT Integrator Service stopped.");
            EventWatcher.StopWatchers();
            // The null check covers a start that ended before the host was created.
            if (dataProviderHost != null)
            {
                dataProviderHost.Close();
                dataProviderHost = null;
            }
        }
    }
}
