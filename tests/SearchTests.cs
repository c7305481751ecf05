/*
 * Runs List-mode searches and compares each returned summary as one pipe-joined string. Search
 * builds a request from document type, status and day-end filter, and runs it on a fresh
 * PluginHost. It fails on any error status and flattens each entry's child values in order, so any
 * change in field order or formatting breaks the comparison. Most tests narrow the result with a
 * document number criterion, so the match comes only from the rows the test expects. The last test
 * calls Process directly because it expects an error.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;
using Plugin = BrateVex.Platform.BSPSage300.BSPSage300;

namespace PluginTests
{
    /// <summary>
    /// The transaction search (TransactionMode.List) of each document type on the documents of
    /// 44-data-search.sql, and its error path
    /// </summary>
    public class SearchTests
    {
        /// <summary>
        /// The summaries that a search gives, each as "type|customer|key|number|date|amount"; the
        /// day-end filter is ALL unless the name-value pairs give another
        /// </summary>
        private static string[] Search(string sDocumentType, string sStatus, params string[] nameValues)
        {
            // Each call gets its own host, so two searches in one test each see a fresh company
            // copy.
            using (PluginHost host = new PluginHost())
            {
                // DAYENDPROCESSED ALL comes before the extra pairs; a test that passes its own
                // DAYENDPROCESSED adds a second parameter of that name after it rather than
                // replacing it.
                string[] parameters = new[] { "DOCUMENTTYPE", sDocumentType, "TRANSACTIONSTATUS", sStatus, "DAYENDPROCESSED", "ALL" }.Concat(nameValues).ToArray();
                XElement response = host.Process(PluginHost.Request(parameters), Plugin.TransactionMode.List);
                Assert.Empty(PluginHost.Errors(response));
                // Transactions is both the list element and each entry; e.Value takes each field's
                // text, so an empty field leaves an empty slot between pipes.
                return response.Element("ResponseData").Element("Transactions").Elements("Transactions")
                    .Select(t => string.Join("|", t.Elements().Select(e => e.Value))).ToArray();
            }
        }

        [Fact]
        public void OrderSearchLeavesOutOnHoldAndCompleteOrders()
        {
            // With EXCLUDEONHOLDSO true only ORD000401 of the ORD0004 range is expected.
            Assert.Equal(new[] { "O/E Order|1100|ORDUNIQ_401|ORD000401|2024/03/05|1250.5" },
                Search("Order O/E", "ALL", "DOCUMENTNUMBER.CRITERIA", "Starts With", "DOCUMENTNUMBER.VALUE", "ORD0004", "EXCLUDEONHOLDSO", "true"));
        }

        [Fact]
        public void PoAcknowledgementSearchSelectsByStatusAndPoNumber()
        {
            // Type and status are given as type:subtype strings; the PO number starts-with filter
            // picks a single acknowledgement.
            Assert.Equal(new[] { "PO Acknowledgement|1200|POACK_ORDUNIQ_403|ORD000403|2024/04/02|99.95" },
                Search("Order O/E:Purchase Order Acknowledgement", "Order O/E:Complete/Not Included", "PONUMBER.CRITERIA", "Starts With", "PONUMBER.VALUE", "PO-40"));
        }

        [Fact]
        public void WarehouseShippingOrderSearchSelectsByExpectedShipDate()
        {
            // Dates are sent with dashes, while the summary gives the date with slashes.
            Assert.Equal(new[] { "Warehouse Shipping Order|1105|WSO_ORDUNIQ_402|ORD000402|2024/03/12|310.25" },
                Search("Order O/E:Warehouse Shipping Order", "ALL", "DOCUMENTNUMBER.CRITERIA", "Starts With", "DOCUMENTNUMBER.VALUE", "ORD0004",
                    "EXPSHIPDATE.STARTDATE", "2024-03-16", "EXPSHIPDATE.ENDDATE", "2024-03-31"));
        }

        [Fact]
        public void OEInvoiceSearchSelectsByDayEnd()
        {
            // One number range split by the day-end filter: Day End Processed returns one invoice,
            // Open the other.
            Assert.Equal(new[] { "O/E Invoice|1100|INVUNIQ_401|IN000401|2024/03/07|1250.5" },
                Search("Invoice O/E", "ALL", "DOCUMENTNUMBER.CRITERIA", "Starts With", "DOCUMENTNUMBER.VALUE", "IN0004", "DAYENDPROCESSED", "Day End Processed"));
            Assert.Equal(new[] { "O/E Invoice|1200|INVUNIQ_402|IN000402|2024/04/04|99.95" },
                Search("Invoice O/E", "ALL", "DOCUMENTNUMBER.CRITERIA", "Starts With", "DOCUMENTNUMBER.VALUE", "IN0004", "DAYENDPROCESSED", "Open"));
        }

        [Fact]
        public void ARInvoiceSearchGivesInvoicesDebitAndCreditNotesByBatchAndEntry()
        {
            // A/R keys join batch and entry with a tilde, and each summary names its own kind
            // (invoice, debit note, credit note) in entry order.
            Assert.Equal(new[]
                {
                    "A/R Invoice|2110|CNTBTCH_402~CNTITEM_1|AR000401|2024/03/20|880.4",
                    "A/R Debit Note|2110|CNTBTCH_402~CNTITEM_2|AR000402|2024/03/22|40.1",
                    "A/R Credit Note|1105|CNTBTCH_402~CNTITEM_3|AR000403|2024/03/25|60.3",
                },
                Search("Invoice A/R", "ALL", "DOCUMENTNUMBER.CRITERIA", "Range", "DOCUMENTNUMBER.RANGEFROM", "AR000401", "DOCUMENTNUMBER.RANGETO", "AR000499"));
        }

        [Fact]
        public void CreditDebitNoteSearchSelectsByPoNumberAndDate()
        {
            // Three filters combine: number contains, PO ends with, and a start date with no end
            // date.
            Assert.Equal(new[] { "O/E Debit Note|1200|CRDUNIQ_402|DN000401|2024/04/08|15.5" },
                Search("Credit-Debit O/E", "ALL", "DOCUMENTNUMBER.CRITERIA", "Contains", "DOCUMENTNUMBER.VALUE", "0004",
                    "PONUMBER.CRITERIA", "Ends With", "PONUMBER.VALUE", "4003", "DOCUMENTDATE.STARTDATE", "2024-04-01"));
        }

        [Fact]
        public void ShipmentSearchSelectsByStatus()
        {
            // Shipment summaries give the date as a full timestamp, unlike order and invoice
            // summaries.
            Assert.Equal(new[] { "Shipment O/E|1100|SHIPOE_SHIUNIQ_401|SH000401|2024-03-06T00:00:00|1250.5" },
                Search("Shipment O/E:Warehouse Shipping Order", "Shipment O/E:Incomplete/Not Included", "DOCUMENTNUMBER.CRITERIA", "Starts With", "DOCUMENTNUMBER.VALUE", "SH0004"));
        }

        [Fact]
        public void AsnSearchSelectsByCustomerRangeAndDate()
        {
            // The customer filter uses a range on MATCHNAME together with a closed date range.
            Assert.Equal(new[] { "Advance Ship Notice|1200|ASN_SHIUNIQ_402|SH000402|2024-04-03T00:00:00|99.95" },
                Search("Shipment O/E:Advance Ship Notice", "ALL", "DOCUMENTNUMBER.CRITERIA", "Starts With", "DOCUMENTNUMBER.VALUE", "SH0004",
                    "MATCHNAME.CRITERIA", "Range", "MATCHNAME.RANGEFROM", "1101", "MATCHNAME.RANGETO", "1299",
                    "DOCUMENTDATE.STARTDATE", "2024-04-01", "DOCUMENTDATE.ENDDATE", "2024-04-30"));
        }

        [Fact]
        public void PurchaseOrderSearchLeavesOutCompleteAndOnHoldOrders()
        {
            // With EXCLUDEONHOLDPO true and the Not Complete status, one purchase order remains,
            // its date again a timestamp.
            Assert.Equal(new[] { "P/O Purchase Order|1200|PORHSEQ_401|PO000401|2024-03-01T00:00:00|2150.75" },
                Search("Purchase Order P/O", "Purchase Order P/O:Not Complete", "DOCUMENTNUMBER.CRITERIA", "Starts With", "DOCUMENTNUMBER.VALUE", "PO0004", "EXCLUDEONHOLDPO", "true"));
        }

        [Fact]
        public void DayEndFilterWhereOnlyAllAppliesIsAnErrorStatus()
        {
            using (PluginHost host = new PluginHost())
            {
                // A purchase order search with DAYENDPROCESSED Open is sent directly, since Search
                // would fail on the error.
                XElement response = host.Process(PluginHost.Request("DOCUMENTTYPE", "Purchase Order P/O", "TRANSACTIONSTATUS", "ALL", "DAYENDPROCESSED", "Open"), Plugin.TransactionMode.List);
                // The message is compared whole, including the double space and the quoted option.
                Assert.Equal(new[] { "Day end processing is not available for this type of transaction.  Please select the \"All\" option to proceed." }, PluginHost.Errors(response));
                // No TransactionKey appears anywhere, so the error comes with no results.
                Assert.Empty(response.Descendants("TransactionKey"));
            }
        }
    }
}
