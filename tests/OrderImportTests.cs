/*
 * Checks the XML that Import mode returns when a transaction key is asked for. Each test builds a
 * PluginHost over a fresh sample company and sends TRANSACTIONKEY values tagged with a transaction
 * type. It then walks the returned document by element names. The Import helper wraps one key,
 * fails on any error status and unwraps the single document under TransactionData. Values flattens
 * one field of repeated children into an array, so order is compared too. One test sends two keys
 * directly, and one supplies its own partner configuration to switch a setting.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;
using Plugin = BrateVex.Platform.BSPSage300.BSPSage300;

namespace PluginTests
{
    /// <summary>
    /// Import of PO acknowledgements, warehouse shipping orders, O/E shipments, ASNs of the three
    /// kinds and purchase orders, each asked for by its transaction key
    /// </summary>
    public class OrderImportTests
    {
        /// <summary>
        /// The document of one transaction key, as the Import answers it
        /// </summary>
        private static XElement Import(PluginHost host, string type, string key, params string[] nameValues)
        {
            // The type goes into an attribute, so an ampersand is escaped to keep the XML
            // parseable when PluginHost.Parameter parses the inner XML; the key is inserted as it
            // stands.
            string value = string.Format("<Value TransactionType=\"{0}\">{1}</Value>", type.Replace("&", "&amp;"), key);
            // The caller's pairs come first and the TRANSACTIONKEY pair last; Request places them
            // all after its own company and login parameters.
            XElement response = host.Process(PluginHost.Request(nameValues.Concat(new[] { "TRANSACTIONKEY", value }).ToArray()), Plugin.TransactionMode.Import);
            // Checking errors first means a failed import shows its messages instead of failing
            // later on a missing TransactionData.
            Assert.Empty(PluginHost.Errors(response));
            // Single on both steps requires exactly one TransactionData with exactly one child;
            // that child's name is the document kind the tests compare, such as POAck or NoPack.
            return response.Descendants("TransactionData").Single().Elements().Single();
        }

        /// <summary>
        /// Casting a missing field element to string gives null, so a child without the field
        /// yields a null entry rather than being skipped; entries keep document order.
        /// </summary>
        private static string[] Values(XElement parent, string node, string field) =>
            parent.Elements(node).Select(e => (string)e.Element(field)).ToArray();

        [Fact]
        public void PoAcknowledgementHasTheOrderLinesLotsAndKitComponents()
        {
            using (PluginHost host = new PluginHost())
            {
                // INCLUDECOMPONENTS true is passed with the key; with it the expected line list
                // has four items, where the same key's order alone would not tell which lines are
                // components.
                XElement order = Import(host, "PO Acknowledgement", "POACK_ORDUNIQ_601", "INCLUDECOMPONENTS", "true");
                Assert.Equal("POAck", order.Name.LocalName);
                XElement header = order.Element("OE0520");
                Assert.Equal("ORD000601", (string)header.Element("ORDNUMBER"));
                Assert.Equal(new[] { "A1400", "B2000", "A1400", "A1450" }, Values(header, "OE0500", "ITEM"));
                // Lines without KITNAME cast to null and are filtered out, so exactly two lines
                // must name the kit B2000.
                Assert.Equal(new[] { "B2000", "B2000" }, header.Elements("OE0500").Select(l => (string)l.Element("KITNAME")).Where(k => k != null));
                // The quantity is compared as text, so the last line must give exactly "6".
                Assert.Equal("6", (string)header.Elements("OE0500").Last().Element("QTY"));
                // Element takes the first OE0500, so the lot is expected nested inside the first
                // order line.
                Assert.Equal("LOT-601", (string)header.Element("OE0500").Element("OE0507").Element("LOTNUMF"));
                // The ship date is compared as a slash-separated string, so the import's date
                // format is part of the check.
                Assert.Equal("2026/01/10", (string)header.Element("OE0522").Element("SHIPDATE"));
            }
        }

        [Fact]
        public void WarehouseShippingOrderHasTheOrder()
        {
            using (PluginHost host = new PluginHost())
            {
                XElement order = Import(host, "Warehouse Shipping Order", "WSO_ORDUNIQ_601");
                Assert.Equal("WarehouseShippingOrder", order.Name.LocalName);
                // Without INCLUDECOMPONENTS the expected list holds just the two order items.
                Assert.Equal(new[] { "A1400", "B2000" }, Values(order.Element("OE0520"), "OE0500", "ITEM"));
            }
        }

        [Fact]
        public void ShipmentHasItsLinesWithLotsAndSerials()
        {
            using (PluginHost host = new PluginHost())
            {
                // The shipment key is imported with type Shipment O/E, which names the document
                // ShipmentOE.
                XElement shipment = Import(host, "Shipment O/E", "SHIPOE_SHIUNIQ_611");
                Assert.Equal("ShipmentOE", shipment.Name.LocalName);
                XElement header = shipment.Element("OE0692");
                Assert.Equal("SH000611", (string)header.Element("SHINUMBER"));
                Assert.Equal(new[] { "A1400", "A1450" }, Values(header, "OE0691", "ITEM"));
                // Lots and serials sit inside their shipment line: the first line holds one lot,
                // the last holds two serials.
                Assert.Equal(new[] { "LOT-611" }, Values(header.Elements("OE0691").First(), "OE0708", "LOTNUMF"));
                Assert.Equal(new[] { "SER-611-A", "SER-611-B" }, Values(header.Elements("OE0691").Last(), "OE0709", "SERIALNUMF"));
                // A plain shipment must not carry TH0170 under its header.
                Assert.Null(header.Element("TH0170"));
            }
        }

        [Fact]
        public void AsnWithoutPackagesIsNoPack()
        {
            using (PluginHost host = new PluginHost())
            {
                // The same shipment number as the shipment test, asked for as an Advance Ship
                // Notice; with no packages the document is named NoPack.
                XElement asn = Import(host, "Advance Ship Notice", "ASN_SHIUNIQ_611");
                Assert.Equal("NoPack", asn.Name.LocalName);
                XElement header = asn.Element("OE0692");
                Assert.Equal(new[] { "A1400", "A1450" }, Values(header, "OE0691", "ITEM"));
                // The ASN header adds AR0024 and TH0160 blocks that the plain shipment does not
                // check.
                Assert.Equal("DC-601", (string)header.Element("AR0024").Element("DCCODE"));
                Assert.Equal("601", (string)header.Element("TH0160").Element("ORDUNIQ"));
                // Descendants searches the whole tree, so no package element may appear at any
                // depth.
                Assert.Empty(asn.Descendants("TH0140"));
            }
        }

        [Fact]
        public void StandardPackAsnHasThePackagesUnderEachItem()
        {
            using (PluginHost host = new PluginHost())
            {
                XElement asn = Import(host, "Advance Ship Notice", "ASN_SHIUNIQ_612");
                Assert.Equal("StandardPack", asn.Name.LocalName);
                XElement header = asn.Element("OE0692");
                Assert.Equal("3", (string)header.Element("NUMPACKAGES"));
                // In this layout packages are not header children; they are nested under each line
                // instead.
                Assert.Empty(header.Elements("TH0140"));
                Assert.Empty(header.Elements("TH0141"));
                XElement[] lines = header.Elements("OE0691").ToArray();
                // Package numbers run on across lines: the first line holds 1 and 2, the second
                // holds 3, matching NUMPACKAGES of 3.
                Assert.Equal(new[] { "1", "2" }, Values(lines[0], "TH0140", "PACKNO"));
                Assert.Equal(new[] { "3" }, Values(lines[1], "TH0140", "PACKNO"));
                // Each package holds a TH0141 element; the first package of the first line ships
                // 2.
                Assert.Equal("2", (string)lines[0].Element("TH0140").Element("TH0141").Element("SHPQTY"));
                // Lots stay on the line next to its packages.
                Assert.Equal(new[] { "LOT-612" }, Values(lines[0], "OE0708", "LOTNUMF"));
            }
        }

        [Fact]
        public void PickAndPackAsnHasTheItemsUnderEachPackage()
        {
            using (PluginHost host = new PluginHost())
            {
                XElement asn = Import(host, "Advance Ship Notice", "ASN_SHIUNIQ_613");
                Assert.Equal("PickAndPack", asn.Name.LocalName);
                XElement header = asn.Element("OE0692");
                Assert.Empty(header.Elements("TH0141"));
                // The nesting is inverted here: packages are header children with items inside
                // them, and the header still keeps its line list.
                XElement[] packages = header.Elements("TH0140").ToArray();
                Assert.Equal(new[] { "1", "2" }, packages.Select(p => (string)p.Element("PACKNO")));
                // Package 1 holds both items, in the same order as the header lines.
                Assert.Equal(new[] { "A1400", "A1450" }, Values(packages[0], "TH0141", "ITEM"));
                Assert.Equal(new[] { "A1400", "A1450" }, Values(header, "OE0691", "ITEM"));
            }
        }

        [Fact]
        public void PickAndPackAsnTakesTheShipmentLinesIntoItsItemsWhenThePartnerAsks()
        {
            // The configuration targets account 1100 with the Pick & Pack ASN type and turns on
            // USEPARTNERLEVELSETTINGS and GETOE0691SOPI; the ampersand is pre-escaped because
            // PluginHost writes this text to the file as is.
            using (PluginHost host = new PluginHost("<PartnerConfigurations><Configuration AcctId=\"1100\" TransactionType=\"Pick &amp; Pack ASN\">"
                + "<Parameter Name=\"USEPARTNERLEVELSETTINGS\">true</Parameter><Parameter Name=\"GETOE0691SOPI\">true</Parameter>"
                + "</Configuration></PartnerConfigurations>"))
            {
                XElement header = Import(host, "Advance Ship Notice", "ASN_SHIUNIQ_613").Element("OE0692");
                // With the setting on, the header has no line list; each package item carries its
                // own line instead.
                Assert.Empty(header.Elements("OE0691"));
                XElement[] items = header.Element("TH0140").Elements("TH0141").ToArray();
                Assert.Equal(new[] { "1" }, Values(items[0], "OE0691", "LINENUM"));
                Assert.Equal("LOT-613", (string)items[0].Element("OE0691").Element("OE0708").Element("LOTNUMF"));
                Assert.Equal("SER-613-A", (string)items[1].Element("OE0691").Element("OE0709").Element("SERIALNUMF"));
            }
        }

        [Fact]
        public void ShipmentAndAsnOfOneRequestEachHaveTheirOwnTables()
        {
            using (PluginHost host = new PluginHost())
            {
                // Two Value elements in one TRANSACTIONKEY ask for a shipment and an ASN together;
                // the Import helper can't be used because it expects one TransactionData.
                XElement response = host.Process(PluginHost.Request("TRANSACTIONKEY", "<Value TransactionType=\"Shipment O/E\">SHIPOE_SHIUNIQ_611</Value>"
                    + "<Value TransactionType=\"Advance Ship Notice\">ASN_SHIUNIQ_612</Value>"), Plugin.TransactionMode.Import);
                // Each TransactionData still holds a single document, kept in request order.
                XElement[] documents = response.Descendants("TransactionData").Select(d => d.Elements().Single()).ToArray();
                Assert.Equal(new[] { "ShipmentOE", "StandardPack" }, documents.Select(d => d.Name.LocalName));
                // The shipment gets no TH0170 and the ASN all three packages, so one document's
                // data does not spill into the other.
                Assert.Empty(documents[0].Descendants("TH0170"));
                Assert.Equal(new[] { "1", "2", "3" }, documents[1].Descendants("TH0140").Select(p => (string)p.Element("PACKNO")));
            }
        }

        [Fact]
        public void PurchaseOrderHasItsLinesCommentsAndOptionalFields()
        {
            using (PluginHost host = new PluginHost())
            {
                // The P/O Purchase Order type names the document PurchaseOrder with a PO0620
                // header.
                XElement order = Import(host, "P/O Purchase Order", "PORHSEQ_631");
                Assert.Equal("PurchaseOrder", order.Name.LocalName);
                XElement header = order.Element("PO0620");
                Assert.Equal("PO0601", (string)header.Element("PONUMBER"));
                // A second PO0620 nested inside the header holds the description.
                Assert.Equal("Lamps for spring", (string)header.Element("PO0620").Element("DESCRIPTIO"));
                Assert.Equal(new[] { "A1400", "A1450" }, Values(header, "PO0630", "ITEMNO"));
                // Element picks the first line, so the comment is expected there.
                Assert.Equal("Ship in one lot", (string)header.Element("PO0630").Element("PO0610").Element("COMMENT"));
                // The second optional field's VDESC is present but empty, which casts to "" rather
                // than null.
                Assert.Equal(new[] { "Jane Doe", "" }, Values(header, "PO0623", "VDESC"));
                // Field descriptions come back in the same order as the values.
                Assert.Equal(new[] { "Buyer", "Needed by" }, Values(header, "PO0623", "FDESC"));
            }
        }
    }
}
