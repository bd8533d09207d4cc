// Stand-in for the adapter web service: listens at the DSRAdapterServiceUri address (its argument,
// App.config's address by default), prints each POST's Action header and body, and answers 200 OK.
using System;
using System.IO;
using System.Net;

namespace AdapterServiceStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "http://127.0.0.1:8085/DSRAdapterService/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(address);
            listener.Start();
            Console.WriteLine("Adapter service stand-in listening at " + address);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                {
                    Console.WriteLine(context.Request.HttpMethod + " Action: " + context.Request.Headers["Action"]);
                    Console.WriteLine(reader.ReadToEnd());
                }
                context.Response.StatusCode = 200;
                context.Response.Close();
            }
        }
    }
}
