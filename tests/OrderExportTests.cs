/*
 * Drives Export mode by sending Transaction XML in the EXPORTDATA setting, then checks the
 * response statuses and the rows written to the database with host.Query. Every request starts
 * from the Numbering settings, so order numbers carry the ORD prefix and customer numbers the C7-
 * prefix, with the stored next numbers taken from partner configurations such as Defaults. Order
 * builds a one-line purchase order with a lot and a store number, and Customer builds the contact
 * element used to find or create a customer. TransactionId and Setting read the Info status and
 * the configuration parameters returned in the response. Tests cover order creation, changes and
 * acknowledgements, then per-order refusals for price, duplicates and unknown customers.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;
using Mode = BrateVex.Platform.BSPSage300.BSPSage300.TransactionMode;

namespace PluginTests
{
    /// <summary>
    /// Export of purchase orders (new sales orders), purchase order changes and P/O
    /// acknowledgements, then the duplicate, price and customer-creation rules
    /// </summary>
    public class OrderExportTests
    {
        /// <summary>
        /// A format string whose placeholder sets EnableCustomerCreationOnExport for account WEB07;
        /// the empty account and type configuration holds the last numbers used, so the next order
        /// becomes 000702 and the next customer 000701.
        /// </summary>
        private const string Defaults =
            "<PartnerConfigurations><Configuration AcctId=\"\" TransactionType=\"\">" +
            "<Parameter Name=\"NEXTDOCNO.NEXTDOCUMENTNUMBER\">000701</Parameter>" +
            "<Parameter Name=\"NextCustNumber.NEXTDOCUMENTNUMBER\">000700</Parameter></Configuration>" +
            "<Configuration AcctId=\"WEB07\" TransactionType=\"Purchase Order\">" +
            "<Parameter Name=\"EnableCustomerCreationOnExport\">{0}</Parameter>" +
            "<Parameter Name=\"CustomerVerificationonExport\">Customer Name, Email</Parameter></Configuration></PartnerConfigurations>";

        /// <summary>
        /// Name, value pairs sent ahead of each test's own settings: USENEXTDOCUMENTNUMBER false,
        /// with the prefix flags on for both orders and customers.
        /// </summary>
        private static readonly string[] Numbering =
        {
            "USENEXTDOCUMENTNUMBER", "false", "NEXTDOCNO.NEXTDOCNUMPREFIXFLAG", "true", "NEXTDOCNO.NEXTDOCNUMPREFIX", "ORD",
            "NextCustNumber.NEXTDOCNUMPREFIXFLAG", "true", "NextCustNumber.NEXTDOCNUMPREFIX", "C7-",
        };

        /// <summary>
        /// Values are inserted into the XML text unescaped; extra is appended after OE0520 inside
        /// SalesOrder, which is where the customer contact element goes.
        /// </summary>
        private static string Order(string customer, string poNumber, string shipTo, string extra = "") =>
            "<Transaction TransactionType=\"Purchase Order\"><SalesOrder><OE0520>" +
            $"<CUSTOMER>{customer}</CUSTOMER><PONUMBER>{poNumber}</PONUMBER><SHIPTO>{shipTo}</SHIPTO><ORDDATE>2024-05-06</ORDDATE>" +
            "<TH0160><STORENO>0701</STORENO></TH0160>" +
            "<OE0500><ITEM>A1400</ITEM><LOCATION>1</LOCATION><QTYORDERED>12</QTYORDERED><PRIUNTPRC>25.00</PRIUNTPRC>" +
            "<OE0507><LOTNUMF>LOT-0701</LOTNUMF><QTY>12</QTY></OE0507></OE0500>" +
            "</OE0520>" + extra + "</SalesOrder></Transaction>";

        private static string Customer(string first, string last, string email) =>
            $"<AR0024><FirstName>{first}</FirstName><LastName>{last}</LastName><EMAIL2>{email}</EMAIL2></AR0024>";

        /// <summary>
        /// Settings are sent in this order: Numbering, then the test's own settings, then
        /// EXPORTDATA; the transactions string may hold several Transaction elements back to back.
        /// </summary>
        private static XElement Export(PluginHost host, string transactions, params string[] settings) =>
            host.Process(PluginHost.Request(Numbering.Concat(settings).Concat(new[] { "EXPORTDATA", transactions }).ToArray()), Mode.Export);

        /// <summary>
        /// Single throws unless exactly one status has Info severity, so this fits only responses
        /// with one successful transaction.
        /// </summary>
        private static string TransactionId(XElement response) =>
            (string)response.Element("ResponseStatus").Elements("Status").Single(s => (string)s.Attribute("StatusSeverity") == "Info").Attribute("TransactionID");

        /// <summary>
        /// The export sends updated configuration parameters back in ResponseData; this reads one
        /// of them by name.
        /// </summary>
        private static string Setting(XElement response, string name) =>
            response.Element("ResponseData").Descendants("Parameter").Single(p => (string)p.Attribute("Name") == name).Value;

        [Fact]
        public void PurchaseOrderCreatesSalesOrderWithNextNumber()
        {
            using (PluginHost host = new PluginHost(string.Format(Defaults, "false")))
            {
                // CREATEQUOTE false makes a sales order rather than a quote, and the duplicate PO
                // check is on.
                XElement response = Export(host, Order("1100", "CPO0702", "STORE7"), "CREATEQUOTE", "false", "DUPLICATEPOCHECK", "true");

                Assert.Empty(PluginHost.Errors(response));
                // The stored 000701 is advanced by one to 000702, and the order number is that
                // value after the ORD prefix.
                Assert.Equal("ORD000702", TransactionId(response));
                Assert.Equal("000702", Setting(response, "NEXTDOCNO.NEXTDOCUMENTNUMBER"));
                // TYPE is 1 for an order created with CREATEQUOTE false; the customer and ship-to
                // are taken from the request as given.
                Assert.Equal(new[] { "ORD000702|1100|STORE7|1" }, host.Query("SELECT ORDNUMBER || '|' || CUSTOMER || '|' || SHIPTO || '|' || TYPE FROM OEORDH WHERE PONUMBER = 'CPO0702'"));
                // The join on ORDUNIQ and LINENUM proves the lot is stored against its own line;
                // the price 25.00 reads back as 25.
                Assert.Equal(new[] { "A1400|12|25|LOT-0701" }, host.Query("SELECT D.ITEM || '|' || D.QTYORDERED || '|' || D.PRIUNTPRC || '|' || L.LOTNUMF FROM OEORDD D JOIN OEORDH H ON H.ORDUNIQ = D.ORDUNIQ JOIN OEORDDL L ON L.ORDUNIQ = D.ORDUNIQ AND L.LINENUM = D.LINENUM WHERE H.ORDNUMBER = 'ORD000702'"));
                // The store number from TH0160 is written to THORDX under the new order number.
                Assert.Equal(new[] { "0701" }, host.Query("SELECT STORENO FROM THORDX WHERE ORDNUMBER = 'ORD000702'"));
            }
        }

        [Fact]
        public void PurchaseOrderChangeUpdatesAddsAndRemovesLines()
        {
            using (PluginHost host = new PluginHost())
            {
                string change = "<Transaction TransactionType=\"Purchase Order Change\"><SalesOrder><OE0520>" +
                                "<CUSTOMER>1100</CUSTOMER><PONUMBER>CPO0701</PONUMBER><SHIPTO>STORE7</SHIPTO>" +
                                "<OE0500><ITEM>A1400</ITEM><LINENUM>1</LINENUM><QTYORDERED>14</QTYORDERED><PRIUNTPRC>25.00</PRIUNTPRC></OE0500>" +
                                "<OE0500><ITEM>B2000</ITEM><QTYORDERED>2</QTYORDERED><PRIUNTPRC>78.00</PRIUNTPRC></OE0500>" +
                                "<OE0500><ITEM>I7-DESKPAD</ITEM><QTYORDERED>6</QTYORDERED><PRIUNTPRC>9.50</PRIUNTPRC></OE0500>" +
                                "</OE0520></SalesOrder></Transaction>";
                // The change finds the existing order by PO number and TC store UDF, and Update
                // All Items lets it rewrite the order's lines.
                XElement response = Export(host, change, "MATCHBASEON", "Purchase Order Number and TC Store UDF", "UPDATEITEMS", "Update All Items");

                Assert.Empty(PluginHost.Errors(response));
                Assert.Equal("ORD000701", TransactionId(response));
                Assert.Equal(new[] { "1|A1400|14|25", "3|B2000|2|78", "4|I7-DESKPAD|6|9.5" }, host.Query("SELECT LINENUM || '|' || ITEM || '|' || QTYORDERED || '|' || PRIUNTPRC FROM OEORDD WHERE ORDUNIQ = 700 ORDER BY LINENUM"));
            }
        }

        [Fact]
        public void PurchaseOrderChangesOfOneRequestSharingAnItemUpdateTheirOrders()
        {
            using (PluginHost host = new PluginHost())
            {
                const string Change = "<Transaction TransactionType=\"Purchase Order Change\"><SalesOrder><OE0520><CUSTOMER>1100</CUSTOMER><PONUMBER>{0}</PONUMBER>" +
                                      "<OE0500><ITEM>A1400</ITEM><QTYORDERED>{1}</QTYORDERED><PRIUNTPRC>25.00</PRIUNTPRC></OE0500></OE0520></SalesOrder></Transaction>";
                // Two changes in one request both carry A1400 but name different PO numbers; each
                // must update only its own order.
                XElement response = Export(host, string.Format(Change, "CPO0701", 14) + string.Format(Change, "CPO-601", 7), "UPDATEITEMS", "Update All Items");

                Assert.Empty(PluginHost.Errors(response));
                Assert.Equal(new[] { "601|A1400|7", "700|A1400|14" }, host.Query("SELECT ORDUNIQ || '|' || ITEM || '|' || QTYORDERED FROM OEORDD WHERE ORDUNIQ IN (601, 700) ORDER BY ORDUNIQ"));
            }
        }

        [Fact]
        public void AcknowledgementUpdatesPurchaseOrder()
        {
            using (PluginHost host = new PluginHost())
            {
                // The line with PORLREV 2 and a zero quantity names an existing line to remove
                // when REMOVELINEITEM is true; the line without PORLREV is added.
                string ack = "<Transaction TransactionType=\"P/O Purchase Order Ack\"><PurchaseOrder><PO0620>" +
                             "<PONUMBER>PO0701</PONUMBER><VDCODE>1200</VDCODE><EXPARRIVAL>2024-05-20</EXPARRIVAL>" +
                             "<PO0630><ITEMNO>A1400</ITEMNO><OQORDERED>18</OQORDERED><UNITCOST>12.75</UNITCOST></PO0630>" +
                             "<PO0630><ITEMNO>A1450</ITEMNO><PORLREV>2</PORLREV><OQORDERED>0</OQORDERED><UNITCOST>15</UNITCOST></PO0630>" +
                             "<PO0630><ITEMNO>I7-DESKPAD</ITEMNO><OQORDERED>8</OQORDERED><UNITCOST>4.20</UNITCOST></PO0630>" +
                             "</PO0620></PurchaseOrder></Transaction>";
                XElement response = Export(host, ack, "REMOVELINEITEM", "true");

                Assert.Empty(PluginHost.Errors(response));
                Assert.Equal("PO0701", TransactionId(response));
                // The expected arrival date is stored as eight digits in year, month, day order.
                Assert.Equal(new[] { "20240520" }, host.Query("SELECT EXPARRIVAL FROM POPORH1 WHERE PORHSEQ = 700"));
                Assert.Equal(new[] { "1|A1400|18|12.75", "4|I7-DESKPAD|8|4.2" }, host.Query("SELECT PORLREV || '|' || ITEMNO || '|' || OQORDERED || '|' || UNITCOST FROM POPORL WHERE PORHSEQ = 700 ORDER BY PORLREV"));
            }
        }

        [Fact]
        public void UnsupportedTransactionTypeIsRefused()
        {
            using (PluginHost host = new PluginHost())
            {
                // Replace changes only the TransactionType attribute, since that is the only place
                // Order writes the text Purchase Order.
                XElement response = Export(host, Order("1100", "CPO0702", "STORE7").Replace("Purchase Order", "Sales Quote"));

                Assert.Equal(new[] { "Transaction type 'Sales Quote' is not a supported export type for Sage300." }, PluginHost.Errors(response));
                // The refused transaction must leave no order row behind.
                Assert.Empty(host.Query("SELECT ORDNUMBER FROM OEORDH WHERE PONUMBER = 'CPO0702'"));
            }
        }

        #region Duplicate, price and customer-creation rules

        [Fact]
        public void PriceAndDuplicateRulesRefuseTheirOrderAloneAndOthersKeepTheirNumberAndType()
        {
            // Account 1105 turns on partner-level settings with quotes and a price check that
            // errors when the EDI price differs from the Sage 300 price.
            string partners = "<PartnerConfigurations><Configuration AcctId=\"\" TransactionType=\"\"><Parameter Name=\"NEXTDOCNO.NEXTDOCUMENTNUMBER\">000701</Parameter></Configuration>" +
                              "<Configuration AcctId=\"1105\" TransactionType=\"Purchase Order\"><Parameter Name=\"USEPARTNERLEVELSETTINGS\">true</Parameter><Parameter Name=\"CREATEQUOTE\">true</Parameter>" +
                              "<Parameter Name=\"PRICEVERIFICATION\">Validate EDI/Sage 300 Price (Error if Different)</Parameter></Configuration></PartnerConfigurations>";
            using (PluginHost host = new PluginHost(partners))
            {
                // a quote partner's order refused for its price, two good orders, then a duplicate
                XElement response = Export(host, Order("1105", "CPO0702", "STORE7") + Order("1100", "CPO0703", "STORE7") + Order("1100", "CPO0704", "STORE7") + Order("1100", "CPO0703", "STORE7"),
                                           "CREATEQUOTE", "false", "DUPLICATEPOCHECK", "true");

                // Statuses follow input order, one per transaction; refused orders carry an empty
                // TransactionID, and the two accepted orders take 000702 and 000703 in turn, so
                // the refused first order did not use a number.
                Assert.Equal(new[] { "Error ", "Info ORD000702", "Info ORD000703", "Error " }, response.Element("ResponseStatus").Elements("Status").Select(s => (string)s.Attribute("StatusSeverity") + " " + (string)s.Attribute("TransactionID")));
                // Only the start of the price message is fixed; the prices that follow are not
                // compared.
                Assert.StartsWith("Price Difference for Item: A1400 EDI price: ", PluginHost.Errors(response)[0]);
                // The fourth order repeats PO CPO0703 and ship-to STORE7, so the duplicate check
                // finds the order created earlier in the same request.
                Assert.Equal("Error: Transaction Purchase Order 'CPO0703' is already created in Sage 300 for Ship To 'STORE7'.", PluginHost.Errors(response)[1]);
                // Only the two accepted orders exist, both as TYPE 1, and the quote partner's
                // refused order wrote nothing.
                Assert.Equal(new[] { "ORD000702|CPO0703|1", "ORD000703|CPO0704|1" }, host.Query("SELECT ORDNUMBER || '|' || PONUMBER || '|' || TYPE FROM OEORDH WHERE PONUMBER IN ('CPO0702', 'CPO0703', 'CPO0704') ORDER BY ORDNUMBER"));
            }
        }

        [Fact]
        public void CustomerIsCreatedFromAR0024WithNextCustomerNumber()
        {
            using (PluginHost host = new PluginHost(string.Format(Defaults, "true")))
            {
                // WEB07 matches no existing customer and the ship-to is empty, so the AR0024
                // contact is what finds or creates the customer.
                XElement response = Export(host, Order("WEB07", "WEB-0704", "", Customer("Bob", "Stone", "bob@example.com")));

                Assert.Empty(PluginHost.Errors(response));
                // The stored customer number 000700 is advanced to 000701 and sent back in the
                // response.
                Assert.Equal("000701", Setting(response, "NextCustNumber.NEXTDOCUMENTNUMBER"));
                // The new customer's name is the first name, last name and email joined by spaces,
                // and EMAIL2 keeps the email alone.
                Assert.Equal(new[] { "Bob Stone bob@example.com|bob@example.com" }, host.Query("SELECT NAMECUST || '|' || EMAIL2 FROM ARCUS WHERE IDCUST = 'C7-000701'"));
                // The order is written for the new customer number, with TYPE 4.
                Assert.Equal(new[] { "C7-000701|4" }, host.Query("SELECT CUSTOMER || '|' || TYPE FROM OEORDH WHERE PONUMBER = 'WEB-0704'"));
            }
        }

        [Fact]
        public void CustomerFoundByNameAndEmailIsUsed()
        {
            using (PluginHost host = new PluginHost(string.Format(Defaults, "true")))
            {
                // This contact matches a seeded customer on the name and email fields listed in
                // CustomerVerificationonExport.
                XElement response = Export(host, Order("WEB07", "WEB-0705", "", Customer("Ann", "Lee", "ann.lee@example.com")));

                Assert.Empty(PluginHost.Errors(response));
                Assert.Equal(new[] { "C7-000700" }, host.Query("SELECT CUSTOMER FROM OEORDH WHERE PONUMBER = 'WEB-0705'"));
                // No customer is added; six is the count of seeded customers.
                Assert.Equal(new[] { "6" }, host.Query("SELECT COUNT(*) FROM ARCUS"));
            }
        }

        [Fact]
        public void UnknownCustomerIsRefusedWhenCreationIsOff()
        {
            using (PluginHost host = new PluginHost(string.Format(Defaults, "false")))
            {
                XElement response = Export(host, Order("WEB07", "WEB-0704", "", Customer("Bob", "Stone", "bob@example.com")));

                // With creation off and no match, the account code itself is named in the error.
                Assert.Equal(new[] { "Customer: WEB07 does not exist in Sage 300." }, PluginHost.Errors(response));
                // No customer with the C7- prefix other than the seeded one may exist after the
                // refusal.
                Assert.Empty(host.Query("SELECT IDCUST FROM ARCUS WHERE IDCUST LIKE 'C7-%' AND IDCUST <> 'C7-000700'"));
            }
        }

        #endregion
    }
}
