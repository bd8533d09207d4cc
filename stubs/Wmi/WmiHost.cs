// Stand-in for the WMI host of the access-control system: serves the namespace root\OnGuard on
// 127.0.0.1, keeps Lnl_Cardholder, Lnl_Badge and Lnl_BadgeType instances in memory, and raises
// instance events to the subscriptions whose WQL names the instance's class. Commands typed on
// standard input change the instances:
//   create|modify|delete <class> NAME=value NAME=value ...
// Arguments: [user password]; with them, a connection with other credentials is refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

namespace WmiStandIn
{
    /// <summary>
    /// Keeps typed-in instances in memory and answers the requests that ManagementScope sends over
    /// TCP. Serve checks the namespace and credentials under the shared lock. It then either lists
    /// the instances of a class or registers a subscription, whose connection stays open until the
    /// client closes it. Execute changes an instance and writes one event line to each matching
    /// subscription, dropping any subscription whose write fails.
    /// </summary>
    public class WmiHost
    {
        public const int Port = 5989;
        public const string Namespace = @"root\OnGuard";

        private static readonly Dictionary<string, string[]> Classes = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "Lnl_Cardholder", new[] { "ID", "ADDR1", "ALLOWEDVISITORS", "BDATE", "BUILDING", "CITY", "DEPT", "DIVISION", "EMAIL", "EXT", "FIRSTNAME", "FLOOR", "LASTCHANGED", "LASTNAME", "LOCATION", "MIDNAME", "PHONE", "SSNO", "STATE", "TITLE", "ZIP" } },
            { "Lnl_Badge", new[] { "BADGEKEY", "ID", "PERSONID", "STATUS", "TYPE" } },
            { "Lnl_BadgeType", new[] { "ID", "Name", "BadgeTypeClass", "DefaultAccessGroup", "IsDisposable", "SegmentID" } },
        };

        /// <summary>
        /// Only two WQL forms pass here: a plain select * from a class, and an event select with a
        /// single TargetInstance ISA condition. Real WMI also accepts property lists, WITHIN and
        /// other where clauses.
        /// </summary>
        private static readonly Regex Query = new Regex(@"^\s*select\s+\*\s+from\s+(\w+)(?:\s+where\s+TargetInstance\s+ISA\s+'(\w+)')?\s*$", RegexOptions.IgnoreCase);

        private readonly string userName;
        private readonly string password;
        private readonly object sync = new object();
        private readonly List<ManagementBaseObject> instances = new List<ManagementBaseObject>();
        private readonly List<Tuple<string, string, StreamWriter>> subscriptions = new List<Tuple<string, string, StreamWriter>>();
        private TcpListener listener;

        public WmiHost(string userName, string password)
        {
            this.userName = userName;
            this.password = password;
        }

        public static void Main(string[] args)
        {
            WmiHost host = new WmiHost(args.Length > 1 ? args[0] : null, args.Length > 1 ? args[1] : null);
            host.Start();
            Console.WriteLine(@"WMI host stand-in: \\127.0.0.1\" + Namespace + " on port " + Port + ". Type: create|modify|delete <class> NAME=value ...");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length > 0)
                {
                    Console.WriteLine(host.Execute(line));
                }
            }
            host.Stop();
        }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            lock (sync)
            {
                subscriptions.ForEach(s => s.Item3.Dispose());
                subscriptions.Clear();
            }
        }

        /// <summary>
        /// Runs one typed command and returns what to print. The key is BADGEKEY for Lnl_Badge, ID
        /// otherwise; a value may hold spaces.
        /// </summary>
        public string Execute(string command)
        {
            string[] parts = command.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string[] names;
            if (parts.Length < 2 || !Classes.TryGetValue(parts[1], out names))
            {
                return parts.Length < 2 ? "Usage: create|modify|delete <class> NAME=value ..." : "Unknown class " + parts[1];
            }
            string className = Classes.Keys.First(k => k.Equals(parts[1], StringComparison.OrdinalIgnoreCase));
            Dictionary<string, string> values = Regex.Matches(parts.Length > 2 ? parts[2] : string.Empty, @"(\w+)=(.*?)(?=\s+\w+=|\s*$)")
                .Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
            string unknown = values.Keys.FirstOrDefault(n => !names.Contains(n));
            string key = className == "Lnl_Badge" ? "BADGEKEY" : "ID";
            if (unknown != null || !values.ContainsKey(key))
            {
                return unknown != null ? "Unknown property " + unknown + " of " + className : key + " is required";
            }
            string verb = parts[0].ToLowerInvariant();
            lock (sync)
            {
                ManagementBaseObject instance = instances.FirstOrDefault(i => i.ClassPath.ClassName == className && (string)i[key] == values[key]);
                string eventClass;
                switch (verb)
                {
                    case "create":
                        if (instance != null)
                        {
                            return className + " " + key + "=" + values[key] + " already exists";
                        }
                        instance = new ManagementBaseObject(className);
                        foreach (string name in names)
                        {
                            instance.Properties.Add(new PropertyData(name, values.ContainsKey(name) ? values[name] : null));
                        }
                        instances.Add(instance);
                        eventClass = "__InstanceCreationEvent";
                        break;
                    case "modify":
                    case "delete":
                        if (instance == null)
                        {
                            return "Unknown key " + key + "=" + values[key] + " of " + className;
                        }
                        foreach (KeyValuePair<string, string> value in values)
                        {
                            instance.Properties[value.Key].Value = value.Value;
                        }
                        if (verb == "delete")
                        {
                            instances.Remove(instance);
                        }
                        eventClass = verb == "delete" ? "__InstanceDeletionEvent" : "__InstanceModificationEvent";
                        break;
                    default:
                        return "Usage: create|modify|delete <class> NAME=value ...";
                }
                string line = eventClass + "\t" + instance.Write();
                subscriptions.RemoveAll(s => Matches(s, eventClass, className) && !Send(s.Item3, line));
                return eventClass + " of " + className + " sent to " + subscriptions.Count(s => Matches(s, eventClass, className)) + " subscription(s)";
            }
        }

        private static bool Matches(Tuple<string, string, StreamWriter> subscription, string eventClass, string className)
        {
            return (subscription.Item1.Equals("__InstanceOperationEvent", StringComparison.OrdinalIgnoreCase) || subscription.Item1.Equals(eventClass, StringComparison.OrdinalIgnoreCase))
                && subscription.Item2.Equals(className, StringComparison.OrdinalIgnoreCase);
        }

        private static bool Send(StreamWriter writer, string line)
        {
            try
            {
                writer.WriteLine(line);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(_ => Serve(client));
                }
            }
            catch (SocketException)
            {
            }
        }

        /// <summary>
        /// Answers one request line: namespace, user, password, command and query, each escaped.
        /// A subscription stays open and gets one line per event.
        /// </summary>
        private void Serve(TcpClient client)
        {
            StreamReader reader = new StreamReader(client.GetStream());
            StreamWriter writer = new StreamWriter(client.GetStream()) { NewLine = "\n", AutoFlush = true };
            string[] request = (reader.ReadLine() ?? string.Empty).Split('\t').Select(Uri.UnescapeDataString).ToArray();
            Match query = request.Length == 5 ? Query.Match(request[4]) : Match.Empty;
            Tuple<string, string, StreamWriter> subscription = null;
            lock (sync)
            {
                if (request.Length != 5 || !request[0].Equals(Namespace, StringComparison.OrdinalIgnoreCase))
                {
                    writer.WriteLine("ERR\tInvalid namespace");
                }
                else if (userName != null && (request[1] != userName || request[2] != password))
                {
                    writer.WriteLine("DENIED\tAccess is denied.");
                }
                else if (request[3] == "SUBSCRIBE" && query.Success && query.Groups[1].Value.StartsWith("__Instance", StringComparison.OrdinalIgnoreCase) && Classes.ContainsKey(query.Groups[2].Value))
                {
                    subscription = Tuple.Create(query.Groups[1].Value, query.Groups[2].Value, writer);
                    subscriptions.Add(subscription);
                    writer.WriteLine("OK");
                }
                else if (request[3] == "QUERY" && query.Success && !query.Groups[2].Success && Classes.ContainsKey(query.Groups[1].Value))
                {
                    writer.WriteLine("OK");
                    foreach (ManagementBaseObject instance in instances.Where(i => i.ClassPath.ClassName.Equals(query.Groups[1].Value, StringComparison.OrdinalIgnoreCase)))
                    {
                        writer.WriteLine(instance.Write());
                    }
                }
                else
                {
                    writer.WriteLine(request[3] == "CONNECT" ? "OK" : "ERR\tInvalid query");
                }
            }
            if (subscription != null)
            {
                // The subscription lasts until the watcher closes its connection.
                try
                {
                    reader.ReadLine();
                }
                catch (Exception)
                {
                }
                lock (sync)
                {
                    subscriptions.Remove(subscription);
                }
            }
            client.Close();
        }
    }
}
