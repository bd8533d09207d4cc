/*
 * Holds cardholder data taken from a Lnl_Cardholder WMI instance for the cardholder notification,
 * where XmlSerializer writes each property as an element with the same lowercase name. Every field
 * is a string except allowedVisitors, so dates and the ID keep whatever text the translation
 * produced.
 */
using System;

namespace DSRAdapterDataConduITIntegrator.DSRTranslator
{
    [Serializable]
    public class TargetCardholder
    {
        public String address { get; set; }
        public bool allowedVisitors { get; set; }
        public String bdate { get; set; }
        public String building { get; set; }
        public String cardholderId { get; set; }
        public String city { get; set; }
        public String dept { get; set; }
        public String division { get; set; }
        public String email { get; set; }
        public String ext { get; set; }
        public String firstname { get; set; }
        public String floor { get; set; }
        public String lastchanged { get; set; }
        public String lastname { get; set; }
        public String location { get; set; }
        public String midname { get; set; }
        public String phone { get; set; }
        public String ssno { get; set; }
        public String state { get; set; }
        public String title { get; set; }
        public String zip { get; set; }

    }
}
