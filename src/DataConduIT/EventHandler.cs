/*
 * Receives WMI instance events for cardholders and badges and forwards each one to the adapter
 * service as a SOAP notification. Each handler turns the event class into a notification type and
 * translates the event's TargetInstance with DSRAdapterTranslator. It then builds the envelope
 * with XmlMessageConverter and posts it with WebRequestHelper, retrying when configuration asks
 * for it. Retry settings are read on each event, while the two action strings are read once when
 * the class is first used. No exception leaves either handler.
 */
using System;
using System.Management;
using log4net;
using System.Configuration;
using DSRAdapterDataConduITIntegrator.DSRTranslator;
using DSRAdapterDataConduITIntegrator.Utility;
using DSRAdapterDataConduITIntegrator.DataContracts;

namespace DSRAdapterDataConduITIntegrator.DataConduIT
{
    public class EventHandler
    {
        /// <summary>
        /// Logs under the WinService logger name, the same one that EventWatcher and WinService
        /// use.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(WinService));
        /// <summary>
        /// These are read once in the static initializer, so a change to these keys takes effect
        /// only after a restart.
        /// </summary>
        private static string notifyCardHolderChangeAction = ConfigurationManager.AppSettings["NotifyCardHolderChangeAction"];

        private static string notifyBadgeChangeAction = ConfigurationManager.AppSettings["NotifyBadgeChangeAction"];

        /// <summary>
        /// Event subscribed by CardHolderWatcher to watch for changes in Cardholder Table
        /// </summary>
        public void LnlCardholderChangeHandler(object sender, EventArrivedEventArgs e)
        {
            try
            {
                // Only the three instance event classes are mapped; any other class name leaves
                // the notification type empty, and the event is still sent.
                string eventName = e.NewEvent.ClassPath.ClassName;
                string eventType = string.Empty;
                switch (eventName)
                {
                    case "__InstanceModificationEvent":
                        eventType = "ENTITY_UPDATED";
                        break;
                    case "__InstanceCreationEvent":
                        eventType = "ENTITY_CREATED";
                        break;
                    case "__InstanceDeletionEvent":
                        eventType = "ENTITY_DELETED"; 
                        break;
                }

                ManagementBaseObject baseObject = e.NewEvent;
                ManagementBaseObject targetInstance = null;
                // The property is looked up by name first because indexing Properties with a name
                // the event lacks throws.
                foreach (PropertyData property in baseObject.Properties)
                {
                    if (property.Name.Equals("TargetInstance"))
                    {
                        targetInstance = e.NewEvent.Properties["TargetInstance"].Value as ManagementBaseObject;  
                        break;
                    }
                }
                
                // Without a TargetInstance, a cardholder with every field unset is sent rather
                // than skipping the event.
                TargetCardholder targetCardholder = new TargetCardholder();
                if (targetInstance != null)
                {
                    targetCardholder = DSRAdapterTranslator.TranslateToCardholder(targetInstance);
                }

                // A missing retry switch reads as false, and a missing count reads as 0.
                bool retryCall = Convert.ToBoolean(ConfigurationManager.AppSettings["DSRAdapterServiceCallRetryEnabled"]);
                int retryTimes = Convert.ToInt32(ConfigurationManager.AppSettings["DSRAdapterServiceCallRetryTimes"]);

                if (retryCall)
                {
                    bool isDataChanged = false;
                    // Every attempt rebuilds the envelope and posts at once, with no delay.
                    // Example with a count of 3 and a host that keeps failing: the count goes to
                    // 2, 1 and 0, the loop stops after three posts, and only the last exception is
                    // logged. A count of 0 or less still makes one post, because the test is at
                    // the bottom, and that failure is not logged because the count drops below
                    // zero.
                    do
                    {
                        try
                        {

                            string serviceUri = ConfigurationManager.AppSettings["DSRAdapterServiceUri"];

                            string requestXml = XmlMessageConverter.ConstructCardholderChangeXMLMessage(targetCardholder,eventType, notifyCardHolderChangeAction);
                            System.Net.HttpStatusCode statusCode;
                            // The response body is discarded, and only the status decides success.
                            // HttpWebRequest throws a WebException for error statuses, so those
                            // take the catch path, and the else branch sees only other non-200
                            // replies.
                            WebRequestHelper.PostXMLData(serviceUri, requestXml, notifyCardHolderChangeAction, out statusCode);
                            if (statusCode == System.Net.HttpStatusCode.OK)
                            {
                                isDataChanged = true;
                            }
                            else
                            {
                                retryTimes--;
                            }
                        }
                        catch (Exception ex)
                        {
                            retryTimes--;
                            if (retryTimes == 0)
                                log.Error(ex.Message, ex);
                        }
                        if (isDataChanged)
                            break;
                    } while (retryTimes > 0);
                }
                else
                {
                    // Without retries a single post is made, and any failure is logged by the
                    // outer catch.
                    string serviceUri = ConfigurationManager.AppSettings["DSRAdapterServiceUri"];

                    string requestXml = XmlMessageConverter.ConstructCardholderChangeXMLMessage(targetCardholder, eventType, notifyCardHolderChangeAction);
                    System.Net.HttpStatusCode statusCode;
                    WebRequestHelper.PostXMLData(serviceUri, requestXml, notifyCardHolderChangeAction, out statusCode);
                }
            }
            catch (Exception ex)
            {                
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Event subscribed by BadgeWatcher to watch for changes in Badge Table
        /// </summary>
        public void BadgeChangeHandler(object sender, EventArrivedEventArgs e)
        {
            try
            {
                // Follows the same flow as the cardholder handler, with badge translation and the
                // badge action; the retry loop counts down and logs in the same way.
                string eventName = e.NewEvent.ClassPath.ClassName;
                string eventType = string.Empty;
                switch (eventName)
                {
                    case "__InstanceModificationEvent":
                        eventType = "ENTITY_UPDATED";
                        break;
                    case "__InstanceCreationEvent":
                        eventType = "ENTITY_CREATED";
                        break;
                    case "__InstanceDeletionEvent":
                        eventType = "ENTITY_DELETED";
                        break;
                }

                ManagementBaseObject baseObject = e.NewEvent;
                ManagementBaseObject targetInstance = null;
                foreach (PropertyData property in baseObject.Properties)
                {
                    if (property.Name.Equals("TargetInstance"))
                    {
                        targetInstance = e.NewEvent.Properties["TargetInstance"].Value as ManagementBaseObject;
                        break;
                    }
                }

                // An event without a TargetInstance sends a badge with id, status and type 0 and
                // null dates.
                TargetBadge targetBadge = new TargetBadge();
                if (targetInstance != null)
                {
                    targetBadge = DSRAdapterTranslator.TranslateToBadge(targetInstance);
                }

                bool retryCall = Convert.ToBoolean(ConfigurationManager.AppSettings["DSRAdapterServiceCallRetryEnabled"]);
                int retryTimes = Convert.ToInt32(ConfigurationManager.AppSettings["DSRAdapterServiceCallRetryTimes"]);

                if (retryCall)
                {
                    bool isDataChanged = false;
                    do
                    {
                        try
                        {

                            string serviceUri = ConfigurationManager.AppSettings["DSRAdapterServiceUri"];

                            string requestXml = XmlMessageConverter.ConstructBadgeChangeXMLMessage(targetBadge, eventType, notifyBadgeChangeAction);
                            System.Net.HttpStatusCode statusCode;
                            WebRequestHelper.PostXMLData(serviceUri, requestXml, notifyBadgeChangeAction, out statusCode);
                            if (statusCode == System.Net.HttpStatusCode.OK)
                            {
                                isDataChanged = true;
                            }
                            else
                            {
                                retryTimes--;
                            }
                        }
                        catch (Exception ex)
                        {
                            retryTimes--;
                            if (retryTimes == 0)
                                log.Error(ex.Message, ex);
                        }
                        if (isDataChanged)
                            break;
                    } while (retryTimes > 0);
                }
                else
                {
                    string serviceUri = ConfigurationManager.AppSettings["DSRAdapterServiceUri"];

                    string requestXml = XmlMessageConverter.ConstructBadgeChangeXMLMessage(targetBadge, eventType, notifyBadgeChangeAction);
                    System.Net.HttpStatusCode statusCode;
                    WebRequestHelper.PostXMLData(serviceUri, requestXml, notifyBadgeChangeAction, out statusCode);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }
    }
}
