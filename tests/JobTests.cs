using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using DSRAdapterDataConduITIntegrator.DataConduIT;
using DSRAdapterDataConduITIntegrator.DataContracts;
using DSRAdapterDataConduITIntegrator.DataServices;
using WmiStandIn;
using Xunit;

namespace DSRAdapterDataConduITIntegrator.Tests
{
    /// <summary>
    /// Changes typed into the WMI host stand-in, through the service's own watchers.
    /// </summary>
    public class JobTests : IDisposable
    {
        private readonly WmiHost host = AdapterListener.Host;

        public JobTests()
        {
            EventWatcher.StartWatchers();
        }

        public void Dispose()
        {
            EventWatcher.StopWatchers();
        }

        [Fact]
        public void CardholderChangesArePostedWithTheirNotificationType()
        {
            AdapterListener adapter = AdapterListener.Answering(HttpStatusCode.OK);
            // ADDR1 receives "1 Main Street" with its spaces, because the host's value pattern
            // runs up to the next NAME= or the end of the line.
            host.Execute("create Lnl_Cardholder ID=1 FIRSTNAME=Ann LASTNAME=Lee ADDR1=1 Main Street ALLOWEDVISITORS=true");
            string created = adapter.Next();
            Assert.StartsWith(ConfigurationManager.AppSettings["NotifyCardHolderChangeAction"] + "\n", created);
            // Properties the create left unset, such as BDATE and BUILDING, reach the adapter as
            // empty elements.
            Assert.Contains("<TargetCardholder xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><address>1 Main Street</address><allowedVisitors>true</allowedVisitors><bdate /><building /><cardholderId>1</cardholderId>", created);
            Assert.Contains("<firstname>Ann</firstname><floor /><lastchanged /><lastname>Lee</lastname>", created);
            Assert.Contains("<NotificationType>ENTITY_CREATED</NotificationType>", created);

            host.Execute("modify Lnl_Cardholder ID=1 LASTNAME=Ray");
            Assert.Contains("<lastname>Ray</lastname>", adapter.Next());
            host.Execute("delete Lnl_Cardholder ID=1");
            Assert.Contains("<NotificationType>ENTITY_DELETED</NotificationType>", adapter.Next());
        }

        [Fact]
        public void BadgeChangesArePostedAsBadgeEvents()
        {
            AdapterListener adapter = AdapterListener.Answering(HttpStatusCode.OK);
            host.Execute("create Lnl_Badge BADGEKEY=77 ID=5 PERSONID=1 STATUS=1 TYPE=2");
            // Both commands are sent before any read. The first post taken must therefore be the
            // creation and the second the modification, so the test relies on the posts arriving
            // in command order.
            host.Execute("modify Lnl_Badge BADGEKEY=77 STATUS=0");
            string created = adapter.Next();
            Assert.StartsWith(ConfigurationManager.AppSettings["NotifyBadgeChangeAction"] + "\n", created);
            // No command sets deactivationDate, commUserFlag or dboFlag, so these values come from
            // the service's translation and not from the host.
            Assert.Contains("<cardNumber>77</cardNumber><commUserFlag>true</commUserFlag><dboFlag>false</dboFlag><deactivationDate>0001-01-01T00:00:00</deactivationDate><id>5</id><personId>1</personId><status>1</status><type>2</type>", created);
            Assert.Contains("</TargetBadge><NotificationType>ENTITY_CREATED</NotificationType>", created);
            string updated = adapter.Next();
            Assert.Contains("<status>0</status>", updated);
            Assert.Contains("<NotificationType>ENTITY_UPDATED</NotificationType>", updated);
        }

        /// <summary>
        /// A 200 ends the retries after one post. Both 202 and 500 count as failures and produce
        /// three posts, which this test takes to be the configured attempt count.
        /// </summary>
        [Theory]
        [InlineData(HttpStatusCode.OK, 1)]
        [InlineData(HttpStatusCode.Accepted, 3)]
        [InlineData(HttpStatusCode.InternalServerError, 3)]
        public void RetriesStopAtA200OrAfterTheConfiguredAttempts(HttpStatusCode status, int attempts)
        {
            AdapterListener adapter = AdapterListener.Answering(status);
            // Putting the status in the ID keeps each case's cardholder distinct. The host refuses
            // to create an existing key and would then raise no event.
            host.Execute("create Lnl_Cardholder ID=retry" + status);
            for (int i = 0; i < attempts; i++)
            {
                adapter.Next();
            }
            string extra;
            // Seeing no further post within 1.5 seconds counts as the retries having stopped.
            Assert.False(adapter.Posts.TryTake(out extra, 1500));
        }

        [Fact]
        public void GetAllBadgeTypesReturnsTheHostsBadgeTypes()
        {
            // Name keeps its space. The second badge type sets only Name, so its other properties
            // stay null.
            host.Execute("create Lnl_BadgeType ID=1 Name=Visitor pass BadgeTypeClass=2 DefaultAccessGroup=4 IsDisposable=true SegmentID=7");
            host.Execute("create Lnl_BadgeType ID=2 Name=Employee");

            List<BadgeType> badgeTypes = new DSRDataProviderService().GetAllBadgeTypes();

            Assert.Equal(new long?[] { 1, 2 }, badgeTypes.Select(b => b.ID));
            BadgeType visitor = badgeTypes[0];
            Assert.Equal("Visitor pass", visitor.Name);
            Assert.Equal(2, visitor.BadgeTypeClass);
            Assert.Equal(4, visitor.DefaultAccessGroup);
            Assert.True(visitor.IsDisposable);
            Assert.Equal(7, visitor.SegmentID);
        }
    }
}
