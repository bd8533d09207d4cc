using System.Collections.Generic;
using System.Management;
using DSRAdapterDataConduITIntegrator.DataConduIT;
using DSRAdapterDataConduITIntegrator.DataContracts;
using DSRAdapterDataConduITIntegrator.DSRTranslator;
using System.ServiceModel;

namespace DSRAdapterDataConduITIntegrator.DataServices
{
    /// <summary>
    /// WCF contract. BadgeType is sent through its DataMember attributes.
    /// </summary>
    [ServiceContract]
    public interface IDSRDataProviderService
    {
        /// <summary>
        /// Gets list of all badge types available
        /// </summary>
        [OperationContract]
        List<BadgeType> GetAllBadgeTypes();
    }

    public class DSRDataProviderService : IDSRDataProviderService
    {
        /// <summary>
        /// Returns one BadgeType for each Lnl_BadgeType instance on the host. A host that cannot
        /// be reached throws, and the caller gets a fault.
        /// </summary>
        public List<BadgeType> GetAllBadgeTypes()
        {
            List<BadgeType> badgeTypes = new List<BadgeType>();
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(EventWatcher.ConnectScope(), new ObjectQuery("select * from Lnl_BadgeType"));
            foreach (ManagementBaseObject instance in searcher.Get())
            {
                badgeTypes.AddRange(DSRAdapterTranslator.TranslateToBadgeType(instance));
            }
            return badgeTypes;
        }
    }
}
