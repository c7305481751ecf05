/*
 * Tests the host's partner-list and item-list calls, checking the names returned for the match
 * criteria STARTSWITH, CONTAINS, RANGE and NONE and for an item-type filter. Each test uses its
 * own host, and Names collects the values of every descendant with the given element name in
 * document order.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace PluginTests
{
    /// <summary>
    /// The partner list and the item list
    /// </summary>
    public class SyncTests
    {
        private static string[] Names(XElement response, string node) =>
            response.Descendants(node).Select(e => e.Value).ToArray();

        [Fact]
        public void PartnerListSelectsCustomersThatStartWithOrContain()
        {
            using (PluginHost host = new PluginHost())
            {
                // parameters need no Type
                XElement startsWith = host.PartnerList(PluginHost.Request("PARTNERTYPE", "CUSTOMER", "MATCHNAME.CRITERIA", "STARTSWITH", "MATCHNAME.VALUE", "11").Replace(" Type=\"Configuration\"", ""));
                // The lowercase value mart matching BARMART shows the expected match ignores case.
                XElement contains = host.PartnerList(PluginHost.Request("PARTNERTYPE", "CUSTOMER", "MATCHNAME.CRITERIA", "CONTAINS", "MATCHNAME.VALUE", "mart"));
                Assert.Equal(new[] { "1100", "1105" }, Names(startsWith, "PartnerName"));
                Assert.Equal(new[] { "BARMART" }, Names(contains, "PartnerName"));
            }
        }

        [Fact]
        public void PartnerListWithoutCustomerTypeSelectsVendorsInRange()
        {
            using (PluginHost host = new PluginHost())
            {
                // Without PARTNERTYPE the list holds vendors, and 1200 being returned shows the
                // lower bound is inclusive.
                XElement response = host.PartnerList(PluginHost.Request("MATCHNAME.CRITERIA", "RANGE", "MATCHNAME.RANGEFROM", "1200", "MATCHNAME.RANGETO", "1999"));
                Assert.Equal(new[] { "1200", "1205" }, Names(response, "PartnerName"));
            }
        }

        [Fact]
        public void ItemListAddsTheItemTypeFilter()
        {
            using (PluginHost host = new PluginHost())
            {
                XElement all = host.ItemList(PluginHost.Request("MATCHNAME.CRITERIA", "NONE"));
                // ITEMTYPE CATEGORY with ITEMVALUE DESK narrows the unfiltered list, which
                // includes B2-000, down to the two desk items.
                XElement desk = host.ItemList(PluginHost.Request("MATCHNAME.CRITERIA", "NONE", "ITEMTYPE", "CATEGORY", "ITEMVALUE", "DESK"));
                Assert.Contains("B2-000", Names(all, "ITEMNO"));
                Assert.Equal(new[] { "A1-400", "A1-450" }, Names(desk, "ITEMNO"));
            }
        }
    }
}
