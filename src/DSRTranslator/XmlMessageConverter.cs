/*
 * Builds the SOAP 1.2 envelopes that EventHandler posts to the adapter service. Each public method
 * serializes the cardholder or badge to an XML fragment. It then splices that fragment, the
 * notification type and the WS-Addressing action into fixed envelope text with a new message ID.
 * The fragment and the NotificationType element sit side by side inside the notify element.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

namespace DSRAdapterDataConduITIntegrator.DSRTranslator
{
    public static class XmlMessageConverter
    {
        /// <summary>
        /// Private extension helper that returns an empty string for null, so an envelope is still
        /// built, with nothing before NotificationType.
        /// </summary>
        private static string Serialize<T>(this T value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            XmlSerializer xmlserializer = new XmlSerializer(typeof(T));
            var settings = new XmlWriterSettings();
            settings.Indent = false;
            // The XML declaration is left out because the fragment is placed in the middle of the
            // envelope, where a second declaration would make the document invalid.
            settings.OmitXmlDeclaration = true;

            // With no indentation or line breaks, the fragment comes out as one line of element
            // text.
            settings.NewLineChars = "";
            settings.NewLineHandling = NewLineHandling.None;
            
            using (var stringWriter = new StringWriter())
            {
                using (var writer = XmlWriter.Create(stringWriter, settings))
                {
                    xmlserializer.Serialize(writer, value);
                    return stringWriter.ToString();
                }
            }
        }

        public static string ConstructCardholderChangeXMLMessage(TargetCardholder cardholder, string eventType, string action)
        {
            string cardholderxml = Serialize(cardholder);

            // The MessageID is a fresh GUID on every call, so a retried post of the same data
            // carries a different ID each time.
            return "<soap:Envelope xmlns:soap='http://www.w3.org/2003/05/soap-envelope' xmlns:ser='http://service.dsradapter.example'>\r\n            <soap:Header xmlns:wsa='http://www.w3.org/2005/08/addressing'>\r\n\t           <wsa:Action>" + action +
                "</wsa:Action>\r\n\t           <wsa:MessageID>uuid:" + Guid.NewGuid().ToString() +
                "</wsa:MessageID>\r\n            </soap:Header>\r\n            <soap:Body>\r\n                  <ser:notifyCardholderEvent>" +
                        cardholderxml +
                  "<NotificationType>" + eventType +
                  "</NotificationType>\r\n                  </ser:notifyCardholderEvent>\r\n            </soap:Body>\r\n            </soap:Envelope>";
        }

        public static string ConstructBadgeChangeXMLMessage(TargetBadge badge, string eventType, string action)
        {
            string badgexml = Serialize(badge);

            return "<soap:Envelope xmlns:soap='http://www.w3.org/2003/05/soap-envelope' xmlns:ser='http://service.dsradapter.example'>\r\n            <soap:Header xmlns:wsa='http://www.w3.org/2005/08/addressing'>\r\n\t           <wsa:Action>" + action +
                "</wsa:Action>\r\n\t           <wsa:MessageID>uuid:" + Guid.NewGuid().ToString() +
                "</wsa:MessageID>\r\n            </soap:Header>\r\n            <soap:Body>\r\n                  <ser:notifyBadgeEvent>" +
                        badgexml +
                  "<NotificationType>" + eventType +
                  "</NotificationType>\r\n                  </ser:notifyBadgeEvent>\r\n            </soap:Body>\r\n            </soap:Envelope>";
        }
    }
}
