/*
 * Holds badge data taken from a Lnl_Badge WMI instance for the badge notification.
 * XmlMessageConverter serializes it with XmlSerializer, so the lowercase property names become the
 * element names inside the message.
 */
using System;

namespace DSRAdapterDataConduITIntegrator.DSRTranslator
{
    [Serializable]
    public class TargetBadge
    {
        public String accessLevelIds { get; set; }
        public DateTime? activationDate { get; set; }
        public String cardNumber { get; set; }
        public bool commUserFlag { get; set; }
        public bool dboFlag { get; set; }
        public DateTime? deactivationDate { get; set; }
        public int id { get; set; }
        public String issueCode { get; set; }
        public String personId { get; set; }
        public String pin { get; set; }
        public int status { get; set; }
        public int type { get; set; }
        public int useCount { get; set; }
        public int useExtendedStrike { get; set; }

    }
}
