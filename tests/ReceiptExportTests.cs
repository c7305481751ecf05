/*
 * Exports receipt, invoice and A/P documents into a fresh sample company and then reads the
 * database directly to check what was written. Export fixes the numbering parameters ahead of any
 * extra pairs and puts the EXPORTDATA payload last, wrapped in a Transaction of the given type.
 * Ids reads the TransactionID of every status entry, which the tests compare with the document
 * numbers they expect. Each test uses its own PluginHost, so every test starts from the same
 * seeded state. The theory also checks that a rejected invoice leaves the invoice table unchanged.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;
using Mode = BrateVex.Platform.BSPSage300.BSPSage300.TransactionMode;

namespace PluginTests
{
    /// <summary>
    /// Export of P/O receipts, P/O invoices, receipt-plus-invoice and A/P invoices into the sample
    /// company (PO0901 open, PO0902 received by RC0901, PO0903 drop ship of 2.5, invoice IN0901)
    /// </summary>
    public class ReceiptExportTests
    {
        /// <summary>
        /// The type goes into an attribute unescaped, so it must hold no XML-special characters;
        /// the data is inner XML and may close the Transaction and open another, as the SOPI test
        /// does.
        /// </summary>
        private static XElement Export(PluginHost host, string type, string data, params string[] more)
        {
            // USENEXTDOCUMENTNUMBER false and NEXTDOCNO.NEXTDOCNUMEMPTY true are sent with every
            // export; extra pairs follow them, and EXPORTDATA comes last.
            string[] parameters = new[] { "USENEXTDOCUMENTNUMBER", "false", "NEXTDOCNO.NEXTDOCNUMEMPTY", "true" }
                .Concat(more)
                .Concat(new[] { "EXPORTDATA", string.Format("<Transaction TransactionType=\"{0}\">{1}</Transaction>", type, data) })
                .ToArray();
            // The raw response is returned without checking errors, so the theory can assert the
            // error it expects.
            return host.Process(PluginHost.Request(parameters), Mode.Export);
        }

        /// <summary>
        /// Every Status in the response is read in order; one without a TransactionID gives null.
        /// </summary>
        private static string[] Ids(XElement response) =>
            response.Descendants("Status").Select(s => (string)s.Attribute("TransactionID")).ToArray();

        /// <summary>
        /// A format string: {0} is the PO number and {1} the invoice number; its single line is 6
        /// of A1400 at 24.5.
        /// </summary>
        private const string InvoicePO0902 =
            "<ReceiptInvoice><PO0420><VDCODE>1205</VDCODE><PONUMBER>{0}</PONUMBER><INVNUMBER>{1}</INVNUMBER>" +
            "<PO0430><ITEMNO>A1400</ITEMNO><RQRECEIVED>6</RQRECEIVED><UNITCOST>24.5</UNITCOST></PO0430></PO0420></ReceiptInvoice>";

        [Fact]
        public void ReceiptReceivesPurchaseOrderLinesWithLotsSerialsAndOptionalFields()
        {
            using (PluginHost host = new PluginHost())
            {
                // A field typed TEXT~StripFirstChar loses its first name character, so _1CODE is
                // stored as 1CODE while CARRIER keeps its name, as the PORCPHO query expects.
                XElement response = Export(host, "P/O Receipt",
                    "<ReceiptInvoice><PO0700><VDCODE>1200</VDCODE><PONUMBER>PO0901</PONUMBER>" +
                    "<PO0703><OptionalFieldList><_1CODE TYPE=\"TEXT~StripFirstChar\">X</_1CODE><CARRIER TYPE=\"TEXT\">UPS</CARRIER></OptionalFieldList></PO0703>" +
                    "<PO0718><VDCODE>1200</VDCODE></PO0718>" +
                    "<PO0710><ITEMNO>A1400</ITEMNO><RQRECEIVED>4</RQRECEIVED><PO0789><LOTNUMF>LOT901A</LOTNUMF><QTY>4</QTY></PO0789></PO0710>" +
                    "<PO0710><ITEMNO>A1450</ITEMNO><RQRECEIVED>2</RQRECEIVED><PO0780><SERIALNUMF>SN9001</SERIALNUMF></PO0780></PO0710>" +
                    "</PO0700></ReceiptInvoice>");

                Assert.Empty(PluginHost.Errors(response));
                // The queries below find the new receipt by header sequence 902.
                Assert.Equal(new[] { "RC000002" }, Ids(response));
                Assert.Equal(new[] { "PO0901" }, host.Query("SELECT PONUMBER FROM PORCPH1 WHERE RCPNUMBER = 'RC000002'"));
                // RCPLREV keeps the sent order, A1400 then A1450; the quantities are joined as
                // text, so 4 must come back as "4".
                Assert.Equal(new[] { "A1400 4", "A1450 2" }, host.Query("SELECT ITEMNO || ' ' || RQRECEIVED FROM PORCPL WHERE RCPHSEQ = 902 ORDER BY RCPLREV"));
                // The lot belongs to revision 1, the first line.
                Assert.Equal(new[] { "LOT901A" }, host.Query("SELECT LOTNUMF FROM PORCPLL WHERE RCPHSEQ = 902 AND RCPLREV = 1"));
                // The serial belongs to revision 2, the second line.
                Assert.Equal(new[] { "SN9001" }, host.Query("SELECT SERIALNUMF FROM PORCPLS WHERE RCPHSEQ = 902 AND RCPLREV = 2"));
                // The filter drops rows with an empty field name, leaving only the two fields
                // sent.
                Assert.Equal(new[] { "1CODE X", "CARRIER UPS" }, host.Query("SELECT OPTFIELD || ' ' || VALUE FROM PORCPHO WHERE RCPHSEQ = 902 AND OPTFIELD <> '' ORDER BY OPTFIELD"));
                // The PO0718 vendor code is stored against the same header sequence.
                Assert.Equal(new[] { "1200" }, host.Query("SELECT VDCODE FROM PORCPV WHERE RCPHSEQ = 902"));
            }
        }

        [Fact]
        public void SopiReceiptsConsolidateTheLinesOfOneItemEach()
        {
            using (PluginHost host = new PluginHost())
            {
                // a second receipt of the same item follows in the same request
                XElement response = Export(host, "P/O Receipt SOPI",
                    "<ReceiptInvoice><PO0700><VDCODE>1200</VDCODE><PONUMBER>PO0901</PONUMBER>" +
                    "<PO0710><ITEMNO>A1400</ITEMNO><RQRECEIVED>3</RQRECEIVED><PO0789><LOTNUMF>LOT901A</LOTNUMF><QTY>3</QTY></PO0789>" +
                    "<PO0717><OptionalFieldList><GRADE TYPE=\"TEXT\">A</GRADE></OptionalFieldList></PO0717></PO0710>" +
                    "<PO0710><ITEMNO>A1450</ITEMNO><RQRECEIVED>1</RQRECEIVED></PO0710>" +
                    "<PO0710><ITEMNO>A1400</ITEMNO><RQRECEIVED>2</RQRECEIVED><PO0789><LOTNUMF>LOT901B</LOTNUMF><QTY>2</QTY></PO0789>" +
                    "<PO0717><OptionalFieldList><GRADE TYPE=\"TEXT\">A</GRADE><ORIGIN TYPE=\"TEXT\">US</ORIGIN></OptionalFieldList></PO0717></PO0710>" +
                    "</PO0700></ReceiptInvoice></Transaction><Transaction TransactionType=\"P/O Receipt SOPI\">" +
                    "<ReceiptInvoice><PO0700><VDCODE>1200</VDCODE><PONUMBER>PO0901</PONUMBER>" +
                    "<PO0710><ITEMNO>A1400</ITEMNO><RQRECEIVED>4</RQRECEIVED><PO0789><LOTNUMF>LOT901C</LOTNUMF><QTY>4</QTY></PO0789></PO0710>" +
                    "</PO0700></ReceiptInvoice>");

                Assert.Empty(PluginHost.Errors(response));
                // Two Transaction elements give two receipts, numbered in request order.
                Assert.Equal(new[] { "RC000002", "RC000003" }, Ids(response));
                // Example: the first receipt's A1400 lines of 3 and 2 become one line of 5 beside
                // A1450 1; the second receipt shows A1450 with 0 although no A1450 line was sent.
                Assert.Equal(new[] { "902 A1400 5", "902 A1450 1", "903 A1400 4", "903 A1450 0" }, host.Query("SELECT RCPHSEQ || ' ' || ITEMNO || ' ' || RQRECEIVED FROM PORCPL WHERE RCPHSEQ > 901 ORDER BY RCPHSEQ, RCPLREV"));
                // Lots are not merged: the consolidated line keeps both of its lots with their own
                // quantities.
                Assert.Equal(new[] { "902 LOT901A 3", "902 LOT901B 2", "903 LOT901C 4" }, host.Query("SELECT RCPHSEQ || ' ' || LOTNUMF || ' ' || QTY FROM PORCPLL WHERE RCPHSEQ > 901 ORDER BY RCPHSEQ, LOTNUMF"));
                // the second line's optional field joins the consolidated line
                Assert.Equal(new[] { "GRADE A", "ORIGIN US" }, host.Query("SELECT OPTFIELD || ' ' || VALUE FROM PORCPLO WHERE RCPHSEQ = 902 AND OPTFIELD <> '' ORDER BY OPTFIELD"));
            }
        }

        [Fact]
        public void InvoiceInvoicesTheReceiptOfThePurchaseOrder()
        {
            using (PluginHost host = new PluginHost())
            {
                // The invoice is for PO0902, which has already been received.
                XElement response = Export(host, "P/O Invoice", string.Format(InvoicePO0902, "PO0902", "IN0902"));

                Assert.Empty(PluginHost.Errors(response));
                Assert.Equal(new[] { "IN0902" }, Ids(response));
                // The invoice is tied to RC0901, the receipt on PO0902, although the data names no
                // receipt.
                Assert.Equal(new[] { "PO0902 RC0901" }, host.Query("SELECT PONUMBER || ' ' || RCPNUMBER FROM POINVH1 WHERE INVNUMBER = 'IN0902'"));
                // B2000 4 at 12.5 is not in the request and comes from stored data; A1400 keeps
                // the sent 6 at 24.5.
                Assert.Equal(new[] { "A1400 6 24.5", "B2000 4 12.5" }, host.Query("SELECT ITEMNO || ' ' || RQRECEIVED || ' ' || UNITCOST FROM POINVL WHERE INVHSEQ = 902 ORDER BY INVLREV"));
            }
        }

        [Fact]
        public void ReceiptAndInvoiceMakesBothAndJoinsTheirNumbers()
        {
            using (PluginHost host = new PluginHost())
            {
                // Here the receipt header PO0700, its line PO0710, the invoice header PO0420 and
                // its line PO0430 are siblings, not nested as in the other exports.
                XElement response = Export(host, "P/O Receipt-Invoice",
                    "<ReceiptInvoice><PO0700><VDCODE>2000</VDCODE><PONUMBER>PO0903</PONUMBER></PO0700>" +
                    "<PO0710><ITEMNO>A1450</ITEMNO><RQRECEIVED>2.5</RQRECEIVED></PO0710>" +
                    "<PO0420><VDCODE>2000</VDCODE><PONUMBER>PO0903</PONUMBER><INVNUMBER>IN0903</INVNUMBER></PO0420>" +
                    "<PO0430><ITEMNO>A1450</ITEMNO><RQRECEIVED>2.5</RQRECEIVED><UNITCOST>40</UNITCOST></PO0430></ReceiptInvoice>");

                Assert.Empty(PluginHost.Errors(response));
                // Two statuses: the receipt number, then the invoice and receipt numbers joined by
                // a slash.
                Assert.Equal(new[] { "RC000002", "IN0903/RC000002" }, Ids(response));
                // The fractional quantity 2.5 is stored as sent.
                Assert.Equal(new[] { "A1450 2.5" }, host.Query("SELECT ITEMNO || ' ' || RQRECEIVED FROM PORCPL WHERE RCPHSEQ = 902"));
                // Joining invoice header to lines shows the invoice refers to the receipt made in
                // the same request.
                Assert.Equal(new[] { "RC000002 A1450 2.5" }, host.Query("SELECT H.RCPNUMBER || ' ' || ITEMNO || ' ' || RQRECEIVED FROM POINVH1 H JOIN POINVL L ON L.INVHSEQ = H.INVHSEQ WHERE INVNUMBER = 'IN0903'"));
            }
        }

        [Fact]
        public void APInvoiceEntersABatchForAnExistingSalesOrder()
        {
            using (PluginHost host = new PluginHost())
            {
                // UPDATESALESORDER true is passed as an extra pair after the numbering ones.
                XElement response = Export(host, "A/P Invoice",
                    "<Invoice><AP0020><AP0021><IDVEND>1200</IDVEND><IDINVC>AP0901</IDINVC><ORDRNBR>ORD000901</ORDRNBR>" +
                    "<AP0022><IDDIST>FREIGHT</IDDIST><AMTDIST>100</AMTDIST></AP0022><AP0022><IDDIST>HANDLING</IDDIST><AMTDIST>50</AMTDIST></AP0022>" +
                    "<AP0023><AMTDUE>150</AMTDUE></AP0023>" +
                    "<AP0402><OptionalFieldList><TERMSREF TYPE=\"TEXT\">NET30</TERMSREF></OptionalFieldList></AP0402>" +
                    "</AP0021></AP0020></Invoice>", "UPDATESALESORDER", "true");

                Assert.Empty(PluginHost.Errors(response));
                Assert.Equal(new[] { "AP0901" }, Ids(response));
                Assert.Equal(new[] { "1200 ORD000901" }, host.Query("SELECT IDVEND || ' ' || ORDRNBR FROM APIBH WHERE IDINVC = 'AP0901'"));
                // No filter is applied, so the table must hold only these two rows, in CNTLINE
                // order as sent.
                Assert.Equal(new[] { "FREIGHT 100", "HANDLING 50" }, host.Query("SELECT IDDIST || ' ' || AMTDIST FROM APIBD ORDER BY CNTLINE"));
                // AMTDUE 150 equals the two distributions, 100 + 50.
                Assert.Equal(new[] { "150" }, host.Query("SELECT AMTDUE FROM APIBS"));
                Assert.Equal(new[] { "NET30" }, host.Query("SELECT VALUE FROM APIBHO WHERE OPTFIELD = 'TERMSREF'"));
            }
        }

        /// <summary>
        /// Each case breaks one rule: an unknown PO, the stored invoice number IN0901, an open PO
        /// with no receipt, and no invoice number.
        /// </summary>
        [Theory]
        [InlineData("PO0999", "IN0902", "PO Number PO0999 is not exist in Sage 300.")]
        [InlineData("PO0902", "IN0901", "Error: Duplicate Invoice 'IN0901'.")]
        [InlineData("PO0901", "IN0902", "Receipt not created for PO: PO0901")]
        [InlineData("PO0902", "", "Invoice Number does not exist.")]
        public void InvoiceRulesStopTheInvoice(string poNumber, string invoiceNumber, string error)
        {
            using (PluginHost host = new PluginHost())
            {
                // an empty invoice number leaves the element out
                string data = string.Format(InvoicePO0902, poNumber, invoiceNumber).Replace("<INVNUMBER></INVNUMBER>", "");
                // DUPLICATEINVCHECK true is sent in every case.
                XElement response = Export(host, "P/O Invoice", data, "DUPLICATEINVCHECK", "true");

                // Any status message may contain the expected text as part of a longer message.
                Assert.Contains(PluginHost.Errors(response), e => e.Contains(error));
                // Only the seeded invoice remains, so each rejected invoice writes no invoice
                // header.
                Assert.Equal(new[] { "IN0901" }, host.Query("SELECT INVNUMBER FROM POINVH1"));
            }
        }
    }
}
