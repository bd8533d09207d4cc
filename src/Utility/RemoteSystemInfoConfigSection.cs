/*
 * Gives a read-only typed view of the RemoteSystemInfo configuration section, which
 * EventWatcher.ConnectScope uses to build the WMI path and login. UserName and Password only
 * matter when IsRunningOnLocalhost is false.
 */
using System.Configuration;

namespace DSRAdapterDataConduITIntegrator.Utility
{
    public class RemoteSystemInfoConfigSection : ConfigurationSection
    {
        [ConfigurationProperty("UserName")]
        public string UserName
        {
            get
            {
                return (string)this["UserName"];
            }
        }

        [ConfigurationProperty("Password")]
        public string Password
        {
            get
            {
                return (string)this["Password"];
            }
        }

        /// <summary>
        /// The host name or address placed after the two backslashes of the WMI path.
        /// </summary>
        [ConfigurationProperty("DataConduITSystemIP")]
        public string DataConduITSystemIP
        {
            get
            {
                return (string)this["DataConduITSystemIP"];
            }
        }

        [ConfigurationProperty("IsRunningOnLocalhost")]
        public bool IsRunningOnLocalhost
        {
            get
            {
                return (bool)this["IsRunningOnLocalhost"];
            }
        }
    }
}
