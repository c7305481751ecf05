/*
 * Part of a plugin class that writes XML transaction documents into Sage 300 views.
 * EnterViewInformation first removes empty elements from a transaction node. It then dispatches
 * each child whose name matches viewRegex, choosing a handler by the ViewID of the View mapped to
 * that name. Some handlers call EnterViewInformation again on their own element, which reaches
 * nested view elements. For a purchase-order invoice, the header handler resets the shared
 * receipt-line list and loads one or several receipts through the functions view. It then copies
 * the header fields and recurses into the detail elements. Each detail element claims matching
 * receipt lines by item and quantity and can check unit cost against the PO detail table through
 * the SQL helpers. The header is inserted only if no transaction errors were recorded, and the
 * shared receipt and invoice state is cleared on exit.
 */
using ACCPAC.Advantage;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using BrateVex.Platform.BSPPlugin;

namespace BrateVex.Platform.BSPSage300
{
    public partial class BSPSage300 : BSPBasePlugin
    {
        /// <summary>
        /// Walks the direct children of txn and sends each view-named element to the handler for
        /// its Sage 300 view. Handlers such as EnterInvoiceHeaderView and EnterInvoiceDetailView
        /// call this method again with their own element, so a nested element is handled after its
        /// parent's fields are set and before the parent is inserted or updated. The same pruning
        /// runs again on each such element.
        /// </summary>
        private void EnterViewInformation(Dictionary<string, View> view,
                                          XElement txn,
                                          string sDocumentNumber)
        {
            LogTrace("Enter function EnterViewInformation()");

            // Empty leaf elements are normally dropped so their fields are never set on a view.
            // When a ship address is present, empty elements tagged GROUP="ShipAddr" are kept so
            // they still reach the handlers and are written as blanks.
            if (isShipAddressSpecified(txn))
            {
                // Value is the concatenated text of all descendants, so a container element whose
                // children are all empty counts as empty and is removed with its whole subtree.
                // This also applies to a container of ShipAddr elements that has no GROUP
                // attribute itself. The LINQ to XML Remove extension collects the matches before
                // detaching them, so removing while querying Descendants is allowed.
                txn.Descendants()
                   .Where(e => string.IsNullOrEmpty(e.Value) &&
                              (e.Attribute("GROUP") == null || e.Attribute("GROUP").Value != "ShipAddr"))
                   .Remove();
            }
            else
            {
                txn.Descendants()
                   .Where(e => string.IsNullOrEmpty(e.Value))
                   .Remove();
            }

            // Only direct children are visited here. Deeper view elements are reached only when a
            // handler passes its own element back into this method.
            foreach (XElement xmlViewElement in txn.Elements().Where(e => viewRegex.IsMatch(e.Name.LocalName)))
            {
                // This second test uses the upper-cased name, so an element goes on only if it
                // matches viewRegex both as written and in upper case.
                if (xmlViewElement != null && viewRegex.IsMatch(xmlViewElement.Name.LocalName.ToUpper()))
                {
                    string sXMLViewName = xmlViewElement.Name.LocalName;

                    // A PK0000 element goes to the receipt package handler. It then continues to
                    // the dictionary lookup, so if PK0000 is also mapped to a View it is
                    // dispatched a second time through the switch below.
                    if (sXMLViewName == "PK0000")
                    {
                        EnterReceiptPackageView(view, xmlViewElement, sDocumentNumber);
                    }

                    View v;

                    // An element whose name has no entry in the dictionary leaves v null and is
                    // skipped without error.
                    view.TryGetValue(sXMLViewName, out v);

                    if (v != null)
                    {
                        // The case is chosen by the ViewID of the mapped View, not by the XML
                        // element name. Many views share one generic handler, such as the
                        // optional-field or "other" inserters.
                        switch (v.ViewID)
                        {
                            case SAGE300VIEW_OE0520_Orders:
                                EnterOe0520View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0500_Order_Details:
                                EnterOe0500View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0740_Order_Payment_Schedules:
                                EnterOe0740View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0180_Order_CommentsInstructions:
                                EnterOe0180View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0526_Order_from_Quotes:
                                EnterOe0526View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0521_Pending_Shipments:
                                EnterOe0521View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0522_Order_Optional_Fields:
                                EnterOe0522View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0508_Order_Detail_Serial_Numbers:
                                EnterOe0508View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0507_Order_Detail_Lot_Numbers:
                                EnterOe0507View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0501_Order_Detail_Optional_Fields:
                                EnterOe0501View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0502_Order_Kitting_Details:
                                EnterOe0502View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0504_Order_Kitting_Serial_Numbers:
                                EnterOe0504View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0506_Order_Kitting_Detail_Lot_Numbers:
                                EnterOe0506View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0503_Order_BOM_Details:
                                EnterOe0503View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_THORDX_TH0160_OrderInfo:
                                EnterTh0160View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0692_Shipments:
                                EnterOe0692View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0691_Shipment_Details:
                                EnterOe0691View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0190_Shipment_CommentsInstructions:
                                EnterOe0190View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0745_Shipment_Payment_Schedules:
                                EnterOe0745View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0694_Multiple_Orders_to_Shipment:
                                EnterOe0694View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0697_Shipment_Day_End_Details:
                                EnterOe0697View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0698_Shipments_Day_End:
                                EnterOe0698View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0699_Shipment_Day_End_Details_of_Details:
                                EnterOe0699View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0702_Shipment_Detail_Optional_Fields:
                                EnterOe0702View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0703_Shipment_Kitting_Details:
                                EnterOe0703View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0704_Shipment_Optional_Fields:
                                EnterOe0704View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0705_Shipment_BOM_Details:
                                EnterOe0705View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0706_Shipment_Kitting_Serial_Numbers:
                                EnterOe0706View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0707_Shipment_Kitting_Detail_Lot_Numbers:
                                EnterOe0707View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0708_Shipment_Detail_Lot_Numbers:
                                EnterOe0708View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0709_Shipment_Detail_Serial_Numbers:
                                EnterOe0709View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_OE0710_Shipment_Prepayments:
                                EnterOe0710View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_THSHIX_TH0170_ShipmentInfo:
                                EnterTh0170View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_THASNH_TH0140_ASN_Header:
                                EnterTh0140View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_THASND_TH0141_ASN_Details:
                                EnterTh0141View(view, xmlViewElement, sDocumentNumber);
                                break;

                            // Purchase Order Receipt/Invoices Views - Start
                            case SAGE300VIEW_PO0700_RECEIPTS_HEADER:
                                // Receipt header and detail views have their own handlers. Lots,
                                // serials, cost distribution and additional cost all use the
                                // generic EnterReceiptsOtherView insert.
                                EnterReceiptHeaderView(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_PO0710_RECEIPTS_DETAIL:
                                EnterReceiptDetailView(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_PO0789_RECEIPTS_LOTS:
                                EnterReceiptsOtherView(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_PO0780_RECEIPTS_SERIALS:
                                EnterReceiptsOtherView(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_PO0717_RECEIPTS_LINE_OPTIONAL_FIELDS:
                                // One optional-fields routine serves the receipt, invoice,
                                // purchase order and AP optional-field views alike.
                                EnterOptionalFieldsView(view, xmlViewElement, sDocumentNumber);
                                break;

                            case SAGE300VIEW_PO0696_RECEIPTS_COST_DISTRIBUTION:
                                EnterReceiptsOtherView(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_PO0718_RECEIPTS_VENDORS:
                                EnterReceiptsVendorView(view, xmlViewElement, sDocumentNumber);
                                break;

                            case SAGE300VIEW_PO0714_RECEIPTS_ADDITIONAL_COST:
                                EnterReceiptsOtherView(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_PO0703_RECEIPTS_OPTIONAL_FIELDS:
                                EnterOptionalFieldsView(view, xmlViewElement, sDocumentNumber);
                                break;
                            // Purchase Order Receipt/Invoices Views - End

                            // Purchase Order Invoice Views - Start

                            case SAGE300VIEW_PO0420_INVOICES_HEADER:
                                // The invoice header handler resets _RcptInvLineNumberList, fills
                                // the header and recurses into its detail elements. It must be
                                // reached before any PO0430 detail element of the same invoice.
                                EnterInvoiceHeaderView(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_PO0430_INVOICES_DETAIL:
                                // Invoice details match receipt lines by item and quantity, using
                                // the line list that the header handler set up.
                                EnterInvoiceDetailView(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_PO0433_INVOICES_LINE_OPTIONAL_FIELD:
                                EnterOptionalFieldsView(view, xmlViewElement, sDocumentNumber);
                                break;

                            case SAGE300VIEW_PO0416_INVOICES_COMMENTS:
                                // Comments, additional cost, payment schedule, receipts, functions
                                // and supervisor views are each inserted as one fresh record built
                                // from their leaf fields.
                                EnterInvoiceOtherView(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_PO0440_INVOICES_ADDITIONAL_COST:
                                EnterInvoiceOtherView(view, xmlViewElement, sDocumentNumber);
                                break;

                            case SAGE300VIEW_PO0436_INVOICES_PAYMENT_SCHEDULE:
                                EnterInvoiceOtherView(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_PO0438_INVOICES_RECEIPTS:
                                EnterInvoiceOtherView(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_PO0419_INVOICES_FUNCTIONS:
                                EnterInvoiceOtherView(view, xmlViewElement, sDocumentNumber);
                                break;

                            case SAGE300VIEW_PO0444_INVOICES_ADDITIONAL_COST_SUPERVISOR:
                                EnterInvoiceOtherView(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_PO0423_INVOICES_OPTIONAL_FIELDS:
                                EnterOptionalFieldsView(view, xmlViewElement, sDocumentNumber);
                                break;
                            // Purchase Order Invoice Views - End

                            // Purchase Order Views - Start
                            case SAGE300VIEW_PO0620_PURCHASE_ORDER:
                                // The purchase order header and detail views have their own
                                // handlers. PO optional fields go through the shared
                                // optional-fields routine.
                                EnterPOHeaderView(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_PO0630_PO_Details:
                                EnterPODetailView(view, xmlViewElement, sDocumentNumber);
                                break;

                            case SAGE300VIEW_PO0632_PO_Requisitions:
                                EnterPO0632View(view, xmlViewElement, sDocumentNumber);
                                break;


                            case SAGE300VIEW_PO0610_PO_Comments:
                                EnterPO0610View(view, xmlViewElement, sDocumentNumber);
                                break;

                            case SAGE300VIEW_PO0623_PO_Optional_Fields:
                                EnterOptionalFieldsView(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_PO0633_PO_Detail_Optional_Fields:
                                EnterOptionalFieldsView(view, xmlViewElement, sDocumentNumber);
                                break;
                            // Purchase Order Views - End

                            // AP Invoice Views - Start
                            case SAGE300VIEW_AP0020_APINVOICES_BATCH:
                                // AP invoice batch, header, detail and payment schedule views each
                                // have a dedicated handler.
                                EnterAPInvoiceBatch(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_AP0021_APINVOICES_HEADER:
                                EnterAPInvoiceHeader(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_AP0022_APINVOICES_DETAIL:
                                EnterAPInvoiceDetails(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_AP0023_APINVOICES_PAYMENT_SCHEDULE:
                                EnterAP0023View(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_AP0401_APINVOICES_DETAIL_OPTIONAL_FIELDS:
                                EnterOptionalFieldsView(view, xmlViewElement, sDocumentNumber);
                                break;
                            case SAGE300VIEW_AP0402_APINVOICES_OPTIONAL_FIELDS:
                                EnterOptionalFieldsView(view, xmlViewElement, sDocumentNumber);
                                break;

                            // AP Invoice Views - End

                            // AR Invoice Views - Start
                            case SAGE300VIEW_AR0024_Customers:
                                // The AR0024 handler is the only one called without the document
                                // number.
                                EnterAR0024View(view, xmlViewElement);
                                break;
                            // AR Invoice Views - End

                            default:
                                // Any mapped view not named above is inserted generically, with
                                // one record built from the element's leaf fields.
                                EnterOtherViews(view, xmlViewElement, sDocumentNumber);
                                break;
                        }
                    }
                }
            }

            LogTrace("Exit function EnterViewInformation()");
        }

        /// <summary>
        /// A view that has no handler of its own is inserted with the fields of its node
        /// </summary>
        private void EnterOtherViews(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterOtherViews()");

            // Falls back to the same record-per-element insert used for the invoice side views, so
            // an unlisted view gets RecordClear, RecordGenerate, the leaf field values and Insert.
            EnterInvoiceOtherView(views, element, sDocumentNumber);

            LogTrace("Exit function EnterOtherViews()");
        }

        /// <summary>
        /// Inserts one new record into the view named by the element, setting each leaf child as a
        /// field of the same name. If the view is not in the dictionary, the method returns without
        /// doing anything. Child elements that have their own children are neither set nor
        /// processed here.
        /// </summary>
        private void EnterInvoiceOtherView(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            // The last field name and value attempted are kept outside the loop so the wrapped
            // exception can report which field failed.
            string sFieldName = "";
            object oValue = null;

            try
            {
                View v;

                if (views.TryGetValue(element.Name.LocalName, out v))
                {
                    try
                    {
                        // The record is cleared and a new one generated before any field is set,
                        // so values from a previous insert on this view object do not carry over.
                        v.RecordClear();

                        v.RecordGenerate(false);

                        try
                        {
                            foreach (XElement xmlField in element.Elements())
                            {
                                // Elements that have children are skipped; only text-valued leaves
                                // become field values.
                                if (!xmlField.HasElements)
                                {
                                    sFieldName = xmlField.Name.LocalName;
                                    oValue = xmlField.Value;
                                    v.Fields.FieldByName(sFieldName).SetValue(oValue, true);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure while setting a field is rethrown as a Sage300Exception
                            // carrying the view name, field name and attempted value.
                            throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, sFieldName, oValue), ex);
                        }

                        v.Insert();

                        // Warnings from the insert are checked under a fixed label that is the
                        // same for every view handled here.
                        CheckSage300Warnings("Receipt Others View Insert");
                    }
                    catch (Exception ex)
                    {
                        throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, sFieldName, oValue), ex);
                    }
                }
            }
            catch (Sage300Exception exSage300)
            {
                // An exception that is already a Sage300Exception is passed up unchanged so its
                // message is not wrapped again at this level.
                throw;
            }

            catch (Exception ex)
            {
                // Failures before the view is found, such as a lookup error, are reported with
                // only the view name.
                throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, "", null), ex);
            }
        }

        /// <summary>
        /// Finds unused receipt lines in the invoice detail view for one XML detail element and
        /// fills them from it. It first looks for a single line with the same item and received
        /// quantity. Failing that, it takes lines of that item whose quantities together use up the
        /// element's quantity. Each claimed line gets the element's fields, optional unit-cost
        /// handling, nested views and an Update. Its INVLREV is then recorded so later detail
        /// elements cannot claim it again.
        /// </summary>
        private void EnterInvoiceDetailView(Dictionary<string, View> view, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterInvoiceDetailView()");

            try
            {
                string sFieldName = string.Empty;
                bool bProcessFlag = false;
                string sFieldValue = null;

                string sItemNumber = string.Empty;
                string sQuantityReceived = string.Empty;
                string sInvoiceLineNumber = string.Empty;
                decimal dQuantityReceived = 0;
                string sSearchString = string.Empty;
                double dUnitCost = 0;
                bool bMatchingItemReceipt= false;
                bool bFilterCondition = false;

                View v;
                // The unit-cost verification setting is read at partner level when the framework
                // partner-level flag is true. A blank value turns verification off.
                bool bPartnerLevel = _oConfigSettings.GetBoolValue(FRAMEWORK_PARTNER_LEVEL, false);
                string UnitCostVerificationParamVal = _oConfigSettings.GetValue(FRAMEWORK_PARAM_UNIT_COST_VERIFICATION, string.Empty, bPartnerLevel);

                if (view.TryGetValue(element.Name.LocalName, out v))
                {
                    try
                    {
                        // ITEMNO, RQRECEIVED and UNITCOST are read first because they drive the
                        // line search and the cost handling. They are not copied as ordinary
                        // fields later.
                        XElement xmlItemNumber = element.Element(SAGE_FIELD_ITEMNO);

                        if (xmlItemNumber != null)
                        {
                            sItemNumber = xmlItemNumber.Value;
                        }

                        if (_bDetailedLogging)
                        {
                            LogTrace(string.Format("Current item is: {0}.", sItemNumber));
                        }

                        xmlItemNumber = element.Element(SAGE_FIELD_RQRECEIVED);

                        if (xmlItemNumber != null)
                        {
                            sQuantityReceived = xmlItemNumber.Value;
                            // A non-numeric RQRECEIVED makes decimal.Parse throw, and the
                            // exception surfaces as a Sage300Exception for this view.
                            dQuantityReceived = decimal.Parse(sQuantityReceived);
                        }

                        if (_bDetailedLogging)
                        {
                            LogTrace(string.Format("Current item received quantity is: {0}.", sQuantityReceived));
                        }

                        xmlItemNumber = element.Element(SAGE_FIELD_UNITCOST);

                        if (xmlItemNumber != null)
                        {
                            // The cost is parsed as a double because it is compared later with the
                            // double returned by GetSage300POPrice.
                            dUnitCost = double.Parse(xmlItemNumber.Value);
                        }

                        if (_bDetailedLogging)
                        {
                            LogTrace(string.Format("Current unit cost is: {0}.", dUnitCost ));
                        }

                        // Builds a filter such as ITEMNO = "A100" AND RQRECEIVED = 10 to look for
                        // one receipt line that matches both item and quantity exactly.
                        sSearchString = "ITEMNO = \"" + sItemNumber + "\" AND " +
                                    "RQRECEIVED = " + sQuantityReceived;

                        v.Browse(sSearchString, true);

                        bool bMoreData = v.GoTop();

                        // The line number of the first matching record is checked against the
                        // lines already claimed for this invoice. A claimed line counts as no
                        // exact match.
                        sInvoiceLineNumber = v.Fields.FieldByName("INVLREV").Value.ToString();

                        if (_RcptInvLineNumberList.Contains(sInvoiceLineNumber))
                        {
                            bMoreData = false;
                        }

                        // With no usable exact match, the browse is widened to every line of the
                        // item and the loop switches to accumulating quantities.
                        if (!bMoreData)
                        {
                            sSearchString = "ITEMNO = \"" + sItemNumber + "\"";
                            v.Browse(sSearchString, true);
                            bMoreData = v.GoTop();
                            bMatchingItemReceipt = false;
                        }
                        else
                        {
                            bMatchingItemReceipt = true;
                        }

                        
                        decimal dLineQtyReceived = 0;
                        // Holds the element's quantity still to be covered in accumulating mode.
                        // It starts at the full RQRECEIVED value.
                        decimal dQtyLeftToMatch = dQuantityReceived;
                        
                        while (bMoreData)
                        {
                            v.Read(false);

                            sInvoiceLineNumber = v.Fields.FieldByName("INVLREV").Value.ToString();

                            dLineQtyReceived = decimal.Parse(v.Fields.FieldByName(SAGE_FIELD_RQRECEIVED).Value.ToString());

                            // In accumulating mode a line qualifies only if its quantity fits in
                            // what is left. In exact mode the browse already matched on quantity,
                            // so every line qualifies.
                            if (!bMatchingItemReceipt)
                            {
                                if (dLineQtyReceived <= dQtyLeftToMatch)
                                {
                                    bFilterCondition = true;
                                }
                            }
                            else
                            {
                                bFilterCondition = true;
                            }

                            // A line is filled only if no earlier detail element of this invoice
                            // has claimed it and it passes the quantity test.
                            if (!_RcptInvLineNumberList.Contains(sInvoiceLineNumber) & bFilterCondition)
                            {
                                foreach (XElement xmlField in element.Elements())
                                {
                                    if (!xmlField.HasElements)
                                    {
                                        sFieldName = xmlField.Name.LocalName;

                                        // The three matching fields are excluded so they do not
                                        // overwrite the receipt line's own values. Unit cost is
                                        // handled separately below.
                                        if (sFieldName != SAGE_FIELD_ITEMNO &&
                                            sFieldName != SAGE_FIELD_RQRECEIVED &&
                                            sFieldName != SAGE_FIELD_UNITCOST)
                                        {
                                            sFieldValue = xmlField.Value;

                                            v.Fields.FieldByName(sFieldName).SetValue(sFieldValue, true);

                                            if (_bDetailedLogging)
                                            {
                                                LogTrace(string.Format("Field {0} set to {1} in View {2}.",
                                                                       sFieldName,
                                                                       sFieldValue,
                                                                       element.Name.LocalName));
                                            }
                                        }
                                    }
                                }
                                // Without verification, the cost from the XML is written to the
                                // line in place of the one the receipt line carries.
                                if (string.IsNullOrWhiteSpace(UnitCostVerificationParamVal))
                                { // don't do unit cost verification skip it and set the BSP price 
                                    v.Fields.FieldByName(SAGE_FIELD_UNITCOST).SetValue(dUnitCost, true);
                                }
                                else
                                {// do unit cost verification
                                    // With verification on, the PO line is found through the
                                    // receipt line's PORLSEQ and item number, and its unit cost is
                                    // compared with the XML cost using exact double equality.
                                    string sPORLSEQ = v.Fields.FieldByName(SAGE_FIELD_PORLSEQ).Value.ToString();
                                    double dPOLineUnitCost = GetSage300POPrice(sPORLSEQ, sItemNumber);
                                    if (dPOLineUnitCost != dUnitCost) 
                                    {
                                        // A mismatch is recorded only when the setting equals the
                                        // unit-cost-error value. Under any other non-blank setting
                                        // the receipt line keeps its own cost, because the XML
                                        // cost is never written in this branch.
                                        if (UnitCostVerificationParamVal != UNITCOST_VERIFICATION_USE_SAGE_UNIT_COST &&
                                            UnitCostVerificationParamVal == UNITCOST_VERIFICATION_UNIT_COST_ERROR)
                                        {// if unit cost differ then record an error
                                            // Both costs are formatted as currency with three
                                            // decimals in the current culture, for example 12.5
                                            // shown as $12.500 under en-US. Adding to
                                            // _sTransactionErrorList later stops
                                            // EnterInvoiceHeaderView from inserting the invoice.
                                            _sTransactionErrorList.Add(string.Format(UNITCOST_VERIFICATION_ERR_MSG, sItemNumber, dUnitCost.ToString("C3"),dPOLineUnitCost.ToString("C3")));                                        
                                        }
                                    }
                                }
                                // Setting the process command and calling Process runs the view's
                                // line processing after the fields are in place.
                                v.Fields.FieldByName(SAGE_FIELD_PROCESSCMD).SetValue("1", false);

                                v.Process();

                                // Nested view elements under this detail element, such as line
                                // optional fields, are entered while this line is the current
                                // record.
                                EnterViewInformation(view, element, sDocumentNumber);

                                // bProcessFlag is never set true in this method, so Update and the
                                // re-read always run after each claimed line.
                                if (!bProcessFlag)
                                {
                                    v.Update();

                                    CheckSage300Warnings("shipmentDetailsView Update");

                                    if (_bDetailedLogging)
                                    {
                                        LogTrace("Update() function called in OE0691 after item insert.");
                                    }

                                    v.Read(false);
                                }

                                // Claimed lines are remembered in the list created by
                                // EnterInvoiceHeaderView. A later detail element for the same item
                                // therefore moves on to other lines.
                                _RcptInvLineNumberList.Add(sInvoiceLineNumber);

                                // In exact mode one claimed line is enough, so the loop stops.
                                if (bMatchingItemReceipt)
                                    break;
                            }
                            else
                                bFilterCondition = false;

                            // In exact mode, reaching this point means the current line was
                            // already claimed, so the next exact-match candidate is tried.
                            if (bMatchingItemReceipt)
                            {
                                bMoreData = v.GoNext();
                            }
                            else
                            {
                                if (bFilterCondition)
                                {
                                    bFilterCondition = false;
                                    dQtyLeftToMatch = dQtyLeftToMatch - dLineQtyReceived;
                                }
                                if (dQtyLeftToMatch == 0)
                                {
                                    bMoreData = false;
                                }
                                else
                                {
                                    bMoreData = v.GoNext();
                                }
                                    
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while matching or filling lines is reported with the last
                        // field name and value that were attempted.
                        throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, sFieldName, sFieldValue), ex);
                    }
                }
            }
            catch (Sage300Exception exSage300)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Only unexpected errors outside the view work are logged here before wrapping.
                // Sage300Exceptions pass through unlogged.
                LogException(ex);
                throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, "", null), ex);
            }

            LogTrace("Exit function EnterInvoiceDetailView()");
        }

        /// <summary>
        /// Looks up the unit cost of one purchase-order detail line by its PORLSEQ and item number.
        /// If no row is fetched it returns 0, which never equals a nonzero XML cost.
        /// </summary>
        private double GetSage300POPrice(string sPORLSEQ, string sItemNumber)
        {
            try
            {
                double dPOUnitCost=0;
                string searchTable = SAGE300TABLE_POPORL_PO0630_PO_DETAIL;
                // Single quotes in the item number are doubled so the value stays inside its SQL
                // string literal. PORLSEQ is inserted as it stands and is expected to be numeric.
                string svSQL = "SELECT UNITCOST FROM [" + searchTable + "] WHERE "
                                    + "PORLSEQ = " + sPORLSEQ + " AND "
                                    + "ITEMNO = '" + (sItemNumber ?? string.Empty).Replace("'", "''") +"'";

                // The query view is browsed with the same SQL text, then InternalSet(256) is
                // applied before fetching.
                View v = RunSage300QueryableView(svSQL);

                v.Browse(svSQL, true);
                v.InternalSet(256);

                // Every fetched row overwrites the result, so if several rows match, the last one
                // fetched wins.
                while (v.Fetch(false))
                {
                    dPOUnitCost = double.Parse(v.Fields.FieldByName(SAGE_FIELD_UNITCOST).Value.ToString());
                }

                return dPOUnitCost;
            }
            catch (Exception ex)
            {
                // Errors are wrapped into a Sage300Exception without view or field context.
                throw new Sage300Exception(BuildSage300ExceptionString(ex, "", "", null), ex);
            }
        }

        /// <summary>
        /// Returns the highest PORLREV among the detail lines of one purchase-order header, read
        /// from the last fetched row. It returns 0 if no row is fetched.
        /// </summary>
        private int GetSage300POLastLineNumber(string sPORHSEQ)
        {
            try
            {
                int iPOLastLineNumber = 0;
                string searchTable = SAGE300TABLE_POPORL_PO0630_PO_DETAIL;
                // The query aliases MAX(PORLREV) back to PORLREV so the field can be read by its
                // usual name.
                string svSQL = "SELECT MAX(PORLREV) AS PORLREV FROM [" + searchTable + "] WHERE "
                                    + "PORHSEQ = " + sPORHSEQ ;
                View v = RunSage300QueryableView(svSQL);

                v.Browse(svSQL, true);
                v.InternalSet(256);

                while (v.Fetch(false))
                {
                    iPOLastLineNumber = int.Parse(v.Fields.FieldByName(SAGE_FIELD_PORLREV).Value.ToString());
                }

                return iPOLastLineNumber;
            }
            catch (Exception ex)
            {
                throw new Sage300Exception(BuildSage300ExceptionString(ex, "", "", null), ex);
            }
        }

        /// <summary>
        /// Returns the highest LINENUM among the detail lines of one sales order identified by
        /// ORDUNIQ. It returns 0 if no row is fetched.
        /// </summary>
        private int GetSage300SOLastLineNumber(string sORDUNIQ)
        {
            try
            {
                int iSOLastLineNumber = 0;
                string searchTable = SAGE300TABLE_OEORDD_OE0500_Order_Details;
                // As with the PO version, the aggregate is aliased to LINENUM so FieldByName finds
                // it.
                string svSQL = "SELECT MAX(LINENUM) AS LINENUM FROM [" + searchTable + "] WHERE "
                                    + "ORDUNIQ = " + sORDUNIQ;
                View v = RunSage300QueryableView(svSQL);

                v.Browse(svSQL, true);
                v.InternalSet(256);

                while (v.Fetch(false))
                {
                    iSOLastLineNumber = int.Parse(v.Fields.FieldByName(SAGE_FIELD_LINENUM).Value.ToString());
                }
                return iSOLastLineNumber;
            }
            catch (Exception ex)
            {
                throw new Sage300Exception(BuildSage300ExceptionString(ex, "", "", null), ex);
            }
        }

        /// <summary>
        /// Builds and inserts a Sage 300 purchase-order invoice from the receipts already created
        /// for the document. It relies on state that must be set before the call: _sInvoiceNo, and
        /// either _sCreatedReceiptNo or _ReceiptNoList. It also starts a fresh claimed-line list
        /// for the detail handler. All three shared fields are cleared to null when the method
        /// ends, whether it succeeds or throws.
        /// </summary>
        private void EnterInvoiceHeaderView(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterInvoiceHeaderView()");

            string sFieldName = null;
            object oValue = null;
            string sVendorCode = string.Empty;
            string sPONumber = string.Empty;

            // The claimed receipt-line list starts empty for each invoice, so line claims from a
            // previous invoice do not block this one's details.
            _RcptInvLineNumberList = new List<string>();
            try
            {
                View v;

                if (views.TryGetValue(element.Name.LocalName, out v))
                {
                    // The header view is cancelled, initialised and run with process command 1
                    // before any values are set.
                    v.Cancel();

                    if (_bDetailedLogging)
                    {
                        LogTrace(string.Format("Cancel View {0}.", element.Name.LocalName));
                    }

                    v.Init();

                    if (_bDetailedLogging)
                    {
                        LogTrace(string.Format("Initialize View {0}.", element.Name.LocalName));
                    }

                    v.Fields.FieldByName(SAGE_FIELD_PROCESSCMD).SetValue("1", false);

                    if (_bDetailedLogging)
                    {
                        LogTrace(string.Format("Field {0} set to {1} in View {2}.",
                                               SAGE_FIELD_PROCESSCMD,
                                               1,
                                               element.Name.LocalName));
                    }

                    v.Process();

                    if (_bDetailedLogging)
                    {
                        LogTrace(string.Format("Process View {0}.", element.Name.LocalName));
                    }

                    XElement xmlPONumber = element.Element(SAGE_FIELD_PONUMBER);
                    // An invoice that names a PO but has no receipt from either source fails here
                    // with a plain exception, which is then wrapped as a Sage300Exception below.
                    if (_ReceiptNoList.Count == 0 && xmlPONumber != null && string.IsNullOrEmpty(_sCreatedReceiptNo))
                    {
                        throw new Exception(string.Format(" Receipt not created for PO: {0}", xmlPONumber.Value));
                    }

                    // If the receiptNumber was populated by the BSP during RCP; it should still retain it when used to create Invoice.
                    XElement xmlRcptNumber = element.Element(SAGE_FIELD_RCPNUMBER);
                    // The comma-separated RCPNUMBER narrows the created receipts to the ones this
                    // invoice names. For example, created R1, R2 and R3 with RCPNUMBER "R2,R9"
                    // leave only R2. If none of the named receipts were created, such as "R9"
                    // alone, all created receipts are kept.
                    if (xmlRcptNumber != null && _ReceiptNoList.Count > 0)
                    {// check if it exist in the actual list of created receipt -- if not exist then use the actual & no matching is done
                        List<string> lstAfterRcptNumberList = xmlRcptNumber.Value.Split(',').ToList();
                        List<string> lstFilteredRcptNumberList = new List<string>();
                        foreach (string sAfterRcptNumber in lstAfterRcptNumberList)
                        {
                            if (_ReceiptNoList.Contains(sAfterRcptNumber))
                            {
                                lstFilteredRcptNumberList.Add(sAfterRcptNumber);
                            }
                        }
                        if (lstFilteredRcptNumberList.Count>0)
                        {
                            _ReceiptNoList = lstFilteredRcptNumberList;
                        }
                    }

                    try
                    {
                        // The invoice number comes from _sInvoiceNo, which is set before this call
                        // and cleared in the finally block.
                        v.Fields.FieldByName(SAGE_FIELD_INVNUMBER).SetValue(_sInvoiceNo, true);// Syscode might be different from RCP to INV

                        // A single receipt, either the one just created or the only one in the
                        // list, is loaded through the functions view PO0419. That view must be in
                        // the dictionary, because the lookup result is used without a check.
                        if (!string.IsNullOrEmpty(_sCreatedReceiptNo) || _ReceiptNoList.Count == 1)
                        {
                            View v2;
                            views.TryGetValue(SAGE300VIEW_PO0419_INVOICES_FUNCTIONS, out v2);
                            xmlPONumber = element.Element(SAGE_FIELD_VDCODE);
                            if (xmlPONumber != null)
                            {
                                sVendorCode = xmlPONumber.Value;
                                // In the single-receipt path the vendor is set on both the header
                                // and the functions view before the receipt is loaded.
                                v.Fields.FieldByName(SAGE_FIELD_VDCODE).SetValue(sVendorCode, true);
                                v2.Fields.FieldByName(SAGE_FIELD_VDCODE).SetValue(sVendorCode, true);
                            }

                            if (!string.IsNullOrEmpty(_sCreatedReceiptNo))
                            {
                                // The receipt created in this run takes priority over the list
                                // when both are present.
                                v2.Fields.FieldByName(SAGE_FIELD_LOADRCPNUM).SetValue(_sCreatedReceiptNo, true);
                            }
                            else
                            {
                                v2.Fields.FieldByName(SAGE_FIELD_LOADRCPNUM).SetValue(_ReceiptNoList[0], true);
                            }

                            // Function code 9 is processed after the vendor and receipt number are
                            // set. Processing before they are set would load with missing values.
                            v2.Fields.FieldByName(SAGE_FIELD_FUNCTION).SetValue("9", true);

                            v2.Process();
                        }
                        else
                        {
                            xmlPONumber = element.Element(SAGE_FIELD_VDCODE);
                            if (xmlPONumber != null)
                            {
                                sVendorCode = xmlPONumber.Value;
                                v.Fields.FieldByName(SAGE_FIELD_VDCODE).SetValue(sVendorCode, true);
                            }
                            // For several receipts, the header is marked as multi-receipt and each
                            // receipt number is inserted as its own record in the invoice receipts
                            // view PO0438.
                            v.Fields.FieldByName(SAGE_FIELD_MULTIRCP).SetValue("1", true);

                            View v2;
                            views.TryGetValue(SAGE300VIEW_PO0438_INVOICES_RECEIPTS, out v2);
                            foreach (string sReceiptNo in _ReceiptNoList)
                            {
                                v2.RecordClear();
                                v2.RecordGenerate(false);
                                v2.Fields.FieldByName(SAGE_FIELD_RCPNUMBER).SetValue(sReceiptNo, true);
                                v2.Insert();
                            }

                            views.TryGetValue(SAGE300VIEW_PO0419_INVOICES_FUNCTIONS, out v2);
                            // Once every receipt record is in place, function code 12 is processed
                            // on the functions view.
                            v2.Fields.FieldByName(SAGE_FIELD_FUNCTION).SetValue("12", true);
                            v2.Process();
                        }

                        // The remaining leaf fields are copied onto the header. Vendor, invoice,
                        // receipt and PO numbers are excluded because they were handled above or
                        // only drive receipt selection.
                        foreach (XElement xmlField in element.Elements())
                        {
                            if (!xmlField.HasElements)
                            {
                                sFieldName = xmlField.Name.LocalName;

                                if (sFieldName != SAGE_FIELD_VDCODE &&
                                    sFieldName != SAGE_FIELD_INVNUMBER &&
                                    sFieldName != SAGE_FIELD_RCPNUMBER &&
                                    sFieldName != SAGE_FIELD_PONUMBER)
                                {
                                    oValue = xmlField.Value;

                                    v.Fields.FieldByName(sFieldName).SetValue(oValue, true);

                                    if (_bDetailedLogging)
                                    {
                                        LogTrace(string.Format("Field {0} set to {1} in View {2}.",
                                                               sFieldName,
                                                               oValue,
                                                               element.Name.LocalName));
                                    }
                                }
                            }
                        }

                        // Nested views, including the invoice detail lines that claim receipt
                        // lines and may record unit-cost errors, are entered after the header
                        // fields and before function 6 and the insert.
                        EnterViewInformation(views, element, sDocumentNumber);
                        View v3;
                        views.TryGetValue(SAGE300VIEW_PO0419_INVOICES_FUNCTIONS, out v3);
                        // Function code 6 on the functions view runs once all details are entered.
                        v3.Fields.FieldByName(SAGE_FIELD_FUNCTION).SetValue("6", true);

                        v3.Process();
                    }
                    catch (Exception ex)
                    {
                        throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, sFieldName, oValue), ex);
                    }

                    // If any transaction error is recorded, such as a unit-cost mismatch, the
                    // header is not inserted and no exception is raised. The errors are left in
                    // _sTransactionErrorList for the caller.
                    if (!_sTransactionErrorList.Any())
                    {
                        v.Insert();

                        if (_bDetailedLogging)
                        {
                            LogTrace(string.Format("Insert View {0}.", element.Name.LocalName));
                        }
                        CheckSage300Warnings("shipmentsView Insert");

                        v.Read(false);
                        // After the insert, the record is re-read so the invoice number the view
                        // actually assigned becomes the document's transaction ID.
                        _sDocumentTranId = v.Fields.FieldByName(SAGE_FIELD_INVNUMBER).Value.ToString();
                    }
                }
            }
            catch (Sage300Exception exSage300)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, "", null), ex);
            }
            finally
            {
                // These fields are cleared even on failure. The next invoice must have its receipt
                // list and invoice number set again before this method runs.
                _ReceiptNoList = null;
                _sInvoiceNo = null;
                _RcptInvLineNumberList = null;
            }

            LogTrace("Exit function EnterInvoiceHeaderView()");
        }
    }
}
