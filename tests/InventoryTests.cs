/*
 * Exercises the inventory modes through PluginHost: each test opens a new host, builds a request
 * from name, value pairs with PluginHost.Request, runs it through Process in one TransactionMode
 * and inspects the returned XML. Most tests check PluginHost.Errors first, so a failed request
 * shows its error text instead of a missing element. The two helpers read named descendants in
 * document order and pick one Item by ITEMNO. Assertions therefore depend on the order in which
 * the plugin writes items, and on an item number appearing only once where Item is used.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using Mode = BrateVex.Platform.BSPSage300.BSPSage300.TransactionMode;

namespace PluginTests
{
    /// <summary>
    /// The inventory list, the inventory report and the catalog of their sample items
    /// </summary>
    public class InventoryTests
    {
        /// <summary>
        /// Collects the text of every descendant with the given name at any depth, in document
        /// order; Value joins all inner text, so a compound element yields its children's text run
        /// together.
        /// </summary>
        private static string[] Values(XElement parent, string node) =>
            parent.Descendants(node).Select(e => e.Value).ToArray();

        /// <summary>
        /// Single throws when no Item or more than one Item carries the number, so callers use it
        /// only for item numbers that appear once in the response; an Item without ITEMNO casts to
        /// null and never matches.
        /// </summary>
        private static XElement Item(XElement response, string itemNo) =>
            response.Descendants("Item").Single(i => (string)i.Element("ITEMNO") == itemNo);

        [Fact]
        public void InventoryListWritesOneSummaryEntry()
        {
            using (PluginHost host = new PluginHost())
            {
                // LOCATION_I takes several locations separated by semicolons; list mode is
                // expected to write exactly one TransactionType entry however many locations the
                // filter names.
                XElement response = host.Process(PluginHost.Request("LOCATION_I", "WH10A;WH10B", "CATEGORY", "LIGHT10", "PRICELISTCODE", "RET10"), Mode.InventoryList);
                Assert.Empty(PluginHost.Errors(response));
                Assert.Equal(new[] { "Inventory Report" }, Values(response, "TransactionType"));
                // List mode reports severity Successful, whereas the catalog test below expects
                // Info.
                Assert.Equal("Successful", (string)response.Descendants("Status").Single().Attribute("StatusSeverity"));
            }
        }

        [Fact]
        public void InventoryImportGivesEachLocationRowWithItsPrices()
        {
            using (PluginHost host = new PluginHost())
            {
                // No INVENTORYTYPE is given here; the import mode alone decides the shape of the
                // result.
                XElement response = host.Process(PluginHost.Request("CATEGORY", "LIGHT10"), Mode.InventoryImport);
                Assert.Empty(PluginHost.Errors(response));
                XElement[] items = response.Descendants("Item").ToArray();
                // One Item is written per item and location pair, so I10LAMP appears twice, once
                // per warehouse, in the order the plugin writes them; quantities are compared as
                // text.
                Assert.Equal(new[] { "I10LAMP WH10A 10", "I10LAMP WH10B 5", "I10LAMPB WH10B 7" },
                    items.Select(i => i.Element("ITEMNO").Value + " " + i.Element("LOCATION").Value + " " + i.Element("QTYONHAND").Value));
                // The second row, I10LAMP at WH10B, must carry both price lists of that item.
                Assert.Equal(new[] { "RET10", "WHS10" }, Values(items[1], "PRICELIST"));
                Assert.Equal(new[] { "54.95" }, Values(items[2], "BASEPRICE"));
            }
        }

        [Fact]
        public void CatalogGivesEachItemWithItsDetails()
        {
            using (PluginHost host = new PluginHost())
            {
                // Catalog mode gives one Item per item number, with locations, price lists and
                // other details nested inside it, unlike import, which repeats the item per
                // location.
                XElement response = host.Process(PluginHost.Request("INVENTORYTYPE", "Catalog", "CATEGORY", "LIGHT10"), Mode.Catalog);
                Assert.Empty(PluginHost.Errors(response));
                XElement lamp = Item(response, "I10LAMP");
                // Values is applied to WAREHOUSES only, so it collects the location codes nested
                // there and ignores any LOCATION elsewhere in the item.
                Assert.Equal(new[] { "WH10A", "WH10B" }, Values(lamp.Element("WAREHOUSES"), "LOCATION"));
                Assert.Equal(new[] { "RET10", "WHS10" }, Values(lamp.Element("PRICELIST"), "PRICELIST"));
                // Values searches every descendant of the lamp, so this collects the sale price of
                // each price list in order, the second being zero.
                Assert.Equal(new[] { "39.95", "0" }, Values(lamp, "SALEPRICE"));
                Assert.Equal("BOX4EA1", lamp.Element("UNITS").Value);
                // Value of a compound element runs its children's text together with no separator,
                // so this and the next two assertions compare the joined text of the tax, option
                // field and alternate item children.
                Assert.Equal("CALIF101Taxable1Taxable purchases", lamp.Element("TAXES").Value);
                Assert.Equal("ITEMTYPEItem typeFGFINISHED", lamp.Element("OPTIONFIELDS").Value);
                Assert.Equal("I10-LAMPBBlack Table Lamp", lamp.Element("ALTERNATEITEMS").Value);
                // LASTMAINTAINED is expected in local time: the expected string treats the stored
                // audit stamp as UTC and converts it, so the test holds in any time zone.
                Assert.Equal(new DateTime(2025, 1, 15, 14, 30, 25, DateTimeKind.Utc).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss"), (string)lamp.Element("LASTMAINTAINED"));
                Assert.Equal("Info", (string)response.Descendants("Status").Single().Attribute("StatusSeverity"));
            }
        }

        /// <summary>
        /// Each row runs one filter in one mode and gives the expected item numbers joined by
        /// single spaces in response order; a repeated number means one row per location, and
        /// values such as NULL or a list with spaces around the semicolon are sent as written.
        /// </summary>
        [Theory]
        [InlineData(Mode.InventoryImport, "LOCATION_I", "WH10A", "I10LAMP I10BULB")]
        [InlineData(Mode.InventoryImport, "LOCATION_I", "NULL", "A1400 A1450 B2000 I7-DESKPAD I8-LOTITEM I8-SERITEM I8-KIT I10FIT")]
        [InlineData(Mode.InventoryImport, "CATEGORY", "PARTS10 ; LIGHT10", "I10LAMP I10LAMP I10LAMPB I10BULB I10FIT")]
        [InlineData(Mode.InventoryImport, "TYPE", "PART", "I10BULB")]
        [InlineData(Mode.Catalog, "TYPE", "PART", "I10BULB I10FIT")]
        public void FiltersSelectTheItems(Mode mode, string name, string value, string expected)
        {
            using (PluginHost host = new PluginHost())
            {
                // INVENTORYTYPE has to name Catalog for catalog mode, and Inventory for import.
                string type = mode == Mode.Catalog ? "Catalog" : "Inventory";
                XElement response = host.Process(PluginHost.Request("INVENTORYTYPE", type, name, value), mode);
                Assert.Empty(PluginHost.Errors(response));
                Assert.Equal(expected, string.Join(" ", response.Descendants("Item").Select(i => (string)i.Element("ITEMNO"))));
            }
        }

        [Fact]
        public void IntervalSelectsItemsChangedInItsDaysInAnyCultureAndHour()
        {
            using (PluginHost host = new PluginHost())
            {
                // The current culture is saved and switched to en-GB, whose day-first date order
                // differs from the invariant culture, so the interval filter must not rely on
                // culture formatting; the finally block puts the saved culture back even when an
                // assertion fails.
                CultureInfo culture = CultureInfo.CurrentCulture;
                CultureInfo.CurrentCulture = new CultureInfo("en-GB");
                try
                {
                    string request = PluginHost.Request("INVENTORYTYPE", "Catalog", "INTERVAL", "7");
                    // The first run happens before the data change and its result is discarded;
                    // the same request is sent again after the update.
                    host.Process(request, Mode.Catalog);
                    // changed yesterday at 00:59:30
                    host.Query("UPDATE ICITEM SET AUDTDATE = CAST(strftime('%Y%m%d', 'now', '-1 day') AS INTEGER), AUDTTIME = 593000 WHERE ITEMNO = 'I10BULB'");
                    // The update above stamps I10BULB with yesterday's date in SQLite's strftime
                    // yyyymmdd form and an early-morning time, so it falls inside the seven-day
                    // interval whatever hour the test runs.
                    XElement response = host.Process(request, Mode.Catalog);
                    Assert.Empty(PluginHost.Errors(response));
                    // I10LAMPB must already fall inside the interval from the seeded data, and the
                    // updated item must follow it in response order.
                    Assert.Equal(new[] { "I10LAMPB", "I10BULB" }, response.Descendants("Item").Select(i => (string)i.Element("ITEMNO")));
                }
                finally
                {
                    CultureInfo.CurrentCulture = culture;
                }
            }
        }

        [Fact]
        public void SumQtySumsTheLocationsOnlyWhenExactlyTrue()
        {
            using (PluginHost host = new PluginHost())
            {
                // SUMQTY of exactly True merges an item's location rows: locations are joined with
                // commas and quantities added, so 10 at WH10A plus 5 at WH10B gives 15.
                XElement summed = Item(host.Process(PluginHost.Request("CATEGORY", "LIGHT10", "SUMQTY", "True"), Mode.InventoryImport), "I10LAMP");
                Assert.Equal("WH10A,WH10B 15 5", summed.Element("LOCATION").Value + " " + summed.Element("QTYONHAND").Value + " " + summed.Element("QTYSALORDR").Value);
                // Lower-case true is not accepted, so I10LAMP stays as two rows, one per location.
                XElement response = host.Process(PluginHost.Request("CATEGORY", "LIGHT10", "SUMQTY", "true"), Mode.InventoryImport);
                Assert.Equal(2, response.Descendants("Item").Count(i => (string)i.Element("ITEMNO") == "I10LAMP"));
                XElement catalog = Item(host.Process(PluginHost.Request("INVENTORYTYPE", "Catalog", "CATEGORY", "LIGHT10", "SUMQTY", "True"), Mode.Catalog), "I10LAMP");
                // In catalog mode the same setting leaves WAREHOUSES with a single location, whose
                // code runs together with the summed quantity 15.
                Assert.Equal("WH10A15", catalog.Element("WAREHOUSES").Value);
            }
        }

        /// <summary>
        /// A filter value that matches nothing must stop the list with exactly one error and no
        /// TransactionType; for LOCATION_I, one unknown location among known ones is enough.
        /// </summary>
        [Theory]
        [InlineData("LOCATION_I", "WH10A;NOWH10", "Cannot find Location NOWH10 in Sage 300")]
        [InlineData("CATEGORY", "NOCAT10", "Cannot find Item Category NOCAT10 in Sage 300")]
        [InlineData("TYPE", "NOTYPE10", "No matching record found")]
        public void InventoryListRejectsFiltersThatFindNothing(string name, string value, string error)
        {
            using (PluginHost host = new PluginHost())
            {
                XElement response = host.Process(PluginHost.Request(name, value), Mode.InventoryList);
                Assert.Equal(new[] { error }, PluginHost.Errors(response));
                Assert.Empty(response.Descendants("TransactionType"));
            }
        }
    }
}
