using System.Collections.Generic;
using DSRAdapterDataConduITIntegrator.DataContracts;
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
        /// Always returns an empty list.
        /// </summary>
        public List<BadgeType> GetAllBadgeTypes()
        {
            return new List<BadgeType>();
        }
    }
}
