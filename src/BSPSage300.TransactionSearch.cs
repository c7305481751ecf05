/*
 * Searches Sage 300 for transactions of the requested document type and returns one
 * SummaryTransaction per matching row. getTransactionSearchResults picks a per-type method from
 * the normalized _sDocumentType. Each method turns the shared search fields (status, document
 * number criteria, PO number criteria, partner match criteria, date range and day-end status) into
 * where-clause strings. It then gives a table, a select list and those clauses to
 * BuildSage300QueryableView and fetches every row. Unsupported type or status values throw
 * NotImplementedException, and a day-end filter on types that cannot use one throws
 * Sage300Exception.
 */
using ACCPAC.Advantage;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using BrateVex.Pub.Log;
using BrateVex.Platform.BSPPlugin;
using System.Text.RegularExpressions;

namespace BrateVex.Platform.BSPSage300
{
    public partial class BSPSage300 : BSPBasePlugin
    {
        /// <summary>
        /// The field is readonly, so the list object itself is never replaced; only its contents
        /// can change.
        /// </summary>
        private readonly List<ErrorMessage> _ErrorMessageList = new List<ErrorMessage>();
        private List<WarningMessage> _WarningMessageList = new List<WarningMessage>();
        private String _sage300Field_SHIUNIQ = String.Empty;
        private String _sage300Field_ORDNUMBER = String.Empty; 
        private String _sage300Field_PONUMBER = String.Empty;
        private Int32 _sage300Field_PACKNO = 1;
        private Int32 _sage300Field_PKLINENO = 1;

        /// <summary>
        /// Matches text that starts with two uppercase letters followed by four digits, such as
        /// "OE0520". There is no end anchor, so "AR0032X" also matches, while lowercase "oe0520"
        /// does not.
        /// </summary>
        readonly Regex viewRegex = new Regex("^[A-Z]{2}[0-9]{4}");
        private String _password = String.Empty;

        private OrderType _orderType = OrderType.Active;

        private String _sReturnedPartnerField = String.Empty;
        private bool _bHasTCTables = true;

        private String _sUpdateSoItemOption = string.Empty;
        private String _sCreatedReceiptNo = string.Empty;
        private String _sInvoiceNo = string.Empty;
        private Dictionary<string, List<string>> _dictPoItems = new Dictionary<string, List<string>>();
        private Dictionary<string, List<string>> _dictSOItems = new Dictionary<string, List<string>>();
        private List<string> _sTransactionErrorList = new List<string>();
        private List<string> _sTransactionWarningList = new List<string>();

        private List<string> _lsOptionalFieldTables = new List<string>();

        private List<string> _shipAddressNodeNames = new List<string> { "SHPNAME", "SHIPADDR1", "SHIPADDR2", "SHIPADDR3", "SHIPADDR4", "SHPCITY", "SHPSTATE", "SHPZIP", "SHPCOUNTRY", "SHPPHONE", "SHPFAX", "SHPCONTACT" };
        
        private readonly List<string> _lsSage300ShipmentProhibitedFields = new List<string> { "LINENUM", "LINETYPE", "ITEM" };
        /// <summary>
        /// Contains the three names from the shipment prohibited list above plus ORDQTYORD,
        /// DDTLTYPE and LOCATION, so it is the stricter set of the two.
        /// </summary>
        private readonly List<string> _lsSage300ShipmentUpdateProhibitedFields = new List<string> { "LINENUM", "LINETYPE", "ITEM", "ORDQTYORD" ,"DDTLTYPE","LOCATION"};
        /// <summary>
        /// Shipment header field names kept together in one list; the list is not readonly.
        /// </summary>
        private readonly List<string> _lsSage300ShipmentCustomerTabFields = new List<string> { "SHIPVIA", "SHIPTRACK", "FOB", "TERRITORY", "PRICELIST", "TAXGROUP", "CUSACCTSET", "TERMS" };

        private List<XElement> _lsConsolidatedItemsList = new List<XElement>();
        private Dictionary<string, bool> _dictItemHasBeenProcessed = new Dictionary<string, bool>();

        /// <summary>
        /// Each plugin instance gets its own log manager, response list, Sage 300 session object
        /// and config settings.
        /// </summary>
        public BSPSage300()
        {
            _LogMgr = new LogMgr();
            _ResponseStatusList = new List<XmlNode>();
            sage300Session = new ACCPAC.Advantage.Session();
            _oConfigSettings = new ConfigSettings();
            LogStr = "";

            // Both on-hold flags start false here; the search methods read them again from config
            // before they build their queries.
            _bExcludeOnHoldSO = false;
            _bExcludeOnHoldPO = false;

            // Runs last, after the session, config and log objects above already exist.
            InitializeLocalVariables();
        }


        /// <summary>
        /// Returns the combined results for the current _sDocumentType; only one branch runs, so
        /// the list holds rows of that single type.
        /// </summary>
        private List<SummaryTransaction> getTransactionSearchResults( )
        {

            List<SummaryTransaction> 
                    lSummaryTransactions = new List<SummaryTransaction>();

            // Reads both on-hold settings from config, passing false as the fallback.
            // getOEOrderSearchResults and getPOPurchaseOrderSearchResults read their own flag
            // again, so each flag is current whichever way those methods are reached.
            _bExcludeOnHoldSO = _oConfigSettings.GetBoolValue(FRAMEWORK_PARAM_EXCLUDE_ONHOLD_SALESORDERS, false);
            _bExcludeOnHoldPO = _oConfigSettings.GetBoolValue(FRAMEWORK_PARAM_EXCLUDE_ONHOLD_PURCHASEORDERS, false);

            // The type is uppercased and its spaces are removed before comparison, so for example
            // "oe invoice" becomes "OEINVOICE". The constants must therefore be written in that
            // form.
            switch (_sDocumentType.ToUpper().Replace(" ",string.Empty) )
            {
                // Sales orders, PO acknowledgements and warehouse shipping orders all query the
                // same order table. The display name passed in sets the reported type and the
                // prefix of each transaction id.
                case DOCUMENTTYPE_OE_ORDER:

                    lSummaryTransactions.AddRange(getOEOrderSearchResults(DOCUMENTTYPE_ORDER_DISPLAY));
                    break;
                case DOCUMENTTYPE_OE_INVOICE:

                    lSummaryTransactions.AddRange(getOEInvoiceSearchResults() );
                    break;
                case DOCUMENTTYPE_AR_INVOICE:

                    lSummaryTransactions.AddRange(getARInvoiceSearchResults() );
                    break;
                case DOCUMENTTYPE_OE_CREDITDEBIT:

                    lSummaryTransactions.AddRange(getOECreditDebitNoteSearchResults() );
                    break;
                case DOCUMENTTYPE_PO_ACKNOWLEDGEMENT:

                    lSummaryTransactions.AddRange(getOEOrderSearchResults(DOCUMENTTYPE_POACK_DISPLAY));
                    break;
                case DOCUMENTTYPE_WAREHOUSESHIPPINGORDER:
                    lSummaryTransactions.AddRange(getOEOrderSearchResults(DOCUMENTTYPE_WAREHOUSESHIPPINGORDER_DISPLAY));
                    break;
                // OE shipments and ASNs share one shipment search, told apart only by the display
                // name passed in.
                case DOCUMENTTYPE_SHIPMENT_OE:
                    lSummaryTransactions.AddRange(getOEShipmentSearchResults(DOCUMENTTYPE_SHIPMENT_OE_DISPLAY));
                    break;
                case DOCUMENTTYPE_ASN:
                    lSummaryTransactions.AddRange(getOEShipmentSearchResults(DOCUMENTTYPE_ASN_DISPLAY));
                    break;
                case DOCUMENTTYPE_PO_PURCHASE_ORDER:
                    lSummaryTransactions.AddRange(getPOPurchaseOrderSearchResults(DOCUMENTTYPE_PO_PURCHASE_ORDER_DISPLAY));
                    break;
                default:
                    // Any other type ends the search with NotImplementedException, and the raw,
                    // unnormalized _sDocumentType appears in the message.
                    throw new NotImplementedException(string.Format(ERROR_MESSAGE_TRANSACTION_SEARCH_NOT_IMPLEMENTED, _sDocumentType));
            }
            
            return lSummaryTransactions;
        }
    


        /// <summary>
        /// The document type passed in is the one reported for every row.
        /// </summary>
        private List<SummaryTransaction> getPOPurchaseOrderSearchResults(string sDocType)
        {
            List<SummaryTransaction> lSummaryTransactions = new List<SummaryTransaction>();
   
            _bExcludeOnHoldPO = _oConfigSettings.GetBoolValue(FRAMEWORK_PARAM_EXCLUDE_ONHOLD_PURCHASEORDERS, false);
            // Names of the purchase order header fields read from each row; the same list doubles
            // as the select list below.
            string _sDocSeqField = SAGE_FIELD_PORHSEQ;
            string _sVendorField = PO_PARTNER_TOKENID;
            string _sDocNumberField = SAGE_FIELD_PONUMBER;
            string _sAmountField = "EXTENDED";
            string _sDocDateField = "DATE";

            List<string> selectFields = new List<string> { _sDocSeqField, _sVendorField, _sDocNumberField, _sAmountField, _sDocDateField };
            List<string> whereclauseList = new List<string>();
            string _sFrameWorkDocumentType = sDocType;

            // The status is normalized by removing spaces and uppercasing. Not complete adds
            // ISCOMPLETE = 0 and complete adds ISCOMPLETE = 1. Both then jump to the all case so
            // they share its day-end check, and all adds no completion filter.
            switch (_sDocumentStatus.Replace(" ","").ToUpper())
            {
                case DOCUMENTSTATUS_PO_NOT_COMPLETE:
                    whereclauseList.Add("ISCOMPLETE = 0");
                    goto case DOCUMENTSTATUS_ALL;
                case DOCUMENTSTATUS_PO_COMPLETE:
                    whereclauseList.Add("ISCOMPLETE = 1");
                    goto case DOCUMENTSTATUS_ALL;
                case DOCUMENTSTATUS_ALL:

                    // Purchase orders have no day-end filter, so any day-end status other than all
                    // is rejected instead of being ignored.
                    if (_sDayEndProcessedStatus.Replace(" ","").ToUpper() != DAYENDPROCESSEDSTATUS_ALL)
                    {
                        throw new Sage300Exception(ERROR_MESSAGE_DAY_END_PROCESSING_NOT_APPLICABLE);
                    }
                    break;
                default:
                    throw new NotImplementedException(string.Format(ERROR_MESSAGE_TRANSACTION_STATUS_SEARCH_NOT_IMPLEMENTED, _sDocumentType, _sDocumentStatus));
            }
            // A document number filter is added only when its criteria is not none. The helper
            // receives the single value and both range bounds together with the criteria.
            if (_sDocumentCriteria.Replace(" ", "").ToUpper() != MATCHCRITERIA_NONE)
            {
                whereclauseList.Add(GetWhereClauseFromTextRange(_sDocNumberField, _sDocumentCriteria, _sDocumentValue, _sDocumentStartNumber, _sDocumentEndNumber));
            }
            // Partner filter on the vendor field, built the same way from the match criteria,
            // search string and name range.
            if (_sMatchCriteria.Replace(" ", "").ToUpper() != MATCHCRITERIA_NONE)
            {
                whereclauseList.Add(GetWhereClauseFromTextRange(_sVendorField, _sMatchCriteria, _sMatchSearchString, _sMatchRangeFromName, _sMatchRangeToName));
            }
            // A date clause is added when at least one of start and end date is not blank. When
            // both are blank there is no date filter.
            if (!(String.IsNullOrWhiteSpace(_sDocumentStartDate) && String.IsNullOrWhiteSpace(_sDocumentEndDate)))
            {
                whereclauseList.Add(GetWhereClauseFromDateRange(_sDocDateField, _sDocumentStartDate, _sDocumentEndDate));
            }

            // Exclude on-hold POs
            if (_bExcludeOnHoldPO)
            {
                // Keeps every order whose ONHOLD value is anything other than 1.
                whereclauseList.Add("ONHOLD != 1");
            }

            // The clauses are combined into one query over the purchase order header table
            // together with the five select fields.
            SQLParams view_sqlparams = new SQLParams(SAGE300TABLE_POPORH1_PO0620_PURCHASE_ORDER, selectFields, whereclauseList);
            View v = BuildSage300QueryableView(view_sqlparams);
            v.InternalSet(256);

            // Fetch returns false once the rows run out, and that ends the loop.
            while (v.Fetch(false))
            {
                // The id puts the sequence field's name in front of its value, for example the
                // field name followed by "_1234" for sequence 1234.
                string _sTransID = _sDocSeqField + "_" + v.Fields.FieldByName(_sDocSeqField).Value.ToString();
                string _sPartner = v.Fields.FieldByName(_sVendorField).Value.ToString();
                string _sDocNo = v.Fields.FieldByName(_sDocNumberField).Value.ToString();
                string _sAmount = v.Fields.FieldByName(_sAmountField).Value.ToString();
                string _sDocDate = v.Fields.FieldByName(_sDocDateField).Value.ToString();

                // Expects a value of at least eight characters in yyyyMMdd order and rebuilds it
                // as yyyy-MM-ddT00:00:00; a shorter value makes Substring throw
                // ArgumentOutOfRangeException. The other search methods use yyyy/MM/dd with no
                // time part instead.
                _sDocDate = _sDocDate.Substring(0, 4) + "-" + _sDocDate.Substring(4, 2) + "-" + _sDocDate.Substring(6, 2) + "T00:00:00";

                lSummaryTransactions.Add(new SummaryTransaction(_sTransID, _sPartner, _sFrameWorkDocumentType, _sDocNo, _sAmount, _sDocDate));
            }
            return lSummaryTransactions;
        }

        /// <summary>
        /// Searches OE invoices. The only status accepted is all, and every row is reported with
        /// the OE invoice display type.
        /// </summary>
        private List<SummaryTransaction> getOEInvoiceSearchResults()
        {
            List<SummaryTransaction> lSummaryTransactions = new List<SummaryTransaction>();

            string _sDocSeqField    = "INVUNIQ";
            string _sVendorField    = OE_PARTNER_TOKENID;
            string _sDocNumberField = SAGE_FIELD_INVNUMBER;
            string _sAmountField    = "INVNETWTX";
            string _sDocDateField   = "INVDATE";
            string _sShippingField  = SAGE_FIELD_SHIUNIQ;
            String _sFrameWorkDocumentType;

            // Any other status throws before a query is built, so the document type variable is
            // always assigned when the loop runs.
            if (_sDocumentStatus.Replace(" ", "").ToUpper() == DOCUMENTSTATUS_ALL)
            {
                _sFrameWorkDocumentType = DOCUMENTTYPE_OE_INVOICE_DISPLAY;
            }
            else
            {
                throw new NotImplementedException(string.Format(ERROR_MESSAGE_TRANSACTION_STATUS_SEARCH_NOT_IMPLEMENTED, _sDocumentType, _sDocumentStatus));
            }

            List<string> selectFields = new List<string> { _sDocSeqField, _sVendorField, _sDocNumberField, _sAmountField, _sDocDateField , _sShippingField};
            List<string> whereclauseList = new List<string>();



            if (_sDocumentCriteria.Replace(" ", "").ToUpper() != MATCHCRITERIA_NONE)
            {
                whereclauseList.Add(GetWhereClauseFromTextRange(_sDocNumberField, _sDocumentCriteria, _sDocumentValue, _sDocumentStartNumber, _sDocumentEndNumber));
            }

            // PO number filter against the PONUMBER field, added only when its criteria is not
            // none.
            if (_sPONumberCriteria.Replace(" ", "").ToUpper() != MATCHCRITERIA_NONE)
            {
                whereclauseList.Add(GetWhereClauseFromTextRange(SAGE_FIELD_PONUMBER, _sPONumberCriteria, _sPONumberValue, _sPONumberStartNumber, _sPONumberEndNumber));

            }
            if (_sMatchCriteria.Replace(" ", "").ToUpper() != MATCHCRITERIA_NONE)
            {
                whereclauseList.Add(GetWhereClauseFromTextRange(_sVendorField, _sMatchCriteria, _sMatchSearchString, _sMatchRangeFromName, _sMatchRangeToName));
            }
            if (!(String.IsNullOrWhiteSpace(_sDocumentStartDate) && String.IsNullOrWhiteSpace(_sDocumentEndDate)))
            {
                whereclauseList.Add(GetWhereClauseFromDateRange(_sDocDateField, _sDocumentStartDate, _sDocumentEndDate));
            }

            // Processed and open each add a clause from GetWhereClauseForDayEndProcessed, which
            // relates the invoice number to IDINVC in the AR invoice table, with true for
            // processed and false for open. All adds nothing. Any other value matches no case, so
            // no clause is added and no error is raised.
            switch (_sDayEndProcessedStatus.Replace(" ", "").ToUpper())
            {
                case DAYENDPROCESSEDSTATUS_PROCESSED:
                    whereclauseList.Add(GetWhereClauseForDayEndProcessed(SAGE300TABLE_ARIBH_AR0032_Invoices, SAGE_FIELD_IDINVC, _sDocNumberField, true));
                    break;
                case DAYENDPROCESSEDSTATUS_OPEN:
                    whereclauseList.Add(GetWhereClauseForDayEndProcessed(SAGE300TABLE_ARIBH_AR0032_Invoices, SAGE_FIELD_IDINVC, _sDocNumberField, false));
                    break;
                case DAYENDPROCESSEDSTATUS_ALL:
                    break;
            }

            SQLParams view_sqlparams = new SQLParams(SAGE300TABLE_OEINVH_OE0420_Invoices , selectFields, whereclauseList);
            View v = BuildSage300QueryableView(view_sqlparams);
            v.InternalSet(256);

            while (v.Fetch(false))
            {
                // The id is the INVUNIQ name followed by "_" and the row's value, for example
                // "INVUNIQ_57".
                string _sTransID    = _sDocSeqField       + "_" + v.Fields.FieldByName(_sDocSeqField).Value.ToString();
                string _sPartner    = v.Fields.FieldByName(_sVendorField).Value.ToString();
                string _sDocNo      = v.Fields.FieldByName(_sDocNumberField).Value.ToString();
                string _sAmount     = v.Fields.FieldByName(_sAmountField).Value.ToString();
                string _sDocDate    = v.Fields.FieldByName(_sDocDateField).Value.ToString();

                // Turns a yyyyMMdd value into yyyy/MM/dd by cutting at offsets 4 and 6; it needs
                // at least eight characters.
                _sDocDate = _sDocDate.Substring(0, 4) + "/" + _sDocDate.Substring(4, 2) + "/" + _sDocDate.Substring(6, 2);


                lSummaryTransactions.Add(new SummaryTransaction(_sTransID, _sPartner, _sFrameWorkDocumentType, _sDocNo, _sAmount, _sDocDate));
            }
            return lSummaryTransactions;
        }
        

        /// <summary>
        /// Searches AR invoice batch entries. One query can return invoices, debit notes and credit
        /// notes, and each row is labelled by its TEXTTRX value.
        /// </summary>
        private List<SummaryTransaction> getARInvoiceSearchResults()
        {
            List<SummaryTransaction> lSummaryTransactions = new List<SummaryTransaction>();

            List<string> lsQueryTablesList = null;
            List<string> lsWherClauseList = new List<string>( );

            string _sDocSeqField    = SAGE_FIELD_CNTBTCH;
            string _sEntryField   = "CNTITEM";
            string _sVendorField    = AR_PARTNER_TOKENID;
            string _sDocNumberField = SAGE_FIELD_IDINVC;
            string _sAmountField    = "AMTNETTOT";
            string _sDocDateField   = "DATEINVC";
            string _sTypeField      = "TEXTTRX";

            
            // Each specific status adds its TEXTTRX value (1 invoice, 2 debit note, 3 credit note)
            // and then reuses the all case's day-end check. All leaves TEXTTRX unfiltered.
            switch (_sDocumentStatus.Replace(" ", "").ToUpper())
            {
                case DOCUMENTSTATUS_AR_INVOICE:
                    lsWherClauseList.Add("TEXTTRX = 1");
                    goto case DOCUMENTSTATUS_ALL;
                case DOCUMENTSTATUS_AR_DEBIT_NOTE:
                    lsWherClauseList.Add("TEXTTRX = 2");
                    goto case DOCUMENTSTATUS_ALL;
                case DOCUMENTSTATUS_AR_CREDIT_NOTE:
                    lsWherClauseList.Add("TEXTTRX = 3");
                    goto case DOCUMENTSTATUS_ALL;
                case DOCUMENTSTATUS_ALL:
                    // AR entries cannot be filtered by day-end state here, so any day-end status
                    // other than all throws.
                    if (_sDayEndProcessedStatus.Replace(" ", "").ToUpper() != DAYENDPROCESSEDSTATUS_ALL)
                    {
                        throw new Sage300Exception(ERROR_MESSAGE_DAY_END_PROCESSING_NOT_APPLICABLE);
                    }
                    break;
                default:
                    throw new NotImplementedException(string.Format(ERROR_MESSAGE_TRANSACTION_STATUS_SEARCH_NOT_IMPLEMENTED, _sDocumentType, _sDocumentStatus));
            }

            // The select list adds the entry number and TEXTTRX to the usual fields; both are
            // needed below for the id and the row type.
            lsQueryTablesList = new List<string> { _sDocSeqField, _sEntryField, _sVendorField, _sDocNumberField, _sAmountField, _sDocDateField, _sTypeField };

            if (_sDocumentCriteria.Replace(" ", "").ToUpper() != MATCHCRITERIA_NONE)
            {
                lsWherClauseList.Add(GetWhereClauseFromTextRange(_sDocNumberField, _sDocumentCriteria, _sDocumentValue, _sDocumentStartNumber, _sDocumentEndNumber));
            }
            // On this table the PO number criteria is matched against the CUSTPO field.
            if (_sPONumberCriteria.Replace(" ", "").ToUpper() != MATCHCRITERIA_NONE)
            {
                lsWherClauseList.Add(GetWhereClauseFromTextRange(SAGE_FIELD_CUSTPO , _sPONumberCriteria, _sPONumberValue, _sPONumberStartNumber, _sPONumberEndNumber));
            }
            if (_sMatchCriteria.Replace(" ", "").ToUpper() != MATCHCRITERIA_NONE)
            {
                lsWherClauseList.Add(GetWhereClauseFromTextRange(_sVendorField, _sMatchCriteria, _sMatchSearchString, _sMatchRangeFromName, _sMatchRangeToName));
            }
            if (!(String.IsNullOrWhiteSpace(_sDocumentStartDate) && String.IsNullOrWhiteSpace(_sDocumentEndDate)))
            {
                lsWherClauseList.Add(GetWhereClauseFromDateRange(_sDocDateField, _sDocumentStartDate, _sDocumentEndDate));
            }


            SQLParams view_sqlparams = new SQLParams(SAGE300TABLE_ARIBH_AR0032_Invoices, lsQueryTablesList, lsWherClauseList);
            View v = BuildSage300QueryableView(view_sqlparams);
            v.InternalSet(256);


            while (v.Fetch(false))
            {
                // An entry is identified by batch and entry number together, joined by "~". For
                // example batch 12, entry 3 gives the batch field name, "_12~CNTITEM_3".
                string _sTransID = _sDocSeqField     + "_" + v.Fields.FieldByName(_sDocSeqField).Value.ToString()
                            + "~" + _sEntryField    + "_" + v.Fields.FieldByName(_sEntryField).Value.ToString() ;
                string _sPartner = v.Fields.FieldByName(_sVendorField).Value.ToString();
                string _sDocNo = v.Fields.FieldByName(_sDocNumberField).Value.ToString();
                string _sAmount = v.Fields.FieldByName(_sAmountField).Value.ToString();
                string _sDocDate = v.Fields.FieldByName(_sDocDateField).Value.ToString();
                _sDocDate = _sDocDate.Substring(0, 4) + "/" + _sDocDate.Substring(4, 2) + "/" + _sDocDate.Substring(6, 2);
                string _sDocType = v.Fields.FieldByName(_sTypeField).Value.ToString();
                // Maps TEXTTRX 1, 2 and 3 to their display names. A row with any other value is
                // skipped by continue, so it is never added or logged.
                switch (_sDocType)
                {
                    case "1":
                        _sDocType = DOCUMENTTYPE_AR_INVOICE_DISPLAY;
                        break;
                    case "2":
                        _sDocType = DOCUMENTTYPE_AR_DEBITNOTE_DISPLAY;
                        break;
                    case "3":
                        _sDocType = DOCUMENTTYPE_AR_CREDITNOTE_DISPLAY;
                        break;
                    default:
                        continue;
                }

                SummaryTransaction transaction = new SummaryTransaction(_sTransID, _sPartner, _sDocType, _sDocNo, _sAmount, _sDocDate);
                lSummaryTransactions.Add(transaction);
                // Writes the whole row as unformatted XML to the trace log, one entry per returned
                // transaction.
                LogTrace(( String.Format("Transaction {0} XML: {1}",_sDocNo,ViewToXML(v, SAGE300VIEW_AR0032_Invoices).ToString(SaveOptions.DisableFormatting))));
            }
            return lSummaryTransactions;
        }

        /// <summary>
        /// Get the Summary data of orders and return them in a list of SummaryTransaction object  
        /// </summary>
        private List<SummaryTransaction> getOEOrderSearchResults(String sDocType = DOCUMENTTYPE_ORDER_DISPLAY)
        {
            List<SummaryTransaction> lSummaryTransactions = new List<SummaryTransaction>();

            List<string> lsWherClauseList = new List<string>();

            
            
            // The on-hold setting is read here as well, so the filter below follows config even
            // when this method is not reached through getTransactionSearchResults.
            _bExcludeOnHoldSO = _oConfigSettings.GetBoolValue(FRAMEWORK_PARAM_EXCLUDE_ONHOLD_SALESORDERS, false);

            // Order header fields that are selected; EXPDATE is used only in the where clause and
            // is not read from the rows.
            string _sDocSeqField = SAGE_FIELD_ORDUNIQ;
            string _sVendorField = OE_PARTNER_TOKENID;
            string _sDocNumberField = SAGE_FIELD_ORDNUMBER;
            string _sAmountField = "INVAMTDUE";
            string _sDocDateField = "ORDDATE";
            string _sExpDateField = "EXPDATE";

            // Every accepted status becomes one filter on the COMPLETE field. All allows COMPLETE
            // values 1 or 2 only, and the other statuses each choose one value from 1 to 5.
            // Unknown statuses throw.
            switch (_sDocumentStatus.Replace(" ", "").ToUpper())
            {
                case DOCUMENTSTATUS_ALL:
                    lsWherClauseList.Add("(COMPLETE = 1 OR COMPLETE = 2)");
                    break;
                case DOCUMENTSTATUS_OE_POACK_INCOMPLETE_NOTINCLUDED:
                    lsWherClauseList.Add("COMPLETE = 1");
                    break;
                case DOCUMENTSTATUS_OE_POACK_INCOMPLETE_INCLUDED:
                    lsWherClauseList.Add("COMPLETE = 2");
                    break;
                case DOCUMENTSTATUS_OE_POACK_COMPLETE_NOTINCLUDED:
                    lsWherClauseList.Add("COMPLETE = 3");
                    break;
                case DOCUMENTSTATUS_OE_POACK_COMPLETE_INCLUDED:
                    lsWherClauseList.Add("COMPLETE = 4");
                    break;
                case DOCUMENTSTATUS_OE_POACK_COMPLETE_DAYENDPROCESSED:
                    lsWherClauseList.Add("COMPLETE = 5");
                    break;
                default:
                    throw new NotImplementedException(string.Format(ERROR_MESSAGE_TRANSACTION_STATUS_SEARCH_NOT_IMPLEMENTED, _sDocumentType, _sDocumentStatus));
            }
            // The day-end check comes after the status switch and applies to every order status,
            // including all.
            if (_sDayEndProcessedStatus.Replace(" ", "").ToUpper() != DAYENDPROCESSEDSTATUS_ALL)
            {
                throw new Sage300Exception(ERROR_MESSAGE_DAY_END_PROCESSING_NOT_APPLICABLE);
            }
            List<string> lsQueryTablesList = new List<string> { _sDocSeqField, _sVendorField, _sDocNumberField, _sAmountField, _sDocDateField };

            if (_sDocumentCriteria.Replace(" ", "").ToUpper() != MATCHCRITERIA_NONE)
            {
                lsWherClauseList.Add(GetWhereClauseFromTextRange(_sDocNumberField, _sDocumentCriteria, _sDocumentValue, _sDocumentStartNumber, _sDocumentEndNumber));
            }
            if (_sPONumberCriteria.Replace(" ", "").ToUpper() != MATCHCRITERIA_NONE)
            {
                lsWherClauseList.Add(GetWhereClauseFromTextRange(SAGE_FIELD_PONUMBER, _sPONumberCriteria, _sPONumberValue, _sPONumberStartNumber, _sPONumberEndNumber));
            }
            if (_sMatchCriteria.Replace(" ", "").ToUpper() != MATCHCRITERIA_NONE)
            {
                lsWherClauseList.Add(GetWhereClauseFromTextRange(_sVendorField, _sMatchCriteria, _sMatchSearchString, _sMatchRangeFromName, _sMatchRangeToName));
            }
            if (!(String.IsNullOrWhiteSpace(_sDocumentStartDate) && String.IsNullOrWhiteSpace(_sDocumentEndDate)))
            {
                lsWherClauseList.Add(GetWhereClauseFromDateRange(_sDocDateField, _sDocumentStartDate, _sDocumentEndDate));
            }
            if (!String.IsNullOrWhiteSpace(_sLocation))
            {
                // Single and double quotes are removed from the location before it is placed
                // inside the quoted literal. A location such as O'HARE becomes OHARE.
                lsWherClauseList.Add(string.Format("LOCATION = '{0}'", _sLocation.Replace("'", string.Empty).Replace("\"", string.Empty)));

             }

            // Exclude on-hold sales orders
            if (_bExcludeOnHoldSO)
            {
                // Keeps orders whose ONHOLD value is anything other than 1.
                lsWherClauseList.Add("ONHOLD != 1");
            }

            // Check if the string is null or empty.
            if (!String.IsNullOrWhiteSpace(_ExpShipDateStartDate) || !String.IsNullOrWhiteSpace(_ExpShipDateEndDate))
            {
                lsWherClauseList.Add(GetWhereClauseFromDateRange(_sExpDateField, _ExpShipDateStartDate, _ExpShipDateEndDate));
            }
            else if (!String.IsNullOrWhiteSpace(_ExpShipDateOptional) && _ExpShipDateOptional.ToUpper() == "TOMORROW")
            {
                lsWherClauseList.Add(string.Format("EXPDATE = '{0}'", DateTime.Now.AddDays(1).ToString("yyyyMMdd")));
            }
           
            SQLParams view_sqlparams = new SQLParams(SAGE300TABLE_OEORDH_OE0520_Orders, lsQueryTablesList, lsWherClauseList);
            View v = BuildSage300QueryableView(view_sqlparams);
            v.InternalSet(256);


            while (v.Fetch(false))
            {
                // Chooses the id prefix from the display type: POACK_ for acknowledgements, WSO_
                // for warehouse shipping orders and none for plain orders. It depends only on
                // sDocType, so every row gets the same prefix.
                string _sDocOrderFormat = "{0}_{1}";
                switch (sDocType)
                {
                    case DOCUMENTTYPE_POACK_DISPLAY:
                        _sDocOrderFormat = "POACK_" + _sDocOrderFormat;
                    break;
                    case DOCUMENTTYPE_WAREHOUSESHIPPINGORDER_DISPLAY:
                        _sDocOrderFormat = "WSO_" + _sDocOrderFormat;
                    break;
                    case DOCUMENTTYPE_ORDER_DISPLAY:
                    default:
                    break;
                }

                // For example an ORDUNIQ value of 42 in an acknowledgement search gives
                // "POACK_ORDUNIQ_42", assuming the field constant holds that name; a plain order
                // search gives the same id with no prefix.
                string _sTransID = string.Format(_sDocOrderFormat, _sDocSeqField, v.Fields.FieldByName(_sDocSeqField).Value.ToString());
                string _sPartner = v.Fields.FieldByName(_sVendorField).Value.ToString();
                string _sDocNo = v.Fields.FieldByName(_sDocNumberField).Value.ToString();
                string _sAmount = v.Fields.FieldByName(_sAmountField).Value.ToString();
                string _sDocDate = v.Fields.FieldByName(_sDocDateField).Value.ToString();
                _sDocDate = _sDocDate.Substring(0, 4) + "/" + _sDocDate.Substring(4, 2) + "/" + _sDocDate.Substring(6, 2);
                
                // sDocType, not a field from the row, is the type reported for every result.
                lSummaryTransactions.Add(new SummaryTransaction(_sTransID, _sPartner, sDocType, _sDocNo, _sAmount, _sDocDate));
            }
            return lSummaryTransactions;
        }
 
        /// <summary>
        /// Searches OE credit and debit notes in one table and labels each row by its ADJTYPE
        /// value.
        /// </summary>
        private List<SummaryTransaction> getOECreditDebitNoteSearchResults() 
        {
            List<SummaryTransaction> lSummaryTransactions = new List<SummaryTransaction>();
            List<string> lsWherClauseList = new List<string>();
           
            string _sDocSeqField    = "CRDUNIQ";
            string _sVendorField    = OE_PARTNER_TOKENID;
            string _sDocNumberField = "CRDNUMBER";
            string _sAmountField    = "CRDNETWTX";
            string _sDocDateField   = "CRDDATE";
            string _sDocTypeField   = "ADJTYPE";

            // Credit note status adds ADJTYPE = 1, debit note status adds ADJTYPE = 2, all adds
            // nothing, and anything else throws.
            switch (_sDocumentStatus.Replace(" ", "").ToUpper())
            {
                case DOCUMENTSTATUS_OE_CREDIT_NOTE:
                    lsWherClauseList.Add("ADJTYPE = 1");
                    break;
                case DOCUMENTSTATUS_OE_DEBIT_NOTE:
                    lsWherClauseList.Add("ADJTYPE = 2");
                    break;
                case DOCUMENTSTATUS_ALL:
                    break;
                default:
                    throw new NotImplementedException(string.Format(ERROR_MESSAGE_TRANSACTION_STATUS_SEARCH_NOT_IMPLEMENTED, _sDocumentType, _sDocumentStatus));
            }
            List<string> lsQueryTablesList = new List<string> { _sDocSeqField, _sVendorField, _sDocNumberField, _sAmountField, _sDocDateField , _sDocTypeField };

            if (_sDocumentCriteria.Replace(" ", "").ToUpper() != MATCHCRITERIA_NONE)
            {
                lsWherClauseList.Add(GetWhereClauseFromTextRange(_sDocNumberField, _sDocumentCriteria, _sDocumentValue, _sDocumentStartNumber, _sDocumentEndNumber));
            }
            if (_sMatchCriteria.Replace(" ", "").ToUpper() != MATCHCRITERIA_NONE)
            {
                lsWherClauseList.Add(GetWhereClauseFromTextRange(_sVendorField, _sMatchCriteria, _sMatchSearchString, _sMatchRangeFromName, _sMatchRangeToName));
            }
            if (!(String.IsNullOrWhiteSpace(_sDocumentStartDate) && String.IsNullOrWhiteSpace(_sDocumentEndDate)))
            {
                lsWherClauseList.Add(GetWhereClauseFromDateRange(_sDocDateField, _sDocumentStartDate, _sDocumentEndDate));
            }
            // Here the PO number criteria is matched against a field named "PONumber", unlike the
            // constant used in the other searches.
            if (_sPONumberCriteria.Replace(" ", "").ToUpper() != MATCHCRITERIA_NONE)
            {
                lsWherClauseList.Add(GetWhereClauseFromTextRange("PONumber" , _sPONumberCriteria, _sPONumberValue, _sPONumberStartNumber, _sPONumberEndNumber));
            }
            // Processed and open add a day-end clause that relates CRDNUMBER to IDINVC in the AR
            // invoice table. All, and any unmatched value, add nothing.
            switch (_sDayEndProcessedStatus.Replace(" ", "").ToUpper()) 
            {
                case DAYENDPROCESSEDSTATUS_PROCESSED:
                    lsWherClauseList.Add(GetWhereClauseForDayEndProcessed(SAGE300TABLE_ARIBH_AR0032_Invoices, SAGE_FIELD_IDINVC, _sDocNumberField, true));
                    break;
                case DAYENDPROCESSEDSTATUS_OPEN:
                    lsWherClauseList.Add(GetWhereClauseForDayEndProcessed(SAGE300TABLE_ARIBH_AR0032_Invoices, SAGE_FIELD_IDINVC, _sDocNumberField, false));
                    break;
                case DAYENDPROCESSEDSTATUS_ALL:
                    break;
            }
            
            SQLParams view_sqlparams = new SQLParams(SAGE300TABLE_OECRDH_OE0240_Credit_Debit_Notes , lsQueryTablesList, lsWherClauseList);
            View v = BuildSage300QueryableView(view_sqlparams);
            v.InternalSet(256);


            while (v.Fetch(false))
            {
                // The id is the CRDUNIQ name followed by "_" and the row's value.
                string _sTransID = _sDocSeqField + "_" + v.Fields.FieldByName(_sDocSeqField).Value.ToString();
                string _sPartner = v.Fields.FieldByName(_sVendorField).Value.ToString();
                string _sDocNo = v.Fields.FieldByName(_sDocNumberField).Value.ToString();
                string _sAmount = v.Fields.FieldByName(_sAmountField).Value.ToString();
                string _sDate = v.Fields.FieldByName(_sDocDateField).Value.ToString();
                _sDate = _sDate.Substring(0, 4) + "/" + _sDate.Substring(4, 2) + "/" + _sDate.Substring(6, 2);
                string _sDocType = v.Fields.FieldByName(_sDocTypeField).Value.ToString();
                // ADJTYPE 1 becomes the credit note display name and 2 the debit note display
                // name. Other values skip the row, so it is neither returned nor logged.
                switch (_sDocType) 
                {
                    case "1":
                        _sDocType = DOCUMENTTYPE_OE_CREDITNOTE_DISPLAY;
                        break;
                    case "2":
                        _sDocType = DOCUMENTTYPE_OE_DEBITNOTE_DISPLAY;
                        break;
                    default:
                        continue;
                }
                lSummaryTransactions.Add(new SummaryTransaction(_sTransID, _sPartner, _sDocType, _sDocNo, _sAmount, _sDate));
                // Logs the full row as unformatted XML for every note that is returned.
                LogTrace((String.Format("Transaction {0} XML: {1}", _sDocNo, ViewToXML(v, SAGE300VIEW_OE0240_CreditDebit_Notes).ToString(SaveOptions.DisableFormatting))));
            }
            return lSummaryTransactions;
        }
    }
}
