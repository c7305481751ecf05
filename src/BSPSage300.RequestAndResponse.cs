/*
 * Reads request XML into plugin fields, builds the filter for the inventory query, writes sync,
 * status and transaction-import XML, and manages per-partner configuration and next document
 * numbers. ReadRequestParams maps each named request parameter onto a field after removing spaces
 * from the name and upper-casing it; BuildCriInventory and WriteSyncResponseData then read those
 * fields. WriteStatusElement writes to no stream: it appends standalone status nodes, built from
 * _sTransactionErrorList and _sTransactionWarningList, to _ResponseStatusList.
 * WriteTransactionImportXml walks _ImportTransactions, rebuilds the table structure for each
 * document's type before producing its XML, and collects failures in _ErrorMessageList. The
 * Initialize methods reset the shared fields, because ReadRequestParams only overwrites a field
 * when its parameter is present.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using BrateVex.Platform.BSPPlugin;
using BrateVex.Pub.Log;
using System.Linq;
using System.Security.Policy;
using System.ComponentModel.Design;

using ACCPAC.Advantage;
using ACCPAC.Advantage.Types;
using System.Text.RegularExpressions;

namespace BrateVex.Platform.BSPSage300
{
    public partial class BSPSage300 : BSPBasePlugin
    {
        #region Private

        #region Build

        /// <summary>
        /// Each parameter that is present adds one clause to a list, and the clauses are joined
        /// into a single where-string. When no parameter adds a clause, the method returns null
        /// rather than an empty string, so callers must allow for null. Example: category "A; B"
        /// alone yields " where CATEGORY in ('A','B')".
        /// </summary>
        private string BuildCriInventory()
        {
            string sFilter = null;
            List<string> lstFilter = new List<string>();

            if (!string.IsNullOrEmpty(_sLocation_i))
            {
                // The single value NULL asks only for rows that have no location, so no IN list is
                // built.
                if (_sLocation_i == "NULL")
                {
                    lstFilter.Add(" LOCATION IS NULL");
                }
                else
                {
                    // The trimmed value has its quotes doubled, and each semicolon, with any
                    // spaces around it, becomes "','". Example: " 01 ; NULL;02" gives LOCATION in
                    // ('01','NULL','02').
                    string sLocationFilter = string.Format("LOCATION in ('{0}')", Regex.Replace(EscapeFilterLiteral(_sLocation_i.Trim()), " *; *", "','"));
                    if (!string.IsNullOrEmpty(sLocationFilter))
                    {
                        // When NULL is mixed with real codes, it is removed from the list and
                        // added back as an OR. The example above becomes "(LOCATION in ('01','02')
                        // OR LOCATION IS NULL)". The parentheses keep the OR from escaping the
                        // surrounding " and " joins.
                        if (sLocationFilter.Contains("'NULL',") || sLocationFilter.Contains(",'NULL'"))
                        {
                            sLocationFilter = "(" + sLocationFilter.Replace("'NULL',", "").Replace(",'NULL'", "") + " OR LOCATION IS NULL)";
                        }
                        lstFilter.Add(sLocationFilter);
                    }
                }
            }

            if (!string.IsNullOrEmpty(_sCategory))
            {
                // Categories are split on semicolons the same way as locations, but NULL gets no
                // special handling here.
                lstFilter.Add(string.Format("CATEGORY in ('{0}')", Regex.Replace(EscapeFilterLiteral(_sCategory.Trim()), " *; *", "','")));
            }

            if (!string.IsNullOrEmpty(_sType))
            {
                // Type must match VALUE exactly, with its quotes escaped. The stock-item
                // restriction is added only when a type is given and the inventory type is
                // anything other than "Catalog".
                lstFilter.Add($"VALUE = '{EscapeFilterLiteral(_sType)}'");

                if (_sInventoryType != "Catalog")
                {
                    lstFilter.Add("STOCKITEM = 1");
                }
            }

            // Blank or whitespace input adds no time clause. Input that does not parse as an
            // integer, or that contains a dot, throws with a message for the user. A negative
            // number still parses and puts the lower bound after the upper bound, so no audit time
            // can match.
            if (!string.IsNullOrWhiteSpace(_sInterval))
            {
                int iInterval = 0;
                if (!int.TryParse(_sInterval, out iInterval) || _sInterval.Contains("."))
                {
                    throw new Exception(string.Format("Please enter an integer in the 'Pull Items that have changed within the last X day(s)' textbox.", _sInterval));
                }

                // The window ends now in UTC. Example: an interval of 7 keeps items whose audit
                // time is between seven days ago and now. Both dates are written in the sortable
                // format, which reads the same in any culture.
                DateTime dUpperBoundIntervalTime = DateTime.UtcNow;
                DateTime dLowerBoundIntervalTime = dUpperBoundIntervalTime.AddDays(-iInterval);
                lstFilter.Add($"{SAGE300TABLE_ICITEM_AUDIT_DATETIME} >= '{dLowerBoundIntervalTime:s}' and {SAGE300TABLE_ICITEM_AUDIT_DATETIME} <= '{dUpperBoundIntervalTime:s}'");
            }

            if (lstFilter.Count > 0)
            {
                // The result starts with a space and the word "where", and the clauses are joined
                // with " and ". Example: a location clause plus "STOCKITEM = 1" gives " where
                // LOCATION in ('01') and STOCKITEM = 1".
                sFilter = " where " + string.Join(" and ", lstFilter);
            }

            return sFilter;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted filter literal; for
        /// example, O'Brien becomes O''Brien. The value must not be null, since Replace is called
        /// on it directly; every caller here passes a value already checked for emptiness.
        /// </summary>
        private static string EscapeFilterLiteral(string sValue)
        {
            return sValue.Replace("'", "''");
        }

        #endregion Build

        #region Write XML

        /// <summary>
        /// Output is wrapped in the framework response start and end, with a response-data element
        /// in XML mode in between. Item sync writes one element per fetched record, holding the
        /// formatted item number and the description. Partner sync writes the customer or vendor
        /// id, chosen by _sPartnerType. With a null view, no list is written; an information status
        /// "0 items found" is added to _ResponseStatusList instead.
        /// </summary>
        private void WriteSyncResponseData(XmlWriter xmlWriter, View view, SyncType SyncPerformed)
        {
            WriteBspFrameworkResponseStart(xmlWriter);
            xmlWriter.WriteStartElement(RESPONSE_DATA_NODE);
            xmlWriter.WriteAttributeString(RESPONSE_DATA_MODE_ATTRIBUTE, RESPONSE_DATA_MODE_XML);
            XmlDocument xmlBspFrameworkResponse = new XmlDocument();

            if (view != null)
            {
                if (SyncPerformed == SyncType.Item)
                {
                    view.InternalSet(256);

                    xmlWriter.WriteStartElement(XML_ITEMS);
                    // Loops until Fetch returns false; each record it reports becomes one child
                    // element.
                    while (view.Fetch(false))
                    {
                        xmlWriter.WriteStartElement(XML_ITEM);
                        // The value comes from the formatted item-number field but is written
                        // under the element named by SAGE_FIELD_ITEMNO.
                        string sItemNumber = (string)view.Fields.FieldByName(SAGE_FIELD_FMTITEMNO).Value;
                        string sItemDesc = (string)view.Fields.FieldByName("DESC").Value;
                        xmlWriter.WriteElementString(SAGE_FIELD_ITEMNO, sItemNumber);
                        xmlWriter.WriteElementString("DESC", sItemDesc);
                        xmlWriter.WriteEndElement();
                    }
                }
                else if (SyncPerformed == SyncType.Partner)
                {
                    view.InternalSet(256);

                    xmlWriter.WriteStartElement(XML_PARTNERS);
                    while (view.Fetch(false))
                    {
                        string sCustVendNumber = "";
                        string sCustVendNumberVendor = "";
                        // The partner type is upper-cased before it is compared with the customer
                        // constant, so the match ignores case. Any other value, including an empty
                        // one, reads VENDORID instead; a null _sPartnerType would throw here.
                        if (_sPartnerType.ToUpper() == PARTNERTYPE_CUSTOMER)
                        {
                            sCustVendNumber = (string)view.Fields.FieldByName(AR_PARTNER_TOKENID).Value;
                            xmlWriter.WriteStartElement(XML_PARTNER);
                            xmlWriter.WriteElementString(XML_PARTNER_NAME, sCustVendNumber);
                        }
                        else
                        {
                            sCustVendNumberVendor = (string)view.Fields.FieldByName("VENDORID").Value;
                            xmlWriter.WriteStartElement(XML_PARTNER);
                            xmlWriter.WriteElementString(XML_PARTNER_NAME, sCustVendNumberVendor);
                        }

                        // A fresh, empty status list is assigned for every partner record, so
                        // status nodes added to _ResponseStatusList before this point are not in
                        // the list that remains afterwards.
                        _ResponseStatusList = new List<XmlNode>();

                        xmlWriter.WriteEndElement();

                    }
                }
                // Closes the items or partners list element opened in the Item or Partner branch.
                xmlWriter.WriteEndElement();
            }
            else
            {
                // The status is not written through xmlWriter; WriteStatusElement only appends a
                // node to the shared status list.
                WriteStatusElement(XML_FRAMEWORK_STATUS_SEVERITY_INFORMATION, "0 items found", "");
            }

            // Closes the response-data element opened at the start, before the framework end is
            // written.
            xmlWriter.WriteEndElement();
            WriteBspFrameworkResponseEnd(xmlWriter);
        }


        /// <summary>
        /// Each status is written to its own MemoryStream, loaded into an XmlDocument, and its root
        /// node is appended to _ResponseStatusList. A status with code 1 and the given severity is
        /// added only when there are no transaction errors. Then each error adds a code -1 Error
        /// node and each warning a code 0 Warning node. Example: two errors and one warning give
        /// three nodes and no code-1 node.
        /// </summary>
        private void WriteStatusElement(string sSeverity, string sMessage, string sTxnID = "")
        {

            XmlDocument xmlDocument = new XmlDocument();
            MemoryStream memoryStream = new MemoryStream();
            XmlWriter xmlWriter = XmlWriter.Create(memoryStream);

            // Only errors suppress the success status; warnings alone still let it be added, ahead
            // of the warning nodes.
            if (!_sTransactionErrorList.Any())
            {
                xmlWriter.WriteStartElement(STATUS_NODE);
                xmlWriter.WriteAttributeString(STATUSCODE_ATTRIBUTE, "1");
                xmlWriter.WriteAttributeString(STATUSSEVERITY_ATTRIBUTE, sSeverity);
                if (!string.IsNullOrEmpty(_sDocumentTypeDisplay))
                {
                    xmlWriter.WriteAttributeString(XML_ELEMENT_TRANSACTIONTYPE, _sDocumentTypeDisplay);
                }

                if (!string.IsNullOrEmpty(sTxnID))
                {
                    xmlWriter.WriteAttributeString(XML_ELEMENT_TRANSACTIONID, sTxnID);
                }
                
                xmlWriter.WriteAttributeString(STATUSMESSAGE_ATTRIBUTE, sMessage);
                xmlWriter.WriteEndElement();
                // Flush pushes the buffered XML into the stream before it is rewound. Without it,
                // Load could read an incomplete document and fail.
                xmlWriter.Flush();

                // Rewinds the stream so Load starts reading at the first byte that was written.
                memoryStream.Position = 0;
                xmlDocument.Load(memoryStream);
                _ResponseStatusList.Add(xmlDocument.DocumentElement);
            }

            foreach (string sTransErr in _sTransactionErrorList)
            {
                // A new document, stream and writer are made for each status, because one
                // XmlWriter holds only a single root element, and each node is added to the list
                // on its own.
                xmlDocument = new XmlDocument();
                memoryStream = new MemoryStream();
                xmlWriter = XmlWriter.Create(memoryStream);

                xmlWriter.WriteStartElement(STATUS_NODE);
                xmlWriter.WriteAttributeString(STATUSCODE_ATTRIBUTE, "-1");
                // Error nodes carry no transaction-type attribute, unlike the success and warning
                // nodes.
                xmlWriter.WriteAttributeString(STATUSSEVERITY_ATTRIBUTE, StatusSeverity.Error.ToString());
                xmlWriter.WriteAttributeString(STATUSMESSAGE_ATTRIBUTE, sTransErr);
                if (!string.IsNullOrEmpty(sTxnID))
                {
                    xmlWriter.WriteAttributeString(XML_ELEMENT_TRANSACTIONID, sTxnID);
                }
                xmlWriter.WriteEndElement();
                xmlWriter.Flush();

                memoryStream.Position = 0;
                xmlDocument.Load(memoryStream);
                _ResponseStatusList.Add(xmlDocument.DocumentElement);
            }

            foreach (string sTransWarn in _sTransactionWarningList)
            {
                xmlDocument = new XmlDocument();
                memoryStream = new MemoryStream();
                xmlWriter = XmlWriter.Create(memoryStream);

                xmlWriter.WriteStartElement(STATUS_NODE);
                xmlWriter.WriteAttributeString(STATUSCODE_ATTRIBUTE, "0");
                xmlWriter.WriteAttributeString(STATUSSEVERITY_ATTRIBUTE, StatusSeverity.Warning.ToString());
                xmlWriter.WriteAttributeString(STATUSMESSAGE_ATTRIBUTE, sTransWarn);
                if (!string.IsNullOrEmpty(_sDocumentTypeDisplay))
                {
                    xmlWriter.WriteAttributeString(XML_ELEMENT_TRANSACTIONTYPE, _sDocumentTypeDisplay);
                }

                if (!string.IsNullOrEmpty(sTxnID))
                {
                    xmlWriter.WriteAttributeString(XML_ELEMENT_TRANSACTIONID, sTxnID);
                }

                xmlWriter.WriteEndElement();
                xmlWriter.Flush();
                memoryStream.Position = 0;
                xmlDocument.Load(memoryStream);
                _ResponseStatusList.Add(xmlDocument.DocumentElement);
            }
        }

        /// <summary>
        /// Returns the XML of the config entry at index 0. UpdatePartnerLevelConfigSettings starts
        /// at index 1, so this entry is never pushed back through UpdateTransactionConfiguration.
        /// </summary>
        private XmlNode ReBuildConfig()
        {
            return (_oConfigSettings.GetXml(0));
        }

        private void WriteTransactionListXml(XmlWriter writer, List<object> ResponseList)
        {
            writer.WriteStartElement(XML_ELEMENT_TRANSACTIONS);

            // The foreach casts each object to SummaryTransaction, so any other type in the list
            // throws InvalidCastException. Each transaction becomes one element with its type,
            // customer, key, id, date and amount, in that order.
            foreach (SummaryTransaction transaction in ResponseList)
            {
                writer.WriteStartElement(XML_ELEMENT_TRANSACTIONS);
                writer.WriteElementString(XML_ELEMENT_TRANSACTIONTYPE, transaction.DocumentType);
                writer.WriteElementString(XML_ELEMENT_CUSTOMERNAME, transaction.CustomerNumber);
                writer.WriteElementString(XML_ELEMENT_TRANSACTIONKEY, transaction.TransactionKey);
                writer.WriteElementString(XML_ELEMENT_TRANSACTIONID, transaction.DocumentNumber);
                writer.WriteElementString(XML_ELEMENT_TRANSACTIONDATE, transaction.Date);
                writer.WriteElementString(XML_ELEMENT_TRANSACTIONAMOUNT, transaction.Amount);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// First checks whether the integration tables exist and records the answer in
        /// _bHasTCTables. Then each import document gets its table structure rebuilt for its type,
        /// and is written as a transaction element. That element carries the key, the id, an
        /// optional consolidation key, and the built TransactionData. Documents of unknown type are
        /// skipped without an error. Documents whose build throws are logged, added to
        /// _ErrorMessageList, and do not stop the loop.
        /// </summary>
        private void WriteTransactionImportXml(XmlWriter writer, List<object> Response)
        {
            string sMethodName = "WriteTransactionImportXml";
            LogTrace(string.Format(METHOD_START, NAMESPACE, sMethodName));

            #region Check Integration Tables
            // Any exception while opening or browsing the view is taken to mean the tables are
            // absent, and the flag is set to false instead of the error being passed on.
            try
            {
                // Check if the integration module is installed
                View integrationView = sage300DbLink.OpenView("CS0120");
                string sFilterTC = "Select count(1) From THSHSH ";
                if (!string.IsNullOrEmpty(sFilterTC))
                {
                    integrationView.Browse(sFilterTC, true);
                }
                // Ok VIEW Exists
                _bHasTCTables = true;
            }
            catch (Exception)
            {
                // VIEW NOT EXISTS
                LogTrace("Contoso Module not detected");
                _bHasTCTables = false;
            }
            #endregion Check Integration Tables

            //Consolidate transactions that can be consolidated at this time.
            List<ConsolidatedRecords> consolidatedTransactions = new List<ConsolidatedRecords>();
            // Every import document becomes its own entry holding only its own ID. The
            // consolidation key is filled in later, from the XML built for that document.
            foreach (ImportDocument doc in _ImportTransactions)
            {
                ConsolidatedRecords newEntry = new ConsolidatedRecords();
                newEntry.TransactionType = doc.TransactionType;
                newEntry.consolidatedTransactionIDs = new List<string> { doc.TransactionId };
                consolidatedTransactions.Add(newEntry);
            }// End Foreach

            foreach (ConsolidatedRecords entry in consolidatedTransactions)
            {
                XElement xTransactionRoot = new XElement("TransactionData");
                string sDocumentType = entry.TransactionType;
                // Only the first ID of each entry is processed; with the single-ID entries built
                // above, that is the document itself.
                string sDocumentNumber = entry.consolidatedTransactionIDs.First();
                string sTransId;
                string exceptionMessage = string.Empty;

                try
                {
                    // For AR and OE invoices, the document's customer is looked up first, then
                    // that customer's consolidation selection. A non-blank selection makes the
                    // structure include the consolidation tables. In every branch, the structure
                    // is initialized before the XML for the document is built.
                    if (sDocumentType == DOCUMENTTYPE_AR_INVOICE_DISPLAY)
					{
						string customerNumber = GetCustomerNumberFromInvoice(sDocumentNumber,DOCUMENTTYPE_AR_INVOICE_DISPLAY);
                        string invoiceConsolidation = GetInvoiceConsolidationSelection(DOCUMENTTYPE_AR_INVOICE_DISPLAY, customerNumber);
						bool useConsolidation = !String.IsNullOrWhiteSpace(invoiceConsolidation);

						initializeARInvoiceImportStructure(useConsolidation);
                        xTransactionRoot.Add(GetARInvoiceXml(sDocumentNumber));
                        entry.ConsolidationString = GetConsolidationString(xTransactionRoot, sDocumentType);
                    }
                    else if (sDocumentType == DOCUMENTTYPE_AR_CREDITNOTE_DISPLAY)
                    {
                        initializeARInvoiceImportStructure(false);
                        xTransactionRoot.Add(GetARCreditNoteXml(sDocumentNumber));
                        entry.ConsolidationString = GetConsolidationString(xTransactionRoot, sDocumentType);
                    }
                    else if (sDocumentType == DOCUMENTTYPE_AR_DEBITNOTE_DISPLAY)
                    {
                        initializeARInvoiceImportStructure(false);
                        xTransactionRoot.Add(GetARDebitNoteXml(sDocumentNumber));
                        entry.ConsolidationString = GetConsolidationString(xTransactionRoot, sDocumentType);
                    }
                    else if (sDocumentType == DOCUMENTTYPE_OE_INVOICE_DISPLAY)
                    {
						string customerNumber = GetCustomerNumberFromInvoice(sDocumentNumber, DOCUMENTTYPE_OE_INVOICE_DISPLAY);
						string invoiceConsolidation = GetInvoiceConsolidationSelection(DOCUMENTTYPE_OE_INVOICE_DISPLAY, customerNumber);
						bool useConsolidation = !String.IsNullOrWhiteSpace(invoiceConsolidation);

						initializeOEInvoiceImportStructure(useConsolidation);
                        xTransactionRoot.Add(GetOEInvoiceXml(sDocumentNumber));
                        entry.ConsolidationString = GetConsolidationString(xTransactionRoot, sDocumentType );
                    }
                    else if (sDocumentType == DOCUMENTTYPE_OE_CREDITNOTE_DISPLAY)
                    {
                        initializeOECreditDebitImportStructure();
                        xTransactionRoot.Add(GetOECreditNoteXml(sDocumentNumber));
                        entry.ConsolidationString = GetConsolidationString(xTransactionRoot, sDocumentType);
                    }
                    else if (sDocumentType == DOCUMENTTYPE_OE_DEBITNOTE_DISPLAY)
                    {
                        initializeOECreditDebitImportStructure();
                        xTransactionRoot.Add(GetOEDebitNoteXml(sDocumentNumber));
                        entry.ConsolidationString = GetConsolidationString(xTransactionRoot, sDocumentType);
                    }
                    else if (sDocumentType == DOCUMENTTYPE_POACK_DISPLAY)
                    {
                        // These document numbers carry a type prefix that is removed before the
                        // order lookup, for example "POACK_1234" becomes "1234". Replace removes
                        // every occurrence, not only a leading one. This branch, like the
                        // warehouse, OE shipment and purchase order branches, sets no
                        // consolidation string, so no consolidation attribute is written.
                        string sOrderNo = sDocumentNumber.Replace("POACK_", string.Empty);
                        initializeSalesOrderImportStructure();
                        xTransactionRoot.Add(GetSalesOrderXml(sOrderNo, "POAck"));
                    }
                    else if (sDocumentType == DOCUMENTTYPE_WAREHOUSESHIPPINGORDER_DISPLAY)
                    {
                        string sOrderNo = sDocumentNumber.Replace("WSO_", string.Empty);
                        initializeSalesOrderImportStructure();
                        xTransactionRoot.Add(GetShippingOrderXml(sOrderNo, "WarehouseShippingOrder"));
                    }
                    else if (sDocumentType == DOCUMENTTYPE_SHIPMENT_OE_DISPLAY)
                    {
                        string sOrderNo = sDocumentNumber.Replace("SHIPOE_", string.Empty);
                        initializeShipmentImportStructure(string.Empty);
                        xTransactionRoot.Add(GetOEShipmentXml(sOrderNo, "ShipmentOE"));
                    }
                    else if (sDocumentType == DOCUMENTTYPE_ASN_DISPLAY)
                    {
                        string sOrderNo = sDocumentNumber.Replace("ASN_", string.Empty);
                        initializeShipmentImportStructure("ASN");
                        xTransactionRoot.Add(GetASNXml(sOrderNo, ASN_TYPE_NOPACK));
                        entry.ConsolidationString = GetConsolidationString(xTransactionRoot, sDocumentType);
                    }
                    else if (sDocumentType == DOCUMENTTYPE_PO_PURCHASE_ORDER_DISPLAY)
                    {
                        initializePurchaseOrderImportStructure();
                        xTransactionRoot.Add(GetPurchaseOrderXml(sDocumentNumber, XML_PURCHASEORDER));
                    }
                    else
                    {
                        // An unrecognised document type gets a null root and no message, so
                        // nothing is written and no error is recorded.
                        xTransactionRoot = null;
                    }
                }
                catch (Exception ex)
                {
                    // The message is kept so the document can be reported in _ErrorMessageList
                    // after the null root stops it from being written.
                    exceptionMessage = ex.Message;
                    LogException(ex);
                    xTransactionRoot = null;
                }

                // Both the key and the id attributes hold the original document number, including
                // any type prefix that was removed for the lookup.
                sTransId = sDocumentNumber;
                string drillbackID = sDocumentNumber;

                if (xTransactionRoot != null)
                {
                    writer.WriteStartElement(XML_ELEMENT_TRANSACTION);
                    writer.WriteAttributeString(XML_ELEMENT_TRANSACTIONKEY, sTransId);
                    writer.WriteAttributeString(XML_ELEMENT_TRANSACTIONID, drillbackID);
                    // The consolidation attribute is written only when a branch produced a
                    // non-blank string.
                    if (!string.IsNullOrWhiteSpace(entry.ConsolidationString))
                    {
                        writer.WriteAttributeString(XML_ELEMENT_CONSOLIDATIONKEY, entry.ConsolidationString);
                    }
                    xTransactionRoot.WriteTo(writer);
                    writer.WriteEndElement();
                }
                else if (!string.IsNullOrWhiteSpace(exceptionMessage))
                {
                    // Failed documents are reported with code 0. A failure with a blank message
                    // leaves no trace here beyond the logged exception.
                    _ErrorMessageList.Add(new ErrorMessage(0, exceptionMessage));
                }
            }


            LogTrace(string.Format(METHOD_END, NAMESPACE, sMethodName));
        }
        #endregion Write XML


        #region Reading

        /// <summary>
        /// A copy of the request is logged with password values masked. The Parameters node is
        /// stored as configuration when its first child is marked Type="Configuration". Each child
        /// is then matched by its normalized Name attribute to a field. Parameters that are absent
        /// leave their fields unchanged, and unknown names are ignored.
        /// </summary>
        private void ReadRequestParams(XmlNode xmlRequest)
        {
            // The double slash finds the first Parameters element anywhere in the request, not
            // only a direct child.
            XmlNode xRequest = xmlRequest.SelectSingleNode("//Parameters");

            // Masking works on a clone so the password read by the switch below keeps its real
            // value.
            XmlNode xLogRequest = xmlRequest.Clone();
            XmlNodeList xLogParams = xLogRequest.SelectNodes("descendant-or-self::Parameters/*");
            if (xLogParams != null)
            {
                foreach (XmlNode xLogParam in xLogParams)
                {
                    XmlAttribute xLogName = xLogParam.Attributes?["Name"];
                    // The name is normalized the same way as in the switch below, so a password
                    // parameter is masked whatever its spacing or case.
                    if (xLogName != null && xLogName.Value.Replace(" ", string.Empty).ToUpper() == FRAMEWORK_PARAM_PASSWORD)
                    {
                        xLogParam.InnerXml = "****";
                    }
                }
            }
            LogTrace(string.Format(MSG_LOG_FRAMEWORK_REQUEST, xLogRequest.OuterXml));

            if (xRequest != null)
            {
                // SelectSingleNode(".") returns the Parameters node itself.
                XmlNode xConfig = xRequest.SelectSingleNode(".");
                if (xConfig != null)
                    if ((xConfig.FirstChild?.Attributes != null)
                        && (xConfig.FirstChild.Attributes["Type"]?.Value == "Configuration"))
                    {
                        _oConfigSettings.Add(xRequest.OuterXml, string.Empty, string.Empty);
                    }
                foreach (XmlNode xParam in xRequest.ChildNodes)
                {
                    // Every child is expected to be an element with a Name attribute. A child
                    // without one, or a non-element node whose Attributes is null, throws
                    // NullReferenceException here.
                    string sParamName = xParam.Attributes["Name"].Value;
                    // Values are taken as InnerXml, so escaped characters stay as entities; for
                    // example, a value written as A&amp;B is stored as that text, not as A&B.
                    string sSubValue = xParam.InnerXml;
                    sParamName = sParamName.Replace(" ", string.Empty).ToUpper();  //perform uppercase, since xpath in c# is not case insensitive

                    switch (sParamName)
                    {
                        case FRAMEWORK_PARAM_COMPANYID:
                            _companyID = sSubValue;
                            break;
                        case FRAMEWORK_PARAM_PASSWORD:
                            _password = sSubValue;
                            break;
                        case FRAMEWORK_PARAM_USERNAME:
                            _userName = sSubValue;
                            break;
                        case FRAMEWORK_PARAM_MATCHCRITERIA:
                            _sMatchCriteria = sSubValue;
                            break;
                        case FRAMEWORK_PARAM_MATCH_SEARCHSTRING:
                            _sMatchSearchString = sSubValue;
                            break;
                        case FRAMEWORK_PARAM_MATCH_RANGE_FROMNAME:
                            _sMatchRangeFromName = sSubValue.ToLower();
                            break;
                        case FRAMEWORK_PARAM_MATCH_RANGE_TONAME:
                            _sMatchRangeToName = sSubValue.ToUpper();
                            break;
                        case FRAMEWORK_PARAM_ITEMVALUE:
                            _sItemValue = sSubValue;
                            break;
                        case FRAMEWORK_PARAM_ITEMTYPE:
                            _sItemType = sSubValue.ToUpper();
                            break;
                        case FRAMEWORK_PARAM_EXPORTDATA:
                            _sExportData = xParam.InnerXml;
                            break;
                        case FRAMEWORK_PARAM_CREATEQUOTE:
                            // bool.Parse throws FormatException on anything other than true or
                            // false, in any case. The TryParse cases below leave their flag false
                            // on bad input instead of throwing.
                            _bCreateQuotes = bool.Parse(sSubValue);
                            break;
                        case FRAMEWORK_PARAM_DOCUMENT_TYPE:
                            _sDocumentType = sSubValue;
                            break;
                        case FRAMEWORK_PARAM_DOCUMENT_CRITERIA:
                            _sDocumentCriteria = sSubValue;
                            break;
                        case FRAMEWORK_PARAM_DOCUMENT_VALUE:
                            _sDocumentValue = sSubValue;
                            break;
                        case FRAMEWORK_PARAM_DOCUMENT_STARTNUMBER:
                            _sDocumentStartNumber = sSubValue.ToUpper();
                            break;
                        case FRAMEWORK_PARAM_DOCUMENT_ENDNUMBER:
                            _sDocumentEndNumber = sSubValue.ToUpper();
                            break;
                        case FRAMEWORK_PARAM_DOCUMENT_STARTDATE:
                            _sDocumentStartDate = sSubValue;
                            break;
                        case FRAMEWORK_PARAM_DOCUMENT_ENDDATE:
                            _sDocumentEndDate = sSubValue;
                            break;
                        case FRAMEWORK_PARAM_DOCUMENT_AMOUNT:
                            _sDocumentAmount = sSubValue;
                            break;
                        case FRAMEWORK_PARAM_PRICE_VERIFICATION:
                            _sPriceVerification = xParam.InnerXml;
                            break;
                        case FRAMEWORK_PARAM_DOCUMENT_STATUS:
                            _sDocumentStatus = sSubValue;
                            break;
                        case FRAMEWORK_PARAM_DAY_END_PROCESSED:
                            _sDayEndProcessedStatus = sSubValue;
                            break;
                        case FRAMEWORK_PARAM_TRANSACTIONKEY:
                            _sTransactionKeys = xParam.InnerXml;
                            // Keys are parsed only when the parameter has content; an empty value
                            // just clears the stored keys.
                            if (_sTransactionKeys != string.Empty)
                            {
                                ParseTransactionKeyValues(_sTransactionKeys);
                            }
                            break;
                        case FRAMEWORK_PARAM_INCLUDE_COMPONENTS:
                            bool.TryParse(sSubValue, out _bIncludeComponents);
                            break;
                        case FRAMEWORK_PARAM_DUPLICATE_PO_CHECK:
                            bool.TryParse(sSubValue, out _bDuplicatePOCheck);
                            break;
                        case FRAMEWORK_PARAM_DETAILEDLOGGING:
                            _bDetailedLogging = bool.Parse(sSubValue);
                            break;
                        case FRAMEWORK_PARAM_PARTNERTYPE:
                            _sPartnerType = sSubValue;
                            break;
                        case FRAMEWORK_PARAM_LOCATION:
                            _sLocation = sSubValue;
                            break;
                        case FRAMEWORK_PARAM_EXPSHIP_STARTDATE:
                            _ExpShipDateStartDate = sSubValue;
                            break;
                        case FRAMEWORK_PARAM_EXPSHIP_ENDDATE:
                            _ExpShipDateEndDate = sSubValue;
                            break;
                        case FRAMEWORK_PARAM_EXPSHIP_OPTIONAL:
                            _ExpShipDateOptional = sSubValue;
                            break;
                        case FRAMEWORK_PARAM_REMOVE_LINE_ITEM:
                            bool.TryParse(sSubValue, out _bRemoveLineItem);
                            break;
                        case FRAMEWORK_PARAM_UPDATE_SALES_ORDER:
                            bool.TryParse(sSubValue, out _bUpdateSO);
                            break;
                        case FRAMEWORK_PARAM_LOCATION_I:
                            _sLocation_i = sSubValue;
                            break;
                        // This case and the next are matched against field-name constants, so the
                        // request name must equal those constants once spaces are removed and it
                        // is upper-cased.
                        case SAGE_FIELD_CATEGORY:
                            _sCategory = sSubValue;
                            break;
                        case SAGE_FIELD_TYPE:
                            _sType = sSubValue;
                            break;
                        case FRAMEWORK_PARAM_SUMQTY:
                            _sSumQty = sSubValue;
                            break;
                        case FRAMEWORK_PARAM_PONUMBER_CRITERIA:
                            _sPONumberCriteria = sSubValue.Replace(" ", string.Empty);
                            break;
                        case FRAMEWORK_PARAM_PONUMBER_VALUE:
                            _sPONumberValue = sSubValue.ToUpper();
                            break;
                        case FRAMEWORK_PARAM_PONUMBER_STARTNUMBER:
                            _sPONumberStartNumber = sSubValue.ToUpper();
                            break;
                        case FRAMEWORK_PARAM_PONUMBER_ENDNUMBER:
                            _sPONumberEndNumber = sSubValue.ToUpper();
                            break;
                        case FRAMEWORK_PARAM_PRICELISTCODE:
                            _sPriceListCode = sSubValue;
                            break;
                        case FRAMEWORK_PARAM_INVENTORYTYPE:
                            _sInventoryType = sSubValue;
                            break;
                        case FRAMEWORK_PARAM_INTERVAL:
                            _sInterval = sSubValue;
                            break;
                        case DISABLE_LOGOUT:
                            bool.TryParse(sSubValue, out _bDisableLogout);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        #endregion Reading


        #region Partner Configurations

        /// <summary>
        /// Configuration is fetched only when the account or document type differs from the
        /// previous call. A repeat of the same pair only selects the stored entry with SetIndex.
        /// Only back-to-back repeats are spared a fetch: A, B, A fetches three times.
        /// Sage300Exception passes through unchanged; any other exception is wrapped in one.
        /// </summary>
        private void GetPartnerLevelConfigSettings(string sAcctId, string sDocument)
        {
            try
            {
                // InitializeTransactionVars clears both remembered values, so the first call after
                // it always fetches.
                if (sAcctId != _sLastAcctId | sDocument != _sLastTxnType)
                {
                    string sLocalConfigXML = RequestTransactionConfiguration(sAcctId, sDocument);
                    LogTrace("GetPartnerLevelConfigSettings(); "+ sAcctId +";"+ sDocument+";"+ sLocalConfigXML);
                    _oConfigSettings.Add(sLocalConfigXML, sAcctId, sDocument);
                    _sLastAcctId = sAcctId;
                    _sLastTxnType = sDocument;
                }
                else
                {
                    _oConfigSettings.SetIndex(sAcctId, sDocument);
                }
            }
            catch (Sage300Exception)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new Sage300Exception(BuildSage300ExceptionString(ex, "in GetParnerLevelConfigSettings()", string.Empty), ex);
            }
        }

        private void UpdatePartnerLevelConfigSettings()
        {
            // Index 0 is skipped. Only entries from 1 upward that report a change are sent back
            // through UpdateTransactionConfiguration with their account, transaction type and XML.
            for (int ix = 1; ix < _oConfigSettings.Count; ix++)
            {
                // Have any config params been updated?
                if (_oConfigSettings.IsUpdated(ix))
                {
                    LogTrace("DoExportTxns(): UpdateTransactionConfiguration; " + _oConfigSettings.GetAcctId(ix) + ";" + _oConfigSettings.GetTxnType(ix) + ";" + _oConfigSettings.GetXml(ix).OuterXml);
                    UpdateTransactionConfiguration(_oConfigSettings.GetAcctId(ix), _oConfigSettings.GetTxnType(ix), _oConfigSettings.GetXml(ix).OuterXml);
                }
            }
        }


        /// <summary>
        /// Settings are read first: the partner-level flag, the use-next-number flag, and the empty
        /// flag, prefix flag and prefix for the field. Then a number is requested for the partner.
        /// The result is empty when the empty flag is set, otherwise the number with or without the
        /// upper-cased prefix. Example: prefix "cu" with its flag on and number "000123" gives
        /// "CU000123".
        /// </summary>
        private string GetNextDocNum(string sFieldName, bool bErrorEmpty = false)
        {
            string NextDocNum;
            bool bPartnerLevel = _oConfigSettings.GetBoolValue(FRAMEWORK_PARTNER_LEVEL, false);
            bool bUseNextDocNum = _oConfigSettings.GetBoolValue(FRAMEWORK_PARAM_USE_NEXT_DOC_NO, true, bPartnerLevel);
            LogTrace("use next Doc No: " + bUseNextDocNum.ToString());
            bool bNextDocNumEmpty = _oConfigSettings.GetBoolValue(string.Format(FRAMEWORK_PARAM_NEXT_DOC_NUM_EMPTY, sFieldName), false, bUseNextDocNum);
            string sNextDocNum = RequestNextDocumentNumber(_sTransactionPartner, bPartnerLevel, string.Format(FRAMEWORK_PARAM_NEXT_DOC_NUM, sFieldName));
            bool bNextDocNumPrefix = _oConfigSettings.GetBoolValue(string.Format(FRAMEWORK_PARAM_NEXT_DOC_NUM_PREFIX_FLAG, sFieldName), false, bUseNextDocNum);
            string sNextDocNumPrefix = _oConfigSettings.GetValue(string.Format(FRAMEWORK_PARAM_NEXT_DOC_NUM_PREFIX, sFieldName), string.Empty, bUseNextDocNum).ToUpper();

            // With bErrorEmpty, the empty flag or a blank prefix stops the call with a message for
            // the user, before any number is stored.
            if (bErrorEmpty && (bNextDocNumEmpty || string.IsNullOrEmpty(sNextDocNumPrefix)))
            {
                throw (new Exception("Error: Please set a Prefix and Number under the “Next Customer Number” control within the Purchase Order (export) integration Framework Settings window."));
            }

            // The limit counts characters, so "1234567" fails and "000123" passes.
            if (bErrorEmpty && sNextDocNum.Length > 6)
            {
                throw (new Exception("Error: The number in the ‘Next Customer Number’ control cannot exceed 6 digits."));
            }

            if (bNextDocNumEmpty)
            {
                NextDocNum = string.Empty;
            }
            else
            {
                if (bNextDocNumPrefix)
                {
                    NextDocNum = String.Format("{0}{1}", sNextDocNumPrefix, sNextDocNum);
                }
                else
                {
                    NextDocNum = sNextDocNum.ToString();
                }
                // The unprefixed number is written back under the same key it was requested with;
                // "000123" is stored, not "CU000123". This happens only when the empty flag is
                // off.
                _oConfigSettings.SetValue(string.Format(FRAMEWORK_PARAM_NEXT_DOC_NUM, sFieldName), sNextDocNum, bUseNextDocNum);
            }

            return NextDocNum;
        }

        /// <summary>
        /// Always throws NotImplementedException. A null, empty or whitespace message is replaced
        /// with the default text.
        /// </summary>
        private void ThrowFeatureNotImplementedException(string sMsg = "")
        {
            if (string.IsNullOrWhiteSpace(sMsg))
            {
                sMsg = "The method you have attempted to access is currently not implemented.";
            }
            throw new NotImplementedException(sMsg);
        }
        #endregion  Partner Configurations

        #region Initialize

        /// <summary>
        /// Traces start and end around InitializeParameterVars. On failure it traces the error,
        /// logs the exception and rethrows it with "throw;", which keeps the original stack trace.
        /// </summary>
        private void InitializeLocalVariables()
        {
            LogTrace(string.Format(METHOD_START, NAMESPACE, "InitializeLocalVariables()"));

            try
            {
                InitializeParameterVars();
            }
            catch (Exception ex)
            {
                LogTrace(string.Format(METHOD_ERROR, NAMESPACE, "InitializeLocalVariables()"));
                LogException(ex);
                throw;
            }

            LogTrace(string.Format(METHOD_END, NAMESPACE, "InitializeLocalVariables()"));
        }

        private void InitializeParameterVars()
        {
            _sItemType = string.Empty;
        }

        private void InitializePartnerListVars()
        {
            _sMatchCriteria = MATCHCRITERIA_NONE;
            _sMatchSearchString = string.Empty;
            _sMatchRangeToName = string.Empty;
            _sMatchRangeFromName = string.Empty;
        }

        /// <summary>
        /// Clears the document, PO-number and transaction-key parameters, the current index and the
        /// remembered account and type. It also empties the error and warning lists, so
        /// WriteStatusElement can again add a success status and GetPartnerLevelConfigSettings will
        /// fetch on its next call.
        /// </summary>
        private void InitializeTransactionVars()
        {
            _sDocumentType = string.Empty;
            _sDocumentTypeDisplay = string.Empty;
            _sTransactionKeys = string.Empty;
            _sExportData = string.Empty;
            _sDocumentStartDate = string.Empty;
            _sDocumentEndDate = string.Empty;
            _sDocumentStartNumber = string.Empty;
            _sDocumentStatus = string.Empty;
            _sDocumentEndNumber = string.Empty;
            _sDocumentValue = string.Empty;
            _sPONumberCriteria = string.Empty;
            _sPONumberValue = string.Empty;
            _sPONumberStartNumber = string.Empty;
            _sPONumberEndNumber = string.Empty;
            _sDocumentCriteria = string.Empty;
            _sDocumentAmount = string.Empty;
            _sInvoiceIds = string.Empty;
            _iCurrentTransactionIndex = 0;
            _sDocumentSavedSearchId = string.Empty;
            _sLastAcctId = string.Empty;
            _sLastTxnType = string.Empty;
            _sTransactionErrorList.Clear();
            _sTransactionWarningList.Clear();
        }

        /// <summary>
        /// Clears the location, category and type inputs of BuildCriInventory, plus the
        /// summed-quantity value. _sInventoryType and _sInterval are left as they were.
        /// </summary>
        private void InitializeNameSearchFilterVars()
        {
            _sLocation_i = string.Empty;
            _sCategory = string.Empty;
            _sType = string.Empty;
            _sSumQty = string.Empty;
        }

        /// <summary>
        /// Same match resets as InitializePartnerListVars, plus clearing the item type.
        /// </summary>
        private void InitializeItemListVars()
        {
            _sItemType = string.Empty;
            _sMatchCriteria = MATCHCRITERIA_NONE;
            _sMatchSearchString = string.Empty;
            _sMatchRangeToName = string.Empty;
            _sMatchRangeFromName = string.Empty;
        }

        /// <summary>
        /// Builds the AR invoice table tree for the document at hand, with the order info table
        /// when useConsolidation is true.
        /// </summary>
        public void initializeARInvoiceImportStructure(bool useConsolidation)
        {
            //AR0032 - INVOICES (ARIBH)
            //Top Level 0
            string table = SAGE300TABLE_ARIBH_AR0032_Invoices;
            string view = SAGE300VIEW_AR0032_Invoices;
            // Each call replaces _arInvoiceStructure with a new root, so children from an earlier
            // document do not carry over.
            _arInvoiceStructure = new TableStructure(table, view);

            //AR0031 - INVOICES BATCHES (ARIBC)
            //INVOICE ENTRY Header
            table = SAGE300TABLE_ARIBC_AR0031_Invoice_Batches;
            view = SAGE300VIEW_AR0031_Invoice_Batches;
            // The batch header is matched to the root by batch number only; the detail, payment
            // schedule and optional field tables below also match on the entry number.
            List<string> keyFields = new List<string>() { SAGE_FIELD_CNTBTCH };
            TableStructure BT_Invoices_BatchHeader = new TableStructure(table, view, keyFields, _arInvoiceStructure);
            _arInvoiceStructure.ChildList.Add(BT_Invoices_BatchHeader);

            //AR0033 - INVOICE-ITEM DETAILS (ARIBD)
            //INVOICE ENTRY Middle child detail
            table = SAGE300TABLE_ARIBD_AR0033_Invoice_Details;
            view = SAGE300VIEW_AR0033_Invoice_Details;
            keyFields = new List<string>() { SAGE_FIELD_CNTBTCH, "CNTITEM" };
            TableStructure BT_Invoices_Detail = new TableStructure(table, view, keyFields, _arInvoiceStructure);
            _arInvoiceStructure.ChildList.Add(BT_Invoices_Detail);

            //AR0034 - INVOICE PAYMENT SCHEDULES (ARIBS)
            //INVOICE ENTRY Middle child 
            table = SAGE300TABLE_ARIBS_AR0034_Invoice_Payment_Schedules;
            view = SAGE300VIEW_AR0034_Invoice_Payment_Schedules;
            keyFields = new List<string>() { SAGE_FIELD_CNTBTCH, "CNTITEM" };
            TableStructure BT_Invoices_PmtSched = new TableStructure(table, view, keyFields, _arInvoiceStructure);
            _arInvoiceStructure.ChildList.Add(BT_Invoices_PmtSched);

            //AR0402
            //INVOICE ENTRY Header optional fields
            table = SAGE300TABLE_ARIBHO_AR0402_Invoice_Optional_Fields;
            view = SAGE300VIEW_AR0402_Invoice_Optional_Fields;
            keyFields = new List<string>() { SAGE_FIELD_CNTBTCH, "CNTITEM" };
            TableStructure BT_OptHeaderFields = new TableStructure(table, view, keyFields, _arInvoiceStructure);
            _arInvoiceStructure.ChildList.Add(BT_OptHeaderFields);
            // The view name is recorded in _lsOptionalFieldTables, separately from the table tree.
            _lsOptionalFieldTables.Add(view); // Flag for Optional Fields typing

            //INVOICE ENTRY Middle child detail
            table = SAGE300TABLE_ARIBC_AR0031_Invoice_Batches;
            view = SAGE300VIEW_AR0031_Invoice_Batches;
            keyFields = new List<string>() { SAGE_FIELD_CNTBTCH };
            // The batch table appears a second time under the detail node, matched by batch number
            // only.
            TableStructure BT_Invoices_BD = new TableStructure(table, view, keyFields, BT_Invoices_Detail);
            BT_Invoices_Detail.ChildList.Add(BT_Invoices_BD);

            table = SAGE300TABLE_ARIBDO_AR0401_Invoice_Detail_Optional_Fields;
            view = SAGE300VIEW_AR0401_Invoice_Detail_Optional_Fields;
            // Detail optional fields need the line number too, so each row ties to one detail line
            // within an entry.
            keyFields = new List<string>() { SAGE_FIELD_CNTBTCH, "CNTITEM", SAGE_FIELD_CNTLINE };
            TableStructure BT_OptItemFields = new TableStructure(table, view, keyFields, BT_Invoices_Detail);
            BT_Invoices_Detail.ChildList.Add(BT_OptItemFields);
            _lsOptionalFieldTables.Add(view); //Flag for Optional Fields typing

            if (useConsolidation) 
			{
                //INVOICE Order Info
                table = SAGE300TABLE_THORDX_TH0160_OrderInfo;
                view = SAGE300VIEW_THORDX_TH0160_OrderInfo;
                keyFields = new List<string> { SAGE_FIELD_ORDRNBR };
                List<string> parentKeyFields = new List<string> { SAGE_FIELD_ORDNUMBER };
                // This child uses different key names on each side: its ORDRNBR field is matched
                // to the parent's ORDNUMBER field, given in the separate parent key list.
                TableStructure BT_OrderInfo = new TableStructure(table, view, keyFields, parentKeyFields, _arInvoiceStructure);
                _arInvoiceStructure.ChildList.Add(BT_OrderInfo);
			}
		}




        #endregion Initialize

        #endregion Private
    }
}
