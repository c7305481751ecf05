using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using BrateVex.Platform.BSPPlugin;
using ACCPAC.Advantage;
using BrateVex.Pub.Log;

namespace BrateVex.Platform.BSPSage300
{
    /// <summary>
    /// The backoffice platform specific driver for the Sage300
    /// </summary>
    public partial class BSPSage300 : BSPBasePlugin
    {
        #region Record handers

        /// <summary>
        /// Exports the ap invoice.
        /// </summary>
        /// <param name="txn">The transaction.</param>
        /// <param name="sTransactionType">Type of the s transaction.</param>
        private void ExportAPInvoice(XElement txn, string sTransactionType)
        {
            string sSoCondition = string.Empty;

            string sCreatedInvoiceNo = string.Empty;

            // The document type fields are set before any lookup, so logging and status output
            // that happen later in the export carry the A/P invoice type.
            _sDocumentType = DOCUMENTTYPE_AP_INVOICE;
            _sDocumentTypeDisplay = "A/P Invoice";
            LogTrace(String.Format("Document type is set as {0}.", DOCUMENTTYPE_AP_INVOICE));
            // The vendor from the first IDVEND descendant becomes the transaction partner. First
            // throws if there is none, and the partner must be set before the partner-level
            // settings are loaded on the next line.
            _sTransactionPartner = txn.Descendants(SAGE_FIELD_IDVEND).First().Value;

            GetPartnerLevelConfigSettings(_sTransactionPartner, sTransactionType);
            var transaction = new XElement(XML_ELEMENT_TRANSACTION);
            var listInvoices = new XElement(XML_INVOICE);
            // First throws when the batch or header view element is missing. The header is only
            // read for the order number and IDINVC. The batch element is what gets sent on to
            // CreateSage300APInvoice.
            var listInvoicesBatch = txn.Descendants(SAGE300VIEW_AP0020_APINVOICES_BATCH).ToList().First();
            var listInvoicesHeader = txn.Descendants(SAGE300VIEW_AP0021_APINVOICES_HEADER).ToList().First();
            // When sales-order updating is on, the invoice header must name an existing sales
            // order. A missing ORDRNBR element or an unknown order number throws before any
            // invoice is created.
            if (this._bUpdateSO)
            {
                if (listInvoicesHeader.Element(SAGE_FIELD_ORDRNBR) == null)
                {
                    throw new Exception("Order number can't be empty when need to update sales order");
                }

                string soOrderNo = listInvoicesHeader.Element(SAGE_FIELD_ORDRNBR).Value.Trim();
                // Single quotes are doubled inside the literal, so an order number such as AB'1
                // becomes 'AB''1' in the WHERE clause. Only a non-empty ORDNUMBER from
                // CheckSOExist counts as found.
                sSoCondition = $"SELECT * FROM [{SAGE300TABLE_OEORDH_OE0520_Orders}] WHERE ORDNUMBER = '{soOrderNo.Replace("'", "''")}'";
                if (string.IsNullOrEmpty(CheckSOExist(sSoCondition)))
                {
                    throw new Exception($"Sales order {soOrderNo} is not existed");
                }
            }

            // An IDINVC already present and non-empty in the header is used as the document
            // number. Otherwise the next number is requested from the framework setting.
            var docId = listInvoicesHeader.Element(SAGE_FIELD_IDINVC);
            if (docId != null && !string.IsNullOrEmpty(docId.Value))
            {
                sCreatedInvoiceNo = docId.Value;
            }
            else
            {
                // The empty-result check below turns a missing next-number setting into an
                // explicit error instead of creating an invoice with no number.
                sCreatedInvoiceNo = GetNextDocNum(FRAMEWORK_PARAM_NEXT_DOC_NO, false);
                LogTrace($"GetNextDocNum:{sCreatedInvoiceNo}");
                if (string.IsNullOrEmpty(sCreatedInvoiceNo))
                {
                    throw new Exception("Document Number is not provided.");
                }
            }

            // The batch is wrapped in an XML_INVOICE element under a new transaction element
            // because CreateSage300APInvoice looks for the first descendant with that local name.
            listInvoices.Add(listInvoicesBatch);
            transaction.Add(listInvoices);
            CreateSage300APInvoice(transaction, sCreatedInvoiceNo);
        }

        /// <summary>
        /// Exports the po change.
        /// </summary>
        /// <param name="txn">The transaction.</param>
        /// <param name="sTransactionType">Type of the s transaction.</param>
        private void ExportPOChange(XElement txn, string sTransactionType)
        {
            var bUsePartnerSettings = false;
            string sSoCondition = string.Empty;
            string sSONumber;

            _sDocumentType = DOCUMENTTYPE_PURCHASEORDER_CHANGE;
            _sDocumentTypeDisplay = DOCUMENTTYPE_ORDER_DISPLAY;
            LogTrace(String.Format("Document type is set as {0}.", DOCUMENTTYPE_PURCHASEORDER_CHANGE));
            // Unlike ExportAPInvoice, this method does not set _sTransactionPartner. Partner
            // settings are looked up with whatever value the field already holds.
            GetPartnerLevelConfigSettings(_sTransactionPartner, sTransactionType);
            // The partner-level flag decides whether the match rule and update-items option below
            // come from partner-specific or general settings.
            bUsePartnerSettings = _oConfigSettings.GetBoolValue(FRAMEWORK_PARTNER_LEVEL, false);
            string matchBaseOn = _oConfigSettings.GetValue(FRAMEWORK_PARAM_MATCHBASEON, String.Empty, bUsePartnerSettings);
            // The update-items option is stored on the instance rather than used in this method.
            _sUpdateSoItemOption = _oConfigSettings.GetValue(FRAMEWORK_PARAM_UPDATEITEMS, String.Empty, bUsePartnerSettings);
            var transaction = new XElement(XML_ELEMENT_TRANSACTION);
            var salesOrders = new XElement(XML_SALESORDER);
            var soOrder = txn.Descendants(SAGE300VIEW_OE0520_Orders).ToList().First();
            var soOrderDetails = txn.Descendants(SAGE300VIEW_OE0500_Order_Details).ToList();
            // soCustomer is dereferenced below without a null check, so a missing CUSTOMER
            // element raises a null reference.
            var soCustomer = soOrder.Element(SAGE_FIELD_CUSTOMER);
            var soPoNumber = soOrder.Element(SAGE_FIELD_PONUMBER);
            var soShipTo = soOrder.Element(SAGE_FIELD_SHIPTO);

            // A missing PONUMBER element and an empty value are rejected in the same way, through
            // the null-conditional check.
            if (string.IsNullOrEmpty(soPoNumber?.Value))
            {
                throw new Exception("Purchase Order Number is not provided");
            }

            // Orders are matched on customer plus PO number, with quotes doubled. For example,
            // customer C1 and PO 55 give WHERE CUSTOMER = 'C1' AND PONUMBER = '55'.
            sSoCondition = $"SELECT * FROM [{SAGE300TABLE_OEORDH_OE0520_Orders}] WHERE CUSTOMER = '{soCustomer.Value.Replace("'", "''")}' AND PONUMBER = '{soPoNumber.Value.Replace("'", "''")}'";
            // Only this exact setting text adds the ship-to condition. Any other value, including
            // empty, matches on customer and PO number alone.
            if (matchBaseOn.Equals("Purchase Order Number and TC Store UDF"))
            {
                if (string.IsNullOrEmpty(soShipTo?.Value))
                {
                    throw new Exception("TC Store UDF is not provided");
                }

                sSoCondition += $" AND SHIPTO ='{soShipTo.Value.Replace("'", "''")}'";
            }

            // CheckSOExist returns the ORDNUMBER of the first matching row, or an empty string
            // when nothing matches.
            sSONumber = CheckSOExist(sSoCondition);
            if (string.IsNullOrEmpty(sSONumber))
            {
                throw new Exception($"Error: No Sales Order Records exist with Transaction ID <{soPoNumber.Value}>");
            }

            // The whole transaction is passed on with the matched order number, which becomes the
            // document number for view entry.
            UpdateSage300SalesOrder(txn, sSONumber);
        }

        #endregion

        #region Sage300 Record Validators

        /// <summary>
        /// Reverses the lines.
        /// </summary>
        /// <param name="order">The order.</param>
        private void ReverseLines(XElement order)
        {
            // Only the first OE0520 order element is changed. Without one, the method does
            // nothing.
            var h = order.Descendants(SAGE300VIEW_OE0520_Orders).FirstOrDefault();

            if (h != null)
            {
                // Descendants also picks up detail elements nested below other children. All of
                // them are moved to be direct children of the order element.
                var lines = h.Descendants(SAGE300VIEW_OE0500_Order_Details).ToList();

                lines.Reverse();

                // Each line in the reversed list is detached and appended in turn. Lines A, B, C
                // end up as C, B, A after all other children of the order element.
                foreach (var l in lines)
                {
                    l.Remove();
                    h.Add(l);
                }
            }
        }

        /// <summary>
        /// Check Purchase Order Exisistence
        /// </summary>
        /// <param name="sPONUMBER">PO NUmber.</param>
        /// <returns>Status</returns>
        private bool CheckPOExist(string sPONUMBER)
        {
            try
            {
                // The result is true when the browse returns at least one row for the PO number,
                // and false otherwise.
                bool value = false;
                string sViewName = SAGE300TABLE_POPORH1_PO0620_PURCHASE_ORDER;
                string sCondition = "SELECT * FROM [" + sViewName + "] WHERE PONUMBER = '" + sPONUMBER?.Replace("'", "''") + "'";
                View view = RunSage300QueryableView(sCondition);
                view.Browse(sCondition, true);
                if (view.Fetch(false))
                {
                    value = true;
                }
                return value;
            }
            catch (Exception ex)
            {
                // Every failure, including those from opening or browsing the view, is rethrown as
                // a Sage300Exception with the original as its inner exception.
                throw new Sage300Exception(BuildSage300ExceptionString(ex, "", "", null), ex);
            }
        }

        /// <summary>
        /// Checks the receipt exist.
        /// </summary>
        /// <param name="PONUMBER">The ponumber.</param>
        /// <returns></returns>
        /// <exception cref="Sage300Exception"></exception>
        private List<string> CheckReceiptExist(string PONUMBER)
        {
            try
            {
                string sViewName = SAGE300TABLE_PORCPH1_PO0700_PO_RECEIPT_HEADER;
                string sReceiptNumber = string.Empty;

                List<string> successReceiptNo = new List<string>();
                // Only receipts whose ISCOMPLETE is not 1 are listed for the PO number. This
                // statement omits the square brackets that the other queries put around the view
                // name.
                string sCondition = string.Format("SELECT * FROM {0} WHERE PONUMBER='{1}' AND ISCOMPLETE <> 1", sViewName, PONUMBER?.Replace("'", "''"));
                View view = RunSage300QueryableView(sCondition);
                view.Browse(sCondition, true);

                view.InternalSet(256);

                // Every fetched row with a non-empty RCPNUMBER is added. No matches give an empty
                // list, never null.
                while (view.Fetch(false))
                {
                    sReceiptNumber = view.Fields.FieldByName(SAGE_FIELD_RCPNUMBER).Value.ToString();
                    if (!string.IsNullOrEmpty(sReceiptNumber))
                    {
                        successReceiptNo.Add(sReceiptNumber);
                    }
                }

                return successReceiptNo;
            }
            catch (Exception ex)
            {
                throw new Sage300Exception(BuildSage300ExceptionString(ex, "", "", null), ex);
            }
        }

        /// <summary>
        /// Checks the drop ship po.
        /// </summary>
        /// <param name="PONUMBER">The ponumber.</param>
        /// <returns></returns>
        private bool CheckDropShipPO(string PONUMBER)
        {
            try
            {
                bool value = false;
                string PONumberView = SAGE300TABLE_POPORH1_PO0620_PURCHASE_ORDER;
                string poDetailView = SAGE300TABLE_POPORL_PO0630_PO_DETAIL;

                // The subquery finds the header sequence numbers for the PO number, and the outer
                // query reads HASDROPSHI from their detail lines.
                string sCondition = "SELECT HASDROPSHI FROM [" + poDetailView + "]" +
                                    " WHERE PORHSEQ IN" +
                                    " (SELECT PORHSEQ FROM [" + PONumberView + "]" +
                                    " WHERE PONUMBER = '" + PONUMBER?.Replace("'", "''") + "')";
                View view = RunSage300QueryableView(sCondition);
                view.Browse(sCondition, true);
                view.InternalSet(256);
                while (view.Fetch(false))
                {
                    // The value is compared as text, so only a field whose string form is exactly
                    // 1 counts. The loop stops at the first drop-ship line.
                    if (view.Fields.FieldByName("HASDROPSHI").Value.ToString() == "1")
                    {
                        value = true;
                        break;
                    }
                }
                return value;

            }
            catch (Exception ex)
            {
                throw new Sage300Exception(BuildSage300ExceptionString(ex, "", "", null), ex);
            }
        }

        /// <summary>
        /// Check Invoice Exisistence
        /// </summary>
        /// <param name="sDocumentNumber">Document number.</param>
        /// <returns>Status</returns>
        private bool CheckDuplicateInvoice(string sDocumentNumber)
        {
            try
            {
                // The result is true when a PO invoice header with this INVNUMBER already exists.
                bool value = false;
                string sViewName = SAGE300TABLE_POINVH1_PO0420_PO_INVOICE_HEADER;
                string sCondition = "SELECT * FROM [" + sViewName + "] WHERE INVNUMBER = '" + sDocumentNumber?.Replace("'", "''") + "'";
                View view = RunSage300QueryableView(sCondition);
                view.Browse(sCondition, true);
                if (view.Fetch(false))
                {
                    value = true;
                }
                return value;
            }
            catch (Exception ex)
            {
                throw new Sage300Exception(BuildSage300ExceptionString(ex, "", "", null), ex);
            }
        }

        /// <summary>
        /// Checks the so exist.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        /// <exception cref="Sage300Exception"></exception>
        private string CheckSOExist(string filter)
        {
            try
            {
                // The caller passes the complete SELECT statement. It is used both to open the
                // queryable view and as the browse filter.
                string value = string.Empty;
                View view = RunSage300QueryableView(filter);
                view.Browse(filter, true);
                view.InternalSet(256);
                // The loop runs at most once because of the break, so only the first row's
                // ORDNUMBER is returned. No rows leave the empty string that callers treat as not
                // found.
                while (view.Fetch(false))
                {
                    value = view.Fields.FieldByName(SAGE_FIELD_ORDNUMBER).Value.ToString();
                    break;
                }

                return value;
            }
            catch (Exception ex)
            {
                throw new Sage300Exception(BuildSage300ExceptionString(ex, "", "", null), ex);
            }
        }

        #endregion Sage300 Record Validators

        #region Sage300 Record Processors

        /// <summary>
        /// Creates the customer if Config does not exist.
        /// </summary>
        /// <param name="txn">The TNX.</param>
        /// <param name="accID">The account identifier.</param>
        /// <returns></returns>
        private string CreateSage300Customer(XElement txn, string accID)
        {
            // Resolves the customer for an order. The customer node is removed from the
            // transaction on every path that does not throw, so later order entry never sees it.
            LogTrace("Enter function CreateSage300Customer()");
            // Creation is off unless the EnableCustomerCreationOnExport setting is true.
            var bEnableCreateCustomer = _oConfigSettings.GetBoolValue("EnableCustomerCreationOnExport", false);

            var bIsCustomerExists = this.FindExistCustomerByNumber(accID);

            var autoCreateCustomerParentNode = this.GetXElementDescendantNode(txn, XML_CUSTOMER);
            string customerID = null;
            // An unknown account with creation off is an error. An unknown account with creation
            // on but no customer node falls through and returns null.
            if (!bEnableCreateCustomer && !bIsCustomerExists)
            {
                throw new Exception($"Customer: {accID} does not exist in Sage 300.");
            }

            if (!bIsCustomerExists && bEnableCreateCustomer && autoCreateCustomerParentNode != null)
            {
                LogTrace("Start to create Customer.");
                // FindExistCustomer also rewrites the node. It removes FirstName and LastName,
                // sets NAMECUST, and can throw if the required criteria fields are missing.
                customerID = FindExistCustomer(autoCreateCustomerParentNode);
                var idcustNode = this.GetXElementDescendantNode(autoCreateCustomerParentNode, AR_PARTNER_TOKENID);

                if (customerID == null)
                {
                    // When no existing customer is matched by the criteria, an IDCUST-style number
                    // already present on the node is used as the new customer number.
                    if (idcustNode != null && !string.IsNullOrEmpty(idcustNode.Value))
                    {
                        LogTrace("Customer Number provided:" + idcustNode.Value);
                        customerID = idcustNode.Value;
                    }
                    else
                    {
                        LogTrace("Try get Next Cust Num");
                        // This is the only path that requests a generated number. Values longer
                        // than 12 characters are rejected before anything is written.
                        var nextCustNum = GetNextDocNum("NextCustNumber", true);
                        if (nextCustNum.Length > 12)
                        {
                            throw new Exception("“Error: The Customer Number field cannot exceed 12 characters.  Please reduce the number digits set in the number field of the “Next Customer Number” within the Purchase Order (export) integration framework settings.”");
                        }

                        // The generated number is written back into the customer node so that the
                        // entered record carries it.
                        if (idcustNode == null)
                        {
                            autoCreateCustomerParentNode.Add(new XElement(AR_PARTNER_TOKENID, nextCustNum));
                        }
                        else
                        {
                            idcustNode.Value = nextCustNum;
                        }

                        customerID = nextCustNum;

                        LogTrace("Next Cust Num:" + nextCustNum);
                    }

                    if (string.IsNullOrEmpty(customerID))
                    {
                        throw new Exception("Customer Creation failed. Please provide the Customer Number.");
                    }

                    // The customer is entered through the AR customer views. The node is wrapped
                    // in a customer element and no document number is passed.
                    var views = this.openAndComposeViews(Sage300ViewCompositions.ARCustomerDictionary);
                    this.EnterViewInformation(views, new XElement("customer", autoCreateCustomerParentNode), null);
                }
                else
                {
                    LogTrace("customer exsited:" + customerID);
                }
            }

            // The node is removed even when the customer already existed or nothing was created.
            if (autoCreateCustomerParentNode != null)
            {
                autoCreateCustomerParentNode.Remove();
            }

            LogTrace("Exit function CreateSage300Customer()");
            // Null means no new or matched customer ID: the account already exists by number, or
            // creation did not run. The caller then leaves CUSTOMER unchanged.
            return customerID;
        }

        /// <summary>
        /// Builds NAMECUST from FirstName and LastName and consumes both nodes. The NAMECUST
        /// element is created or overwritten and returned for the caller to change further.
        /// </summary>
        private XElement CombineCustomerName(XElement custNode, string custCreationVeriType)
        {
            LogTrace("Enter function CombineCustomerName()");
            string sFirstName = GetXElementValueAndRemoveNode(custNode, "FirstName");
            string sLastName = GetXElementValueAndRemoveNode(custNode, "LastName");
            // A missing last name gives just the first name. For example, Jane and Doe give "Jane
            // Doe", while Jane alone gives "Jane".
            string customerName = sFirstName + ((sLastName == null) ? "" : " " + sLastName);

            // Except under the Email criteria, both names are required. When both are missing,
            // only First Name is reported because it is checked first.
            if (!custCreationVeriType.Equals("Email"))
            {
                string message = "";
                if (string.IsNullOrEmpty(sFirstName)) { message = "First Name"; }
                else if (string.IsNullOrEmpty(sLastName)) { message = "Last Name"; }

                if (!string.IsNullOrEmpty(message))
                {
                    throw new Exception($"Please provide {message} for customer creation.");
                }
            }

            XElement nameCustomerNode = GetXElementDescendantNode(custNode, "NAMECUST");
            if (nameCustomerNode == null)
            {
                nameCustomerNode = new XElement("NAMECUST", customerName);
                custNode.Add(nameCustomerNode);
            }
            else
            {
                nameCustomerNode.Value = customerName;
            }

            LogTrace("customerName:" + nameCustomerNode.Value);
            LogTrace("Exit function CombineCustomerName()");
            return nameCustomerNode;
        }

        /// <summary>
        /// Returns the value of the first descendant whose local name matches, ignoring namespace,
        /// and detaches that node. The result is null when none matches.
        /// </summary>
        private string GetXElementValueAndRemoveNode(XElement ele, string nodeName)
        {
            string nodeValue = null;
            XElement xNode = ele.Descendants().Where(childNodes => childNodes.Name.LocalName.Equals(nodeName)).FirstOrDefault();

            if (xNode != null)
            {
                nodeValue = xNode.Value;
                xNode.Remove();
            }

            return nodeValue;
        }

        /// <summary>
        /// Searches depth-first in document order on local name only, so elements from any
        /// namespace match. The result is null when none matches.
        /// </summary>
        private XElement GetXElementDescendantNode(XElement ele, string nodeName)
        {
            return ele.Descendants().Where(childNodes => childNodes.Name.LocalName.Equals(nodeName)).FirstOrDefault();
        }

        /// <summary>
        /// Works like GetXElementDescendantNode but returns the element's text, or null when it is
        /// absent.
        /// </summary>
        private string GetXElementDescendantValue(XElement ele, string nodeName)
        {
            string nodeValue = null;
            XElement xNode = ele.Descendants().Where(childNodes => childNodes.Name.LocalName.Equals(nodeName)).FirstOrDefault();

            if (xNode != null)
            {
                nodeValue = xNode.Value;
            }

            return nodeValue;
        }

        /// <summary>
        /// Looks the customer number up in ARCUS through the CS0120 view. The result is true as
        /// soon as one row is fetched.
        /// </summary>
        private bool FindExistCustomerByNumber(string customerNumber)
        {
            LogTrace("Enter function FindExistCustomerByNumber()");
            // A null customer number yields an empty literal, so the query runs with IDCUST = ''.
            string sSQLStmt = string.Format("Select IDCUST From ARCUS Where IDCUST = '{0}'", customerNumber?.Replace("'", "''"));
            ACCPAC.Advantage.View customerView = this.sage300DbLink.OpenView("CS0120");

            if (!String.IsNullOrEmpty(sSQLStmt))
            {
                customerView.Browse(sSQLStmt, true);
            }
            customerView.InternalSet(256);

            bool isExisted = false;

            while (customerView.Fetch(false))
            {
                isExisted = true;
                LogTrace("Account ID Exsited!");
                break;
            }

            LogTrace("Exit function FindExistCustomerByNumber()");
            return isExisted;
        }

        /// <summary>
        /// Find out existed Customer
        /// </summary>
        /// <param name="custNode"> customer Node</param>
        /// <returns>customer ID</returns>
        private string FindExistCustomer(XElement custNode)
        {
            // The CustomerVerificationonExport setting picks one of three match rules. Any other
            // value, including empty, ends in the default-case exception.
            LogTrace("Enter function FindExistCustomer()");
            string custCreationVeriType = _oConfigSettings.GetValue("CustomerVerificationonExport");
            XElement customerNameNode = CombineCustomerName(custNode, custCreationVeriType);
            // All three rules compare against NAMECUST only. The email or phone is folded into the
            // name string instead of being queried as a separate column.
            string sSQLStmt = "Select IDCUST,NAMECUST,EMAIL2,TEXTPHON1 From ARCUS Where NAMECUST = '{0}'";
            string message = "";
            string customerName = null;
            string customerEmailAddr = null;

            // Each case collects the names of missing fields into message, so several gaps are
            // reported together in one exception after the switch.
            switch (custCreationVeriType)
            {
                case "Customer Name, Email":
                    LogTrace("customer criteria: Customer Name, Email");
                    customerName = customerNameNode.Value;

                    if (string.IsNullOrEmpty(customerName)) { message += " Customer Name"; }
                    customerEmailAddr = GetXElementDescendantValue(custNode, "EMAIL2");
                    if (string.IsNullOrEmpty(customerEmailAddr)) { message += " Email"; }
                    customerName += " " + customerEmailAddr;

                    break;

                case "Customer Name, Phone":
                    LogTrace("customer criteria: Customer Name, Phone");
                    customerName = customerNameNode.Value;

                    if (string.IsNullOrEmpty(customerName)) { message += " Customer Name"; }
                    string customerPhoneNumber = GetXElementDescendantValue(custNode, "TEXTPHON1");
                    if (string.IsNullOrEmpty(customerPhoneNumber)) { message += " Phone"; }
                    customerName += " " + customerPhoneNumber;

                    break;

                case "Email":
                    LogTrace("customer criteria: Email");
                    customerEmailAddr = GetXElementDescendantValue(custNode, "EMAIL2");

                    if (string.IsNullOrEmpty(customerEmailAddr)) { message += " Email"; }
                    // Under Email, the email address alone becomes the customer name.
                    customerName = customerEmailAddr;

                    break;

                default:
                    LogTrace("customer criteria: blank");
                    throw new Exception("Please select a value for customer criteria.");
            }

            if (!message.Equals(""))
            {
                throw new Exception(string.Format("Please provide {0} for customer creation.", message));
            }

            // NAMECUST is overwritten with the combined key. If the customer is created, its name
            // is this combined string.
            customerNameNode.Value = customerName;
            string customerID = null;
            View view = this.sage300DbLink.OpenView("CS0120");
            view.Browse(string.Format(sSQLStmt, customerName?.Replace("'", "''")), true);
            view.InternalSet(256);

            // Every row is read and each assignment overwrites the last, so with duplicate names
            // the last fetched IDCUST wins. No rows return null.
            while (view.Fetch(false))
            {
                customerID = (string)view.Fields.FieldByName(AR_PARTNER_TOKENID).Value;
            }

            LogTrace("Exit function FindExistCustomer()");
            return customerID;
        }

        /// <summary>
        /// Creates the sage300 sales order.
        /// </summary>
        /// <param name="txn">The TNX.</param>
        /// <param name="sDocumentNumber">The document number.</param>
        private void CreateSage300SalesOrder(XElement txn, string sDocumentNumber)
        {
            LogTrace("Enter function CreateSage300SalesOrder()");
            var viewDictionary = openAndComposeViews(Sage300ViewCompositions.OrderEntryViewDictionary);
            // The LINQ query is lazy and runs again on each Count and First call below. The first
            // sales-order element is therefore looked up again after the customer node has been
            // removed.
            var saleOrderElement = from childNodes in txn.Descendants()
                                   where childNodes.Name.LocalName == XML_SALESORDER
                                   select childNodes;

            if (saleOrderElement.Count() > 0)
            {
                var customerNode = GetXElementDescendantNode(saleOrderElement.First(), SAGE_FIELD_CUSTOMER);
                // A missing CUSTOMER element passes a null account number to customer resolution.
                var customerID = CreateSage300Customer(saleOrderElement.First(), customerNode == null ? null : customerNode.Value);

                // A returned ID is written into the existing CUSTOMER element. Without one, a
                // CUSTOMER element is added to the first OE0520 order found under the matched
                // elements.
                if (customerID != null)
                {
                    if (customerNode != null) { customerNode.Value = customerID; }
                    else { saleOrderElement.Descendants(SAGE300VIEW_OE0520_Orders).First().Add(new XElement(SAGE_FIELD_CUSTOMER, customerID)); }
                }

                // Detail lines are reversed before entry, so they reach the views in the opposite
                // order from the incoming XML.
                this.ReverseLines(saleOrderElement.First());
                EnterViewInformation(viewDictionary, saleOrderElement.First(), sDocumentNumber);
            }

            // Success is reported even when the transaction held no sales-order element and
            // nothing was entered.
            WriteStatusElement(XML_FRAMEWORK_STATUS_SEVERITY_INFORMATION, STATUS_OK, _sDocumentTranId);
            LogTrace("Exit function CreateSage300SalesOrder()");
        }

        /// <summary>
        /// Creates the sage300 shipment.
        /// </summary>
        /// <param name="txn">The TNX.</param>
        /// <param name="sDocumentNumber">The document number.</param>
        private void CreateSage300Shipment(XElement txn, string sDocumentNumber)
        {
            LogTrace("Enter function CreateSage300Shipment()");
            var viewDictionary = openAndComposeViews(Sage300ViewCompositions.ShipmentEntryViewDictionary);
            var shipmentElement = from childNodes
                                  in txn.Descendants()
                                  where childNodes.Name.LocalName == XML_SHIPMENT
                                  select childNodes;

            // First throws when no XML_SHIPMENT element exists. The shipment, ASN and
            // pick-and-pack processors share one view composition and differ only in the element
            // they select.
            EnterViewInformation(viewDictionary, shipmentElement.First<XElement>(), sDocumentNumber);
            WriteStatusElement(XML_FRAMEWORK_STATUS_SEVERITY_INFORMATION, STATUS_OK, _sDocumentTranId);
            LogTrace("Exit function CreateSage300Shipment()");
        }

        /// <summary>
        /// Creates the sage300 standard ASN.
        /// </summary>
        /// <param name="txn">The TNX.</param>
        /// <param name="sDocumentNumber">The document number.</param>
        private void CreateSage300StandardASN(XElement txn, string sDocumentNumber)
        {
            LogTrace("Enter function CreateSage300StandardASN()");
            var viewDictionary = openAndComposeViews(Sage300ViewCompositions.ShipmentEntryViewDictionary);
            var standardASNElement = from childNodes
                                     in txn.Descendants()
                                     where childNodes.Name.LocalName == XML_STANDARD_ASN
                                     select childNodes;
            // The ASN is entered through the shipment view composition, using the first
            // XML_STANDARD_ASN element.
            EnterViewInformation(viewDictionary, standardASNElement.First<XElement>(), sDocumentNumber);
            WriteStatusElement(XML_FRAMEWORK_STATUS_SEVERITY_INFORMATION, STATUS_OK, _sDocumentTranId);
            LogTrace("Exit function CreateSage300StandardASN()");
        }

        /// <summary>
        /// Creates the sage300 pick and pack.
        /// </summary>
        /// <param name="txn">The TNX.</param>
        /// <param name="sDocumentNumber">The document number.</param>
        private void CreateSage300PickAndPack(XElement txn, string sDocumentNumber)
        {
            LogTrace("Enter function CreateSage300PickAndPack()");
            var viewDictionary = openAndComposeViews(Sage300ViewCompositions.ShipmentEntryViewDictionary);
            var pickAndPackElement = from childNodes
                                   in txn.Descendants()
                                     where childNodes.Name.LocalName == XML_PICKANDPACK
                                     select childNodes;
            // Pick-and-pack data also goes through the shipment view composition, using the first
            // XML_PICKANDPACK element.
            EnterViewInformation(viewDictionary, pickAndPackElement.First<XElement>(), sDocumentNumber);
            WriteStatusElement(XML_FRAMEWORK_STATUS_SEVERITY_INFORMATION, STATUS_OK, _sDocumentTranId);
            LogTrace("Exit function CreateSage300PickAndPack()");
        }

        /// <summary>
        /// Creates the sage300 receipts.
        /// </summary>
        /// <param name="txn">The TNX.</param>
        /// <param name="sDocumentNumber">The document number.</param>
        /// <returns></returns>
        private string CreateSage300Receipts(XElement txn, string sDocumentNumber)
        {
            LogTrace("Enter function CreateSage300Receipts()");
            var viewDictionary = openAndComposeViews(Sage300ViewCompositions.PurchaseOrderEntryViewDictionary);
            var receiptElement = from childNodes
                                 in txn.Descendants()
                                 where childNodes.Name.LocalName == XML_RECEIPTINVOICE
                                 select childNodes;
            // Receipts and invoices both select the XML_RECEIPTINVOICE element and the
            // purchase-order composition, so only the caller decides which document the data is
            // for.
            EnterViewInformation(viewDictionary, receiptElement.First<XElement>(), sDocumentNumber);
            WriteStatusElement(XML_FRAMEWORK_STATUS_SEVERITY_INFORMATION, STATUS_OK, _sDocumentTranId);
            LogTrace("Exit function CreateSage300Receipts()");
            // The transaction ID field is read after entry and status reporting, and its current
            // value is returned to the caller.
            return _sDocumentTranId;
        }

        /// <summary>
        /// Creates the sage300 invoice.
        /// </summary>
        /// <param name="txn">The TNX.</param>
        /// <param name="sDocumentNumber">The document number.</param>
        private void CreateSage300Invoice(XElement txn, string sDocumentNumber)
        {
            LogTrace("Enter function CreateSage300Invoice()");
            var viewDictionary = openAndComposeViews(Sage300ViewCompositions.PurchaseOrderEntryViewDictionary);
            var invoiceElement = from childNodes
                                 in txn.Descendants()
                                 where childNodes.Name.LocalName == XML_RECEIPTINVOICE
                                 select childNodes;
            EnterViewInformation(viewDictionary, invoiceElement.First<XElement>(), sDocumentNumber);
            // A receipt number pending from earlier processing is appended and then cleared, so it
            // is reported once. For example, INV1 and RC5 give INV1/RC5.
            if (!string.IsNullOrEmpty(_sCreatedReceiptNo))
            {
                _sDocumentTranId = _sDocumentTranId + "/" + _sCreatedReceiptNo;
                _sCreatedReceiptNo = null;
            }

            WriteStatusElement(XML_FRAMEWORK_STATUS_SEVERITY_INFORMATION, STATUS_OK, _sDocumentTranId);
            LogTrace("Exit function CreateSage300Invoice()");
        }

        /// <summary>
        /// Updates the sage300 purchase order.
        /// </summary>
        /// <param name="txn">The TNX.</param>
        private void UpdateSage300PurchaseOrder(XElement txn)
        {
            LogTrace("Enter function UpdateSage300PurchaseOrder()");
            var viewDictionary = openAndComposeViews(Sage300ViewCompositions.PurchaseOrderEntryViewDictionary);
            var purchaseOrderElement = from childNodes
                                       in txn.Descendants()
                                       where childNodes.Name.LocalName == XML_PURCHASEORDER
                                       select childNodes;
            // An empty document number is passed because an existing purchase order is being
            // updated rather than a new number assigned.
            EnterViewInformation(viewDictionary, purchaseOrderElement.First(), string.Empty);
            WriteStatusElement(XML_FRAMEWORK_STATUS_SEVERITY_INFORMATION, STATUS_OK, _sDocumentTranId);
            LogTrace("Exit function UpdateSage300PurchaseOrder()");
        }

        /// <summary>
        /// Creates the sage300 AP invoice.
        /// </summary>
        /// <param name="txn">The TNX.</param>
        /// <param name="sDocumentNumber">The document number.</param>
        private void CreateSage300APInvoice(XElement txn, string sDocumentNumber)
        {
            LogTrace("Enter function CreateSage300APInvoice()");
            var viewDictionary = openAndComposeViews(Sage300ViewCompositions.APViewDictionary);

            // This selects the XML_INVOICE wrapper that ExportAPInvoice builds around the A/P
            // batch element.
            var apInvoiceElement = from childNodes
                                   in txn.Descendants()
                                   where childNodes.Name.LocalName == XML_INVOICE
                                   select childNodes;
            EnterViewInformation(viewDictionary, apInvoiceElement.First(), sDocumentNumber);
            WriteStatusElement(XML_FRAMEWORK_STATUS_SEVERITY_INFORMATION, STATUS_OK, _sDocumentTranId);
            LogTrace("Exit function CreateSage300APInvoice()");
        }

        /// <summary>
        /// Updates the sage300 sales order.
        /// </summary>
        /// <param name="txn">The TNX.</param>
        /// <param name="sDocumentNumber">The document number.</param>
        private void UpdateSage300SalesOrder(XElement txn, string sDocumentNumber)
        {
            LogTrace("Enter function UpdateSage300SalesOrder()");
            var viewDictionary = openAndComposeViews(Sage300ViewCompositions.OrderEntryViewDictionary);
            var salesOrderElement = from childNodes
                                    in txn.Descendants()
                                    where childNodes.Name.LocalName == XML_SALESORDER
                                    select childNodes;
            // The document number here is the existing order number found by ExportPOChange, so
            // entry targets that order.
            EnterViewInformation(viewDictionary, salesOrderElement.First<XElement>(), sDocumentNumber);
            WriteStatusElement(XML_FRAMEWORK_STATUS_SEVERITY_INFORMATION, STATUS_OK, _sDocumentTranId);
            LogTrace("Exit function UpdateSage300SalesOrder()");
        }
        #endregion
    }
}
