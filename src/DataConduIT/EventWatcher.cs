/*
 * Connects to the OnGuard WMI namespace and keeps one cardholder watcher and one badge watcher
 * running, each handing events to its own EventHandler instance. StartWatchers must run before any
 * events arrive, and StopWatchers ends them. Both watchers live in static properties, so one pair
 * exists per process. DSRDataProviderService also uses ConnectScope for queries, which opens a new
 * connection on each call.
 */
using System;
using System.Management;
using System.Configuration;
using DSRAdapterDataConduITIntegrator.Utility;
using log4net;

namespace DSRAdapterDataConduITIntegrator.DataConduIT
{
    public static class EventWatcher
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(WinService));

        private static ManagementEventWatcher CardHolderWatcher { get; set; }
        private static ManagementEventWatcher BadgeWatcher { get; set; }

        /// <summary>
        /// Connects to root\OnGuard on the host of the RemoteSystemInfo section
        /// </summary>
        public static ManagementScope ConnectScope()
        {
            // If the RemoteSystemInfo section is missing, the cast yields null and the exception
            // goes to the caller: StartWatchers logs it, and no watcher runs.
            RemoteSystemInfoConfigSection section = (RemoteSystemInfoConfigSection)ConfigurationManager.GetSection("RemoteSystemInfo");
            ConnectionOptions options = new ConnectionOptions();
            // Credentials are set only for a remote host, since WMI refuses explicit credentials
            // on a local connection.
            if (!section.IsRunningOnLocalhost)
            {
                options.Username = section.UserName;
                options.Password = section.Password;
            }
            options.Impersonation = ImpersonationLevel.Impersonate;
            options.EnablePrivileges = true;
            // Example: a DataConduITSystemIP of localhost gives the path \\localhost\root\OnGuard.
            string mgmtStr = @"\\" + section.DataConduITSystemIP + @"\root\OnGuard";
            ManagementScope mgmtScope = new ManagementScope(mgmtStr, options);
            // Connect throws if the host cannot be reached or refuses the login, and the caller
            // deals with the exception.
            mgmtScope.Connect();
            return mgmtScope;
        }

        /// <summary>
        /// Starts watchers for configured events
        /// </summary>
        public static void StartWatchers()
        {
            try
            {
                ManagementScope mgmtScope = ConnectScope();

                // Both watchers share one scope. If the badge watcher fails to start, the
                // cardholder watcher keeps running and the error is only logged.
                CardHolderWatcher = new ManagementEventWatcher(mgmtScope, new EventQuery(ListenerQueries.Lnl_Cardholder));
                CardHolderWatcher.EventArrived += new EventArrivedEventHandler(new EventHandler().LnlCardholderChangeHandler);
                CardHolderWatcher.Start();

                BadgeWatcher = new ManagementEventWatcher(mgmtScope, new EventQuery(ListenerQueries.Lnl_Badge));
                BadgeWatcher.EventArrived += new EventArrivedEventHandler(new EventHandler().BadgeChangeHandler);
                BadgeWatcher.Start();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Stops watchers that are currently running
        /// </summary>
        public static void StopWatchers()
        {
            // The null checks cover a start that failed before a watcher was created, and
            // resetting to null makes a second call do nothing.
            if (CardHolderWatcher != null)
            {
                try { CardHolderWatcher.Stop(); } catch (Exception ex) { log.Error(ex.Message, ex); }
                CardHolderWatcher = null;
            }
            if (BadgeWatcher != null)
            {
                try { BadgeWatcher.Stop(); } catch (Exception ex) { log.Error(ex.Message, ex); }
                BadgeWatcher = null;
            }
        }
    }
}
