/*
 * Queries Sage 300 O/E shipments for a search screen and exports a batch of XML transactions into
 * Sage 300. For the search, getOEShipmentSearchResults turns the plugin's search fields into SQL
 * where clauses, fetches the matching shipment rows and makes one SummaryTransaction per row. For
 * the export, DoExportTransaction walks each transaction element, resets the per-transaction
 * error, warning and document-id state, picks the partner ID, and hands the element to an Export
 * method chosen by transaction type. Each Export method sets the shared document type fields,
 * loads that partner's settings, reads its flags and then calls a Create or Update routine,
 * sometimes after a duplicate check. The small query helpers build SQL text and double single
 * quotes in literal values.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;

using BrateVex.Platform.BSPPlugin;
using BrateVex.Pub.Log;

using ACCPAC.Advantage;
using System.Runtime.InteropServices;

namespace BrateVex.Platform.BSPSage300
{
    public partial class BSPSage300 : BSPBasePlugin
    {
        /// <summary>
        /// Builds the where list from the status, document number, PO number, partner and date
        /// search fields, runs one query against the shipments table, and maps each fetched row to
        /// a SummaryTransaction. sDocType sets the prefix of each row's unique ID and is stored as
        /// the row's type. For example, with DOCUMENTTYPE_ASN_DISPLAY and a unique-key value of 42,
        /// the ID is "ASN_" + the key field name + "_42". A value matching neither display type
        /// gets no prefix.
        /// </summary>
        private List<SummaryTransaction> getOEShipmentSearchResults(string sDocType = "")
        {
            #region Initialize Variables
            List<SummaryTransaction> SummaryTransactionList = new List<SummaryTransaction>();
            List<string> SQLWhereClause = new List<string>();
            string iidShipment = string.Empty;
            string sVendor = string.Empty;
            string sShipNo = string.Empty; 
            string sAmountField = string.Empty;
            string sDateShipped = string.Empty;
            iidShipment = SAGE_FIELD_SHIUNIQ;
            sVendor = OE_PARTNER_TOKENID;
            sShipNo = SAGE_FIELD_SHINUMBER;
            sAmountField = "SHINETWTX";
            sDateShipped = "SHIDATE";
            #endregion

            #region Build Where Clauses
            // These five columns are the ones read back by name for each row below, so a field
            // added to the loop must also be listed here.
            List<string> SQLFields = new List<string> { iidShipment, sVendor, sShipNo, sAmountField, sDateShipped };

             #region Document Status Search
             // Spaces are removed and the status is upper-cased before matching, so the status
             // constants must be upper-case with no spaces. Each specific status adds exactly one
             // COMPLETE condition. An unrecognised status throws NotImplementedException, so no
             // query runs.
             switch (_sDocumentStatus.Replace(" ",string.Empty).ToUpper())
             {
                 case DOCUMENTSTATUS_OE_SHIPMENT_INCOMPLETE_NOTINCLUDED:
                     SQLWhereClause.Add("COMPLETE = 1");
                     // C# does not allow falling through between cases, so each specific status
                     // jumps to the ALL case to share the day-end check.
                     goto case DOCUMENTSTATUS_ALL;
                 case DOCUMENTSTATUS_OE_SHIPMENT_INCOMPLETE_INCLUDED:
                     SQLWhereClause.Add("COMPLETE = 2");
                     goto case DOCUMENTSTATUS_ALL;
                 case DOCUMENTSTATUS_OE_SHIPMENT_COMPLETE_NOTINCLUDED:
                     SQLWhereClause.Add("COMPLETE = 3");
                     goto case DOCUMENTSTATUS_ALL;
                 case DOCUMENTSTATUS_OE_SHIPMENT_COMPLETE_INCLUDED:
                     SQLWhereClause.Add("COMPLETE = 4");
                     goto case DOCUMENTSTATUS_ALL;
                 case DOCUMENTSTATUS_OE_SHIPMENT_COMPLETE_DAYENDPROCESSED:
                     SQLWhereClause.Add("COMPLETE = 5");
                     goto case DOCUMENTSTATUS_ALL;
                 #region ALL
                 case DOCUMENTSTATUS_ALL:
                     // Any day-end-processed filter other than ALL is rejected, whatever document
                     // status was chosen. A specific day-end choice therefore always throws here.
                     if (_sDayEndProcessedStatus.Replace(" ", string.Empty).ToUpper() != DAYENDPROCESSEDSTATUS_ALL)
                     {
                        throw new Sage300Exception(ERROR_MESSAGE_DAY_END_PROCESSING_NOT_APPLICABLE);
                     }
                     break;
                 #endregion ALL
                 default:
                     throw new NotImplementedException(string.Format(ERROR_MESSAGE_TRANSACTION_STATUS_SEARCH_NOT_IMPLEMENTED, _sDocumentType, _sDocumentStatus));
             }
             #endregion

             // Each text filter below is added only when its criteria is not NONE, using the same
             // space-stripped, upper-cased comparison. They apply in turn to the shipment number,
             // the PO number and the partner field.
             if (_sDocumentCriteria.Replace(" ", string.Empty).ToUpper() != MATCHCRITERIA_NONE)
             {
                SQLWhereClause.Add(GetWhereClauseFromTextRange(sShipNo, _sDocumentCriteria, _sDocumentValue, _sDocumentStartNumber, _sDocumentEndNumber));
             }
            
            
             if (_sPONumberCriteria.Replace(" ", string.Empty).ToUpper() != MATCHCRITERIA_NONE)
             {
                SQLWhereClause.Add(GetWhereClauseFromTextRange(SAGE_FIELD_PONUMBER, _sPONumberCriteria, _sPONumberValue, _sPONumberStartNumber, _sPONumberEndNumber));
             }


             if (_sMatchCriteria.Replace(" ", string.Empty).ToUpper() != MATCHCRITERIA_NONE)
             {
                SQLWhereClause.Add(GetWhereClauseFromTextRange(sVendor, _sMatchCriteria, _sMatchSearchString, _sMatchRangeFromName, _sMatchRangeToName));
             }

             // A date clause is added when either bound is given, so an open-ended range with only
             // a start or only an end date still filters.
             if (!string.IsNullOrWhiteSpace(_sDocumentStartDate) || !string.IsNullOrWhiteSpace(_sDocumentEndDate))
             {
                SQLWhereClause.Add(GetWhereClauseFromDateRange(sDateShipped, _sDocumentStartDate, _sDocumentEndDate));
             }

            SQLParams Params = new SQLParams(SAGE300TABLE_OESHIH_OE0692_Shipments, SQLFields, SQLWhereClause);
            #endregion

            #region Execute Query and Parse Results
            View oView = this.BuildSage300QueryableView(Params);
            oView.InternalSet(256);
            // Fetch(false) returns false once no rows are left, which ends the loop. When nothing
            // matches, the method returns an empty list.
            while (oView.Fetch(false))
            {
                string iid = string.Empty;
                string vendor = string.Empty;
                string shipNo = string.Empty;
                string sAmount = string.Empty;
                string dateStamp = string.Empty;

                // The "{0}_{1}" template is filled with the key field name and the row's key
                // value, so IDs from different document types and keys do not collide.
                string uniqueID = "{0}_{1}";
                switch (sDocType)
                {
                    case DOCUMENTTYPE_ASN_DISPLAY:
                        uniqueID = "ASN_" + uniqueID;
                        break;
                    case DOCUMENTTYPE_SHIPMENT_OE_DISPLAY:
                        uniqueID = "SHIPOE_" + uniqueID;
                        break;
                }

                iid = string.Format(uniqueID, iidShipment, oView.Fields.FieldByName(iidShipment).Value.ToString());
                vendor = oView.Fields.FieldByName(sVendor).Value.ToString();
                shipNo = oView.Fields.FieldByName(sShipNo).Value.ToString();
                sAmount = oView.Fields.FieldByName(sAmountField).Value.ToString();
                // The date column comes back as an 8-character YYYYMMDD string. It is split at
                // characters 0–3, 4–5 and 6–7, and the time is always set to midnight. A shorter
                // value makes Substring throw ArgumentOutOfRangeException, which aborts the whole
                // search.
                dateStamp = oView.Fields.FieldByName(sDateShipped).Value.ToString();

                //format: YYYYMMDD - YYYY-MM-DDT00:00:00
                dateStamp = string.Format("{0}-{1}-{2}T00:00:00", 
                                   dateStamp.Substring(0, 4),
                                   dateStamp.Substring(4, 2),
                                   dateStamp.Substring(6, 2));

                SummaryTransactionList.Add(new SummaryTransaction(iid, vendor, sDocType, shipNo, sAmount, dateStamp));
            } //end while
            #endregion //end Execute Query and Parse Results

            return SummaryTransactionList;
        }

        #region Query Methods
        /// <summary>
        /// Starts from "Select * From" and the given table or join, then adds a WHERE on
        /// fieldString chosen by _sMatchCriteria. Every branch ends with " ORDER BY fieldString",
        /// and AddAdditionalFilters depends on that. Only the search values are escaped; the field
        /// and table names go in as given. Example: STARTSWITH with search O'B on field F gives
        /// "Select * From T WHERE F LIKE 'O''B%' ORDER BY F".
        /// </summary>
        private string SetFilterCriteria(string fieldString, string sTableOrJoin = "")
        {
            string filter = string.Format("Select * From {0}", sTableOrJoin);
            switch (_sMatchCriteria.Replace(" ", string.Empty).ToUpper())
            {
                case MATCHCRITERIA_STARTSWITH:
                    filter = string.Format("{0} WHERE {1} LIKE '{2}%' ORDER BY {1}", filter, fieldString, EscapeSqlLiteral(_sMatchSearchString));
                    break;
                case MATCHCRITERIA_ENDSWITH:
                    filter = string.Format("{0} WHERE {1} LIKE '%{2}' ORDER BY {1}", filter, fieldString, EscapeSqlLiteral(_sMatchSearchString));
                    break;
                case MATCHCRITERIA_CONTAINS:
                    filter = string.Format("{0} WHERE {1} LIKE '%{2}%' ORDER BY {1}", filter, fieldString, EscapeSqlLiteral(_sMatchSearchString));
                    break;
                case MATCHCRITERIA_RANGE:
                    filter = string.Format("{0} WHERE {1} Between '{2}' AND '{3}' ORDER BY {1}", filter, fieldString, EscapeSqlLiteral(_sMatchRangeFromName), EscapeSqlLiteral(_sMatchRangeToName));
                    break;
                default:
                    // Any other criteria, including NONE, gives no WHERE, so all rows are
                    // returned, sorted.
                    filter = string.Format("{0} ORDER BY {1}", filter, fieldString);
                    break;
            }
            return filter;
        }

        /// <summary>
        /// Inserts an extra field='value' test just before " ORDER BY". It uses AND when the query
        /// already has a WHERE and starts a WHERE otherwise. Example: "Select * From T ORDER BY F"
        /// with field C and value 5 becomes "Select * From T WHERE C='5' ORDER BY F". If the filter
        /// has no " ORDER BY", IndexOf returns -1 and Insert throws ArgumentOutOfRangeException.
        /// </summary>
        private string AddAdditionalFilters(string field, string value, string filter)
        {
            string additionalFilter = field + "='" + EscapeSqlLiteral(value) + "'";
            // Upper-casing means a lower-case "where" is also detected, but the ORDER BY search
            // below is case-sensitive.
            if (filter.ToUpper().Contains(" WHERE "))
            {
                additionalFilter = " AND " + additionalFilter;
            }
            else
            {
                additionalFilter = " WHERE " + additionalFilter;
            }
            filter = filter.Insert(filter.IndexOf(" ORDER BY"), additionalFilter);
            return filter;
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted SQL literal: O'Neil
        /// becomes O''Neil. Null is passed through as null, and string.Format and concatenation
        /// then insert nothing for it.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Produces "A INNER JOIN B ON [A].K= [B].K" for tables A and B and join field K. The
        /// result is meant to be passed as sTableOrJoin to SetFilterCriteria.
        /// </summary>
        private string setJoinQuery(string sTable1, string sTable2, string sJoinField)
        {
            string joinQuery = sTable1 + " INNER JOIN " + sTable2 + " ON [" + sTable1 + "]." + sJoinField + "= [" + sTable2 + "]." + sJoinField;
            return joinQuery;
        }
        #endregion

        #region Sage API Methods
        /// <summary>
        /// Sets up input parameters and calls the appropriate subroutines for processing each 
        /// transaction in the export data.
        /// </summary>
        private void DoExportTransaction()
        {
            LogTrace("Enter function DoExportTransaction()");

            // The export data is a run of sibling transaction elements, so it is wrapped in one
            // root element to parse as a single XML document. Malformed data makes Parse throw
            // before any transaction is handled.
            XElement oTransactions = XElement.Parse(string.Format("<{0}>{1}</{0}>", XML_ELEMENT_TRANSACTIONS, _sExportData));
            // The index counts every transaction, including unsupported ones, so error messages
            // line up with each transaction's position in the input.
            _iCurrentTransactionIndex = 0;
            // This list is cleared once per batch, not per transaction, so items consolidated by
            // one transaction are still present for the next.
            _lsConsolidatedItemsList.Clear(); //clear consoldidate item list

            foreach (XElement oTransaction in oTransactions.Elements(XML_ELEMENT_TRANSACTION))
            {
                // Each transaction starts with no errors, warnings or document number of its own.
                _sTransactionErrorList.Clear();
                // This loop has no try/catch, so an exception escaping any Export method ends the
                // batch, and the config update after the loop is not reached.
                _sTransactionWarningList.Clear();
                _sDocumentTranId = string.Empty;
                // A transaction without the type attribute makes .Value throw
                // NullReferenceException, which stops the batch.
                string sTransactionType = oTransaction.Attribute(XML_ELEMENT_TRANSACTIONTYPE).Value;
                // The first matching descendant supplies the partner. If both OE and PO token
                // elements are present, the PO value wins because it is assigned second.
                if ((oTransaction.Descendants(OE_PARTNER_TOKENID).Count() > 0) || (oTransaction.Descendants(PO_PARTNER_TOKENID).Count() > 0))
                {
                    if (oTransaction.Descendants(OE_PARTNER_TOKENID).Count() > 0)
                    {
                        _sTransactionPartner = oTransaction.Descendants(OE_PARTNER_TOKENID).First().Value;
                    }
                    if (oTransaction.Descendants(PO_PARTNER_TOKENID).Count() > 0)
                    {
                        _sTransactionPartner = oTransaction.Descendants(PO_PARTNER_TOKENID).First().Value;
                    }
                }
                else
                {
                    /* For outbound transactions, no Sage 300 element is used to obtain the framework
                    * partner ID. So arrange with Framework Plug-Ins to initialize the value with an empty string.
                    */
                    _sTransactionPartner = string.Empty;
                }

                // Dispatch uses the same space-stripped, upper-cased form as the constants. Both
                // receipt types share one handler.
                switch (sTransactionType.Replace(" ",string.Empty).ToUpper())
                {
                    #region DOCUMENTTYPE_PURCHASEORDER
                    case DOCUMENTTYPE_PURCHASEORDER:
                        ExportPurchaseOrder(oTransaction, sTransactionType);
                        break;
                    #endregion
                    #region DOCUMENTTYPE_SHIPMENT

                    case DOCUMENTTYPE_SHIPMENT:
                        ExportShipment(oTransaction, sTransactionType);
                        break;
                    #endregion

                    #region DOCUMENTTYPE_SHIPMENT_ASN
                    case DOCUMENTTYPE_SHIPMENT_ASN:
                        ExportShipmentASN(oTransaction, sTransactionType);
                        break;
                    #endregion

                    #region DOCUMENTTYPE_SHIPMENT_PICKANDPACK
                    case DOCUMENTTYPE_SHIPMENT_PICKANDPACK:
                        ExportShipmentPickandPack(oTransaction, sTransactionType);
                        break;
                    #endregion

                    #region DOCUMENTTYPE_RECEIPT
                    case DOCUMENTTYPE_PO_RECEIPT:
                    case DOCUMENTTYPE_PO_RECEIPT_SOPI:
                        ExportPOReceipt(oTransaction, sTransactionType);
                        break;
                    #endregion

                    #region DOCUMENTTYPE_PO_INVOICE
                    case DOCUMENTTYPE_PO_INVOICE:
                        ExportPOInvoice(oTransaction, sTransactionType);
                        break;
                    #endregion

                    #region DOCUMENTTYPE_PO_RECEIPTANDINVOICE
                    case DOCUMENTTYPE_PO_RECEIPTANDINVOICE:
                        ExportPOReceiptandInvoice(oTransaction, sTransactionType);
                        break;
                    #endregion

                    #region DOCUMENTTYPE_PURCHASEORDERACKNOWLEDGEMENT
                    case DOCUMENTTYPE_PURCHASEORDERACKNOWLEDGEMENT:
                        ExportPOAcknowledgement(oTransaction, sTransactionType);
                        break;
                    #endregion

                    #region DOCUMENTTYPE_AP_INVOICE
                    case DOCUMENTTYPE_AP_INVOICE:
                        ExportAPInvoice(oTransaction, sTransactionType);
                        break;
                    #endregion
                    #region DOCUMENTTYPE_PURCHASEORDER_CHANGE
                    case DOCUMENTTYPE_PURCHASEORDER_CHANGE:
                        ExportPOChange(oTransaction, sTransactionType);
                        break;
                    #endregion

                    default:
                        {
                            // Unsupported types are recorded against the current index with the
                            // raw attribute text, and the loop moves on to the next transaction.
                            _ErrorMessageList.Add(new ErrorMessage(_iCurrentTransactionIndex, string.Format("Transaction type '{0}' is not a supported export type for Sage300.", oTransaction.Attribute(XML_ELEMENT_TRANSACTIONTYPE).Value)));
                        }
                        break;

                } //end switch
                 //transaction type

                 _iCurrentTransactionIndex++;

            } //end foreach

            //update partnerlevelconfigsettings thro configsettings class
            UpdatePartnerLevelConfigSettings();
            LogTrace("Exit function DoExportTransaction()");
        }
        #endregion

        /// <summary>
        /// Handles an incoming purchase order by creating a Sage 300 sales order, or a quote when
        /// the create-quote flag is on. The partner-level flag is read first because it is passed
        /// to every later setting read. If the duplicate-PO check is on and the PO number with its
        /// ship-to already exists, no order is created.
        /// </summary>
        private void ExportPurchaseOrder(XElement txn, string sTransactionType)
        {
            string nextDocNo = string.Empty;
            bool PartnerLevel = false;

            _sDocumentType = DOCUMENTTYPE_PURCHASEORDER;
            _sDocumentTypeDisplay = DOCUMENTTYPE_ORDER_DISPLAY;
            // Logging
            LogTrace(string.Format("Document type is set as {0}.", DOCUMENTTYPE_PURCHASEORDER));

            GetPartnerLevelConfigSettings(_sTransactionPartner, sTransactionType);

            // Set Create Quote parameter
            PartnerLevel = _oConfigSettings.GetBoolValue(FRAMEWORK_PARTNER_LEVEL, false);
            _ = _oConfigSettings.GetBoolValue(FRAMEWORK_PARAM_USE_NEXT_DOC_NO, true, PartnerLevel);
            _bCreateQuotes = _oConfigSettings.GetBoolValue(FRAMEWORK_PARAM_CREATEQUOTE, true, PartnerLevel);
            // The create-quote setting defaults to true, so orders become quotes unless a setting
            // turns this off.
            _orderType = _bCreateQuotes ? OrderType.Quote : OrderType.Active;

            // The number returned here is passed straight to the create routine.
            nextDocNo = GetNextDocNum(FRAMEWORK_PARAM_NEXT_DOC_NO, false);

            // The duplicate check is off by default. When it is on, First() throws
            // InvalidOperationException if the transaction has no Orders element, and .Value
            // throws if the PO number or ship-to element is missing.
            bool chkduplicateFlag = _oConfigSettings.GetBoolValue(FRAMEWORK_PARAM_DUPLICATE_PO_CHECK, false, PartnerLevel);
            if (chkduplicateFlag)
            {
                XElement customelement = (from nm in txn.Descendants(SAGE300VIEW_OE0520_Orders).ToList()
                                          select nm).First();
                string pOnbr = customelement.Element(SAGE_FIELD_PONUMBER).Value;
                string location = customelement.Element(SAGE_FIELD_SHIPTO).Value;
                bool dupliFlag = this.CheckDuplicatePO(pOnbr, location);
                if (!dupliFlag)
                {
                    CreateSage300SalesOrder(txn, nextDocNo);
                }
                else
                {
                    // A duplicate is reported as an error status element rather than an exception,
                    // so the batch continues with the next transaction.
                    WriteStatusElement(XML_FRAMEWORK_STATUS_SEVERITY_ERROR, string.Format("Error: Transaction Purchase Order '{0}' is already created in Sage 300 for Ship To '{1}'.", pOnbr, location), _sDocumentTranId);

                }
 
            }
            else
            {
                CreateSage300SalesOrder(txn, nextDocNo);
            }
        }

        /// <summary>
        /// Uses the same steps as ExportPurchaseOrder, but creates an O/E shipment. The duplicate
        /// check reads the PO number and ship-to from the first Shipments element instead of an
        /// Orders element.
        /// </summary>
        private void ExportShipment(XElement txn, string sTransactionType)
        {
            string nextDocNo = string.Empty;
            bool PartnerLevel = false;

            _sDocumentType = DOCUMENTTYPE_SHIPMENT;
            _sDocumentTypeDisplay = "O/E Shipment";
            // Logging
            LogTrace(string.Format("Document type is set as {0}.", DOCUMENTTYPE_SHIPMENT));

            GetPartnerLevelConfigSettings(_sTransactionPartner, sTransactionType);

            // Set Create Quote parameter
            PartnerLevel = _oConfigSettings.GetBoolValue(FRAMEWORK_PARTNER_LEVEL, false);
            _ = _oConfigSettings.GetBoolValue(FRAMEWORK_PARAM_USE_NEXT_DOC_NO, true, PartnerLevel);
            _bCreateQuotes = _oConfigSettings.GetBoolValue(FRAMEWORK_PARAM_CREATEQUOTE, true, PartnerLevel);
            _orderType = _bCreateQuotes ? OrderType.Quote : OrderType.Active;

            nextDocNo = GetNextDocNum(FRAMEWORK_PARAM_NEXT_DOC_NO, false);

            bool chkduplicateFlag = _oConfigSettings.GetBoolValue(FRAMEWORK_PARAM_DUPLICATE_PO_CHECK, false, PartnerLevel);
            if (chkduplicateFlag)
            {
                XElement customelement = (from nm in txn.Descendants(SAGE300VIEW_OE0692_Shipments).ToList()
                                          select nm).First();
                string pOnbr = customelement.Element(SAGE_FIELD_PONUMBER).Value;
                string location = customelement.Element(SAGE_FIELD_SHIPTO).Value;
                bool dupliFlag = this.CheckDuplicatePO(pOnbr, location);
                if (!dupliFlag)
                {
                    CreateSage300Shipment(txn, nextDocNo);
                }
                else
                {
                    WriteStatusElement(XML_FRAMEWORK_STATUS_SEVERITY_ERROR, string.Format("Error: Transaction Purchase Order '{0}' is already created in Sage 300 for Ship To '{1}'.", pOnbr, location), _sDocumentTranId);

                }

            }
            else
            {
                CreateSage300Shipment(txn, nextDocNo);
            }
        }

        /// <summary>
        /// Uses the same steps as ExportShipment, including the duplicate check on the first
        /// Shipments element, but creates the document through CreateSage300StandardASN.
        /// </summary>
        private void ExportShipmentASN(XElement txn, string sTransactionType)
        {
            string nextDocNo = string.Empty;
            bool PartnerLevel = false;

            _sDocumentType = DOCUMENTTYPE_SHIPMENT_ASN;
            _sDocumentTypeDisplay = "O/E Shipment";
            // Logging
            LogTrace(string.Format("Document type is set as {0}.", DOCUMENTTYPE_SHIPMENT_ASN));

            GetPartnerLevelConfigSettings(_sTransactionPartner, sTransactionType);

            // Set Create Quote parameter
            PartnerLevel = _oConfigSettings.GetBoolValue(FRAMEWORK_PARTNER_LEVEL, false);

            _ = _oConfigSettings.GetBoolValue(FRAMEWORK_PARAM_USE_NEXT_DOC_NO, true, PartnerLevel);
            _bCreateQuotes = _oConfigSettings.GetBoolValue(FRAMEWORK_PARAM_CREATEQUOTE, true, PartnerLevel);
            _orderType = _bCreateQuotes ? OrderType.Quote : OrderType.Active;

            nextDocNo = GetNextDocNum(FRAMEWORK_PARAM_NEXT_DOC_NO, false);

            bool chkduplicateFlag = _oConfigSettings.GetBoolValue(FRAMEWORK_PARAM_DUPLICATE_PO_CHECK, false, PartnerLevel);
            if (chkduplicateFlag)
            {
                XElement customelement = (from nm in txn.Descendants(SAGE300VIEW_OE0692_Shipments).ToList()
                                          select nm).First();
                string pOnbr = customelement.Element(SAGE_FIELD_PONUMBER).Value;
                string location = customelement.Element(SAGE_FIELD_SHIPTO).Value;
                bool dupliFlag = this.CheckDuplicatePO(pOnbr, location);
                if (!dupliFlag)
                {
                    CreateSage300StandardASN(txn, nextDocNo);
                }
                else
                {
                    WriteStatusElement(XML_FRAMEWORK_STATUS_SEVERITY_ERROR, string.Format("Error: Transaction Purchase Order '{0}' is already created in Sage 300 for Ship To '{1}'.", pOnbr, location), _sDocumentTranId);

                }

            }
            else
            {
                CreateSage300StandardASN(txn, nextDocNo);
            }
        }

        /// <summary>
        /// Uses the same steps as ExportShipment, but creates the document through
        /// CreateSage300PickAndPack.
        /// </summary>
        private void ExportShipmentPickandPack(XElement txn, string sTransactionType)
        {
            string nextDocNo = string.Empty;
            bool PartnerLevel = false;

            _sDocumentType = DOCUMENTTYPE_SHIPMENT_PICKANDPACK;
            _sDocumentTypeDisplay = "O/E Shipment";
            // Logging
            LogTrace(string.Format("Document type is set as {0}.", DOCUMENTTYPE_SHIPMENT_PICKANDPACK));

            GetPartnerLevelConfigSettings(_sTransactionPartner, sTransactionType);

            // Set Create Quote parameter
            PartnerLevel = _oConfigSettings.GetBoolValue(FRAMEWORK_PARTNER_LEVEL, false);

            _ = _oConfigSettings.GetBoolValue(FRAMEWORK_PARAM_USE_NEXT_DOC_NO, true, PartnerLevel);
            _bCreateQuotes = _oConfigSettings.GetBoolValue(FRAMEWORK_PARAM_CREATEQUOTE, true, PartnerLevel);
            _orderType = _bCreateQuotes ? OrderType.Quote : OrderType.Active;

            nextDocNo = GetNextDocNum(FRAMEWORK_PARAM_NEXT_DOC_NO, false);


            bool chkduplicateFlag = _oConfigSettings.GetBoolValue(FRAMEWORK_PARAM_DUPLICATE_PO_CHECK, false, PartnerLevel);
            if (chkduplicateFlag)
            {
                XElement customelement = (from nm in txn.Descendants(SAGE300VIEW_OE0692_Shipments).ToList()
                                          select nm).First();
                string pOnbr = customelement.Element(SAGE_FIELD_PONUMBER).Value;
                string location = customelement.Element(SAGE_FIELD_SHIPTO).Value;
                bool dupliFlag = this.CheckDuplicatePO(pOnbr, location);
                if (!dupliFlag)
                {
                    CreateSage300PickAndPack(txn, nextDocNo);
                }
                else
                {
                    WriteStatusElement(XML_FRAMEWORK_STATUS_SEVERITY_ERROR, string.Format("Error: Transaction Purchase Order '{0}' is already created in Sage 300 for Ship To '{1}'.", pOnbr, location), _sDocumentTranId);

                }

            }
            else
            {
                CreateSage300PickAndPack(txn, nextDocNo);
            }
        }


        /// <summary>
        /// Creates a P/O receipt with no duplicate check, and the receipt number returned by
        /// CreateSage300Receipts is not kept. _sDocumentType comes from the normalised transaction
        /// type, so both receipt variants keep their own type, while the log line always names
        /// DOCUMENTTYPE_PO_RECEIPT.
        /// </summary>
        private void ExportPOReceipt(XElement txn, string sTransactionType)
        {
            string nextDocNo = string.Empty;
            bool PartnerLevel = false;

            _sDocumentType = sTransactionType.Replace(" ", string.Empty).ToUpper();
            _sDocumentTypeDisplay = "P/O Receipt";
            // Logging
            LogTrace(string.Format("Document type is set as {0}.", DOCUMENTTYPE_PO_RECEIPT));

            GetPartnerLevelConfigSettings(_sTransactionPartner, sTransactionType);

            // Detailed logging is switched on for receipts whatever the settings say, and this
            // method does not switch it back off.
            _bDetailedLogging = true;
            PartnerLevel = _oConfigSettings.GetBoolValue(FRAMEWORK_PARTNER_LEVEL, false);
            _ = _oConfigSettings.GetBoolValue(FRAMEWORK_PARAM_USE_NEXT_DOC_NO, true, PartnerLevel);
            nextDocNo = GetNextDocNum(FRAMEWORK_PARAM_NEXT_DOC_NO, false);

             CreateSage300Receipts(txn, nextDocNo);

        }

        /// <summary>
        /// Creates a P/O invoice after choosing the invoice number, checking that any referenced PO
        /// exists, and loading that PO's receipts into the shared _ReceiptNoList. With the
        /// duplicate-invoice check on (the default), an invoice whose chosen number already exists
        /// is reported as an error instead of being created.
        /// </summary>
        private void ExportPOInvoice(XElement txn, string sTransactionType)
        {
            string nextDocNo = string.Empty;
            bool PartnerLevel = false;

            _bDetailedLogging = true;

            _sDocumentType = DOCUMENTTYPE_PO_INVOICE;
            _sDocumentTypeDisplay = "P/O Invoice";
            // Logging
            LogTrace(string.Format("Document type is set as {0}.", DOCUMENTTYPE_PO_INVOICE));

            GetPartnerLevelConfigSettings(_sTransactionPartner, sTransactionType);
            PartnerLevel = _oConfigSettings.GetBoolValue(FRAMEWORK_PARTNER_LEVEL, false);

            _ = _oConfigSettings.GetBoolValue(FRAMEWORK_PARAM_USE_NEXT_DOC_NO, true, PartnerLevel);
            bool DupInvChk = _oConfigSettings.GetBoolValue(FRAMEWORK_PARAM_DUPLICATE_INV_CHK, true, PartnerLevel);

            // Matching on LocalName ignores XML namespaces. First() below throws
            // InvalidOperationException when the transaction has no invoice header.
            IEnumerable<XElement> Invoicenodes = from childNodes in txn.Descendants()
                                                 where childNodes.Name.LocalName == SAGE300VIEW_PO0420_INVOICES_HEADER
                                                 select childNodes;
            string sPONumber = string.Empty;
            if (Invoicenodes != null)
            {
                var Invoicenode = Invoicenodes.First().Element(SAGE_FIELD_INVNUMBER);
                LogTrace("InvoiceEle: " + Invoicenode?.Value);
                // The invoice number is chosen in priority order: a non-empty next document number
                // first, then the header's invoice number element, and otherwise an exception.
                // Example: an empty next number and an element holding INV100 give _sInvoiceNo =
                // INV100.
                nextDocNo = GetNextDocNum(FRAMEWORK_PARAM_NEXT_DOC_NO, false);

                if (!string.IsNullOrEmpty(nextDocNo))
                {
                    _sInvoiceNo = nextDocNo;
                }
                else if (Invoicenode != null)
                {
                    _sInvoiceNo = Invoicenode.Value;
                }
                else
                {
                    throw new System.Exception("Invoice Number does not exist.");
                }
                // The PO number is optional. When present it must exist in Sage 300 or the
                // transaction throws. When absent, sPONumber stays empty and the receipt lookup
                // runs with an empty PO number.
                if (Invoicenodes.First().Element(SAGE_FIELD_PONUMBER) != null)
                {
                    sPONumber = Invoicenodes.First().Element(SAGE_FIELD_PONUMBER).Value;
                    if (!CheckPOExist(sPONumber))
                    {
                        throw new System.Exception(String.Format(ERROR_MESSAGE_PONUMBER_NOT_EXIST, sPONumber));
                    }
                }
                //Check for Receipt Existence
                _ReceiptNoList = CheckReceiptExist(sPONumber);
              }
            if (DupInvChk)
            {
                // The duplicate test uses _sInvoiceNo, which may be the generated next number
                // rather than the number sent in the data.
                bool bDuplicateInvoice = this.CheckDuplicateInvoice(_sInvoiceNo);
                if (!bDuplicateInvoice)
                {
                    //Create Invoices
                    CreateSage300Invoice(txn, nextDocNo);
                }
                else
                {
                    WriteStatusElement(XML_FRAMEWORK_STATUS_SEVERITY_ERROR, string.Format("Error: Duplicate Invoice '{0}'.", _sInvoiceNo), _sDocumentTranId);
                }
            }
            else
            {
                //Create Invoices
                CreateSage300Invoice(txn, nextDocNo);
            }

        }


        /// <summary>
        /// Splits one combined transaction into a receipt and an invoice, then creates the receipt
        /// first, when allowed, and the invoice second. _sDocumentType stays the combined type,
        /// while _sDocumentTypeDisplay is switched before each create so it names the document
        /// being made. Both documents are rebuilt as Transaction &gt; XML_RECEIPTINVOICE &gt;
        /// header &gt; details, the same shape a single transaction has.
        /// </summary>
        private void ExportPOReceiptandInvoice(XElement txn, string sTransactionType)
        {
            bool PartnerLevel = false;
            bool bCreateReceipt = false;
            bool validateNonDrop = false;
            bool DupInvChk = false;
            _sDocumentType = DOCUMENTTYPE_PO_RECEIPTANDINVOICE;
            string Receiptnextdoc = string.Empty;
            string Invnextdoc = string.Empty;
            LogTrace(string.Format("Document type is set as {0}.", DOCUMENTTYPE_PO_RECEIPTANDINVOICE));
            GetPartnerLevelConfigSettings(_sTransactionPartner, sTransactionType);
            PartnerLevel = _oConfigSettings.GetBoolValue(FRAMEWORK_PARTNER_LEVEL, false);
            _ = _oConfigSettings.GetBoolValue(FRAMEWORK_PARAM_USE_NEXT_DOC_NO, true, PartnerLevel);
            bCreateReceipt = _oConfigSettings.GetBoolValue(FRAMEWORK_PARAM_CREATE_RECEIPT, true, PartnerLevel);
            validateNonDrop = _oConfigSettings.GetBoolValue(FRAMEWORK_PARAM_VALIDATE_NON_DROPSHIP_PO, true, PartnerLevel);
            DupInvChk = _oConfigSettings.GetBoolValue(FRAMEWORK_PARAM_DUPLICATE_INV_CHK, true, PartnerLevel);

            //Build Invoice Transcation
            XElement Invoicenodestxn = new XElement(XML_ELEMENT_TRANSACTION);
            XElement DataNode = new XElement(XML_RECEIPTINVOICE);
            // Detail elements are added under the original header inside txn, so txn itself
            // changes. ToList takes a snapshot first, so the copies added to the tree are not
            // picked up while iterating. Adding the header, which already has a parent, to
            // DataNode puts a copy with those details into the new tree.
            XElement Invoicenodes = (from childNodes in txn.Descendants(SAGE300VIEW_PO0420_INVOICES_HEADER).ToList()
                                     select childNodes).First();
            
            foreach (var item in (from childNodes in txn.Descendants(SAGE300VIEW_PO0430_INVOICES_DETAIL).ToList()
                                  select childNodes))
            {
                Invoicenodes.Add(item);
            }
            DataNode.Add(Invoicenodes);
            Invoicenodestxn.Add(DataNode);
            XElement Invoicenode = Invoicenodestxn;
            //Build Receipt Transcation

            IEnumerable<XElement> InvoiceHeaders = from childNodes in txn.Descendants()
                                                  where childNodes.Name.LocalName == SAGE300VIEW_PO0420_INVOICES_HEADER
                                                  select childNodes;
            string sPONumber = string.Empty;
            if (InvoiceHeaders != null)
            {
                var InvNode = InvoiceHeaders.First().Element(SAGE_FIELD_INVNUMBER);
                // Two numbers are requested in a row: the first goes to the receipt and the second
                // to the invoice.
                Receiptnextdoc = GetNextDocNum(FRAMEWORK_PARAM_NEXT_DOC_NO, false);
                Invnextdoc = GetNextDocNum(FRAMEWORK_PARAM_NEXT_DOC_NO, false);
                // The invoice number is chosen as in ExportPOInvoice: a non-empty next number
                // first, then the header's invoice number, and otherwise an exception.
                if (!string.IsNullOrEmpty(Invnextdoc))
                {
                    _sInvoiceNo = Invnextdoc;
                }
                else if (InvNode != null)
                {
                    _sInvoiceNo = InvNode.Value;
                }
                else
                {
                    throw new System.Exception("Invoice Number is not provided.");
                }
                if (InvoiceHeaders.First().Element(SAGE_FIELD_PONUMBER) != null)
                {
                    sPONumber = InvoiceHeaders.First().Element(SAGE_FIELD_PONUMBER).Value;
                    if (!CheckPOExist(sPONumber))
                    {
                        throw new System.Exception(String.Format(ERROR_MESSAGE_PONUMBER_NOT_EXIST, sPONumber));
                    }
                }
                //Check for Receipt Existence
                _ReceiptNoList = CheckReceiptExist(sPONumber);
            }

            XElement Receiptnodetxn = null;
            _sDocumentTypeDisplay = "P/O Receipt";
            // A receipt is built only when receipt creation is enabled (the default) and the
            // lookup above found no receipts for the PO. Otherwise the invoice is created on its
            // own.
            if (bCreateReceipt == true && _ReceiptNoList.Count == 0)
            {
                Receiptnodetxn = new XElement(XML_ELEMENT_TRANSACTION);
                XElement ReceiptDataNode = new XElement(XML_RECEIPTINVOICE);
                XElement ReceiptHeader = (from childNodes in txn.Descendants(SAGE300VIEW_PO0700_RECEIPTS_HEADER).ToList()
                                          select childNodes).First();

                foreach (var item in (from childNodes in txn.Descendants(SAGE300VIEW_PO0710_RECEIPTS_DETAIL).ToList()
                                      select childNodes))
                {
                    ReceiptHeader.Add(item);
                }
                ReceiptDataNode.Add(ReceiptHeader);
                Receiptnodetxn.Add(ReceiptDataNode);
                // With the non-drop-ship check on (the default), the receipt is created only when
                // CheckDropShipPO returns true. When no receipt is created, this method leaves
                // _sCreatedReceiptNo unchanged, and the invoice step still runs.
                if (validateNonDrop)
                {
                    if (CheckDropShipPO(sPONumber))
                    {
                        _sCreatedReceiptNo = CreateSage300Receipts(Receiptnodetxn, Receiptnextdoc);
                    }
                }
                else
                {
                    _sCreatedReceiptNo = CreateSage300Receipts(Receiptnodetxn, Receiptnextdoc);
                }
            }

            _sDocumentTypeDisplay = "P/O Invoice";
            // The duplicate check mirrors ExportPOInvoice, but passes the rebuilt invoice
            // transaction and the second generated number.
            if (DupInvChk)
            {
                bool bDuplicateInvoice = this.CheckDuplicateInvoice(_sInvoiceNo);
                if (!bDuplicateInvoice)
                {
                    //Create Invoices
                    CreateSage300Invoice(Invoicenode, Invnextdoc);
                }
                else
                {
                    WriteStatusElement(XML_FRAMEWORK_STATUS_SEVERITY_ERROR, string.Format("Error: Duplicate Invoice '{0}'.", _sInvoiceNo), _sDocumentTranId);
                }
            }
            else
            {
                //Create Invoices
                CreateSage300Invoice(Invoicenode, Invnextdoc);
            }
        }


        /// <summary>
        /// Handles a PO acknowledgement by updating an existing Sage 300 purchase order. Unlike the
        /// other handlers it reads no flags and fetches no next document number; it only loads the
        /// partner settings before the update.
        /// </summary>
        private void ExportPOAcknowledgement(XElement txn, string sTransactionType)
        {
            _sDocumentType = DOCUMENTTYPE_PURCHASEORDERACKNOWLEDGEMENT;
            _sDocumentTypeDisplay = DOCUMENTTYPE_PO_PURCHASE_ORDER_DISPLAY;
            // Logging
            LogTrace(string.Format("Document type is set as {0}.", DOCUMENTTYPE_PURCHASEORDERACKNOWLEDGEMENT));

            GetPartnerLevelConfigSettings(_sTransactionPartner, sTransactionType);
            UpdateSage300PurchaseOrder(txn);
        }

    }
}
