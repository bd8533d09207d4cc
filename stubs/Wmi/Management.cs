// Stand-in for the WMI client classes of System.Management, with only the members the service
// calls. A ManagementScope reaches the WMI host stand-in (WmiHost.cs) over TCP on 127.0.0.1.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using WmiStandIn;

namespace System.Management
{
    public enum ImpersonationLevel { Default, Impersonate }

    public class ConnectionOptions
    {
        public string Username { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Impersonation and EnablePrivileges are never read in this stub, whereas
        /// System.Management applies them to the WMI connection.
        /// </summary>
        public ImpersonationLevel Impersonation { get; set; }
        public bool EnablePrivileges { get; set; }
    }

    public class ManagementScope
    {
        private readonly string host;
        private readonly string nameSpace;
        private readonly ConnectionOptions options;

        /// <summary>
        /// path is \\host\namespace.
        /// </summary>
        public ManagementScope(string path, ConnectionOptions options)
        {
            string[] parts = path.TrimStart('\\').Split(new[] { '\\' }, 2);
            host = parts[0];
            nameSpace = parts.Length > 1 ? parts[1] : string.Empty;
            this.options = options;
        }

        public void Connect()
        {
            StreamReader reader;
            Open("CONNECT", string.Empty, out reader).Close();
        }

        /// <summary>
        /// Sends one request line (namespace, credentials, command, query) and throws unless the
        /// host answers OK.
        /// </summary>
        internal TcpClient Open(string command, string query, out StreamReader reader)
        {
            TcpClient client = new TcpClient(host, WmiHost.Port);
            reader = new StreamReader(client.GetStream());
            StreamWriter writer = new StreamWriter(client.GetStream()) { NewLine = "\n", AutoFlush = true };
            writer.WriteLine(string.Join("\t", new[] { nameSpace, options.Username, options.Password, command, query }.Select(s => Uri.EscapeDataString(s ?? string.Empty))));
            string[] reply = (reader.ReadLine() ?? "ERR\tThe WMI host closed the connection.").Split('\t');
            if (reply[0] != "OK")
            {
                client.Close();
                throw reply[0] == "DENIED" ? (Exception)new UnauthorizedAccessException(reply[1]) : new InvalidOperationException(reply[1]);
            }
            return client;
        }
    }

    public abstract class ManagementQuery
    {
        public string QueryString { get; set; }
    }

    public class EventQuery : ManagementQuery
    {
        public EventQuery(string query) { QueryString = query; }
    }

    public class ObjectQuery : ManagementQuery
    {
        public ObjectQuery(string query) { QueryString = query; }
    }

    public class ManagementPath
    {
        public string ClassName { get; set; }
    }

    public class PropertyData
    {
        public PropertyData(string name, object value) { Name = name; Value = value; }
        public string Name { get; private set; }
        public object Value { get; set; }
    }

    /// <summary>
    /// Indexing a name the collection lacks throws KeyNotFoundException.
    /// </summary>
    public class PropertyDataCollection : KeyedCollection<string, PropertyData>
    {
        protected override string GetKeyForItem(PropertyData item) { return item.Name; }
    }

    public class ManagementBaseObject
    {
        public ManagementBaseObject(string className)
        {
            ClassPath = new ManagementPath { ClassName = className };
            Properties = new PropertyDataCollection();
        }

        public ManagementPath ClassPath { get; private set; }
        public PropertyDataCollection Properties { get; private set; }

        public object this[string propertyName]
        {
            // A missing name throws KeyNotFoundException here, unlike System.Management, which
            // throws ManagementException.
            get { return Properties[propertyName].Value; }
        }

        /// <summary>
        /// The wire form: the class name, then NAME=value per property, tab separated and escaped;
        /// a null value is the bare NAME.
        /// </summary>
        internal string Write()
        {
            return ClassPath.ClassName + string.Concat(Properties.Select(p => "\t" + p.Name + (p.Value == null ? "" : "=" + Uri.EscapeDataString((string)p.Value))));
        }

        internal static ManagementBaseObject Read(string[] fields, int start)
        {
            ManagementBaseObject instance = new ManagementBaseObject(fields[start]);
            foreach (string field in fields.Skip(start + 1))
            {
                string[] pair = field.Split(new[] { '=' }, 2);
                // Each value comes back as a string or null, whereas real WMI objects carry
                // CIM-typed values such as integers and booleans.
                instance.Properties.Add(new PropertyData(pair[0], pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : null));
            }
            return instance;
        }
    }

    public class ManagementObjectCollection : List<ManagementBaseObject>
    {
    }

    public class ManagementObjectSearcher
    {
        private readonly ManagementScope scope;
        private readonly ObjectQuery query;

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            this.scope = scope;
            this.query = query;
        }

        public ManagementObjectCollection Get()
        {
            StreamReader reader;
            using (TcpClient client = scope.Open("QUERY", query.QueryString, out reader))
            {
                ManagementObjectCollection instances = new ManagementObjectCollection();
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    instances.Add(ManagementBaseObject.Read(line.Split('\t'), 0));
                }
                return instances;
            }
        }
    }

    public class EventArrivedEventArgs : EventArgs
    {
        internal EventArrivedEventArgs(ManagementBaseObject newEvent) { NewEvent = newEvent; }
        public ManagementBaseObject NewEvent { get; private set; }
    }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class ManagementEventWatcher
    {
        private readonly ManagementScope scope;
        private readonly EventQuery query;
        private TcpClient subscription;

        public ManagementEventWatcher(ManagementScope scope, EventQuery query)
        {
            this.scope = scope;
            this.query = query;
        }

        public event EventArrivedEventHandler EventArrived;

        /// <summary>
        /// Returns once the host holds the subscription; events are raised on a background thread.
        /// </summary>
        public void Start()
        {
            StreamReader reader;
            subscription = scope.Open("SUBSCRIBE", query.QueryString, out reader);
            new Thread(() => Listen(reader)) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            if (subscription != null)
            {
                subscription.Close();
                subscription = null;
            }
        }

        /// <summary>
        /// Each line is the event class, then the TargetInstance in its wire form.
        /// </summary>
        private void Listen(StreamReader reader)
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] fields = line.Split('\t');
                    ManagementBaseObject newEvent = new ManagementBaseObject(fields[0]);
                    newEvent.Properties.Add(new PropertyData("TargetInstance", ManagementBaseObject.Read(fields, 1)));
                    EventArrivedEventHandler handler = EventArrived;
                    if (handler != null)
                    {
                        handler(this, new EventArrivedEventArgs(newEvent));
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
