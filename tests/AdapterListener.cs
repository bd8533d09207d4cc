using System.Collections.Concurrent;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using WmiStandIn;
using Xunit;

// The tests share the adapter address and the WMI host's port.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DSRAdapterDataConduITIntegrator.Tests
{
    /// <summary>
    /// Listens at App.config's DSRAdapterServiceUri for the whole run and answers each POST with
    /// Status and the body "ok".
    /// </summary>
    public sealed class AdapterListener
    {
        /// <summary>
        /// One WMI host stand-in for the whole run, on its fixed port.
        /// </summary>
        public static readonly WmiHost Host = StartHost();

        private static readonly AdapterListener Adapter = new AdapterListener();

        private readonly HttpListener listener = new HttpListener();
        private HttpStatusCode status;

        /// <summary>
        /// The Action header, a new line, then the body of each POST.
        /// </summary>
        public readonly BlockingCollection<string> Posts = new BlockingCollection<string>();

        private AdapterListener()
        {
            listener.Prefixes.Add(ConfigurationManager.AppSettings["DSRAdapterServiceUri"]);
            listener.Start();
            new Thread(Answer) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The adapter, with the posts of earlier tests dropped.
        /// </summary>
        public static AdapterListener Answering(HttpStatusCode status)
        {
            string stale;
            while (Adapter.Posts.TryTake(out stale))
            {
            }
            Adapter.status = status;
            return Adapter;
        }

        public string Next()
        {
            string post;
            Assert.True(Posts.TryTake(out post, 10000), "no POST reached the adapter");
            return post;
        }

        private static WmiHost StartHost()
        {
            WmiHost host = new WmiHost(null, null);
            host.Start();
            return host;
        }

        private void Answer()
        {
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                {
                    Posts.Add(context.Request.Headers["Action"] + "\n" + reader.ReadToEnd());
                }
                context.Response.StatusCode = (int)status;
                byte[] body = Encoding.UTF8.GetBytes("ok");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}
