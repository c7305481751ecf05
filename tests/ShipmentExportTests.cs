/*
 * Tests that exporting shipment transactions through the plugin host writes the shipment header,
 * line, lot, serial and package rows for order ORD000801, checked with SQL against the host's
 * tables. Each test builds element strings with the small helpers, and Export wraps each content
 * in its own Transaction and sends all of them as one EXPORTDATA request in export mode. The test
 * then asserts there are no errors and queries the tables. The newest shipment is found by
 * MAX(SHIUNIQ), so every test creates its own host in a using block. The last test checks that a
 * rejected line leaves no shipment for the order.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;
using Plugin = BrateVex.Platform.BSPSage300.BSPSage300;

namespace PluginTests
{
    /// <summary>
    /// Export of O/E shipments, standard ASNs and pick-and-pack shipments against the sample order
    /// ORD000801 (A1400, I8-LOTITEM, I8-SERITEM, I8-KIT)
    /// </summary>
    public class ShipmentExportTests
    {
        /// <summary>
        /// Builds an OE0691 order line, where children is raw XML placed inside it, such as Lot or
        /// Serial output, and defaults to nothing.
        /// </summary>
        private static string Line(string item, int qty, string children = "") =>
            string.Format("<OE0691><ITEM>{0}</ITEM><QTYSHIPPED>{1}</QTYSHIPPED>{2}</OE0691>", item, qty, children);

        /// <summary>
        /// In these tests the lots of a line add up to its shipped quantity, for example 4 + 2 = 6
        /// for I8-LOTITEM.
        /// </summary>
        private static string Lot(string lot, int qty) =>
            string.Format("<OE0708><LOTNUMF>{0}</LOTNUMF><QTY>{1}</QTY></OE0708>", lot, qty);

        /// <summary>
        /// One serial child is given per unit shipped, so I8-SERITEM with quantity 2 gets two
        /// serials.
        /// </summary>
        private static string Serial(string serial) =>
            string.Format("<OE0709><SERIALNUMF>{0}</SERIALNUMF></OE0709>", serial);

        /// <summary>
        /// A package holds one content line, and the tests place packages inside a TH0170 element,
        /// where the order they appear in becomes PACKNO 1, 2 and so on.
        /// </summary>
        private static string Package(string ucc, string item, int qty) =>
            string.Format("<TH0140><UCCCODE>{0}</UCCCODE><TH0141><ITEM>{1}</ITEM><SHPQTY>{2}</SHPQTY></TH0141></TH0140>", ucc, item, qty);

        /// <summary>
        /// A request of one shipment a content
        /// </summary>
        private static XElement Export(PluginHost host, string type, string node, params string[] contents)
        {
            // The node name is used as both the opening and closing tag, and every content gets
            // the same OE0692 order header, so passing several contents gives several shipments in
            // one request, which the consolidation test relies on.
            string data = string.Concat(contents.Select(content => string.Format("<Transaction TransactionType=\"{0}\"><{1}><OE0692><ORDNUMBER>ORD000801</ORDNUMBER><CUSTOMER>1100</CUSTOMER>{2}</OE0692></{1}></Transaction>", type, node, content)));
            return host.Process(PluginHost.Request("EXPORTDATA", data), Plugin.TransactionMode.Export);
        }

        /// <summary>
        /// Single throws unless there is exactly one Info status, so this suits requests that
        /// create one shipment.
        /// </summary>
        private static string ShipmentNumber(XElement response) =>
            response.Element("ResponseStatus").Elements("Status").Single(s => (string)s.Attribute("StatusSeverity") == "Info").Attribute("TransactionID").Value;

        [Fact]
        public void ShipmentSetsTheShippedQuantitiesLotsAndSerialsOfTheOrderLines()
        {
            using (PluginHost host = new PluginHost())
            {
                XElement response = Export(host, "SHIPMENT", "Shipment",
                    Line("A1400", 4) + Line("I8-LOTITEM", 6, Lot("LOT-0801", 4) + Lot("LOT-0802", 2)) + Line("I8-SERITEM", 2, Serial("S8-0001") + Serial("S8-0002")));

                Assert.Empty(PluginHost.Errors(response));
                // The shipment number returned to the caller must match the newest OESHIH row.
                Assert.Equal(host.Query("SELECT SHINUMBER FROM OESHIH WHERE SHIUNIQ = (SELECT MAX(SHIUNIQ) FROM OESHIH)"), new[] { ShipmentNumber(response) });
                // The PO number comes from the order, since the request sends none.
                Assert.Equal(new[] { "ORD000801 PO-0801" }, host.Query("SELECT ORDNUMBER || ' ' || PONUMBER FROM OESHIH WHERE SHIUNIQ = (SELECT MAX(SHIUNIQ) FROM OESHIH)"));
                // Every order line appears on the shipment, and I8-KIT, which is missing from the
                // request, ships 0.
                Assert.Equal(new[] { "A1400 4", "I8-LOTITEM 6", "I8-SERITEM 2", "I8-KIT 0" }, host.Query("SELECT ITEM || ' ' || QTYSHIPPED FROM OESHID WHERE SHIUNIQ = (SELECT MAX(SHIUNIQ) FROM OESHIH) ORDER BY LINENUM"));
                // LINENUM 2 is the position of I8-LOTITEM on the order, not in the request.
                Assert.Equal(new[] { "2 LOT-0801 4", "2 LOT-0802 2" }, host.Query("SELECT LINENUM || ' ' || LOTNUMF || ' ' || QTY FROM OESHIDL WHERE SHIUNIQ = (SELECT MAX(SHIUNIQ) FROM OESHIH) ORDER BY LOTNUMF"));
                Assert.Equal(new[] { "3 S8-0001", "3 S8-0002" }, host.Query("SELECT LINENUM || ' ' || SERIALNUMF FROM OESHIDS WHERE SHIUNIQ = (SELECT MAX(SHIUNIQ) FROM OESHIH) ORDER BY SERIALNUMF"));
            }
        }

        [Fact]
        public void StandardAsnShipsTheLinesAndWritesItsPackages()
        {
            using (PluginHost host = new PluginHost())
            {
                // SHIPVIA inside TH0170 ends up in THSHIX, and this standard ASN expects PKEXIST
                // 0, where pick-and-pack expects 1.
                XElement response = Export(host, "SHIPMENT ASN", "ShipmentASN",
                    Line("A1400", 10) + Line("I8-LOTITEM", 8, Lot("LOT-0803", 8)) +
                    "<TH0170><SHIPVIA>UPS</SHIPVIA>" + Package("00008000000000000801", "A1400", 10) + Package("00008000000000000802", "I8-LOTITEM", 8) + "</TH0170>");

                Assert.Empty(PluginHost.Errors(response));
                Assert.Equal(host.Query("SELECT SHINUMBER FROM OESHIH WHERE SHIUNIQ = (SELECT MAX(SHIUNIQ) FROM OESHIH)"), new[] { ShipmentNumber(response) });
                Assert.Equal(new[] { "A1400 10", "I8-LOTITEM 8", "I8-SERITEM 0", "I8-KIT 0" }, host.Query("SELECT ITEM || ' ' || QTYSHIPPED FROM OESHID WHERE SHIUNIQ = (SELECT MAX(SHIUNIQ) FROM OESHIH) ORDER BY LINENUM"));
                Assert.Equal(new[] { "2 LOT-0803 8" }, host.Query("SELECT LINENUM || ' ' || LOTNUMF || ' ' || QTY FROM OESHIDL WHERE SHIUNIQ = (SELECT MAX(SHIUNIQ) FROM OESHIH)"));
                Assert.Equal(new[] { "ORD000801 UPS 0" }, host.Query("SELECT ORDNUMBER || ' ' || SHIPVIA || ' ' || PKEXIST FROM THSHIX WHERE SHIUNIQ = (SELECT MAX(SHIUNIQ) FROM OESHIH)"));
                // PKLINENO restarts at 1 inside each package, as the THASND rows 1 1 and 2 1 show.
                Assert.Equal(new[] { "1 00008000000000000801", "2 00008000000000000802" }, host.Query("SELECT PACKNO || ' ' || UCCCODE FROM THASNH WHERE SHIUNIQ = (SELECT MAX(SHIUNIQ) FROM OESHIH) ORDER BY PACKNO"));
                Assert.Equal(new[] { "1 1 A1400 10", "2 1 I8-LOTITEM 8" }, host.Query("SELECT PACKNO || ' ' || PKLINENO || ' ' || ITEM || ' ' || SHPQTY FROM THASND WHERE SHIUNIQ = (SELECT MAX(SHIUNIQ) FROM OESHIH) ORDER BY PACKNO"));
            }
        }

        [Fact]
        public void PickAndPackShipsTheLinesAndMarksThePackages()
        {
            using (PluginHost host = new PluginHost())
            {
                // Here TH0170 carries only packages and no SHIPVIA.
                XElement response = Export(host, "SHIPMENTPNP", "PickAndPack",
                    Line("A1400", 3) + Line("I8-SERITEM", 1, Serial("S8-0011")) +
                    "<TH0170>" + Package("00008000000000000811", "A1400", 3) + Package("00008000000000000812", "I8-SERITEM", 1) + "</TH0170>");

                Assert.Empty(PluginHost.Errors(response));
                Assert.Equal(host.Query("SELECT SHINUMBER FROM OESHIH WHERE SHIUNIQ = (SELECT MAX(SHIUNIQ) FROM OESHIH)"), new[] { ShipmentNumber(response) });
                Assert.Equal(new[] { "A1400 3", "I8-LOTITEM 0", "I8-SERITEM 1", "I8-KIT 0" }, host.Query("SELECT ITEM || ' ' || QTYSHIPPED FROM OESHID WHERE SHIUNIQ = (SELECT MAX(SHIUNIQ) FROM OESHIH) ORDER BY LINENUM"));
                Assert.Equal(new[] { "3 S8-0011" }, host.Query("SELECT LINENUM || ' ' || SERIALNUMF FROM OESHIDS WHERE SHIUNIQ = (SELECT MAX(SHIUNIQ) FROM OESHIH)"));
                Assert.Equal(new[] { "1" }, host.Query("SELECT PKEXIST FROM THSHIX WHERE SHIUNIQ = (SELECT MAX(SHIUNIQ) FROM OESHIH)"));
                Assert.Equal(new[] { "1 A1400 3", "2 I8-SERITEM 1" }, host.Query("SELECT PACKNO || ' ' || ITEM || ' ' || SHPQTY FROM THASND WHERE SHIUNIQ = (SELECT MAX(SHIUNIQ) FROM OESHIH) ORDER BY PACKNO"));
            }
        }

        [Fact]
        public void PickAndPackConsolidatesTheLinesOfOneItemWithTheirLotsAndSerialsInEachShipment()
        {
            using (PluginHost host = new PluginHost())
            {
                // A line with a location and quantity but no item, which is expected to get its
                // own LINENUM (5 and 6) with an empty item.
                const string NoItem = "<OE0691><LOCATION>1</LOCATION><QTYSHIPPED>{0}</QTYSHIPPED></OE0691>";
                // lines without a shipped quantity: one of an item that has others, one of an item alone
                const string NoQuantity = "<OE0691><ITEM>{0}</ITEM><LOCATION>1</LOCATION></OE0691>";
                XElement response = Export(host, "SHIPMENTPNP", "PickAndPack",
                    Line("I8-LOTITEM", 5, Lot("LOT-0801", 3) + Lot("LOT-0802", 2)) + Line("I8-SERITEM", 1, Serial("S8-0011")) + string.Format(NoItem, 1) +
                    Line("I8-LOTITEM", 4, Lot("LOT-0801", 4)) + Line("I8-SERITEM", 1, Serial("S8-0012")) + string.Format(NoItem, 2) +
                    string.Format(NoQuantity, "I8-LOTITEM") + string.Format(NoQuantity, "A1400"),
                    Line("I8-LOTITEM", 4, Lot("LOT-0803", 4)));

                Assert.Empty(PluginHost.Errors(response));
                // DENSE_RANK over SHIUNIQ numbers the order's shipments 1 and 2 by creation, {2}
                // adds an optional filter, and ORDER BY 1 sorts on the joined string.
                string shipment = "SELECT DENSE_RANK() OVER (ORDER BY SHIUNIQ) || '|' || LINENUM || '|' || {0} FROM {1} WHERE SHIUNIQ IN (SELECT SHIUNIQ FROM OESHIH WHERE ORDNUMBER = 'ORD000801') {2} ORDER BY 1";
                Assert.Equal(new[] { "1|2|I8-LOTITEM 9", "1|3|I8-SERITEM 2", "1|5| 1", "1|6| 2", "2|2|I8-LOTITEM 4" }, host.Query(string.Format(shipment, "ITEM || ' ' || QTYSHIPPED", "OESHID", "AND QTYSHIPPED > 0")));
                Assert.Equal(new[] { "1|2|LOT-0801 7", "1|2|LOT-0802 2", "2|2|LOT-0803 4" }, host.Query(string.Format(shipment, "LOTNUMF || ' ' || QTY", "OESHIDL", "")));
                Assert.Equal(new[] { "1|3|S8-0011", "1|3|S8-0012" }, host.Query(string.Format(shipment, "SERIALNUMF", "OESHIDS", "")));
            }
        }

        [Fact]
        public void AnItemThatTheOrderDoesNotHaveIsAnErrorAndNoShipment()
        {
            using (PluginHost host = new PluginHost())
            {
                // B2000 is not a line of ORD000801.
                XElement response = Export(host, "SHIPMENT", "Shipment", Line("A1400", 4) + Line("B2000", 1));

                Assert.Contains(PluginHost.Errors(response), e => e.Contains("No item exists on the order for B2000."));
                // The valid A1400 line is not shipped either, so the whole transaction is
                // rejected.
                Assert.Empty(host.Query("SELECT SHIUNIQ FROM OESHIH WHERE ORDNUMBER = 'ORD000801'"));
            }
        }
    }
}
