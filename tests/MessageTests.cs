/*
 * Checks the SOAP envelopes built by XmlMessageConverter, the HTTP posts of WebRequestHelper
 * against the shared adapter listener, and the RemoteSystemInfo section of App.config.
 */
using System.Configuration;
using System.Net;
using DSRAdapterDataConduITIntegrator.DSRTranslator;
using DSRAdapterDataConduITIntegrator.Utility;
using Xunit;

namespace DSRAdapterDataConduITIntegrator.Tests
{
    public class MessageTests
    {
        [Fact]
        public void EnvelopesWrapTheSerializedObjectInTheirOwnBodyElement()
        {
            // The non-ASCII "Zoë" checks that text passes through serialization unescaped.
            string cardholder = XmlMessageConverter.ConstructCardholderChangeXMLMessage(new TargetCardholder { firstname = "Zoë" }, "ENTITY_CREATED", "urn:card");
            Assert.Contains("<wsa:Action>urn:card</wsa:Action>", cardholder);
            Assert.Contains("<ser:notifyCardholderEvent><TargetCardholder", cardholder);
            Assert.Contains("<firstname>Zoë</firstname>", cardholder);
            Assert.Contains("</TargetCardholder><NotificationType>ENTITY_CREATED</NotificationType>", cardholder);
            // No XML declaration may appear, since the serialized object sits inside the
            // envelope's body element.
            Assert.DoesNotContain("<?xml", cardholder);

            string badge = XmlMessageConverter.ConstructBadgeChangeXMLMessage(new TargetBadge { cardNumber = "77" }, "ENTITY_DELETED", "urn:badge");
            Assert.Contains("<ser:notifyBadgeEvent><TargetBadge", badge);
            Assert.Contains("<cardNumber>77</cardNumber>", badge);
            Assert.Contains("</TargetBadge><NotificationType>ENTITY_DELETED</NotificationType>", badge);
        }

        [Fact]
        public void PostReturnsTheBodyOf200AndThrowsOnAnErrorStatus()
        {
            string uri = ConfigurationManager.AppSettings["DSRAdapterServiceUri"];
            HttpStatusCode statusCode;
            AdapterListener adapter = AdapterListener.Answering(HttpStatusCode.OK);
            // The "é" checks that the posted bytes decode back unchanged on the listener's side.
            Assert.Equal("ok", WebRequestHelper.PostXMLData(uri, "<a>é</a>", "urn:act", out statusCode));
            Assert.Equal(HttpStatusCode.OK, statusCode);
            // The listener records the Action header, a newline, then the body.
            Assert.Equal("urn:act\n<a>é</a>", adapter.Next());
            // Only the side effect matters here: the shared listener now answers 500.
            AdapterListener.Answering(HttpStatusCode.InternalServerError);
            // On 500 the helper throws instead of returning, and the exception's response still
            // carries the status.
            WebException error = Assert.Throws<WebException>(() => WebRequestHelper.PostXMLData(uri, "<a/>", "urn:act", out statusCode));
            Assert.Equal(HttpStatusCode.InternalServerError, ((HttpWebResponse)error.Response).StatusCode);
        }

        [Fact]
        public void RemoteSystemInfoIsReadFromAppConfig()
        {
            RemoteSystemInfoConfigSection section = (RemoteSystemInfoConfigSection)ConfigurationManager.GetSection("RemoteSystemInfo");
            Assert.Equal("127.0.0.1", section.DataConduITSystemIP);
            Assert.True(section.IsRunningOnLocalhost);
        }
    }
}
