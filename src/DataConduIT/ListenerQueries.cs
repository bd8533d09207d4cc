/*
 * WQL queries that match any creation, modification or deletion of the two classes; the handlers
 * tell these apart by the event class name.
 */
using System.Linq;

namespace DSRAdapterDataConduITIntegrator.DataConduIT
{
    public class ListenerQueries
    {
        public const string Lnl_Cardholder = "select * from __InstanceOperationEvent where TargetInstance ISA 'Lnl_Cardholder'";
        public const string Lnl_Badge = "select * from __InstanceOperationEvent where TargetInstance ISA 'Lnl_Badge'";
    }
}
