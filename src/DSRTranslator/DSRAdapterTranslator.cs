/*
 * Copies properties of OnGuard WMI objects into the plain classes that the rest of the service
 * sends or returns. Each method reads named properties through the object's indexer and converts
 * them with Convert. A null property becomes an empty string, zero or false, while a name the
 * object lacks or a value that cannot be converted throws. EventHandler translates event target
 * instances into cardholders and badges, and DSRDataProviderService translates each badge type
 * query result. The catch blocks pass every exception on to the caller.
 */
using System;
using System.Collections.Generic;
using System.Management;
using DSRAdapterDataConduITIntegrator.DSRTranslator;
using DSRAdapterDataConduITIntegrator.DataContracts;

namespace DSRAdapterDataConduITIntegrator.DSRTranslator
{
    public static class DSRAdapterTranslator
    {
        /// <summary>
        /// Translates ManagementBaseObject object to TargetCardholder object
        /// </summary>
        public static TargetCardholder TranslateToCardholder(ManagementBaseObject baseObject)
        {
            // Created before the try so it can be returned after it; because the catch rethrows, a
            // partly filled object never reaches the caller.
            TargetCardholder cardholder = new TargetCardholder();
            try
            {
                // Only ADDR1 is read into address.
                cardholder.address = Convert.ToString(baseObject["ADDR1"]);
                // A null ALLOWEDVISITORS becomes false.
                cardholder.allowedVisitors = Convert.ToBoolean(baseObject["ALLOWEDVISITORS"]);
                // Date properties such as BDATE and LASTCHANGED are kept as the strings the
                // instance returns, with no parsing.
                cardholder.bdate = Convert.ToString(baseObject["BDATE"]);
                cardholder.building = Convert.ToString(baseObject["BUILDING"]);
                cardholder.cardholderId = Convert.ToString(baseObject["ID"]);
                cardholder.city = Convert.ToString(baseObject["CITY"]);
                cardholder.dept = Convert.ToString(baseObject["DEPT"]);
                cardholder.division = Convert.ToString(baseObject["DIVISION"]);
                cardholder.email = Convert.ToString(baseObject["EMAIL"]);
                cardholder.ext = Convert.ToString(baseObject["EXT"]);
                cardholder.firstname = Convert.ToString(baseObject["FIRSTNAME"]);
                cardholder.floor = Convert.ToString(baseObject["FLOOR"]);
                cardholder.lastchanged = Convert.ToString(baseObject["LASTCHANGED"]);
                cardholder.lastname = Convert.ToString(baseObject["LASTNAME"]);
                cardholder.location = Convert.ToString(baseObject["LOCATION"]);
                cardholder.midname = Convert.ToString(baseObject["MIDNAME"]);
                cardholder.phone = Convert.ToString(baseObject["PHONE"]);
                cardholder.ssno = Convert.ToString(baseObject["SSNO"]);
                cardholder.state = Convert.ToString(baseObject["STATE"]);
                cardholder.title = Convert.ToString(baseObject["TITLE"]);
                cardholder.zip = Convert.ToString(baseObject["ZIP"]);                
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return cardholder;
        }

        /// <summary>
        /// Translates ManagementBaseObject object to TargetBadge object
        /// </summary>
        public static TargetBadge TranslateToBadge(ManagementBaseObject baseObject)
        {
            TargetBadge badge = new TargetBadge();
            try
            {
                // Activation and deactivation dates are not read from the instance; both are set
                // to DateTime.MinValue, so these nullable fields are never null after translation.
                badge.activationDate = DateTime.MinValue;
                badge.personId = Convert.ToString(baseObject["PERSONID"]);
                // ID, and below it STATUS and TYPE, become 0 when null; a value that is not
                // numeric throws a FormatException out of this method.
                badge.id = Convert.ToInt32(baseObject["ID"]);
                badge.deactivationDate = DateTime.MinValue;
                // The BADGEKEY property fills cardNumber.
                badge.cardNumber = Convert.ToString(baseObject["BADGEKEY"]);
                // These three values are constants, not read from the instance; accessLevelIds,
                // dboFlag, issueCode and pin keep their defaults of null or false.
                badge.commUserFlag = true;
                badge.useCount = 0;
                badge.useExtendedStrike = 0;
                badge.status = Convert.ToInt32(baseObject["STATUS"]);
                badge.type = Convert.ToInt32(baseObject["TYPE"]);  
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return badge;
        }

        /// <summary>
        /// Translates ManagementBaseObject objects to List of BadgeType objects
        /// </summary>
        public static List<BadgeType> TranslateToBadgeType(ManagementBaseObject baseObject)
        {
            // A new list is built on each call; DSRDataProviderService joins the lists from all
            // query results with AddRange.
            List<BadgeType> badgeTypes = new List<BadgeType>();
            BadgeType badgeType = new BadgeType();
            try
            {
                // The result always holds exactly one element, unless an exception is thrown.
                // These property names are mixed case, unlike the uppercase names above. Null
                // values become 0 or false, so the nullable fields are never null here.
                badgeType.BadgeTypeClass = Convert.ToInt32(baseObject["BadgeTypeClass"]);
                badgeType.DefaultAccessGroup = Convert.ToInt32(baseObject["DefaultAccessGroup"]);
                badgeType.ID = Convert.ToInt64(baseObject["ID"]);
                badgeType.IsDisposable = Convert.ToBoolean(baseObject["IsDisposable"]);
                badgeType.Name = Convert.ToString(baseObject["Name"]);
                badgeType.SegmentID = Convert.ToInt64(baseObject["SegmentID"]);
                badgeTypes.Add(badgeType);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return badgeTypes;
        }        
    }
}
