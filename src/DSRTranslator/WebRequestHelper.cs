using System.IO;
using System.Net;
using System.Text;
using System;

namespace DSRAdapterDataConduITIntegrator.DSRTranslator
{
   public static class WebRequestHelper
    {
        /// <summary>
        /// Returns the response body only for HTTP 200. Other success codes return null, with
        /// statusCode still set. Failures, including error statuses that GetResponse raises as
        /// WebException, are thrown to the caller.
        /// </summary>
        public static string PostXMLData(string destinationUrl, string requestXml,string action, out HttpStatusCode statusCode)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(destinationUrl);
                // The 30000 ms limit applies to both GetRequestStream and GetResponse.
                request.Timeout = 30000; //30 seconds
                request.Headers.Add("Action", action);
                byte[] bytes = Encoding.UTF8.GetBytes(requestXml);
                
                request.ContentType = "text/xml; encoding='utf-8'";
                // ContentLength must be the UTF-8 byte count, not the string length, or non-ASCII
                // names would cut the body short.
                request.ContentLength = bytes.Length;
                request.Method = "POST";
                Stream requestStream = request.GetRequestStream();
                requestStream.Write(bytes, 0, bytes.Length);
                requestStream.Close();

                //returns the XML response from the service as string
                // The response and its reader are disposed so that the connection goes back to the
                // pool; an open response holds one of the two connections allowed per host.
                using (HttpWebResponse myHttpWebResponse = (HttpWebResponse)request.GetResponse())
                {
                    statusCode = myHttpWebResponse.StatusCode;
                    if (myHttpWebResponse.StatusCode == HttpStatusCode.OK)
                    {
                        Stream responseStream = myHttpWebResponse.GetResponseStream();
                        using (StreamReader myStreamReader = new StreamReader(responseStream))
                        {
                            return myStreamReader.ReadToEnd();
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
