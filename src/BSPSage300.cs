/*
 * Declares, for a plugin class derived from BSPBasePlugin, the constant vocabulary that Sage 300
 * requests and responses are built from, and the instance state a request fills in. The string
 * constants name the request parameters, the match and document-type codes a search can carry, and
 * the XML element and attribute names of a response. They also name the ACCPAC.Advantage view ids
 * and database table names for the O/E, P/O, A/P, A/R, I/C and TH modules, and the messages for
 * price and cost checks. The private fields hold the session link, parsed request values, cached
 * table structures and document lists. Each field starts empty, null, false, zero or at a fixed
 * default.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using BrateVex.Platform.BSPPlugin;
using BrateVex.Pub.Log;
using ACCPAC.Advantage;
namespace BrateVex.Platform.BSPSage300
{
    #region Sage 300 Plugin BSP
    public partial class BSPSage300 : BSPBasePlugin
    {
        #region Constants
        //*******************************************************************
        //Constants Values
        //*******************************************************************
        private const string FRAMEWORK_PARAM_PASSWORD = "PASSWORD";
        /// <summary>
        /// Parameter keys under which the request supplies login and company values. Their names
        /// line up with the _userName and _companyID fields below, and with the password key just
        /// above. Lookups of these keys match the text exactly, so the spelling and upper case here
        /// must stay in step with what the request sends.
        /// </summary>
        private const string FRAMEWORK_PARAM_USERNAME = "USERNAME";
        private const string FRAMEWORK_PARAM_COMPANYID = "COMPANYID";
        /// <summary>
        /// Key for the partner type. The values it is expected to carry are spelled out as
        /// PARTNERTYPE_CUSTOMER and PARTNERTYPE_VENDER further down, and _sPartnerType is the field
        /// with the matching name.
        /// </summary>
        private const string FRAMEWORK_PARAM_PARTNERTYPE = "PARTNERTYPE";
        /// <summary>
        /// The text after each dot is the same as MATCHCRITERIA_VALUE, MATCHCRITERIA_RANGE_FROM,
        /// MATCHCRITERIA_RANGE_TO and MATCHCRITERIA_CRITERIA. A key built by joining "MATCHNAME"
        /// and "." with one of those suffixes gives exactly these strings, for example "MATCHNAME"
        /// + "." + "VALUE" gives "MATCHNAME.VALUE". Renaming either side alone breaks that match.
        /// </summary>
        private const string FRAMEWORK_PARAM_MATCH_SEARCHSTRING = "MATCHNAME.VALUE";
        private const string FRAMEWORK_PARAM_MATCH_RANGE_FROMNAME = "MATCHNAME.RANGEFROM";
        private const string FRAMEWORK_PARAM_MATCH_RANGE_TONAME = "MATCHNAME.RANGETO";
        /// <summary>
        /// CRITERIA names which matching rule applies: one of the MATCHCRITERIA_* codes such as
        /// STARTSWITH or RANGE. It decides whether the VALUE key or the RANGEFROM/RANGETO pair is
        /// the relevant input.
        /// </summary>
        private const string FRAMEWORK_PARAM_MATCHCRITERIA = "MATCHNAME.CRITERIA";
        /// <summary>
        /// Item filter keys, named to pair with the _sItemValue and _sItemType fields. Like the
        /// other keys, they are plain upper-case text.
        /// </summary>
        private const string FRAMEWORK_PARAM_ITEMVALUE = "ITEMVALUE";
        private const string FRAMEWORK_PARAM_ITEMTYPE = "ITEMTYPE";
        /// <summary>
        /// Flag and data keys whose names pair with the _sExportData, _bCreateQuotes and
        /// _sTransactionKeys fields. TRANSACTIONKEY is singular here, while the matching field name
        /// is plural.
        /// </summary>
        private const string FRAMEWORK_PARAM_EXPORTDATA = "EXPORTDATA";
        private const string FRAMEWORK_PARAM_CREATEQUOTE = "CREATEQUOTE";
        private const string FRAMEWORK_PARAM_TRANSACTIONKEY = "TRANSACTIONKEY";
        /// <summary>
        /// Keys for on/off options. Each one pairs by name with a bool field below:
        /// _bIncludeComponents, _bDuplicatePOCheck and _bDetailedLogging. Of these, only
        /// _bIncludeComponents starts true.
        /// </summary>
        private const string FRAMEWORK_PARAM_INCLUDE_COMPONENTS = "INCLUDECOMPONENTS";
        private const string FRAMEWORK_PARAM_DUPLICATE_PO_CHECK = "DUPLICATEPOCHECK";
        private const string FRAMEWORK_PARAM_DETAILEDLOGGING = "DETAILEDLOGGING";
        /// <summary>
        /// The key embeds the view id OE0691, which this class also declares as
        /// SAGE300VIEW_OE0691_Shipment_Details.
        /// </summary>
        private const string FRAMEWORK_PARAM_GET_OE0691_SOPI = "GETOE0691SOPI";
        /// <summary>
        /// Two location keys. The second adds "_I", and they pair with the _sLocation and
        /// _sLocation_i fields.
        /// </summary>
        private const string FRAMEWORK_PARAM_LOCATION = "LOCATION";
        private const string FRAMEWORK_PARAM_LOCATION_I = "LOCATION_I";
        /// <summary>
        /// Unlike most keys in this block, this one is mixed case. Any exact comparison against it
        /// must keep the casing "TcModuleInstalled".
        /// </summary>
        private const string FRAMEWORK_PARAM_TC_MODULE_INSTALLED = "TcModuleInstalled";
        /// <summary>
        /// Next-document-number settings. USENEXTDOCUMENTNUMBER and NEXTDOCNO are plain keys. The
        /// four "{0}." templates further down build per-prefix variants of similar settings.
        /// </summary>
        private const string FRAMEWORK_PARAM_USE_NEXT_DOC_NO = "USENEXTDOCUMENTNUMBER";
        private const string FRAMEWORK_PARAM_NEXT_DOC_NO = "NEXTDOCNO";
        private const string FRAMEWORK_PARAM_NEXT_DROPSHIP_PO_NO = "NEXTDROPSHIPPONO";
        /// <summary>
        /// Holds a request key, even though its name lacks the PARAM part the neighbouring
        /// constants use.
        /// </summary>
        private const string FRAMEWORK_PARTNER_LEVEL = "USEPARTNERLEVELSETTINGS";
        /// <summary>
        /// Keys that pair by name with _bExcludeOnHoldSO and _bExcludeOnHoldPO. Both fields start
        /// false.
        /// </summary>
        private const string FRAMEWORK_PARAM_EXCLUDE_ONHOLD_SALESORDERS = "EXCLUDEONHOLDSO";
        private const string FRAMEWORK_PARAM_EXCLUDE_ONHOLD_PURCHASEORDERS = "EXCLUDEONHOLDPO";
        /// <summary>
        /// Composite format strings with one placeholder. For example, string.Format with "ABC"
        /// gives "ABC.NEXTDOCNUMEMPTY". A null argument formats as empty, which gives
        /// ".NEXTDOCNUMEMPTY", a key that differs from any prefixed one.
        /// </summary>
        private const string FRAMEWORK_PARAM_NEXT_DOC_NUM_EMPTY = "{0}.NEXTDOCNUMEMPTY";
        private const string FRAMEWORK_PARAM_NEXT_DOC_NUM_PREFIX_FLAG = "{0}.NEXTDOCNUMPREFIXFLAG";
        private const string FRAMEWORK_PARAM_NEXT_DOC_NUM_PREFIX = "{0}.NEXTDOCNUMPREFIX";
        /// <summary>
        /// The full next-number key template. With "ABC" it becomes "ABC.NEXTDOCUMENTNUMBER", which
        /// ends with the same text as FRAMEWORK_PARAM_USE_NEXT_DOC_NO minus its "USE" prefix.
        /// </summary>
        private const string FRAMEWORK_PARAM_NEXT_DOC_NUM = "{0}.NEXTDOCUMENTNUMBER";
        /// <summary>
        /// Key for the document type. Its expected values are the DOCUMENTTYPE_* codes below, such
        /// as "INVOICEO/E", and the field with the matching name is _sDocumentType.
        /// </summary>
        private const string FRAMEWORK_PARAM_DOCUMENT_TYPE = "DOCUMENTTYPE";
        /// <summary>
        /// Date-range keys. Each has a group name, a dot and STARTDATE or ENDDATE, and they pair
        /// with _sDocumentStartDate, _sDocumentEndDate, _ExpShipDateStartDate and
        /// _ExpShipDateEndDate. All four fields hold the dates as strings.
        /// </summary>
        private const string FRAMEWORK_PARAM_DOCUMENT_STARTDATE = "DOCUMENTDATE.STARTDATE";
        private const string FRAMEWORK_PARAM_DOCUMENT_ENDDATE = "DOCUMENTDATE.ENDDATE";
        private const string FRAMEWORK_PARAM_EXPSHIP_STARTDATE = "EXPSHIPDATE.STARTDATE";
        private const string FRAMEWORK_PARAM_EXPSHIP_ENDDATE = "EXPSHIPDATE.ENDDATE";
        /// <summary>
        /// A separate key, not part of the EXPSHIPDATE group. It pairs with the
        /// _ExpShipDateOptional string field.
        /// </summary>
        private const string FRAMEWORK_PARAM_EXPSHIP_OPTIONAL = "EXPSHIPDATEOPTIONAL";
        /// <summary>
        /// Document and PO number keys follow the same group-dot-suffix pattern as MATCHNAME. The
        /// suffixes RANGEFROM, RANGETO, VALUE and CRITERIA reuse the MATCHCRITERIA_* text.
        /// </summary>
        private const string FRAMEWORK_PARAM_DOCUMENT_STARTNUMBER = "DOCUMENTNUMBER.RANGEFROM";
        private const string FRAMEWORK_PARAM_DOCUMENT_ENDNUMBER = "DOCUMENTNUMBER.RANGETO";
        /// <summary>
        /// PO number criteria, value and range keys. They pair with the four _sPONumber* fields.
        /// </summary>
        private const string FRAMEWORK_PARAM_PONUMBER_CRITERIA = "PONUMBER.CRITERIA";
        private const string FRAMEWORK_PARAM_PONUMBER_VALUE = "PONUMBER.VALUE";
        private const string FRAMEWORK_PARAM_PONUMBER_STARTNUMBER = "PONUMBER.RANGEFROM";
        private const string FRAMEWORK_PARAM_PONUMBER_ENDNUMBER = "PONUMBER.RANGETO";
        /// <summary>
        /// Although the constant is named for document status, the key text is "TRANSACTIONSTATUS".
        /// Its values are the DOCUMENTSTATUS_* codes, such as "ORDERO/E:COMPLETE/INCLUDED".
        /// </summary>
        private const string FRAMEWORK_PARAM_DOCUMENT_STATUS = "TRANSACTIONSTATUS";
        private const string FRAMEWORK_PARAM_DOCUMENT_VALUE = "DOCUMENTNUMBER.VALUE";
        private const string FRAMEWORK_PARAM_DOCUMENT_CRITERIA = "DOCUMENTNUMBER.CRITERIA";
        /// <summary>
        /// Amount key, paired with _sDocumentAmount. That field is a string, so any numeric parse
        /// happens where it is read.
        /// </summary>
        private const string FRAMEWORK_PARAM_DOCUMENT_AMOUNT = "DOCUMENTAMOUNT";
        /// <summary>
        /// Key whose values are the three PRICE_VERIFICATION_* option strings further down, matched
        /// against _sPriceVerification.
        /// </summary>
        private const string FRAMEWORK_PARAM_PRICE_VERIFICATION = "PRICEVERIFICATION";
        /// <summary>
        /// Key whose values are the DAYENDPROCESSEDSTATUS_* codes ALL, DAYENDPROCESSED and OPEN,
        /// paired with _sDayEndProcessedStatus.
        /// </summary>
        private const string FRAMEWORK_PARAM_DAY_END_PROCESSED = "DAYENDPROCESSED";
        /// <summary>
        /// Purchasing options keys for receipts, drop-ship validation and duplicate-invoice checks.
        /// </summary>
        private const string FRAMEWORK_PARAM_CREATE_RECEIPT = "CREATERECEIPT";
        private const string FRAMEWORK_PARAM_VALIDATE_NON_DROPSHIP_PO = "VALINONDROPSHIPPO";
        private const string FRAMEWORK_PARAM_DUPLICATE_INV_CHK = "DUPLICATEINVCHECK";
        /// <summary>
        /// Key whose values are the UNITCOST_VERIFICATION_* option strings further down.
        /// </summary>
        private const string FRAMEWORK_PARAM_UNIT_COST_VERIFICATION = "UNITCOSTVERIFICATION";
        /// <summary>
        /// Keys that pair with _bRemoveLineItem and _bUpdateSO. Both start false.
        /// </summary>
        private const string FRAMEWORK_PARAM_REMOVE_LINE_ITEM = "REMOVELINEITEM";
        private const string FRAMEWORK_PARAM_UPDATE_SALES_ORDER = "UPDATESALESORDER";
        /// <summary>
        /// Match-basis and item-update keys. No field in this class has a matching name.
        /// </summary>
        private const string FRAMEWORK_PARAM_MATCHBASEON = "MATCHBASEON";
        private const string FRAMEWORK_PARAM_UPDATEITEMS = "UPDATEITEMS";
        /// <summary>
        /// Consolidation option values are spelled as readable phrases, so a comparison must match
        /// the words, spaces and case exactly. "PO Number and DC Code" differs in wording from the
        /// ASN's "Purchase Order Number and DC Code".
        /// </summary>
        private const string FRAMEWORK_CONSOLIDATED_INVOICE_PO_AND_DC = "PO Number and DC Code";
        private const string FRAMEWORK_CONSOLIDATED_ASN_PO = "Purchase Order Number";
        private const string FRAMEWORK_CONSOLIDATED_ASN_PO_DC = "Purchase Order Number and DC Code";
        /// <summary>
        /// Single-character separator. Joining "PO1" and "DC2" with it gives "PO1|DC2", and
        /// splitting on "|" returns the two parts. A part that itself holds "|" would split into
        /// extra pieces.
        /// </summary>
        private const string CONSOLIDATION_DELIMITER = "|";
        /// <summary>
        /// Mixed-case keys, unlike the upper-case ones above. Exact lookups must keep
        /// "ConsolidatedASN", "ConsolidatedInvoices" and "IncludeLotSerial" as written.
        /// </summary>
        private const string FRAMEWORK_PARAM_CONSOLIDATE_ASN = "ConsolidatedASN";
        private const string FRAMEWORK_PARAM_CONSOLIDATE_INVOICE = "ConsolidatedInvoices";
        private const string FRAMEWORK_PARAM_INCLUDELOTSERIAL = "IncludeLotSerial";
        /// <summary>
        /// Option values of the IncludeLotSerial key, written as display phrases that must match
        /// exactly.
        /// </summary>
        private const string FRAMEWORK_INCLUDE_LOT = "Include only Lots";
        private const string FRAMEWORK_INCLUDE_SERIAL = "Include only Serials";
        /// <summary>
        /// A per-instance, mutable field placed among the constants. It starts empty and is
        /// compared by name with the MATCHCRITERIA_* codes that follow.
        /// </summary>
        private string _sMatchCriteria = "";
        /// <summary>
        /// Match-rule codes. STARTSWITH, CONTAINS and ENDSWITH describe a position in the text.
        /// RANGE pairs with the RANGEFROM and RANGETO bounds, and NONE is a code of its own.
        /// </summary>
        private const string MATCHCRITERIA_NONE = "NONE";
        private const string MATCHCRITERIA_STARTSWITH = "STARTSWITH";
        private const string MATCHCRITERIA_CONTAINS = "CONTAINS";
        private const string MATCHCRITERIA_ENDSWITH = "ENDSWITH";
        private const string MATCHCRITERIA_RANGE = "RANGE";
        /// <summary>
        /// Also the suffixes used in the MATCHNAME, DOCUMENTNUMBER and PONUMBER keys, so changing
        /// these changes how those keys read.
        /// </summary>
        private const string MATCHCRITERIA_RANGE_TO = "RANGETO";
        private const string MATCHCRITERIA_RANGE_FROM = "RANGEFROM";
        private const string MATCHCRITERIA_VALUE = "VALUE";
        private const string MATCHCRITERIA_CRITERIA = "CRITERIA";
        /// <summary>
        /// Partner-type codes, compared as exact upper-case text. OE_PARTNER_TOKENID further down
        /// has the same text as the customer code.
        /// </summary>
        private const string PARTNERTYPE_CUSTOMER = "CUSTOMER";
        private const string PARTNERTYPE_VENDER = "VENDER";
        /// <summary>
        /// Composite format strings for log lines. For example, string.Format(REQUEST_STRING,
        /// "GetItems", "&lt;Req/&gt;") gives "GetItems xmlRequest : &lt;Req/&gt;". The response
        /// template differs only in the word xmlResponse.
        /// </summary>
        private const string INTEGRATION_VERSION = "Sage 300 Integration version: {0}";
        private const string REQUEST_STRING = "{0} xmlRequest : {1}";
        private const string RESPONSE_STRING = "{0} xmlResponse : {1}";
        /// <summary>
        /// Attribute names written onto status nodes. The severity attribute takes one of the three
        /// XML_FRAMEWORK_STATUS_SEVERITY_* values below.
        /// </summary>
        private const string STATUSCODE_ATTRIBUTE = "StatusCode";
        private const string STATUSSEVERITY_ATTRIBUTE = "StatusSeverity";
        private const string STATUSMESSAGE_ATTRIBUTE = "StatusMessage";
        private const string TRANSACTION_SALES_ORDER = "Sales Order";
        /// <summary>
        /// Same text as RESPONSE_STATUS further down. Both produce an element named "Status".
        /// </summary>
        private const string STATUS_NODE = "Status";
        /// <summary>
        /// Severity values, case-sensitive as written: "Info", "Warning" and "Error".
        /// </summary>
        private const string XML_FRAMEWORK_STATUS_SEVERITY_INFORMATION = "Info";
        private const string XML_FRAMEWORK_STATUS_SEVERITY_WARNING = "Warning";
        private const string XML_FRAMEWORK_STATUS_SEVERITY_ERROR = "Error";
        /// <summary>
        /// Element names for the transaction list returned by a search. "Transactions" is the
        /// plural container of "Transaction".
        /// </summary>
        private const string XML_ELEMENT_TRANSACTION = "Transaction";
        private const string XML_ELEMENT_TRANSACTIONS = "Transactions";
        private const string XML_ELEMENT_TRANSACTIONTYPE = "TransactionType";
        private const string XML_ELEMENT_TRANSACTIONKEY = "TransactionKey";
        private const string XML_ELEMENT_TRANSACTIONID = "TransactionID";
        private const string XML_ELEMENT_TRANSACTIONDATE = "TransactionDate";
        private const string XML_ELEMENT_TRANSACTIONAMOUNT = "TransactionAmount";
        private const string XML_ELEMENT_CUSTOMERNAME = "CustomerName";
        /// <summary>
        /// Element that carries the consolidation key. Its value can be a pair joined with
        /// CONSOLIDATION_DELIMITER.
        /// </summary>
        private const string XML_ELEMENT_CONSOLIDATIONKEY = "ConsolidationKey";
        /// <summary>
        /// Unlike the other element names here, this one is all upper case, so XML lookups by name
        /// must use "NUMPACKAGES".
        /// </summary>
        private const string XML_ELEMENT_NUMBEROFPACKAGES = "NUMPACKAGES";
        /// <summary>
        /// Document-type codes join a document word and a module tag, for example "INVOICE" + "O/E"
        /// gives "INVOICEO/E". The A/R invoice differs only in the module tag.
        /// </summary>
        private const string DOCUMENTTYPE_OE_INVOICE = "INVOICEO/E";
        private const string DOCUMENTTYPE_AR_INVOICE = "INVOICEA/R";
        private const string DOCUMENTTYPE_OE_CREDITDEBIT = "CREDIT-DEBITO/E";
        /// <summary>
        /// The O/E order type. The two codes below that start with "ORDERO/E:" and the POACK
        /// statuses extend it after a colon.
        /// </summary>
        private const string DOCUMENTTYPE_OE_ORDER = "ORDERO/E";
        /// <summary>
        /// Type codes without a module tag, unlike the tagged codes around them.
        /// </summary>
        private const string DOCUMENTTYPE_ITEMFULFILLMENT = "ITEMFULFILLMENT";
        private const string DOCUMENTTYPE_PURCHASEORDER = "PURCHASEORDER";
        private const string DOCUMENTTYPE_SALESORDER = "SALESORDER";
        /// <summary>
        /// Subtype codes append ":" and a subtype to a base type. Here "ORDERO/E" + ":" +
        /// "PURCHASEORDERACKNOWLEDGEMENT" gives the acknowledgement code, so a prefix test on
        /// "ORDERO/E:" groups it with the warehouse shipping order.
        /// </summary>
        private const string DOCUMENTTYPE_PO_ACKNOWLEDGEMENT = "ORDERO/E:PURCHASEORDERACKNOWLEDGEMENT";
        /// <summary>
        /// The three ASN codes share the prefix "SHIPMENTO/E:". They pair with ASN_TYPE_NOPACK,
        /// ASN_TYPE_STANDARD and ASN_TYPE_PICKANDPACK through the display strings further down.
        /// </summary>
        private const string DOCUMENTTYPE_ASN = "SHIPMENTO/E:ADVANCESHIPNOTICE";
        private const string DOCUMENTTYPE_ASN_STANDARD = "SHIPMENTO/E:STANDARDPACK";
        private const string DOCUMENTTYPE_ASN_PICKANDPACK = "SHIPMENTO/E:PICKANDPACK";
        private const string DOCUMENTTYPE_WAREHOUSESHIPPINGORDER = "ORDERO/E:WAREHOUSESHIPPINGORDER";
        /// <summary>
        /// Shares its subtype text with DOCUMENTTYPE_WAREHOUSESHIPPINGORDER but uses the
        /// "SHIPMENTO/E" base, so only the part before the colon tells them apart.
        /// </summary>
        private const string DOCUMENTTYPE_SHIPMENT_OE = "SHIPMENTO/E:WAREHOUSESHIPPINGORDER";
        /// <summary>
        /// The P/O purchase order type. The two DOCUMENTSTATUS_PO_* codes extend it after a colon.
        /// </summary>
        private const string DOCUMENTTYPE_PO_PURCHASE_ORDER = "PURCHASEORDERP/O";
        private const string DOCUMENTTYPE_PURCHASEORDERACKNOWLEDGEMENT = "P/OPURCHASEORDERACK";
        private const string DOCUMENTTYPE_PURCHASEORDER_CHANGE = "PURCHASEORDERCHANGE";
        /// <summary>
        /// Shipment codes without a module tag. "SHIPMENT" is a prefix of "SHIPMENTASN" and
        /// "SHIPMENTPNP", so a StartsWith test on it matches all three. Telling them apart needs an
        /// equality test.
        /// </summary>
        private const string DOCUMENTTYPE_SHIPMENT = "SHIPMENT";
        private const string DOCUMENTTYPE_SHIPMENT_ASN = "SHIPMENTASN";
        private const string DOCUMENTTYPE_SHIPMENT_PICKANDPACK = "SHIPMENTPNP";
        /// <summary>
        /// P/O receipt codes. "P/ORECEIPT" is a prefix of "P/ORECEIPTSOPI" and of
        /// "P/ORECEIPT-INVOICE", so only an equality test tells the three apart.
        /// </summary>
        private const string DOCUMENTTYPE_PO_RECEIPT = "P/ORECEIPT";
        private const string DOCUMENTTYPE_PO_RECEIPT_SOPI = "P/ORECEIPTSOPI";
        private const string DOCUMENTTYPE_PO_INVOICE = "P/OINVOICE";
        private const string DOCUMENTTYPE_PO_RECEIPTANDINVOICE = "P/ORECEIPT-INVOICE";
        /// <summary>
        /// The A/P invoice type, paired with the AP0021 view and the APIBH table declared below.
        /// </summary>
        private const string DOCUMENTTYPE_AP_INVOICE = "A/PINVOICE";
        /// <summary>
        /// ASN pack types in mixed case. The XML names for the standard and pick-and-pack cases
        /// differ: "ShipmentASN" and "PickAndPack".
        /// </summary>
        private const string ASN_TYPE_NOPACK = "NoPack";
        private const string ASN_TYPE_STANDARD = "StandardPack";
        private const string ASN_TYPE_PICKANDPACK = "PickAndPack";
        /// <summary>
        /// Display names for each document type. These are readable text with spaces and slashes,
        /// shown to users rather than used as codes.
        /// </summary>
        private const string DOCUMENTTYPE_AR_INVOICE_DISPLAY = "A/R Invoice";
        private const string DOCUMENTTYPE_OE_INVOICE_DISPLAY = "O/E Invoice";
        private const string DOCUMENTTYPE_ORDER_DISPLAY = "O/E Order";
        private const string DOCUMENTTYPE_AR_CREDITNOTE_DISPLAY = "A/R Credit Note";
        private const string DOCUMENTTYPE_AR_DEBITNOTE_DISPLAY = "A/R Debit Note";
        private const string DOCUMENTTYPE_OE_CREDITNOTE_DISPLAY = "O/E Credit Note";
        private const string DOCUMENTTYPE_OE_DEBITNOTE_DISPLAY = "O/E Debit Note";
        private const string DOCUMENTTYPE_PO_PURCHASE_ORDER_DISPLAY = "P/O Purchase Order";
        /// <summary>
        /// ASN display names. "Advance Ship Notice" is a general label alongside the three
        /// pack-specific ones.
        /// </summary>
        private const string DOCUMENTTYPE_ASN_DISPLAY = "Advance Ship Notice";
        private const string DOCUMENTTYPE_ASN_NOPACK_DISPLAY = "No Pack ASN";
        private const string DOCUMENTTYPE_ASN_STANDARD_DISPLAY = "Standard ASN";
        private const string DOCUMENTTYPE_ASN_PICKANDPACK_DISPLAY = "Pick & Pack ASN";
        private const string DOCUMENTTYPE_POACK_DISPLAY = "PO Acknowledgement";
        private const string DOCUMENTTYPE_ITEMRECEIPT_DISPLAY = "Item Receipt";
        private const string DOCUMENTTYPE_BILL_DISPLAY = "Bill";
        private const string DOCUMENTTYPE_PURCHASEORDER_DISPLAY = "Purchase Order";
        /// <summary>
        /// Same text as TRANSACTION_SALES_ORDER above, so both constants yield "Sales Order".
        /// </summary>
        private const string DOCUMENTTYPE_SALESORDER_DISPLAY = "Sales Order";
        private const string DOCUMENTTYPE_WAREHOUSESHIPPINGORDER_DISPLAY = "Warehouse Shipping Order";
        private const string DOCUMENTTYPE_SHIPMENT_OE_DISPLAY = "Shipment O/E";
        private const string DOCUMENTTYPE_SHIPMENT_DISPLAY = "Shipment";
        /// <summary>
        /// Status code meaning no status filter. It has the same text as DAYENDPROCESSEDSTATUS_ALL.
        /// </summary>
        private const string DOCUMENTSTATUS_ALL = "ALL";
        /// <summary>
        /// Credit and debit statuses append ":CREDITNOTE" or ":DEBITNOTE" to a base type. The O/E
        /// pair starts with DOCUMENTTYPE_OE_CREDITDEBIT and the A/R trio with
        /// DOCUMENTTYPE_AR_INVOICE.
        /// </summary>
        private const string DOCUMENTSTATUS_OE_CREDIT_NOTE = "CREDIT-DEBITO/E:CREDITNOTE";
        private const string DOCUMENTSTATUS_OE_DEBIT_NOTE = "CREDIT-DEBITO/E:DEBITNOTE";
        /// <summary>
        /// Appends ":INVOICE" to the A/R invoice type, giving "INVOICEA/R:INVOICE".
        /// </summary>
        private const string DOCUMENTSTATUS_AR_INVOICE = "INVOICEA/R:INVOICE";
        private const string DOCUMENTSTATUS_AR_CREDIT_NOTE = "INVOICEA/R:CREDITNOTE";
        private const string DOCUMENTSTATUS_AR_DEBIT_NOTE = "INVOICEA/R:DEBITNOTE";
        /// <summary>
        /// O/E order statuses take the form type, colon, completion, slash, day-end state.
        /// "INCOMPLETE" contains "COMPLETE", so a Contains("COMPLETE") test matches incomplete
        /// statuses too. Compare whole strings or the segment between ":" and "/".
        /// </summary>
        private const string DOCUMENTSTATUS_OE_POACK_INCOMPLETE_NOTINCLUDED = "ORDERO/E:INCOMPLETE/NOTINCLUDED";
        private const string DOCUMENTSTATUS_OE_POACK_INCOMPLETE_INCLUDED = "ORDERO/E:INCOMPLETE/INCLUDED";
        private const string DOCUMENTSTATUS_OE_POACK_COMPLETE_NOTINCLUDED = "ORDERO/E:COMPLETE/NOTINCLUDED";
        private const string DOCUMENTSTATUS_OE_POACK_COMPLETE_INCLUDED = "ORDERO/E:COMPLETE/INCLUDED";
        /// <summary>
        /// The only order status whose part after the slash is DAYENDPROCESSED, which is the same
        /// text as DAYENDPROCESSEDSTATUS_PROCESSED.
        /// </summary>
        private const string DOCUMENTSTATUS_OE_POACK_COMPLETE_DAYENDPROCESSED = "ORDERO/E:COMPLETE/DAYENDPROCESSED";
        /// <summary>
        /// Shipment statuses mirror the five order statuses, with the "SHIPMENTO/E" base in place
        /// of "ORDERO/E".
        /// </summary>
        private const string DOCUMENTSTATUS_OE_SHIPMENT_INCOMPLETE_NOTINCLUDED = "SHIPMENTO/E:INCOMPLETE/NOTINCLUDED";
        private const string DOCUMENTSTATUS_OE_SHIPMENT_INCOMPLETE_INCLUDED = "SHIPMENTO/E:INCOMPLETE/INCLUDED";
        private const string DOCUMENTSTATUS_OE_SHIPMENT_COMPLETE_NOTINCLUDED = "SHIPMENTO/E:COMPLETE/NOTINCLUDED";
        private const string DOCUMENTSTATUS_OE_SHIPMENT_COMPLETE_INCLUDED = "SHIPMENTO/E:COMPLETE/INCLUDED";
        /// <summary>
        /// As with orders, the DAYENDPROCESSED variant exists only for complete shipments.
        /// </summary>
        private const string DOCUMENTSTATUS_OE_SHIPMENT_COMPLETE_DAYENDPROCESSED = "SHIPMENTO/E:COMPLETE/DAYENDPROCESSED";
        /// <summary>
        /// The purchase-order statuses extend DOCUMENTTYPE_PO_PURCHASE_ORDER ("PURCHASEORDERP/O")
        /// with ":NOTCOMPLETE" or ":COMPLETE".
        /// </summary>
        private const string DOCUMENTSTATUS_PO_NOT_COMPLETE = "PURCHASEORDERP/O:NOTCOMPLETE";
        /// <summary>
        /// "NOTCOMPLETE" contains "COMPLETE", so a Contains test for "COMPLETE" matches both PO
        /// statuses. Only equality or a test on the text after the colon separates them.
        /// </summary>
        private const string DOCUMENTSTATUS_PO_COMPLETE = "PURCHASEORDERP/O:COMPLETE";
        /// <summary>
        /// Day-end filter values. ALL applies no filter, and PROCESSED and OPEN select one side.
        /// </summary>
        private const string DAYENDPROCESSEDSTATUS_ALL = "ALL";
        private const string DAYENDPROCESSEDSTATUS_PROCESSED = "DAYENDPROCESSED";
        private const string DAYENDPROCESSEDSTATUS_OPEN = "OPEN";
        /// <summary>
        /// Names that make up the response document. The root is TcBspFrameworkResponse.
        /// ResponseStatus nodes carry Status, and ResponseData carries a Mode attribute whose XML
        /// mode value is "Xml".
        /// </summary>
        private const string FRAMEWORK_RESPONSE_NODE = "TcBspFrameworkResponse";
        private const string RESPONSE_STATUS_NODE = "ResponseStatus";
        private const string RESPONSE_STATUS = "Status";
        private const string RESPONSE_DATA_MODE_XML = "Xml";
        private const string RESPONSE_DATA_NODE = "ResponseData";
        /// <summary>
        /// Attribute name on ResponseData. RESPONSE_DATA_MODE_XML is the value it is paired with.
        /// </summary>
        private const string RESPONSE_DATA_MODE_ATTRIBUTE = "Mode";
        /// <summary>
        /// Status text for success, written with a space and mixed case, so comparisons must match
        /// "Status OK" exactly.
        /// </summary>
        private const string STATUS_OK = "Status OK";
        /// <summary>
        /// One-placeholder log template. Formatting it with "&lt;Req/&gt;" gives "Framework Request
        /// Xml: &lt;Req/&gt;".
        /// </summary>
        private const string MSG_LOG_FRAMEWORK_REQUEST = "Framework Request Xml: {0}";
        /// <summary>
        /// Fixed session identity values: a handle, an application id, a program name and a version
        /// string. They match the shape of the arguments that ACCPAC.Advantage's Session.Init
        /// takes.
        /// </summary>
        private const string sessionHandle = "";
        private const string appID = "XX";
        private const string programName = "XX1000";
        private const string appVersion = "60A";
        #endregion
        #region Private Variables
        /// <summary>
        /// Readonly, so it can be assigned only here or in a constructor. Until a constructor sets
        /// it, any call through it throws NullReferenceException.
        /// </summary>
        private readonly LogMgr _LogMgr = null;
        /// <summary>
        /// Starts null, so it must be created before any node is added. Adding to it first throws
        /// NullReferenceException.
        /// </summary>
        private List<XmlNode> _ResponseStatusList = null; // Contains the ResponseStatus Nodes appended.
        /// <summary>
        /// Login and company values, which start empty.
        /// </summary>
        private string _userName = "";
        private string _companyID = "";
        /// <summary>
        /// Holds the partner type as text. Its expected values are PARTNERTYPE_CUSTOMER and
        /// PARTNERTYPE_VENDER.
        /// </summary>
        private string _sPartnerType = ""; //track the partner type etter read partner. Nov 5,2009
        /// <summary>
        /// The most recent account id and transaction type, both starting empty.
        /// </summary>
        private string _sLastAcctId = "";
        private string _sLastTxnType = "";
        private string _sItemType = "";
        /// <summary>
        /// Per-instance link into the company data through ACCPAC.Advantage. It is unassigned here,
        /// so it stays null until set.
        /// </summary>
        private DBLink sage300DbLink;
        /// <summary>
        /// Static, so one session is shared by every instance of this class in the process, while
        /// sage300DbLink stays per instance. Replacing or ending it affects all instances, and
        /// concurrent requests on different instances reach the same session.
        /// </summary>
        private static Session sage300Session;
        /// <summary>
        /// Readonly and not assigned here, so it stays null unless a constructor assigns it.
        /// </summary>
        private readonly ConfigSettings _oConfigSettings;
        /// <summary>
        /// Match filter text and range bounds, read against _sMatchCriteria. They start empty.
        /// </summary>
        private string _sMatchSearchString = "";
        private string _sMatchRangeFromName = "";
        private string _sMatchRangeToName = "";
        /// <summary>
        /// Option flags. _bIncludeComponents is the only one that starts true, and every other flag
        /// starts false until a request sets it.
        /// </summary>
        private bool _bCreateQuotes = false;
        private string _sItemValue = "";
        private string _sPriceVerification = "";
        private bool _bIncludeComponents = true;
        private bool _bDuplicatePOCheck = false;
        private bool _bDetailedLogging = false;
        private bool _bRemoveLineItem = false;
        private bool _bUpdateSO = false;
        private bool _bExcludeOnHoldSO = false;
        private bool _bExcludeOnHoldPO = false;
        /// <summary>
        /// Pairs by name with the DISABLELOGOUT key declared further down.
        /// </summary>
        private bool _bDisableLogout = false;
        /// <summary>
        /// Document search inputs kept as strings. Dates, numbers and amounts are not parsed here,
        /// so a malformed value shows up only where it is converted.
        /// </summary>
        private string _sDocumentType = "";
        private string _sDocumentTypeDisplay = "";
        private string _sDocumentStartDate = "";
        private string _sDocumentEndDate = "";
        private string _sDocumentValue = "";
        private string _sPONumberCriteria = "";
        private string _sPONumberValue = "";
        private string _sPONumberStartNumber = "";
        private string _sPONumberEndNumber = "";
        private string _sDocumentCriteria = "";
        private string _sDocumentStartNumber = "";
        /// <summary>
        /// Holds the status filter. The DOCUMENTSTATUS_* codes are its expected values.
        /// </summary>
        private string _sDocumentStatus = "";
        private string _sDocumentEndNumber = "";
        private string _sDocumentAmount = "";
        /// <summary>
        /// Holds the transaction keys as a single string, not a list.
        /// </summary>
        private string _sTransactionKeys = "";
        private string _sExportData = "";
        private string _sInvoiceIds = "";
        /// <summary>
        /// Position in the current transaction sequence, starting at 0, the first index of a
        /// zero-based list.
        /// </summary>
        private int _iCurrentTransactionIndex = 0;
        private string _sTransactionPartner = "";
        private string _sDocumentSavedSearchId = "";
        private string _sDocumentTranId = "";
        private string _sDayEndProcessedStatus = "";
        /// <summary>
        /// Import and receipt lists start null. Each must be created before use, or adding to it
        /// throws NullReferenceException.
        /// </summary>
        private List<ImportDocument> _ImportTransactions = null;
        private List<string> _ReceiptNoList = null;
        private List<string> _RcptInvLineNumberList = null;
        /// <summary>
        /// Holds one of the four LOT_SERIAL_* values that follow. It starts empty, which matches
        /// none of them.
        /// </summary>
        private string _sLotSerialTransType = "";
        /// <summary>
        /// Lot/serial transaction kinds: SHIPMENT, ORDER, CREDITDEBIT and INVOICE. "SHIPMENT" has
        /// the same text as DOCUMENTTYPE_SHIPMENT.
        /// </summary>
        private const string LOT_SERIAL_SHIPMENT = "SHIPMENT";
        private const string LOT_SERIAL_ORDER = "ORDER";
        private const string LOT_SERIAL_CREDITDEBIT = "CREDITDEBIT";
        private const string LOT_SERIAL_INVOICE = "INVOICE";
        /// <summary>
        /// Per-document-kind table structure slots, one each for A/R invoice, O/E invoice, O/E
        /// credit/debit, sales order, shipment and purchase order. All start null, so each must be
        /// filled before its first use.
        /// </summary>
        private TableStructure _arInvoiceStructure = null;
        private TableStructure _oeInvoiceStructure = null;
        private TableStructure _oeCreditDebitStructure = null;
        private TableStructure _oeSalesOrderStructure = null;
        private TableStructure _oeShipmentStructure = null;
        private TableStructure _poPurchaseOrderStructure = null;
        /// <summary>
        /// Expected-ship-date filter values kept as text, paired with the EXPSHIPDATE keys.
        /// </summary>
        private string _ExpShipDateStartDate = "";
        private string _ExpShipDateEndDate = "";
        private string _ExpShipDateOptional = "";
        /// <summary>
        /// Location values, paired with the LOCATION and LOCATION_I keys.
        /// </summary>
        private string _sLocation = "";
        private string _sLocation_i = "";
        private string _sCategory = "";
        private string _sType = "";
        /// <summary>
        /// Item query values paired with the SUMQTY, PRICELISTCODE, INVENTORYTYPE, INTERVAL and
        /// DATEOFFSET keys below. Interval and offset are strings, so any arithmetic needs a parse
        /// first.
        /// </summary>
        private string _sSumQty = "";
        private string _sPriceListCode = "";
        private string _sInventoryType = "";
        private string _sInterval = "";
        private string _sOffset = "";
        #endregion
        #region OE Sage Table Names.
        // OE tables.
        private const string SAGE300VIEW_OE0100_Posting_Journals___Details = "OE0100";
        /// <summary>
        /// View ids, the identifiers ACCPAC.Advantage's DBLink.OpenView takes. Each constant's name
        /// restates its id and adds a description. Changing the id text opens a different view.
        /// </summary>
        private const string SAGE300VIEW_OE0105_Posting_Journals___Detail_Details = "OE0105";
        private const string SAGE300VIEW_OE0110_Posting_Jnls_Detail_Opt_Fields = "OE0110";
        private const string SAGE300VIEW_OE0120_Posting_Journals = "OE0120";
        private const string SAGE300VIEW_OE0123_Posting_Journals_Optional_Fields = "OE0123";
        private const string SAGE300VIEW_OE0140_CrdDbn_CommentsInstructions = "OE0140";
        private const string SAGE300VIEW_OE0160_Invoice_CommentsInstructions = "OE0160";
        private const string SAGE300VIEW_OE0180_Order_CommentsInstructions = "OE0180";
        private const string SAGE300VIEW_OE0190_Shipment_CommentsInstructions = "OE0190";
        private const string SAGE300VIEW_OE0200_Commissions = "OE0200";
        /// <summary>
        /// Credit/debit detail views, in the OE0220 to OE0227 range, listed by role rather than
        /// numeric order: BOM, kitting, lots, optional fields and serials.
        /// </summary>
        private const string SAGE300VIEW_OE0220_CreditDebit_Details = "OE0220";
        private const string SAGE300VIEW_OE0223_CreditDebit_BOM_Details = "OE0223";
        private const string SAGE300VIEW_OE0222_CreditDebit_Kitting_Details = "OE0222";
        private const string SAGE300VIEW_OE0225_CreditDebit_Kitting_Detail_Lot_Numbers = "OE0225";
        private const string SAGE300VIEW_OE0224_CreditDebit_Kitting_Serial_Nos = "OE0224";
        private const string SAGE300VIEW_OE0226_CreditDebit_Detail_Lot_Numbers = "OE0226";
        private const string SAGE300VIEW_OE0221_CreditDebit_Detail_Opt_Fields = "OE0221";
        private const string SAGE300VIEW_OE0227_CreditDebit_Detail_Serial_Nos = "OE0227";
        private const string SAGE300VIEW_OE0240_CreditDebit_Notes = "OE0240";
        private const string SAGE300VIEW_OE0242_CreditDebit_Note_Opt_Fields = "OE0242";
        private const string SAGE300VIEW_OE0272_GL_Reference_Integration = "OE0272";
        private const string SAGE300VIEW_OE0278_Invoice_Prepayments = "OE0278";
        private const string SAGE300VIEW_OE0310_Invoice_Lot_For_DEP = "OE0310";
        private const string SAGE300VIEW_OE0313_Invoice_Serial_For_DEP = "OE0313";
        /// <summary>
        /// Invoice detail views, OE0400 to OE0407, following the same role layout as the
        /// credit/debit group.
        /// </summary>
        private const string SAGE300VIEW_OE0400_Invoice_Details = "OE0400";
        private const string SAGE300VIEW_OE0403_Invoice_BOM_Details = "OE0403";
        private const string SAGE300VIEW_OE0402_Invoice_Kitting_Details = "OE0402";
        private const string SAGE300VIEW_OE0405_Invoice_Kitting_Detail_Lot_Numbers = "OE0405";
        private const string SAGE300VIEW_OE0404_Invoice_Kitting_Serial_Numbers = "OE0404";
        private const string SAGE300VIEW_OE0406_Invoice_Detail_Lot_Numbers = "OE0406";
        private const string SAGE300VIEW_OE0401_Invoice_Detail_Optional_Fields = "OE0401";
        private const string SAGE300VIEW_OE0407_Invoice_Detail_Serial_Numbers = "OE0407";
        /// <summary>
        /// Invoice header-level views. OE0427 links several shipments to one invoice.
        /// </summary>
        private const string SAGE300VIEW_OE0420_Invoices = "OE0420";
        private const string SAGE300VIEW_OE0422_Invoice_Optional_Fields = "OE0422";
        private const string SAGE300VIEW_OE0427_Multiple_Shipments_to_Invoice = "OE0427";
        private const string SAGE300VIEW_OE0440_Miscellaneous_Charges = "OE0440";
        private const string SAGE300VIEW_OE0450_Misc_Charge_Optional_Fields = "OE0450";
        private const string SAGE300VIEW_OE0460_Miscellaneous_Charge_Taxes = "OE0460";
        private const string SAGE300VIEW_OE0465_E_mail_Messages = "OE0465";
        private const string SAGE300VIEW_OE0470_Optional_Fields = "OE0470";
        private const string SAGE300VIEW_OE0475_Optional_Field_Locations = "OE0475";
        private const string SAGE300VIEW_OE0480_OE_Options = "OE0480";
        /// <summary>
        /// Order detail views, OE0500 to OE0508. Their layout matches the invoice detail group.
        /// </summary>
        private const string SAGE300VIEW_OE0500_Order_Details = "OE0500";
        private const string SAGE300VIEW_OE0503_Order_BOM_Details = "OE0503";
        private const string SAGE300VIEW_OE0502_Order_Kitting_Details = "OE0502";
        private const string SAGE300VIEW_OE0506_Order_Kitting_Detail_Lot_Numbers = "OE0506";
        private const string SAGE300VIEW_OE0504_Order_Kitting_Serial_Numbers = "OE0504";
        private const string SAGE300VIEW_OE0507_Order_Detail_Lot_Numbers = "OE0507";
        private const string SAGE300VIEW_OE0501_Order_Detail_Optional_Fields = "OE0501";
        private const string SAGE300VIEW_OE0508_Order_Detail_Serial_Numbers = "OE0508";
        /// <summary>
        /// Order header views. OE0521 covers pending shipments and OE0526 orders from quotes.
        /// </summary>
        private const string SAGE300VIEW_OE0520_Orders = "OE0520";
        private const string SAGE300VIEW_OE0521_Pending_Shipments = "OE0521";
        private const string SAGE300VIEW_OE0522_Order_Optional_Fields = "OE0522";
        private const string SAGE300VIEW_OE0526_Order_from_Quotes = "OE0526";
        private const string SAGE300VIEW_OE0530_Order_Prepayments = "OE0530";
        private const string SAGE300VIEW_OE0535_Order_Pre_Authorization = "OE0535";
        private const string SAGE300VIEW_OE0540_Templates = "OE0540";
        /// <summary>
        /// OE0127 is listed here among the order views despite its lower number.
        /// </summary>
        private const string SAGE300VIEW_OE0127_Preauthorized_Payment_Details = "OE0127";
        private const string SAGE300VIEW_OE0620_Posted_Prepayments = "OE0620";
        private const string SAGE300VIEW_OE0622_Posted_Prepayment_Details = "OE0622";
        private const string SAGE300VIEW_OE0637_Promote_Quote_to_Order_Details = "OE0637";
        private const string SAGE300VIEW_OE0638_Promote_Quote_to_Order_Header = "OE0638";
        private const string SAGE300VIEW_OE0634_Restart = "OE0634";
        /// <summary>
        /// Cost-to-clear views for shipments, OE0681 to OE0689, with lots and serials for plain and
        /// kitting lines.
        /// </summary>
        private const string SAGE300VIEW_OE0683_Shipment_Cost_To_Clear_Details = "OE0683";
        private const string SAGE300VIEW_OE0688_Shipment_Cost_To_Clear_Details_of_Details = "OE0688";
        private const string SAGE300VIEW_OE0689_Shipment_Cost_To_Clear_Kitting_Lots = "OE0689";
        private const string SAGE300VIEW_OE0687_Shipment_Cost_To_Clear_Kitting_Serials = "OE0687";
        private const string SAGE300VIEW_OE0686_Shipment_Cost_To_Clear_Lots = "OE0686";
        private const string SAGE300VIEW_OE0681_Shipment_Cost_To_Clear_Serials = "OE0681";
        private const string SAGE300VIEW_OE0684_Shipment_Cost_To_Clear = "OE0684";
        private const string SAGE300VIEW_OE0685_Sales_History_Details = "OE0685";
        private const string SAGE300VIEW_OE0690_Sales_History = "OE0690";
        /// <summary>
        /// Shipment detail view. Its id also appears inside FRAMEWORK_PARAM_GET_OE0691_SOPI.
        /// </summary>
        private const string SAGE300VIEW_OE0691_Shipment_Details = "OE0691";
        private const string SAGE300VIEW_OE0705_Shipment_BOM_Details = "OE0705";
        private const string SAGE300VIEW_OE0703_Shipment_Kitting_Details = "OE0703";
        private const string SAGE300VIEW_OE0707_Shipment_Kitting_Detail_Lot_Numbers = "OE0707";
        private const string SAGE300VIEW_OE0706_Shipment_Kitting_Serial_Numbers = "OE0706";
        private const string SAGE300VIEW_OE0708_Shipment_Detail_Lot_Numbers = "OE0708";
        private const string SAGE300VIEW_OE0702_Shipment_Detail_Optional_Fields = "OE0702";
        private const string SAGE300VIEW_OE0709_Shipment_Detail_Serial_Numbers = "OE0709";
        /// <summary>
        /// Shipment header view. OE0694 links several orders to one shipment.
        /// </summary>
        private const string SAGE300VIEW_OE0692_Shipments = "OE0692";
        private const string SAGE300VIEW_OE0704_Shipment_Optional_Fields = "OE0704";
        private const string SAGE300VIEW_OE0694_Multiple_Orders_to_Shipment = "OE0694";
        private const string SAGE300VIEW_OE0710_Shipment_Prepayments = "OE0710";
        /// <summary>
        /// Day-end views for shipments, covering details, lots and serials.
        /// </summary>
        private const string SAGE300VIEW_OE0697_Shipment_Day_End_Details = "OE0697";
        private const string SAGE300VIEW_OE0699_Shipment_Day_End_Details_of_Details = "OE0699";
        private const string SAGE300VIEW_OE0675_Shipment_Day_End_Kitting_Lots = "OE0675";
        private const string SAGE300VIEW_OE0676_Shipment_Day_End_Kitting_Serials = "OE0676";
        private const string SAGE300VIEW_OE0670_Shipment_Day_End_Lots = "OE0670";
        private const string SAGE300VIEW_OE0671_Shipment_Day_End_Serials = "OE0671";
        private const string SAGE300VIEW_OE0698_Shipments_Day_End = "OE0698";
        private const string SAGE300VIEW_OE0700_Sales_Statistics = "OE0700";
        /// <summary>
        /// Payment schedule views for invoices, orders and shipments, plus the ship-via codes view.
        /// </summary>
        private const string SAGE300VIEW_OE0720_Invoice_Payment_Schedules = "OE0720";
        private const string SAGE300VIEW_OE0740_Order_Payment_Schedules = "OE0740";
        private const string SAGE300VIEW_OE0745_Shipment_Payment_Schedules = "OE0745";
        private const string SAGE300VIEW_OE0760_Ship_Via_Codes = "OE0760";
        #endregion
        #region PO Sage Table Names
        //PO Tables
        private const string SAGE300VIEW_PO0620_PURCHASE_ORDER = "PO0620";
        /// <summary>
        /// P/O view ids. PO0620 is the header, and the detail, comments, requisitions and
        /// optional-field views hang off it.
        /// </summary>
        private const string SAGE300VIEW_PO0630_PO_Details = "PO0630";
        private const string SAGE300VIEW_PO0610_PO_Comments = "PO0610";
        private const string SAGE300VIEW_PO0632_PO_Requisitions = "PO0632";
        private const string SAGE300VIEW_PO0623_PO_Optional_Fields = "PO0623";
        private const string SAGE300VIEW_PO0633_PO_Detail_Optional_Fields = "PO0633";
        /// <summary>
        /// Receipt views. TH0000 sits with them but carries a TH module id rather than a PO one.
        /// </summary>
        private const string SAGE300VIEW_PO0700_RECEIPTS_HEADER = "PO0700";
        private const string SAGE300VIEW_PO0710_RECEIPTS_DETAIL = "PO0710";
        private const string SAGE300VIEW_PO0789_RECEIPTS_LOTS = "PO0789";
        private const string SAGE300VIEW_PO0780_RECEIPTS_SERIALS = "PO0780";
        private const string SAGE300VIEW_PO0717_RECEIPTS_LINE_OPTIONAL_FIELDS = "PO0717";
        private const string SAGE300VIEW_PO0696_RECEIPTS_COST_DISTRIBUTION = "PO0696";
        private const string SAGE300VIEW_PO0718_RECEIPTS_VENDORS = "PO0718";
        private const string SAGE300VIEW_PO0714_RECEIPTS_ADDITIONAL_COST = "PO0714";
        private const string SAGE300VIEW_PO0703_RECEIPTS_OPTIONAL_FIELDS = "PO0703";
        private const string SAGE300VIEW_TH0000_RECEIPTS_PACKAGE = "TH0000";
        //I VIEWS - PO Invoices
        private const string SAGE300VIEW_PO0420_INVOICES_HEADER = "PO0420";
        /// <summary>
        /// P/O invoice views, with the header PO0420 and detail PO0430.
        /// </summary>
        private const string SAGE300VIEW_PO0430_INVOICES_DETAIL = "PO0430";
        private const string SAGE300VIEW_PO0433_INVOICES_LINE_OPTIONAL_FIELD = "PO0433";
        private const string SAGE300VIEW_PO0416_INVOICES_COMMENTS = "PO0416";
        private const string SAGE300VIEW_PO0440_INVOICES_ADDITIONAL_COST = "PO0440";
        private const string SAGE300VIEW_PO0436_INVOICES_PAYMENT_SCHEDULE = "PO0436";
        private const string SAGE300VIEW_PO0438_INVOICES_RECEIPTS = "PO0438";
        private const string SAGE300VIEW_PO0419_INVOICES_FUNCTIONS = "PO0419";
        private const string SAGE300VIEW_PO0444_INVOICES_ADDITIONAL_COST_SUPERVISOR = "PO0444";
        private const string SAGE300VIEW_PO0423_INVOICES_OPTIONAL_FIELDS = "PO0423";
        //APINVOICES VIEWS
        private const string SAGE300VIEW_AP0020_APINVOICES_BATCH = "AP0020";
        /// <summary>
        /// A/P invoice views. AP0020 is the batch, AP0021 the header and AP0022 the detail.
        /// </summary>
        private const string SAGE300VIEW_AP0021_APINVOICES_HEADER = "AP0021";
        private const string SAGE300VIEW_AP0022_APINVOICES_DETAIL = "AP0022";
        private const string SAGE300VIEW_AP0023_APINVOICES_PAYMENT_SCHEDULE = "AP0023";
        private const string SAGE300VIEW_AP0401_APINVOICES_DETAIL_OPTIONAL_FIELDS = "AP0401";
        private const string SAGE300VIEW_AP0402_APINVOICES_OPTIONAL_FIELDS = "AP0402";
        #endregion
        #region AR Sage Table Names
        // Views : AR Tables.
        private const string SAGE300VIEW_AR0460_Payment_Advices = "AR0460";
        /// <summary>
        /// A/R view ids, named the same way as the O/E and P/O groups.
        /// </summary>
        private const string SAGE300VIEW_AR0125_Aged_Documents = "AR0125";
        private const string SAGE300VIEW_AR0041_Receipt_and_Adjustment_Batches = "AR0041";
        private const string SAGE300VIEW_AR0021_Customer_Comments = "AR0021";
        private const string SAGE300VIEW_AR0094_Comment_Types = "AR0094";
        private const string SAGE300VIEW_AR0022_Customer_Statistics = "AR0022";
        private const string SAGE300VIEW_AR0023_Ship_To_Locations = "AR0023";
        private const string SAGE300VIEW_AR0412_Ship_To_Locations_Optional_Field_Values = "AR0412";
        /// <summary>
        /// The customer view. XML_CUSTOMER further down has the same text, "AR0024".
        /// </summary>
        private const string SAGE300VIEW_AR0024_Customers = "AR0024";
        private const string SAGE300VIEW_AR0400_Customer_Optional_Field_Values = "AR0400";
        private const string SAGE300VIEW_AR0138_Days_Receivable_Outstanding_Processor = "AR0138";
        private const string SAGE300VIEW_AR0008_Dunning_Messages = "AR0008";
        private const string SAGE300VIEW_AR0146_G_L_Reference_Integration = "AR0146";
        private const string SAGE300VIEW_AR0025_Customer_Groups = "AR0025";
        private const string SAGE300VIEW_AR0410_Customer_Group_Optional_Field_Values = "AR0410";
        private const string SAGE300VIEW_AR0026_Customer_Group_Statistics = "AR0026";
        private const string SAGE300VIEW_AR0031_Invoice_Batches = "AR0031";
        /// <summary>
        /// A/R invoice views: the batch AR0031, the header AR0032, the detail AR0033 and the
        /// related schedule and comment views.
        /// </summary>
        private const string SAGE300VIEW_AR0033_Invoice_Details = "AR0033";
        private const string SAGE300VIEW_AR0401_Invoice_Detail_Optional_Fields = "AR0401";
        private const string SAGE300VIEW_AR0032_Invoices = "AR0032";
        private const string SAGE300VIEW_AR0402_Invoice_Optional_Fields = "AR0402";
        private const string SAGE300VIEW_AR0034_Invoice_Payment_Schedules = "AR0034";
        private const string SAGE300VIEW_AR0035_Invoice_Detail_Comments = "AR0035";
        private const string SAGE300VIEW_AR0057_Integrity_Checker = "AR0057";
        private const string SAGE300VIEW_AR0009_Item_Pricing = "AR0009";
        private const string SAGE300VIEW_AR0010_Items = "AR0010";
        private const string SAGE300VIEW_AR0027_Item_Statistics = "AR0027";
        private const string SAGE300VIEW_AR0011_Item_Tax_Classes = "AR0011";
        private const string SAGE300VIEW_AR0204_Job_Costing_Transactions = "AR0204";
        private const string SAGE300VIEW_AR0120_E_mail_Messages = "AR0120";
        private const string SAGE300VIEW_AR0028_National_Accounts = "AR0028";
        private const string SAGE300VIEW_AR0411_National_Account_Optional_Field_Values = "AR0411";
        private const string SAGE300VIEW_AR0029_National_Account_Statistics = "AR0029";
        /// <summary>
        /// Open document views and their details, optional fields and payments.
        /// </summary>
        private const string SAGE300VIEW_AR0036_Documents = "AR0036";
        private const string SAGE300VIEW_AR0200_Open_Document_Details = "AR0200";
        private const string SAGE300VIEW_AR0515_Open_Doc__Detail_Optional_Fields = "AR0515";
        private const string SAGE300VIEW_AR0088_Document_Detail_Payments = "AR0088";
        private const string SAGE300VIEW_AR0403_Open_Document_Optional_Fields = "AR0403";
        private const string SAGE300VIEW_AR0038_Document_Payments = "AR0038";
        private const string SAGE300VIEW_AR0037_Document_Sched__Payments = "AR0037";
        private const string SAGE300VIEW_AR0500_Optional_Fields = "AR0500";
        private const string SAGE300VIEW_AR0501_Optional_Field_Locations = "AR0501";
        private const string SAGE300VIEW_AR0503_Function_Parameters_Detail = "AR0503";
        private const string SAGE300VIEW_AR0504_Function_Parameters_Header = "AR0504";
        private const string SAGE300VIEW_AR0407_Posting_Journal_Details = "AR0407";
        private const string SAGE300VIEW_AR0413_Posting_Journal_Detail_Optional_Fields = "AR0413";
        private const string SAGE300VIEW_AR0408_Posting_Journal_Entries = "AR0408";
        private const string SAGE300VIEW_AR0414_Posting_Journal_Entry_Optional_Fields = "AR0414";
        private const string SAGE300VIEW_AR0409_Posting_Journals = "AR0409";
        private const string SAGE300VIEW_AR0061_Create_Open_Document_List = "AR0061";
        private const string SAGE300VIEW_AR0062_Posting_Error_Messages = "AR0062";
        private const string SAGE300VIEW_AR0012_Payment_Codes = "AR0012";
        private const string SAGE300VIEW_AR0139_Payments = "AR0139";
        /// <summary>
        /// Options views AR0001 to AR0006, one per option area.
        /// </summary>
        private const string SAGE300VIEW_AR0001_Company_Options = "AR0001";
        private const string SAGE300VIEW_AR0002_Invoicing_Options = "AR0002";
        private const string SAGE300VIEW_AR0003_Receipt_and_Adjustment_Options = "AR0003";
        private const string SAGE300VIEW_AR0004_Statement_Processing_Options = "AR0004";
        private const string SAGE300VIEW_AR0005_Customer_and_Ship_To_Options = "AR0005";
        private const string SAGE300VIEW_AR0006_G_L_Integration_Options = "AR0006";
        private const string SAGE300VIEW_AR0013_Account_Sets = "AR0013";
        private const string SAGE300VIEW_AR0014_Billing_Cycles = "AR0014";
        private const string SAGE300VIEW_AR0015_Distribution_Codes = "AR0015";
        /// <summary>
        /// Refund views, AR0140 to AR0145.
        /// </summary>
        private const string SAGE300VIEW_AR0140_Refund_Batches = "AR0140";
        private const string SAGE300VIEW_AR0142_Refund_Details = "AR0142";
        private const string SAGE300VIEW_AR0145_Refund_Detail_Jobs = "AR0145";
        private const string SAGE300VIEW_AR0141_Refund_Entries = "AR0141";
        private const string SAGE300VIEW_AR0143_Refund_Optional_Fields = "AR0143";
        private const string SAGE300VIEW_AR0054_Receipt_G_L_Distributions = "AR0054";
        private const string SAGE300VIEW_AR0040_Posted_Receipts = "AR0040";
        private const string SAGE300VIEW_AR0078_Restart = "AR0078";
        private const string SAGE300VIEW_AR0016_Terms_Codes = "AR0016";
        private const string SAGE300VIEW_AR0017_Terms_Payment_Schedules = "AR0017";
        private const string SAGE300VIEW_AR0311_Retainage_Open_Documents = "AR0311";
        private const string SAGE300VIEW_AR0079_Revaluation_Details = "AR0079";
        private const string SAGE300VIEW_AR0089_Revaluation_History = "AR0089";
        private const string SAGE300VIEW_AR0415_Revaluation_Optional_Fields = "AR0415";
        private const string SAGE300VIEW_AR0018_Salespersons = "AR0018";
        private const string SAGE300VIEW_AR0046_Recurring_Charges = "AR0046";
        private const string SAGE300VIEW_AR0405_Recurring_Charge_Optional_Fields = "AR0405";
        private const string SAGE300VIEW_AR0047_Recurring_Charge_Details = "AR0047";
        private const string SAGE300VIEW_AR0404_Rec__Charge_Detail_Opt__Fields = "AR0404";
        private const string SAGE300VIEW_AR0420_Selected_customers = "AR0420";
        private const string SAGE300VIEW_AR0190_Generated_Labels = "AR0190";
        private const string SAGE300VIEW_AR0097_Select_Lists = "AR0097";
        private const string SAGE300VIEW_AR0030_Salesperson_Statistics = "AR0030";
        private const string SAGE300VIEW_AR0111_Reprint_Statement_Customers = "AR0111";
        private const string SAGE300VIEW_AR0506_Customer_Statement_Optional_Fields = "AR0506";
        private const string SAGE300VIEW_AR0114_Reprint_Statement_NAT_Customers = "AR0114";
        private const string SAGE300VIEW_AR0112_Reprint_Statement_Customer_Invoices = "AR0112";
        private const string SAGE300VIEW_AR0507_Statement_Customer_Invoice_Optional_Fields = "AR0507";
        private const string SAGE300VIEW_AR0113_Reprint_Statement_Customer_Receipts = "AR0113";
        private const string SAGE300VIEW_AR0110_Reprint_Statement_Header = "AR0110";
        private const string SAGE300VIEW_AR0019_Interest_Rates_by_Currency = "AR0019";
        private const string SAGE300VIEW_AR0020_Interest_Profiles = "AR0020";
        private const string SAGE300VIEW_AR0170_Advance_Credits = "AR0170";
        private const string SAGE300VIEW_AR0043_Miscellaneous_Receipts = "AR0043";
        private const string SAGE300VIEW_AR0044_Applied_Receipts_Adjustments = "AR0044";
        /// <summary>
        /// Receipt and adjustment views and their optional fields and distributions.
        /// </summary>
        private const string SAGE300VIEW_AR0042_Receipts_Adjustments = "AR0042";
        private const string SAGE300VIEW_AR0406_Receipt_Adjustment_Optional_Fields = "AR0406";
        private const string SAGE300VIEW_AR0045_Adjustment_G_L_Distributions = "AR0045";
        private const string SAGE300VIEW_AR0096_Unposted_Details = "AR0096";
        private const string SAGE300VIEW_AR0095_Unposted_Entries = "AR0095";
        /// <summary>
        /// The last of the A/R view ids.
        /// </summary>
        private const string SAGE300VIEW_AR0081_Update_Recurring_Chrgs_Instrns = "AR0081";
        #endregion    
        #region IC Sage Table Names
        // I TABLES.
        private const string SAGE300TABLE_ICITEM_IC0310_Items = "ICITEM";
        /// <summary>
        /// Builds a SQL datetime from the item's audit columns. AUDTDATE is read as an eight-digit
        /// YYYYMMDD number and cut into 'YYYY/MM/DD'. AUDTTIME has two digits after the seconds
        /// that are dropped, so its digit count depends on the hour. At 10000000 or above the hour
        /// has two digits: 13052100 gives 13:05:21. Below that 100000000 is added first, so the
        /// digits after the leading 1 always hold two for the hour: 9052100 gives 09:05:21 and
        /// 52100 gives 00:05:21. The threshold and substring offsets must change together, or
        /// every time is cut at the wrong position. The text is raw SQL with embedded CRLFs, so it
        /// is only valid where a SQL expression is expected.
        /// </summary>
        private const string SAGE300TABLE_ICITEM_AUDIT_DATETIME = "(case \r\nwhen ICITEM.AUDTTIME>=10000000\r\nthen cast(SUBSTRING(((CAST(ICITEM.AUDTDATE AS varchar))),1,4) +'/'+SUBSTRING(((CAST(ICITEM.AUDTDATE AS varchar))),5,2) +'/'+SUBSTRING(((CAST(ICITEM.AUDTDATE AS varchar))),7,2)+' '+SUBSTRING(((CAST(ICITEM.AUDTTIME AS varchar))),1,2)+':'+SUBSTRING(((CAST(ICITEM.AUDTTIME AS varchar))),3,2)+':'+SUBSTRING(((CAST(ICITEM.AUDTTIME AS varchar))),5,2) as datetime)\r\nelse cast(SUBSTRING(((CAST(ICITEM.AUDTDATE AS varchar))),1,4) +'/'+SUBSTRING(((CAST(ICITEM.AUDTDATE AS varchar))),5,2) +'/'+SUBSTRING(((CAST(ICITEM.AUDTDATE AS varchar))),7,2)+' '+SUBSTRING(((CAST(ICITEM.AUDTTIME + 100000000 AS varchar))),2,2)+':'+SUBSTRING(((CAST(ICITEM.AUDTTIME + 100000000 AS varchar))),4,2)+':'+SUBSTRING(((CAST(ICITEM.AUDTTIME + 100000000 AS varchar))),6,2) as datetime)\r\nend)";
        #endregion
        #region OE Sage Table Names
        // OE tables.
        private const string SAGE300TABLE_OEAUDD_OE0100_Posting_Journals_Details = "OEAUDD";
        /// <summary>
        /// Database table names. Each constant's name carries the table name and the view id it
        /// pairs with, so SAGE300TABLE_OEORDH_OE0520_Orders sits beside SAGE300VIEW_OE0520_Orders.
        /// These are plain identifiers, the form the SQL text in SAGE300TABLE_ICITEM_AUDIT_DATETIME
        /// uses for ICITEM.
        /// </summary>
        private const string SAGE300TABLE_OEAUDDD_OE0105_Posting_Journals_DetailDetails = "OEAUDDD";
        private const string SAGE300TABLE_OEAUDDP_OE0110_Posting_Jnls_Detail_Opt_Fields = "OEAUDDP";
        private const string SAGE300TABLE_OEAUDH_OE0120_Posting_Journals = "OEAUDH";
        private const string SAGE300TABLE_OEAUDHP_OE0123_Posting_Journals_Optional_Fields = "OEAUDHP";
        private const string SAGE300TABLE_OECOINC_OE0140_Crd_Dbn_Comments_Instructions = "OECOINC";
        private const string SAGE300TABLE_OECOINI_OE0160_Invoice_Comments_Instructions = "OECOINI";
        private const string SAGE300TABLE_OECOINO_OE0180_Order_Comments_Instructions = "OECOINO";
        private const string SAGE300TABLE_OECOINS_OE0190_Shipment_Comments_Instructions = "OECOINS";
        private const string SAGE300TABLE_OECOMM_OE0200_Commissions = "OECOMM";
        /// <summary>
        /// Credit/debit tables, OECRD*. The suffix letters follow the view roles, for example
        /// OECRDDL for detail lots and OECRDDS for detail serials.
        /// </summary>
        private const string SAGE300TABLE_OECRDD_OE0220_Credit_Debit_Details = "OECRDD";
        private const string SAGE300TABLE_OECRDDB_OE0223_Credit_Debit_BOM_Details = "OECRDDB";
        private const string SAGE300TABLE_OECRDDD_OE0222_Credit_Debit_Kitting_Details = "OECRDDD";
        private const string SAGE300TABLE_OECRDDDL_OE0225_Credit_Debit_Kitting_Detail_Lot_Numbers = "OECRDDDL";
        private const string SAGE300TABLE_OECRDDDS_OE0224_Credit_Debit_Kitting_Serial_Nos = "OECRDDDS";
        private const string SAGE300TABLE_OECRDDL_OE0226_Credit_Debit_Detail_Lot_Numbers = "OECRDDL";
        private const string SAGE300TABLE_OECRDDO_OE0221_Credit_Debit_Detail_Opt_Fields = "OECRDDO";
        private const string SAGE300TABLE_OECRDDS_OE0227_Credit_Debit_Detail_Serial_Nos = "OECRDDS";
        private const string SAGE300TABLE_OECRDH_OE0240_Credit_Debit_Notes = "OECRDH";
        private const string SAGE300TABLE_OECRDHO_OE0242_Credit_Debit_Note_Opt_Fields = "OECRDHO";
        private const string SAGE300TABLE_OEGLREF_OE0272_G_L_Reference_Integration = "OEGLREF";
        private const string SAGE300TABLE_OEINPP_OE0278_Invoice_Prepayments = "OEINPP";
        private const string SAGE300TABLE_OEINTL_OE0310_Invoice_Lot_For_DEP = "OEINTL";
        private const string SAGE300TABLE_OEINTS_OE0313_Invoice_Serial_For_DEP = "OEINTS";
        /// <summary>
        /// Invoice tables, OEINV*, laid out like the credit/debit set.
        /// </summary>
        private const string SAGE300TABLE_OEINVD_OE0400_Invoice_Details = "OEINVD";
        private const string SAGE300TABLE_OEINVDB_OE0403_Invoice_BOM_Details = "OEINVDB";
        private const string SAGE300TABLE_OEINVDD_OE0402_Invoice_Kitting_Details = "OEINVDD";
        private const string SAGE300TABLE_OEINVDDL_OE0405_Invoice_Kitting_Detail_Lot_Numbers = "OEINVDDL";
        private const string SAGE300TABLE_OEINVDDS_OE0404_Invoice_Kitting_Serial_Numbers = "OEINVDDS";
        private const string SAGE300TABLE_OEINVDL_OE0406_Invoice_Detail_Lot_Numbers = "OEINVDL";
        private const string SAGE300TABLE_OEINVDO_OE0401_Invoice_Detail_Optional_Fields = "OEINVDO";
        private const string SAGE300TABLE_OEINVDS_OE0407_Invoice_Detail_Serial_Numbers = "OEINVDS";
        private const string SAGE300TABLE_OEINVH_OE0420_Invoices = "OEINVH";
        private const string SAGE300TABLE_OEINVHO_OE0422_Invoice_Optional_Fields = "OEINVHO";
        private const string SAGE300TABLE_OEINVR_OE0427_Multiple_Shipments_to_Invoice = "OEINVR";
        private const string SAGE300TABLE_OEMISC_OE0440_Miscellaneous_Charges = "OEMISC";
        private const string SAGE300TABLE_OEMISCO_OE0450_Misc_Charge_Optional_Fields = "OEMISCO";
        private const string SAGE300TABLE_OEMISCT_OE0460_Miscellaneous_Charge_Taxes = "OEMISCT";
        private const string SAGE300TABLE_OEMSG_OE0465_Email_Messages = "OEMSG";
        private const string SAGE300TABLE_OEOFD_OE0470_Optional_Fields = "OEOFD";
        private const string SAGE300TABLE_OEOFH_OE0475_Optional_Field_Locations = "OEOFH";
        private const string SAGE300TABLE_OEOPT_OE0480_O_E_Options = "OEOPT";
        /// <summary>
        /// Order tables, OEORD*, laid out like the invoice set.
        /// </summary>
        private const string SAGE300TABLE_OEORDD_OE0500_Order_Details = "OEORDD";
        private const string SAGE300TABLE_OEORDDB_OE0503_Order_BOM_Details = "OEORDDB";
        private const string SAGE300TABLE_OEORDDD_OE0502_Order_Kitting_Details = "OEORDDD";
        private const string SAGE300TABLE_OEORDDDL_OE0506_Order_Kitting_Detail_Lot_Numbers = "OEORDDDL";
        private const string SAGE300TABLE_OEORDDDS_OE0504_Order_Kitting_Serial_Numbers = "OEORDDDS";
        private const string SAGE300TABLE_OEORDDL_OE0507_Order_Detail_Lot_Numbers = "OEORDDL";
        private const string SAGE300TABLE_OEORDDO_OE0501_Order_Detail_Optional_Fields = "OEORDDO";
        private const string SAGE300TABLE_OEORDDS_OE0508_Order_Detail_Serial_Numbers = "OEORDDS";
        /// <summary>
        /// OEORDH and OEORDH1 both carry the view id OE0520 in their constant names.
        /// </summary>
        private const string SAGE300TABLE_OEORDH_OE0520_Orders = "OEORDH";
        private const string SAGE300TABLE_OEORDH1_OE0520_Orders = "OEORDH1";
        private const string SAGE300TABLE_OEORDHO_OE0522_Order_Optional_Fields = "OEORDHO";
        private const string SAGE300TABLE_OEORDQ_OE0526_Order_from_Quotes = "OEORDQ";
        private const string SAGE300TABLE_OEORPP_OE0530_Order_Prepayments = "OEORPP";
        private const string SAGE300TABLE_OEPAUTH_OE0535_Order_PreAuthorization = "OEPAUTH";
        private const string SAGE300TABLE_OEPLAT_OE0540_Templates = "OEPLAT";
        private const string SAGE300TABLE_OEPPPMTD_OE0127_Preauthorized_Payment_Details = "OEPPPMTD";
        private const string SAGE300TABLE_OEPPRE_OE0620_Posted_Prepayments = "OEPPRE";
        private const string SAGE300TABLE_OEPPRED_OE0622_Posted_Prepayment_Details = "OEPPRED";
        private const string SAGE300TABLE_OEQTOD_OE0637_Promote_Quote_to_Order_Details = "OEQTOD";
        private const string SAGE300TABLE_OEQTOH_OE0638_Promote_Quote_to_Order_Header = "OEQTOH";
        private const string SAGE300TABLE_OERSTRT_OE0634_Restart = "OERSTRT";
        /// <summary>
        /// Shipment cost-to-clear tables, OESHC*.
        /// </summary>
        private const string SAGE300TABLE_OESHCD_OE0683_Shipment_CostToClear_Details = "OESHCD";
        private const string SAGE300TABLE_OESHCDD_OE0688_Shipment_CostToClear_Details_of_Details = "OESHCDD";
        private const string SAGE300TABLE_OESHCDDL_OE0689_Shipment_CostToClear_Kitting_Lots = "OESHCDDL";
        private const string SAGE300TABLE_OESHCDDS_OE0687_Shipment_CostToClear_Kitting_Serials = "OESHCDDS";
        private const string SAGE300TABLE_OESHCDL_OE0686_Shipment_CostToClear_Lots = "OESHCDL";
        private const string SAGE300TABLE_OESHCDS_OE0681_Shipment_CostToClear_Serials = "OESHCDS";
        private const string SAGE300TABLE_OESHCH_OE0684_Shipment_CostToClear = "OESHCH";
        private const string SAGE300TABLE_OESHDT_OE0685_Sales_History_Details = "OESHDT";
        private const string SAGE300TABLE_OESHHD_OE0690_Sales_History = "OESHHD";
        /// <summary>
        /// Shipment tables, OESHI*. OESHIH is the header that matches view OE0692.
        /// </summary>
        private const string SAGE300TABLE_OESHID_OE0691_Shipment_Details = "OESHID";
        private const string SAGE300TABLE_OESHIDB_OE0705_Shipment_BOM_Details = "OESHIDB";
        private const string SAGE300TABLE_OESHIDD_OE0703_Shipment_Kitting_Details = "OESHIDD";
        private const string SAGE300TABLE_OESHIDDL_OE0707_Shipment_Kitting_Detail_Lot_Numbers = "OESHIDDL";
        private const string SAGE300TABLE_OESHIDDS_OE0706_Shipment_Kitting_Serial_Numbers = "OESHIDDS";
        private const string SAGE300TABLE_OESHIDL_OE0708_Shipment_Detail_Lot_Numbers = "OESHIDL";
        private const string SAGE300TABLE_OESHIDO_OE0702_Shipment_Detail_Optional_Fields = "OESHIDO";
        private const string SAGE300TABLE_OESHIDS_OE0709_Shipment_Detail_Serial_Numbers = "OESHIDS";
        private const string SAGE300TABLE_OESHIH_OE0692_Shipments = "OESHIH";
        private const string SAGE300TABLE_OESHIHO_OE0704_Shipment_Optional_Fields = "OESHIHO";
        private const string SAGE300TABLE_OESHIR_OE0694_Multiple_Orders_to_Shipment = "OESHIR";
        private const string SAGE300TABLE_OESHPP_OE0710_Shipment_Prepayments = "OESHPP";
        /// <summary>
        /// Day-end shipment tables, OESHT*.
        /// </summary>
        private const string SAGE300TABLE_OESHTD_OE0697_Shipment_Day_End_Details = "OESHTD";
        private const string SAGE300TABLE_OESHTDD_OE0699_Shipment_Day_End_Details_of_Details = "OESHTDD";
        private const string SAGE300TABLE_OESHTDDL_OE0675_Shipment_Day_End_Kitting_Lots = "OESHTDDL";
        private const string SAGE300TABLE_OESHTDDS_OE0676_Shipment_Day_End_Kitting_Serials = "OESHTDDS";
        private const string SAGE300TABLE_OESHTDL_OE0670_Shipment_Day_End_Lots = "OESHTDL";
        private const string SAGE300TABLE_OESHTDS_OE0671_Shipment_Day_End_Serials = "OESHTDS";
        private const string SAGE300TABLE_OESHTH_OE0698_Shipments_Day_End = "OESHTH";
        private const string SAGE300TABLE_OESTATS_OE0700_Sales_Statistics = "OESTATS";
        /// <summary>
        /// Payment schedule and ship-via tables, the last of the O/E set.
        /// </summary>
        private const string SAGE300TABLE_OETERMI_OE0720_Invoice_Payment_Schedules = "OETERMI";
        private const string SAGE300TABLE_OETERMO_OE0740_Order_Payment_Schedules = "OETERMO";
        private const string SAGE300TABLE_OETERMS_OE0745_Shipment_Payment_Schedules = "OETERMS";
        private const string SAGE300TABLE_OEVIA_OE0760_ShipVia_Codes = "OEVIA";
        #endregion
        #region PO Sage Table Names
        //PO Tables
        private const string SAGE300TABLE_POPORH1_PO0620_PURCHASE_ORDER = "POPORH1";
        /// <summary>
        /// POPORH1 and POPORH2 both carry the view id PO0620 in their constant names.
        /// </summary>
        private const string SAGE300TABLE_POPORH2_PO0620_PURCHASE_ORDER = "POPORH2";
        private const string SAGE300TABLE_POPORL_PO0630_PO_DETAIL = "POPORL";
        private const string SAGE300TABLE_POPORC_PO0610_PO_Comments = "POPORC";
        private const string SAGE300TABLE_POPORR_PO0632_PO_Requisitions = "POPORR";
        private const string SAGE300TABLE_POPORHO_PO0623_PO_Optional_Fields = "POPORHO";
        private const string SAGE300TABLE_POPORLO_PO0633_PO_Detail_Optional_Fields = "POPORLO";
        /// <summary>
        /// Header tables for P/O invoices and receipts, matching views PO0420 and PO0700.
        /// </summary>
        private const string SAGE300TABLE_POINVH1_PO0420_PO_INVOICE_HEADER = "POINVH1";
        private const string SAGE300TABLE_PORCPH1_PO0700_PO_RECEIPT_HEADER = "PORCPH1";
        #endregion
        #region PO Sage AP Table
        //APINVOICES Tables
        private const string SAGE300TABLE_APIBH_AP0021_APINVOICE = "APIBH";
        #endregion
        #region AR Sage Tables
        // AR Tables.
        private const string SAGE300TABLE_ARADV_AR0460_Payment_Advices = "ARADV";
        /// <summary>
        /// A/R tables, paired by name with the AR view ids above. ARCUS matches AR0024 and ARIBH
        /// matches AR0032.
        /// </summary>
        private const string SAGE300TABLE_ARAGED_AR0125_Aged_Documents = "ARAGED";
        private const string SAGE300TABLE_ARBTA_AR0041_Receipt_and_Adjustment_Batches = "ARBTA";
        private const string SAGE300TABLE_ARCMM_AR0021_Customer_Comments = "ARCMM";
        private const string SAGE300TABLE_ARCMMTP_AR0094_Comment_Types = "ARCMMTP";
        private const string SAGE300TABLE_ARCSM_AR0022_Customer_Statistics = "ARCSM";
        private const string SAGE300TABLE_ARCSP_AR0023_ShipTo_Locations = "ARCSP";
        private const string SAGE300TABLE_ARCSPO_AR0412_ShipTo_Locations_Optional_Field_Values = "ARCSPO";
        /// <summary>
        /// The customer table.
        /// </summary>
        private const string SAGE300TABLE_ARCUS_AR0024_Customers = "ARCUS";
        private const string SAGE300TABLE_ARCUSO_AR0400_Customer_Optional_Field_Values = "ARCUSO";
        private const string SAGE300TABLE_ARDRO_AR0138_Days_Receivable_Outstanding_Processor = "ARDRO";
        private const string SAGE300TABLE_ARDUN_AR0008_Dunning_Messages = "ARDUN";
        private const string SAGE300TABLE_ARGLREF_AR0146_G_L_Reference_Integration = "ARGLREF";
        private const string SAGE300TABLE_ARGRO_AR0025_Customer_Groups = "ARGRO";
        private const string SAGE300TABLE_ARGROO_AR0410_Customer_Group_Optional_Field_Values = "ARGROO";
        private const string SAGE300TABLE_ARGSM_AR0026_Customer_Group_Statistics = "ARGSM";
        private const string SAGE300TABLE_ARIBC_AR0031_Invoice_Batches = "ARIBC";
        private const string SAGE300TABLE_ARIBD_AR0033_Invoice_Details = "ARIBD";
        private const string SAGE300TABLE_ARIBDO_AR0401_Invoice_Detail_Optional_Fields = "ARIBDO";
        /// <summary>
        /// The A/R invoice header table. Its name differs from the A/P invoice header APIBH only in
        /// the module letters.
        /// </summary>
        private const string SAGE300TABLE_ARIBH_AR0032_Invoices = "ARIBH";
        private const string SAGE300TABLE_ARIBHO_AR0402_Invoice_Optional_Fields = "ARIBHO";
        private const string SAGE300TABLE_ARIBS_AR0034_Invoice_Payment_Schedules = "ARIBS";
        private const string SAGE300TABLE_ARIBT_AR0035_Invoice_Detail_Comments = "ARIBT";
        private const string SAGE300TABLE_ARINTCK_AR0057_Integrity_Checker = "ARINTCK";
        private const string SAGE300TABLE_ARITD_AR0009_Item_Pricing = "ARITD";
        private const string SAGE300TABLE_ARITH_AR0010_Items = "ARITH";
        private const string SAGE300TABLE_ARITS_AR0027_Item_Statistics = "ARITS";
        private const string SAGE300TABLE_ARITT_AR0011_Item_Tax_Classes = "ARITT";
        private const string SAGE300TABLE_ARJTR_AR0204_Job_Costing_Transactions = "ARJTR";
        private const string SAGE300TABLE_ARMSG_AR0120_Email_Messages = "ARMSG";
        private const string SAGE300TABLE_ARNAT_AR0028_National_Accounts = "ARNAT";
        private const string SAGE300TABLE_ARNATO_AR0411_National_Account_Optional_Field_Values = "ARNATO";
        private const string SAGE300TABLE_ARNSM_AR0029_National_Account_Statistics = "ARNSM";
        /// <summary>
        /// Open document tables.
        /// </summary>
        private const string SAGE300TABLE_AROBL_AR0036_Documents = "AROBL";
        private const string SAGE300TABLE_AROBLJ_AR0200_Open_Document_Details = "AROBLJ";
        private const string SAGE300TABLE_AROBLJO_AR0515_Open_Doc_Detail_Optional_Fields = "AROBLJO";
        private const string SAGE300TABLE_AROBLJP_AR0088_Document_Detail_Payments = "AROBLJP";
        private const string SAGE300TABLE_AROBLO_AR0403_Open_Document_Optional_Fields = "AROBLO";
        private const string SAGE300TABLE_AROBP_AR0038_Document_Payments = "AROBP";
        private const string SAGE300TABLE_AROBS_AR0037_Document_Sched_Payments = "AROBS";
        private const string SAGE300TABLE_AROFD_AR0500_Optional_Fields = "AROFD";
        private const string SAGE300TABLE_AROFH_AR0501_Optional_Field_Locations = "AROFH";
        private const string SAGE300TABLE_AROFPD_AR0503_Function_Parameters_Detail = "AROFPD";
        private const string SAGE300TABLE_AROFPH_AR0504_Function_Parameters_Header = "AROFPH";
        private const string SAGE300TABLE_ARPJD_AR0407_Posting_Journal_Details = "ARPJD";
        private const string SAGE300TABLE_ARPJDO_AR0413_Posting_Journal_Detail_Optional_Fields = "ARPJDO";
        private const string SAGE300TABLE_ARPJH_AR0408_Posting_Journal_Entries = "ARPJH";
        private const string SAGE300TABLE_ARPJHO_AR0414_Posting_Journal_Entry_Optional_Fields = "ARPJHO";
        private const string SAGE300TABLE_ARPJS_AR0409_Posting_Journals = "ARPJS";
        private const string SAGE300TABLE_ARPOOP_AR0061_Create_Open_Document_List = "ARPOOP";
        private const string SAGE300TABLE_ARPTER_AR0062_Posting_Error_Messages = "ARPTER";
        private const string SAGE300TABLE_ARPTP_AR0012_Payment_Codes = "ARPTP";
        private const string SAGE300TABLE_ARPYM_AR0139_Payments = "ARPYM";
        /// <summary>
        /// Options tables ARR01 to ARR06, matching views AR0001 to AR0006.
        /// </summary>
        private const string SAGE300TABLE_ARR01_AR0001_Company_Options = "ARR01";
        private const string SAGE300TABLE_ARR02_AR0002_Invoicing_Options = "ARR02";
        private const string SAGE300TABLE_ARR03_AR0003_Receipt_and_Adjustment_Options = "ARR03";
        private const string SAGE300TABLE_ARR04_AR0004_Statement_Processing_Options = "ARR04";
        private const string SAGE300TABLE_ARR05_AR0005_Customer_and_ShipTo_Options = "ARR05";
        private const string SAGE300TABLE_ARR06_AR0006_G_L_Integration_Options = "ARR06";
        private const string SAGE300TABLE_ARRAS_AR0013_Account_Sets = "ARRAS";
        private const string SAGE300TABLE_ARRBC_AR0014_Billing_Cycles = "ARRBC";
        private const string SAGE300TABLE_ARRDC_AR0015_Distribution_Codes = "ARRDC";
        private const string SAGE300TABLE_ARRFB_AR0140_Refund_Batches = "ARRFB";
        private const string SAGE300TABLE_ARRFD_AR0142_Refund_Details = "ARRFD";
        private const string SAGE300TABLE_ARRFDJ_AR0145_Refund_Detail_Jobs = "ARRFDJ";
        private const string SAGE300TABLE_ARRFH_AR0141_Refund_Entries = "ARRFH";
        private const string SAGE300TABLE_ARRFHO_AR0143_Refund_Optional_Fields = "ARRFHO";
        private const string SAGE300TABLE_ARRRD_AR0054_Receipt_G_L_Distributions = "ARRRD";
        private const string SAGE300TABLE_ARRRH_AR0040_Posted_Receipts = "ARRRH";
        private const string SAGE300TABLE_ARRSTRT_AR0078_Restart = "ARRSTRT";
        private const string SAGE300TABLE_ARRTA_AR0016_Terms_Codes = "ARRTA";
        private const string SAGE300TABLE_ARRTB_AR0017_Terms_Payment_Schedules = "ARRTB";
        private const string SAGE300TABLE_ARRTG_AR0311_Retainage_Open_Documents = "ARRTG";
        private const string SAGE300TABLE_ARRVL_AR0079_Revaluation_Details = "ARRVL";
        private const string SAGE300TABLE_ARRVLLOG_AR0089_Revaluation_History = "ARRVLLOG";
        private const string SAGE300TABLE_ARRVLO_AR0415_Revaluation_Optional_Fields = "ARRVLO";
        private const string SAGE300TABLE_ARSAP_AR0018_Salespersons = "ARSAP";
        private const string SAGE300TABLE_ARSIA_AR0046_Recurring_Charges = "ARSIA";
        private const string SAGE300TABLE_ARSIAO_AR0405_Recurring_Charge_Optional_Fields = "ARSIAO";
        private const string SAGE300TABLE_ARSID_AR0047_Recurring_Charge_Details = "ARSID";
        private const string SAGE300TABLE_ARSIDO_AR0404_Rec_Charge_Detail_Opt_Fields = "ARSIDO";
        private const string SAGE300TABLE_ARSLCUS_AR0420_Selected_customers = "ARSLCUS";
        private const string SAGE300TABLE_ARSLLBL_AR0190_Generated_Labels = "ARSLLBL";
        private const string SAGE300TABLE_ARSLLST_AR0097_Select_Lists = "ARSLLST";
        private const string SAGE300TABLE_ARSPS_AR0030_Salesperson_Statistics = "ARSPS";
        private const string SAGE300TABLE_ARSTCUS_AR0111_Reprint_Statement_Customers = "ARSTCUS";
        private const string SAGE300TABLE_ARSTCUSO_AR0506_Customer_Statement_Optional_Fields = "ARSTCUSO";
        private const string SAGE300TABLE_ARSTNAT_AR0114_Reprint_Statement_NAT_Customers = "ARSTNAT";
        private const string SAGE300TABLE_ARSTOBL_AR0112_Reprint_Statement_Customer_Invoices = "ARSTOBL";
        private const string SAGE300TABLE_ARSTOBLO_AR0507_Statement_Customer_Invoice_Optional_Fields = "ARSTOBLO";
        private const string SAGE300TABLE_ARSTOBP_AR0113_Reprint_Statement_Customer_Receipts = "ARSTOBP";
        private const string SAGE300TABLE_ARSTRUN_AR0110_Reprint_Statement_Header = "ARSTRUN";
        private const string SAGE300TABLE_ARSVC_AR0019_Interest_Rates_by_Currency = "ARSVC";
        private const string SAGE300TABLE_ARSVD_AR0020_Interest_Profiles = "ARSVD";
        private const string SAGE300TABLE_ARTCC_AR0170_Advance_Credits = "ARTCC";
        private const string SAGE300TABLE_ARTCN_AR0043_Miscellaneous_Receipts = "ARTCN";
        private const string SAGE300TABLE_ARTCP_AR0044_Applied_Receipts_Adjustments = "ARTCP";
        private const string SAGE300TABLE_ARTCR_AR0042_Receipts_Adjustments = "ARTCR";
        private const string SAGE300TABLE_ARTCRO_AR0406_Receipt_Adjustment_Optional_Fields = "ARTCRO";
        private const string SAGE300TABLE_ARTCU_AR0045_Adjustment_G_L_Distributions = "ARTCU";
        private const string SAGE300TABLE_ARUNPSTD_AR0096_Unposted_Details = "ARUNPSTD";
        private const string SAGE300TABLE_ARUNPSTH_AR0095_Unposted_Entries = "ARUNPSTH";
        /// <summary>
        /// The last of the A/R tables.
        /// </summary>
        private const string SAGE300TABLE_ARURC_AR0081_Update_Recurring_Chrgs_Instrns = "ARURC";
        #endregion
        #region Partner types
        /// <summary>
        /// The field name identifying the partner in each module. The O/E token has the same text
        /// as SAGE_FIELD_CUSTOMER, and the P/O token the same text as SAGE_FIELD_VDCODE.
        /// </summary>
        private const string OE_PARTNER_TOKENID = "CUSTOMER";
        private const string AR_PARTNER_TOKENID = "IDCUST";
        private const string PO_PARTNER_TOKENID = "VDCODE";
        #endregion
        #region TH Sage Tables
        /// <summary>
        /// TH tables with their matching view ids.
        /// </summary>
        private const string SAGE300TABLE_THSHIX_TH0170_ShipmentInfo = "THSHIX";
        /// <summary>
        /// TH table names paired with TH view ids, following the same naming as the other modules.
        /// </summary>
        private const string SAGE300TABLE_THORDX_TH0160_OrderInfo = "THORDX";
        private const string SAGE300TABLE_THASNH_TH0140_ASN_Header = "THASNH";
        private const string SAGE300TABLE_THASND_TH0141_ASN_Details = "THASND";
        /// <summary>
        /// View ids for the TH tables above, in the same order.
        /// </summary>
        private const string SAGE300VIEW_THSHIX_TH0170_ShipmentInfo = "TH0170";
        private const string SAGE300VIEW_THORDX_TH0160_OrderInfo = "TH0160";
        private const string SAGE300VIEW_THASNH_TH0140_ASN_Header = "TH0140";
        private const string SAGE300VIEW_THASND_TH0141_ASN_Details = "TH0141";
        #endregion
        #region Constants
        /// <summary>
        /// Element names of the response XML for partners, items and documents.
        /// </summary>
        private const string XML_PARTNERS = "Partners";
        private const string XML_PARTNER = "Partner";
        private const string XML_PARTNER_NAME = "PartnerName";
        private const string XML_ITEMS = "Items";
        private const string XML_ITEM = "Item";
        /// <summary>
        /// Document element names. Standard ASN uses "ShipmentASN", unlike ASN_TYPE_STANDARD's
        /// "StandardPack".
        /// </summary>
        private const string XML_SALESORDER = "SalesOrder";
        private const string XML_SHIPMENT = "Shipment";
        private const string XML_STANDARD_ASN = "ShipmentASN";
        private const string XML_PICKANDPACK = "PickAndPack";
        private const string XML_RECEIPTINVOICE = "ReceiptInvoice";
        private const string XML_PURCHASEORDER = "PurchaseOrder";
        private const string XML_INVOICE = "Invoice";
        /// <summary>
        /// The element name equals the A/R customer view id, the same text as
        /// SAGE300VIEW_AR0024_Customers.
        /// </summary>
        private const string XML_CUSTOMER = "AR0024";
        /// <summary>
        /// Sage field names in view records, as exact upper-case strings. A field name that does
        /// not exist in the opened view is not found.
        /// </summary>
        private const string SAGE_FIELD_LINENUM = "LINENUM";
        private const string SAGE_FIELD_ORDNUMBER = "ORDNUMBER";
        private const string SAGE_FIELD_PONUMBER = "PONUMBER";
        /// <summary>
        /// Paired with the header key fields: the load PO number and the function code.
        /// </summary>
        private const string SAGE_FIELD_LOADPORNUM = "LOADPORNUM";
        private const string SAGE_FIELD_FUNCTION = "FUNCTION";
        private const string SAGE_FIELD_VDCODE = "VDCODE";
        /// <summary>
        /// Command fields that drive view processing.
        /// </summary>
        private const string SAGE_FIELD_PROCESSCMD = "PROCESSCMD";
        private const string SAGE_FIELD_OECOMMAND = "OECOMMAND";
        /// <summary>
        /// Shipment fields. SHIUNIQ and ORDUNIQ are unique keys, while SHINUMBER is the document
        /// number.
        /// </summary>
        private const string SAGE_FIELD_SHINUMBER = "SHINUMBER";
        private const string SAGE_FIELD_SHIP1ORDER = "SHIP1ORDER";
        private const string SAGE_FIELD_HASRTG = "HASRTG";
        /// <summary>
        /// Both ITEM and ITEMNO are declared, alongside FMTITEMNO further down.
        /// </summary>
        private const string SAGE_FIELD_ITEM = "ITEM";
        private const string SAGE_FIELD_ITEMNO = "ITEMNO";
        private const string SAGE_FIELD_LOCATION = "LOCATION";
        /// <summary>
        /// Quantity fields for shipped and ordered amounts, plus a generic QTY below.
        /// </summary>
        private const string SAGE_FIELD_QTYSHIPPED = "QTYSHIPPED";
        private const string SAGE_FIELD_QTYORDERED = "QTYORDERED";
        private const string SAGE_FIELD_CUSTOMER = "CUSTOMER";
        private const string SAGE_FIELD_PKEXIST = "PKEXIST";
        private const string SAGE_FIELD_SHIUNIQ = "SHIUNIQ";
        /// <summary>
        /// Flag fields for lot and serial tracking.
        /// </summary>
        private const string SAGE_FIELD_LOTNUMF = "LOTNUMF";
        private const string SAGE_FIELD_SERIALNUMF = "SERIALNUMF";
        private const string SAGE_FIELD_TYPE = "TYPE";
        /// <summary>
        /// Optional field name, value and type. A type is compared against
        /// SAGE_FIELD_OPTFIELDTYPE_DATEFORMAT.
        /// </summary>
        private const string SAGE_FIELD_OPTFIELD = "OPTFIELD";
        private const string SAGE_FIELD_VALUE = "VALUE";
        /// <summary>
        /// Kept as a string "3", so any comparison with a numeric field value needs a conversion on
        /// one side.
        /// </summary>
        private const string SAGE_FIELD_OPTFIELDTYPE_DATEFORMAT = "3";
        private const string SAGE_FIELD_QTY = "QTY";
        private const string SAGE_FIELD_KITNAME = "KITNAME";
        /// <summary>
        /// Distribution centre and customer PO fields, the two parts of a "PO Number and DC Code"
        /// consolidation.
        /// </summary>
        private const string SAGE_FIELD_DCCODE = "DCCODE";
        private const string SAGE_FIELD_CUSTPO = "CUSTPO";
        private const string SAGE_FIELD_COMPONENT = "COMPONENT";
        /// <summary>
        /// Package fields for packed shipments.
        /// </summary>
        private const string SAGE_FIELD_PACKNO = "PACKNO";
        private const string SAGE_FIELD_PKLINENO = "PKLINENO";
        private const string SAGE_FIELD_UNITWGT = "UNITWGT";
        private const string SAGE_FIELD_FMTITEMNO = "FMTITEMNO";
        private const string SAGE_FIELD_MISCCHARGE = "MISCCHARGE";
        /// <summary>
        /// Price and cost fields, compared under price and unit cost verification.
        /// </summary>
        private const string SAGE_FIELD_PRIUNTPRC = "PRIUNTPRC";
        /// <summary>
        /// Receipt fields, along with the multi-receipt and requisition received flags.
        /// </summary>
        private const string SAGE_FIELD_RCPNUMBER = "RCPNUMBER";
        private const string SAGE_FIELD_RCPLREV = "RCPLREV";
        private const string SAGE_FIELD_RQRECEIVED = "RQRECEIVED";
        private const string SAGE_FIELD_PORS = "PORS";
        private const string SAGE_FIELD_INVNUMBER = "INVNUMBER";
        private const string SAGE_FIELD_LOADRCPNUM = "LOADRCPNUM";
        private const string SAGE_FIELD_MULTIRCP = "MULTIRCP";
        private const string SAGE_FIELD_UNITCOST = "UNITCOST";
        /// <summary>
        /// P/O line and header sequence and revision fields.
        /// </summary>
        private const string SAGE_FIELD_PORLSEQ = "PORLSEQ";
        private const string SAGE_FIELD_OQORDERED = "OQORDERED";
        private const string SAGE_FIELD_PORLREV = "PORLREV";
        private const string SAGE_FIELD_COMPLETION = "COMPLETION";
        private const string SAGE_FIELD_PORHSEQ = "PORHSEQ";
        /// <summary>
        /// A/P invoice batch, vendor, invoice id, description and line fields.
        /// </summary>
        private const string SAGE_FIELD_CNTBTCH = "CNTBTCH";
        private const string SAGE_FIELD_IDVEND = "IDVEND";
        private const string SAGE_FIELD_IDINVC = "IDINVC";
        private const string SAGE_FIELD_INVCDESC = "INVCDESC";
        private const string SAGE_FIELD_CNTLINE = "CNTLINE";
        private const string SAGE_FIELD_ORDRNBR = "ORDRNBR";
        private const string SAGE_FIELD_IDDIST = "IDDIST";
        /// <summary>
        /// Remaining order fields, including completion, ship-to and category.
        /// </summary>
        private const string SAGE_FIELD_SHIPTO = "SHIPTO";
        private const string SAGE_FIELD_COMPLETE = "COMPLETE";
        private const string SAGE_FIELD_ORDUNIQ = "ORDUNIQ";
        private const string SAGE_FIELD_CATEGORY = "CATEGORY";
        /// <summary>
        /// Parameter names of the item query filters, read into _sSumQty and the related request
        /// values kept above.
        /// </summary>
        private const string FRAMEWORK_PARAM_SUMQTY = "SUMQTY";
        /// <summary>
        /// Item query keys, paired with _sSumQty, _sPriceListCode, _sInventoryType, _sInterval and
        /// _sOffset.
        /// </summary>
        private const string FRAMEWORK_PARAM_PRICELISTCODE = "PRICELISTCODE";
        private const string FRAMEWORK_PARAM_INVENTORYTYPE = "INVENTORYTYPE";
        private const string FRAMEWORK_PARAM_INTERVAL = "INTERVAL";
        private const string FRAMEWORK_PARAM_DATEOFFSET = "DATEOFFSET";
        /// <summary>
        /// Key paired with the _bDisableLogout field, which starts false.
        /// </summary>
        private const string DISABLE_LOGOUT = "DISABLELOGOUT";
        /// <summary>
        /// Attribute name in mixed case. Exact XML lookups must match "StripFirstChar".
        /// </summary>
        private const string TC_BSP_ATTRIBUTE_STRIP_FIRST_CHAR = "StripFirstChar";
        /// <summary>
        /// Boolean text in upper and lower case. A value such as "True" equals neither constant, so
        /// exact comparisons against these miss it.
        /// </summary>
        private const string STRING_ALL_UPPER_TRUE = "TRUE";
        private const string STRING_ALL_UPPER_FALSE = "FALSE";
        private const string STRING_ALL_LOWER_TRUE = "true";
        private const string STRING_ALL_LOWER_FALSE = "false";
        /// <summary>
        /// User-facing validation messages for comments and instructions: one for a wrong type and
        /// one for a missing type.
        /// </summary>
        private const string VALID_COMMENT_INSTRUCTION_TYPE_MESSAGE = "A valid type must be provided for a comment or instruction";
        private const string COMMENT_INSTRUCTIONS_TYPE_NOT_PROVIDED_MESSAGE = "A type must be provided for a comment or instruction";

        #region Price Verification Constants.
        /// <summary>
        /// The three price verification options. They are long phrases compared as exact text
        /// against _sPriceVerification.
        /// </summary>
        private const string PRICE_VERIFICATION_USE_SAGE_PRICE = "Assign the Sage 300 Unit Price";
        private const string PRICE_VERIFICATION_USE_EDI_PRICE_WARN = "Assign the EDI Unit Price (Warning)";
        private const string PRICE_VERIFICATION_ERROR_IF_DIFFERENT = "Validate EDI/Sage 300 Price (Error if Different)";
        /// <summary>
        /// Three-placeholder messages: item, EDI price, Sage price. For example,
        /// string.Format(PRICE_VERIFICATION_ERR_MSG, "A100", 9.5m, 10m) gives "Price Difference for
        /// Item: A100 EDI price: 9.5 Sage 300 ERP price: 10". The two warning forms add which price
        /// was kept.
        /// </summary>
        private const string PRICE_VERIFICATION_WARN_MSG_USE_SAGE_PRICE = "Price Difference for Item: {0} EDI price: {1} Sage 300 ERP price: {2}. Sage price has been assigned.";
        private const string PRICE_VERIFICATION_WARN_MSG_USE_EDI_PRICE = "Price Difference for Item: {0} EDI price: {1} Sage 300 ERP price: {2}. EDI price has been assigned.";
        private const string PRICE_VERIFICATION_ERR_MSG = "Price Difference for Item: {0} EDI price: {1} Sage 300 ERP price: {2}";
        #endregion
        #region Unit Cost Verification Constants.
        /// <summary>
        /// Unit cost verification options, compared as exact text.
        /// </summary>
        private const string UNITCOST_VERIFICATION_USE_SAGE_UNIT_COST = "Assign the Sage Unit Cost";
        private const string UNITCOST_VERIFICATION_UNIT_COST_ERROR = "Validate the Unit Cost (Error if different)";
        /// <summary>
        /// Three placeholders: item, invoice cost, PO unit cost. Formatting "A100", 4, 5 gives
        /// "Price mismatch for A100: Invoice Cost 4 - Purchase Order Unit Cost 5".
        /// </summary>
        private const string UNITCOST_VERIFICATION_ERR_MSG = "Price mismatch for {0}: Invoice Cost {1} - Purchase Order Unit Cost {2}";       
        #endregion
        #region System Message for Task Manager - Transaction Maintenance
        /// <summary>
        /// Two literals joined at compile time. The second starts with two spaces, so the sentences
        /// are separated by two spaces in the message.
        /// </summary>
        private const string ERROR_MESSAGE_DAY_END_PROCESSING_NOT_APPLICABLE
            = "Day end processing is not available for this type of transaction." +
            "  Please select the \"All\" option to proceed.";
        /// <summary>
        /// Two placeholders, type then status, each wrapped in quotes in the output.
        /// </summary>
        private const string ERROR_MESSAGE_TRANSACTION_STATUS_SEARCH_NOT_IMPLEMENTED
        = "Transaction search not yet implimented for type: \"{0}\" with Status: \"{1}\"";
        /// <summary>
        /// One placeholder for the type, quoted in the output.
        /// </summary>
        private const string ERROR_MESSAGE_TRANSACTION_SEARCH_NOT_IMPLEMENTED
        = "Transaction search not yet implimented for type: \"{0}\"";
        /// <summary>
        /// Same text as the enclosing namespace declaration, but stored as a literal, so renaming
        /// the namespace leaves this value unchanged.
        /// </summary>
        private const string NAMESPACE = "BrateVex.Platform.BSPSage300";
        /// <summary>
        /// One placeholder for the PO number. For example, "P1" gives "PO Number P1 is not exist in
        /// Sage 300."
        /// </summary>
        private const string ERROR_MESSAGE_PONUMBER_NOT_EXIST = "PO Number {0} is not exist in Sage 300.";
        #endregion
        #endregion
        // Method Constants.
        private const string METHOD_START = "{0}: {1} Begin";
        /// <summary>
        /// Two-placeholder log markers for method start, end and error. For example,
        /// string.Format(METHOD_END, NAMESPACE, "MethodName") gives "BrateVex.Platform.BSPSage300:
        /// MethodName END". END and ERROR are upper case while Begin is mixed case.
        /// </summary>
        private const string METHOD_END = "{0}: {1} END";
        private const string METHOD_ERROR = "{0}: {1} ERROR";
    }
    #endregion
}
