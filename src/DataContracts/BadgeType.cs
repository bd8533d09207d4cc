using System;
using System.Runtime.Serialization;

namespace DSRAdapterDataConduITIntegrator.DataContracts
{
    /// <summary>
    /// Class represents attributes of the Badge Type 
    /// </summary>
    [DataContract]
    public class BadgeType
    {
        /// <summary>
        /// Badge Type Class value.
        /// </summary>
        [DataMember]
        public int? BadgeTypeClass { get; set; }

        /// <summary>
        /// Default access group for this badge type.
        /// </summary>
        [DataMember]
        public int? DefaultAccessGroup { get; set; }

        /// <summary>
        /// Unique ID of this badge type.
        /// </summary>
        [DataMember]
        public long? ID { get; set; }

        /// <summary>
        /// Indicates if badges of this badge type are disposable. 
        /// </summary>
        [DataMember]
        public bool IsDisposable { get; set; }

        /// <summary>
        /// Name given to this badge type.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Segment this badge type for DataConduIT Segmentation 
        /// </summary>
        [DataMember]
        public long? SegmentID { get; set; }

    }
}
