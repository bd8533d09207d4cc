using log4net;
using System.Timers;
using System.ServiceProcess;
using DSRAdapterDataConduITIntegrator.DataConduIT;

namespace DSRAdapterDataConduITIntegrator
{
    public partial class WinService : ServiceBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(WinService));

        public WinService()
            : base()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            // Logging is configured before the first log call, so even the startup message follows
            // the app.config log4net settings.
            log4net.Config.XmlConfigurator.Configure();
            log.Info("DSR Adapter- DataConduIT Integrator Service started.");
            // StartWatchers catches and logs its own errors, so the service reports started even
            // when no watcher is running.
            EventWatcher.StartWatchers();
           
        }

        protected override void OnStop()
        {
            log.Info("DSR Adapter- DataConduIT Integrator Service stopped.");
            EventWatcher.StopWatchers();
        }
    }
}
