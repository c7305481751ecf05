/*
 * Checks Import mode, which takes TRANSACTIONKEY values, each tagged with a document type, and
 * returns one Transaction per found key, with the document's tables nested as coded elements.
 * Import sends a single key, Partner builds the partner configuration XML passed to a new
 * PluginHost, and Document walks ResponseData, Transaction and TransactionData to the document
 * root. Lines, lots and serials are compared as ordered lists in the order they are written.
 * Partner settings change what an import writes: consolidation keys, kit components as lines of
 * their own, and whether lots or serials are kept.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;
using Plugin = BrateVex.Platform.BSPSage300.BSPSage300;

namespace PluginTests
{
    /// <summary>
    /// Import of A/R and O/E invoices, credit notes and debit notes by transaction key, with the
    /// partner's consolidation, kit component and lot/serial settings
    /// </summary>
    public class InvoiceImportTests
    {
        /// <summary>
        /// The type and key are inserted into the XML text as they stand, so they must not contain
        /// quotes or angle brackets; the key goes inside a Value element that carries the type as
        /// an attribute.
        /// </summary>
        private static XElement Import(PluginHost host, string type, string key) =>
            host.Process(PluginHost.Request("TRANSACTIONKEY", string.Format("<Value TransactionType=\"{0}\">{1}</Value>", type, key)), Plugin.TransactionMode.Import);

        /// <summary>
        /// Partner configurations of BARMART for one document type, as name, value pairs
        /// </summary>
        private static string Partner(string type, params string[] nameValues)
        {
            XElement configuration = new XElement("Configuration", new XAttribute("AcctId", "BARMART"), new XAttribute("TransactionType", type));
            // Steps by two, taking each name and then its value; an odd-length list throws on the
            // last name because its value index is out of range.
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                configuration.Add(new XElement("Parameter", new XAttribute("Name", nameValues[i]), new XAttribute("Type", "Configuration"), nameValues[i + 1]));
            }
            // One Configuration for a single account and document type is wrapped in a
            // PartnerConfigurations root and passed as a string.
            return new XElement("PartnerConfigurations", configuration).ToString();
        }

        private static string[] Values(XElement element, string name) => element.Descendants(name).Select(e => e.Value).ToArray();

        /// <summary>
        /// Element returns null for a missing child, so a response without a Transaction makes this
        /// chain throw NullReferenceException instead of failing an assertion.
        /// </summary>
        private static XElement Document(XElement response, string root) =>
            response.Element("ResponseData").Element("Transaction").Element("TransactionData").Element(root);

        [Fact]
        public void ArInvoiceCarriesBatchLinesScheduleAndOptionalFields()
        {
            using (PluginHost host = new PluginHost())
            {
                // A/R keys join the batch and the entry with a tilde.
                XElement response = Import(host, "A/R Invoice", "CNTBTCH_500~CNTITEM_1");
                XElement header = Document(response, "ARInvoice").Element("AR0032");
                Assert.Empty(PluginHost.Errors(response));
                // The key sent in the request is echoed on the Transaction element.
                Assert.Equal("CNTBTCH_500~CNTITEM_1", (string)response.Descendants("Transaction").Single().Attribute("TransactionKey"));
                Assert.Equal("IN000501", (string)header.Element("IDINVC"));
                Assert.Equal("Invoices to import", (string)header.Element("AR0031").Element("BTCHDESC"));
                // Both lines come in entry order, and only the last is then checked for its
                // optional field COLOR.
                Assert.Equal(new[] { "A1400", "A1450" }, header.Elements("AR0033").Select(l => (string)l.Element("IDITEM")));
                Assert.Equal("RED", (string)header.Elements("AR0033").Last().Element("AR0401").Element("COLOR"));
                Assert.Equal("250", (string)header.Element("AR0034").Element("AMTDUE"));
                Assert.Equal("2025/01/09", (string)header.Element("AR0402").Element("SHIPDATE"));
                // Under default settings the A/R invoice carries no TH0160 child, while the O/E
                // invoice below does.
                Assert.Null(header.Element("TH0160"));
            }
        }

        /// <summary>
        /// Each A/R note uses a different entry of the same batch as the invoice.
        /// </summary>
        [Theory]
        [InlineData("A/R Credit Note", "CNTBTCH_500~CNTITEM_2", "ARCredit", "CN000501", "A1400")]
        [InlineData("A/R Debit Note", "CNTBTCH_500~CNTITEM_3", "ARDebit", "DN000501", "A1450")]
        public void ArNoteCarriesItsLines(string type, string key, string root, string number, string item)
        {
            using (PluginHost host = new PluginHost())
            {
                XElement header = Document(Import(host, type, key), root).Element("AR0032");
                Assert.Equal(number, (string)header.Element("IDINVC"));
                Assert.Equal(new[] { item }, header.Elements("AR0033").Select(l => (string)l.Element("IDITEM")));
            }
        }

        [Fact]
        public void OeInvoiceCarriesLinesLotsSerialsKitsAndTradingPartnerTables()
        {
            using (PluginHost host = new PluginHost())
            {
                XElement header = Document(Import(host, "O/E Invoice", "INVUNIQ_501"), "OEInvoice").Element("OE0420");
                // The Table attribute names the source table of the header element.
                Assert.Equal("OEINVH", (string)header.Attribute("Table"));
                Assert.Equal("IN000502", (string)header.Element("INVNUMBER"));
                Assert.Equal("2", (string)header.Element("NUMPACKAGES"));
                Assert.Equal(new[] { "A1400", "A1450", "B2000" }, header.Elements("OE0400").Select(l => (string)l.Element("ITEM")));
                // Values searches the whole header, so the lots of all lines, the kit's included,
                // come back as one list in line order.
                Assert.Equal(new[] { "LOT-501-A", "LOT-501-B", "LOT-501-K" }, Values(header, "LOTNUMF"));
                Assert.Equal(new[] { "SN-501-1", "SN-501-2", "SN-501-K1", "SN-501-K2" }, Values(header, "SERIALNUMF"));
                // The third line is the kit; its components are found as descendants of that line
                // only.
                Assert.Equal(new[] { "A1400", "A1450" }, Values(header.Elements("OE0400").Last(), "COMPONENT"));
                Assert.Equal("BLUE", (string)header.Element("OE0400").Element("OE0401").Element("COLOR"));
                Assert.Equal("2025/01/14", (string)header.Element("OE0422").Element("SHIPDATE"));
                Assert.Equal("Deliver to dock 5", (string)header.Element("OE0160").Element("TEXT"));
                Assert.Equal("480", (string)header.Element("OE0720").Element("AMOUNT"));
                Assert.Equal("SH000501", (string)header.Element("OE0427").Element("SHINUMBER"));
                Assert.Equal("DC-502", (string)header.Element("TH0160").Element("DCCODE"));
                // The counts of TH0170, TH0140 and TH0141 elements are fixed by the seeded data
                // for this invoice.
                Assert.Single(header.Elements("TH0170"));
                Assert.Equal(2, header.Elements("TH0140").Count());
                Assert.Equal(2, header.Elements("TH0141").Count());
            }
        }

        [Theory]
        [InlineData("O/E Credit Note", "CRDUNIQ_501", "OECreditNote", "CN000502", "LOT-501-A", "SN-501-1")]
        [InlineData("O/E Debit Note", "CRDUNIQ_502", "OEDebitNote", "DN000502", "LOT-501-B", "SN-501-2")]
        public void OeNoteCarriesLinesLotsSerialsKitsAndComments(string type, string key, string root, string number, string lot, string serial)
        {
            using (PluginHost host = new PluginHost())
            {
                XElement header = Document(Import(host, type, key), root).Element("OE0240");
                Assert.Equal(number, (string)header.Element("CRDNUMBER"));
                Assert.Equal(new[] { "A1400", "A1450", "B2000" }, header.Elements("OE0220").Select(l => (string)l.Element("ITEM")));
                // Each note has the lot of its own line followed by the kit's lot, and a single
                // serial.
                Assert.Equal(new[] { lot, "LOT-501-K" }, Values(header, "LOTNUMF"));
                Assert.Equal(new[] { serial }, Values(header, "SERIALNUMF"));
                Assert.Equal("A1400", (string)header.Elements("OE0220").Last().Element("OE0222").Element("COMPONENT"));
                Assert.NotNull(header.Element("OE0140"));
                Assert.NotNull(header.Element("OE0242"));
            }
        }

        /// <summary>
        /// Two keys go in one request: the first, a document of another partner, gets no
        /// ConsolidationKey, and the second must come out exactly as if imported alone.
        /// </summary>
        [Theory]
        [InlineData("A/R Invoice", "CNTBTCH_401~CNTITEM_1", "CNTBTCH_500~CNTITEM_1", "PO-501|DC-501")]
        [InlineData("O/E Invoice", "INVUNIQ_401", "INVUNIQ_501", "PO-502|DC-502")]
        public void InvoiceAfterAnotherPartnersKeepsItsConsolidation(string type, string otherKey, string key, string expected)
        {
            using (PluginHost host = new PluginHost(Partner(type, "ConsolidatedInvoices", "PO Number and DC Code")))
            {
                XElement response = host.Process(PluginHost.Request("TRANSACTIONKEY",
                    string.Format("<Value TransactionType=\"{0}\">{1}</Value><Value TransactionType=\"{0}\">{2}</Value>", type, otherKey, key)), Plugin.TransactionMode.Import);
                // The expected key joins the document's PO number and DC code with a pipe,
                // following the configured ConsolidatedInvoices setting.
                Assert.Equal(new[] { null, expected }, response.Descendants("Transaction").Select(t => (string)t.Attribute("ConsolidationKey")));
                Assert.Single(response.Descendants("Transaction").Last().Descendants("TH0160"));
                // A second import of the key alone on the same host is compared as serialized XML,
                // so any attribute, element or value differing from the lone import fails the
                // test.
                Assert.Equal(Import(host, type, key).Descendants("Transaction").Single().ToString(), response.Descendants("Transaction").Last().ToString());
            }
        }

        /// <summary>
        /// Each row keeps one kind of lot/serial data, and the expected list of the dropped kind is
        /// empty.
        /// </summary>
        [Theory]
        [InlineData("O/E Invoice", "INVUNIQ_501", "Include only Lots", new[] { "LOT-501-A", "LOT-501-B", "LOT-501-K" }, new string[0])]
        [InlineData("O/E Invoice", "INVUNIQ_501", "Include only Serials", new string[0], new[] { "SN-501-1", "SN-501-2", "SN-501-K1", "SN-501-K2" })]
        public void LotSerialSettingDropsTheOtherKind(string type, string key, string setting, string[] lots, string[] serials)
        {
            using (PluginHost host = new PluginHost(Partner(type, "IncludeLotSerial", setting)))
            {
                XElement response = Import(host, type, key);
                Assert.Equal(lots, Values(response, "LOTNUMF"));
                Assert.Equal(serials, Values(response, "SERIALNUMF"));
            }
        }

        [Fact]
        public void PartnerIncludeComponentsMakesKitComponentsLines()
        {
            // INCLUDECOMPONENTS is set together with USEPARTNERLEVELSETTINGS true for the O/E
            // Invoice partner configuration.
            using (PluginHost host = new PluginHost(Partner("O/E Invoice", "USEPARTNERLEVELSETTINGS", "true", "INCLUDECOMPONENTS", "true")))
            {
                XElement header = Document(Import(host, "O/E Invoice", "INVUNIQ_501"), "OEInvoice").Element("OE0420");
                // The invoice has three lines of its own, so the components appended as lines
                // start at index three.
                XElement[] components = header.Elements("OE0400").Skip(3).ToArray();
                // No OE0402 element remains anywhere in the header once components become lines.
                Assert.Empty(header.Descendants("OE0402"));
                Assert.Equal(new[] { "A1400", "A1450" }, components.Select(c => (string)c.Element("ITEM")));
                Assert.Equal(new[] { "2", "2" }, components.Select(c => (string)c.Element("QTY")));
                // Each component line names the kit it came from in KITNAME.
                Assert.All(components, c => Assert.Equal("B2000", (string)c.Element("KITNAME")));
            }
        }

        [Fact]
        public void KeyOfNoInvoiceIsAnErrorAndUnsupportedTypeIsLeftOut()
        {
            using (PluginHost host = new PluginHost())
            {
                // A key for which no O/E invoice exists and a type that Import does not handle are
                // sent in the same request.
                XElement response = host.Process(PluginHost.Request("TRANSACTIONKEY",
                    "<Value TransactionType=\"O/E Invoice\">INVUNIQ_599</Value><Value TransactionType=\"A/R Receipt\">CNTBTCH_500~CNTITEM_1</Value>"), Plugin.TransactionMode.Import);
                // Only the missing invoice produces an error; the A/R Receipt key is left out
                // without one.
                Assert.Contains("O/E Invoice INVUNIQ_599 does not exist.", Assert.Single(PluginHost.Errors(response)));
                Assert.Empty(response.Descendants("Transaction"));
            }
        }
    }
}
