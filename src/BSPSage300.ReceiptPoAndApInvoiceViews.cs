/*
 * Enters documents described by XML elements into Sage 300 views: purchase order receipts, changes
 * to existing purchase orders (lines, comments, optional fields), and A/P invoice batches,
 * headers, detail lines and payment schedules. Each method finds its view in the views dictionary
 * under the element's local name. It copies the element's leaf children into fields of the same
 * name and passes the element to EnterViewInformation for nested children. It then inserts or
 * updates the record. EnterPODetailView fills _dictPoItems, which EnterPOHeaderView reads to
 * remove lines and then resets. Failures surface as Sage300Exception carrying the element and
 * field names.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Net.Mail;
using System.Net.NetworkInformation;
using BrateVex.Platform.BSPPlugin;
using System.Diagnostics;
using System.Globalization;

using ACCPAC.Advantage;
using ACCPAC;
using System.Linq;
using BrateVex.Pub.Log;


namespace BrateVex.Platform.BSPSage300
{
    /// <summary>
    /// BSPSage300: Process the Sage300 task or action for current framework
    /// </summary>
    public partial class BSPSage300 : BSPBasePlugin
    {
        /// <summary>
        /// Builds one PO receipt header. It resets the receipt view and loads the purchase order
        /// named in the XML into the PO0699 view and the receipts vendor view. It copies the
        /// header's leaf fields, may consolidate detail lines, and enters the child views. The
        /// header is inserted only when no transaction error was collected, and the stored receipt
        /// number ends up in _sDocumentTranId. If the dictionary has no view under the element's
        /// name, nothing is entered and the method returns normally.
        /// </summary>
        private void EnterReceiptHeaderView(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterReceiptHeaderView()");
            string sCurFieldName = null;
            object oCurFieldValue = null;
            string sPoNumber = string.Empty;

            // A fresh list is created for every receipt and set back to null in the finally block,
            // so it exists only while this receipt and its child views are being entered.
            _RcptInvLineNumberList = new List<string>();
            try
            {
                View rcptView;
                if (views.TryGetValue(element.Name.LocalName, out rcptView))
                {
                    // Cancel and Init drop any record left by a previous document. PROCESSCMD is
                    // then set to "1" and Process runs on the fresh record, before any field from
                    // the XML is written.
                    rcptView.Cancel();
                    if (_bDetailedLogging) { LogTrace(string.Format("Cancel View {0}.", element.Name.LocalName)); }
                    rcptView.Init();
                    if (_bDetailedLogging) { LogTrace(string.Format("Initialize View {0}.", element.Name.LocalName)); }
                    rcptView.Fields.FieldByName(SAGE_FIELD_PROCESSCMD).SetValue("1", false);
                    if (_bDetailedLogging) { LogTrace(string.Format("Field {0} set to {1} in View {2}.", SAGE_FIELD_PROCESSCMD, 1, element.Name.LocalName)); }
                    rcptView.Process();
                    if (_bDetailedLogging) { LogTrace(string.Format("Process View {0}.", element.Name.LocalName)); }

                    try
                    {
                        // The vendor code is written first and on its own. The generic loop below
                        // skips it, so it is not set a second time.
                        XElement curElement = element.Element(SAGE_FIELD_VDCODE);
                        if (curElement != null)
                        {
                            rcptView.Fields.FieldByName(SAGE_FIELD_VDCODE).SetValue(curElement.Value, true);
                        }

                        View poHeaderView;
                        views.TryGetValue("PO0699", out poHeaderView);

                        // set order information.

                        curElement = element.Element(SAGE_FIELD_PONUMBER);
                        // A receipt without a PONUMBER element cannot proceed. The plain exception
                        // thrown here is wrapped by the catch below with PONUMBER as the current
                        // field.
                        if (curElement != null)
                        {
                            sPoNumber = curElement.Value;
                            sCurFieldName = SAGE_FIELD_PONUMBER;
                            oCurFieldValue = sPoNumber;
                            rcptView.Fields.FieldByName(SAGE_FIELD_PONUMBER).SetValue(sPoNumber, true);
                            // The same PO number also goes into LOADPORNUM of the PO0699 view.
                            // That view's FUNCTION "4" and Process calls run only after this value
                            // is in place.
                            poHeaderView.Fields.FieldByName(SAGE_FIELD_LOADPORNUM).SetValue(oCurFieldValue, true);
                        }
                        else
                        {
                            //Fatal error, the data does not contain purchase order information.
                            throw new Exception("PO Number is not exist.");
                        }

                        poHeaderView.Fields.FieldByName(SAGE_FIELD_FUNCTION).SetValue("4", true);
                        poHeaderView.Process();

                        //INITIALIZE Vendor Tab
                        View rcptVendorView;
                        // The receipts vendor view gets the same PROCESSCMD "1" and Process step,
                        // after the purchase order has been loaded.
                        views.TryGetValue(SAGE300VIEW_PO0718_RECEIPTS_VENDORS, out rcptVendorView);
                        rcptVendorView.Fields.FieldByName(SAGE_FIELD_PROCESSCMD).SetValue("1", true);
                        rcptVendorView.Process();

                        // Set the other order information.

                        foreach (XElement childElement in element.Elements())
                        {
                            // Only leaf elements become fields here; elements with children are
                            // left for EnterViewInformation. Each leaf name has to be a field of
                            // the view, otherwise FieldByName or SetValue throws. The catch below
                            // then reports that name and its value.
                            if (!childElement.HasElements)
                            {
                                sCurFieldName = childElement.Name.LocalName;
                                if (sCurFieldName != SAGE_FIELD_VDCODE && sCurFieldName != SAGE_FIELD_PONUMBER)
                                {
                                    oCurFieldValue = childElement.Value;
                                    rcptView.Fields.FieldByName(sCurFieldName).SetValue(oCurFieldValue, true);
                                    if (_bDetailedLogging) { LogTrace(string.Format("Field {0} set to {1} in View {2}.", sCurFieldName, oCurFieldValue, element.Name.LocalName)); }
                                }
                            }
                        }

                        // A nonblank document number is written after the loop, so it replaces any
                        // RCPNUMBER value that came from the XML.
                        if (!string.IsNullOrWhiteSpace(sDocumentNumber))
                            rcptView.Fields.FieldByName(SAGE_FIELD_RCPNUMBER).SetValue(sDocumentNumber, true);

                    }
                    catch (Exception exc)
                    {
                        // sCurFieldName and oCurFieldValue still hold the last field attempted, so
                        // the message names the field that failed.
                        throw new Sage300Exception(BuildSage300ExceptionString(exc, element.Name.LocalName, sCurFieldName, oCurFieldValue), exc);
                    }
                    // Consolidate an order line which has the same ordered item and the same shipped date.

                    if (_sDocumentType == DOCUMENTTYPE_PO_RECEIPT_SOPI)
                    {
                        // Consolidation runs only for this document type and changes the element
                        // before EnterViewInformation reads the detail lines from it. Each receipt
                        // consolidates its own lines.
                        _lsConsolidatedItemsList.Clear();
                        _dictItemHasBeenProcessed.Clear();
                        ConsolidateItemNode(SAGE300VIEW_PO0710_RECEIPTS_DETAIL,
                                                    element,
                                                    SAGE_FIELD_ITEMNO,
                                                    SAGE_FIELD_RQRECEIVED,
                                                    SAGE300VIEW_PO0789_RECEIPTS_LOTS,
                                                    SAGE300VIEW_PO0780_RECEIPTS_SERIALS,
                                                    SAGE300VIEW_PO0717_RECEIPTS_LINE_OPTIONAL_FIELDS);
                    }


                    // Enter the child views of ORDERS view.

                    EnterViewInformation(views, element, sDocumentNumber);

                    // Errors that child views record in _sTransactionErrorList stop the insert
                    // without throwing. The receipt is then simply not inserted, and
                    // _sDocumentTranId is left unchanged.
                    if (!_sTransactionErrorList.Any())
                    {
                        //Inserts a new header record.
                        rcptView.Insert();
                        if (_bDetailedLogging) { LogTrace(string.Format("Insert View {0}.", element.Name.LocalName)); }
                        CheckSage300Warnings("shipmentsView Insert");
                        // The record is read back after the insert so that RCPNUMBER, whether it
                        // came from sDocumentNumber, the XML or the view, is copied into
                        // _sDocumentTranId.
                        rcptView.Read(false);
                        _sDocumentTranId = rcptView.Fields.FieldByName(SAGE_FIELD_RCPNUMBER).Value.ToString();
                    }
                }
            }
            catch (Sage300Exception sageEx)
            {
                // A Sage300Exception passes through unchanged so its message is not wrapped twice.
                // Any other exception is wrapped with the element name and an empty field name.
                throw;
            }
            catch (Exception exc)
            {
                throw new Sage300Exception(BuildSage300ExceptionString(exc, element.Name.LocalName, "", null), exc);
            }
            finally
            {
                // Runs on success and on failure, so no later document sees this receipt's line
                // list.
                _RcptInvLineNumberList = null;
            }
            LogTrace("Exit function EnterReceiptHeaderView()");
            return;
        }

        /// <summary>
        /// The package element has no view handled here; only its nested children are entered.
        /// </summary>
        private void EnterReceiptPackageView(Dictionary<string, View> view, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterReceiptPackageView()");
            EnterViewInformation(view, element, sDocumentNumber);


            LogTrace("Exit function EnterReceiptPackageView()");
        }

        /// <summary>
        /// Changes an existing purchase order. It reads the order by PONUMBER and copies the
        /// header's leaf fields. It then records every current detail line as line revision to item
        /// number before entering the child elements, which fill _dictPoItems. With
        /// _bRemoveLineItem set, PO lines the document did not mention are removed afterwards. The
        /// header is updated only when no transaction error was collected.
        /// </summary>
        private void EnterPOHeaderView( Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterReceiptHeaderView()");
            string sPoNumber = string.Empty;
            string sCurFieldName = null;
            object oCurFieldValue = null;

            // Snapshot of the lines on the order before any change: the key is PORLREV and the
            // value is ITEMNO.
            Dictionary<string,string> dictPOOItems = new Dictionary<string, string>();

            try
            {

                View poHeaderView;
                if (views.TryGetValue(element.Name.LocalName, out poHeaderView))
                {
                    //Search Purchase Order
                    XElement curElement = element.Element(SAGE_FIELD_PONUMBER);
                    if (curElement != null)
                    {
                        sPoNumber = curElement.Value;
                        if (_bDetailedLogging)
                            LogTrace(string.Format("Current PO is: {0}.", sPoNumber));
                    }
                    else
                    {
                        // A missing PO number throws a Sage300Exception directly, so the outer
                        // catch passes it on without wrapping.
                        throw new Sage300Exception(@" Purchase order cannot be empty.");
                    }

                    // Key 1 is selected before PONUMBER is set and the record is read.
                    poHeaderView.Order = 1;
                    poHeaderView.Fields.FieldByName(SAGE_FIELD_PONUMBER).SetValue(sPoNumber, true);
                    poHeaderView.Read(false);

                    // Fields are copied only when the read found the order. An unknown PO number
                    // throws a plain exception, which the outer catch wraps.
                    if (poHeaderView.Exists)
                    {
                        foreach (XElement childElement in element.Elements())
                        {
                            if (!childElement.HasElements)
                            {
                                sCurFieldName = childElement.Name.LocalName;
                                if (sCurFieldName != SAGE_FIELD_VDCODE && sCurFieldName != SAGE_FIELD_PONUMBER)
                                {
                                    oCurFieldValue = childElement.Value;
                                    poHeaderView.Fields.FieldByName(sCurFieldName).SetValue(oCurFieldValue, true);
                                    if (_bDetailedLogging) { LogTrace(string.Format("Field {0} set to {1} in View {2}.", sCurFieldName, oCurFieldValue, element.Name.LocalName)); }
                                }
                            }
                        }
                    }
                    else
                    {
                        throw new Exception(@" Purchase order does not exist.");
                    }


                    //Geting the PO Items

                    View poDetailsView;
                    // The PO0630 detail view is walked from GoTop with GoNext. ITEMNO and PORLREV
                    // of each row are taken before Read(false) is called on it.
                    views.TryGetValue(SAGE300VIEW_PO0630_PO_Details, out poDetailsView);

                    bool hasData = poDetailsView.GoTop();
                    while (hasData)
                    {
                        string item = poDetailsView.Fields.FieldByName(SAGE_FIELD_ITEMNO).Value.ToString();
                        string porlrev = poDetailsView.Fields.FieldByName(SAGE_FIELD_PORLREV).Value.ToString();
                        poDetailsView.Read(false);
                        // The line revision is the dictionary key, so a second row with the same
                        // PORLREV makes Add throw, and the outer catch wraps that error.
                        dictPOOItems.Add(porlrev, item);
                        
                        hasData  = poDetailsView.GoNext();

                    }

                    // Enter the child views of ORDERS view.
                    EnterViewInformation(views, element, sDocumentNumber);
                    if (_bRemoveLineItem)
                    {
                        bool bDeleteItem;

                        foreach (string porlrev in dictPOOItems.Keys)
                        {
                            
                            bDeleteItem = false;

                            // A line is selected when its item was not handled at all, or when the
                            // item was handled but this line revision is not in its list.
                            if (!_dictPoItems.Keys.Contains(dictPOOItems[porlrev])
                                || (_dictPoItems.Keys.Contains(dictPOOItems[porlrev]) && !_dictPoItems[dictPOOItems[porlrev]].Contains(porlrev)))
                            {
                                bDeleteItem = true;
                            }
                           
                            if (bDeleteItem)
                            {
                                // The browse filter narrows PO0630 to the one item and line
                                // revision, and GoTop positions on it. If no row matches, the line
                                // is skipped.
                                string strBrw = BuildBrowseStringCondition(SAGE_FIELD_ITEMNO, dictPOOItems[porlrev]) + " AND PORLREV = " + porlrev ;
                                poDetailsView.Browse(strBrw, true);
                                hasData = poDetailsView.GoTop();
                                if (hasData)
                                {
                                    // A selected line is deleted only when its COMPLETION field
                                    // reads "1". Any other value throws, which stops the method
                                    // before the header Update below.
                                    if (poDetailsView.Fields.FieldByName(SAGE_FIELD_COMPLETION).Value.ToString() == "1")
                                    {
                                        poDetailsView.Delete();
                                        LogTrace(string.Format("Line Number:{0} Item:{1} is removed", porlrev, dictPOOItems[porlrev]));
                                    }
                                    else
                                    {
                                        throw new Sage300Exception(
                                                                string.Format(" Line Number [{0}] Item [{1}] is currently in “Completed” status and cannot be updated.", porlrev, dictPOOItems[porlrev]));

                                    }
                                }
                            }
                        }
                    }
                    // Errors recorded by child views, such as price differences, keep the header
                    // from being updated without raising an exception.
                    if (!_sTransactionErrorList.Any())
                    {
                        //Updates an existing header record.
                        poHeaderView.Update();
                        if (_bDetailedLogging) { LogTrace(string.Format("Update View {0}.", element.Name.LocalName)); }
                        CheckSage300Warnings("PurchaseOrderView Update");
                        poHeaderView.Read(false);
                        _sDocumentTranId = poHeaderView.Fields.FieldByName(SAGE_FIELD_PONUMBER).Value.ToString();
                    }
                }
            }
            catch (Sage300Exception sageEx)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, "", null), ex);
            }
            finally
            {
                // Runs on success and on failure, so the next purchase order starts with an empty
                // record of handled items and lines.
                _dictPoItems = new Dictionary<string, List<string>>();
            }
            LogTrace("Exit function EnterPOHeaderView()");
            return;
        }
        /// <summary>
        /// Applies one PO detail element. It finds the item's line by item number and optional
        /// PORLREV, then updates or deletes that line. When the item is not on the order, it adds a
        /// new line and records a warning. It applies the configured price check and enters the
        /// line's children. Finally it records the line revision in _dictPoItems, so repeated
        /// elements for the same line are skipped and EnterPOHeaderView keeps the line.
        /// </summary>
        private void EnterPODetailView(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterPODetailView()");
            try
            {
                string sCurFieldName = string.Empty;
                string sCurFieldValue = null;
                bool bAddedLine = false;
                bool bLineUpdateFlag = false;
                bool bLineCreateFlag = false;
                string itemNumber = string.Empty;
                string strLineNumber = string.Empty;
                string porhseq = string.Empty;
                string strLineRev = string.Empty;
                // Both values stay 0.0 when their element is absent. A missing OQORDERED therefore
                // counts as quantity 0 for the removal test below.
                double edi_unitcost = 0.0;
                double edi_quantity = 0.0;

                bool HasItem = false;
                bool bLineMatched = false;
                bool completion = false;

                bool bDeleteItem = false;

                View poDetailsView;
                if (views.TryGetValue(element.Name.LocalName, out poDetailsView))
                {
                    //Search Item Number
                    XElement curElement = element.Element(SAGE_FIELD_ITEMNO);
                    if (curElement != null)
                    {
                        itemNumber = curElement.Value;
                    }
                    if (_bDetailedLogging)
                        LogTrace(string.Format("Current item is: {0}.", itemNumber));

                    curElement = element.Element(SAGE_FIELD_PORLREV);
                    if (curElement != null)
                    {
                        strLineNumber = curElement.Value;
                    }

                    curElement = element.Element(SAGE_FIELD_UNITCOST);
                    if (curElement != null)
                    {
                        // The document writes numbers in the invariant form, such as "1.5". A
                        // malformed number throws and is wrapped below.
                        edi_unitcost = Double.Parse(curElement.Value, CultureInfo.InvariantCulture);
                    }

                    curElement = element.Element(SAGE_FIELD_OQORDERED);
                    if (curElement != null)
                    {
                        edi_quantity = Double.Parse(curElement.Value, CultureInfo.InvariantCulture);
                    }

                    List<string> lstPOLineNumber;
                    // Holds the line revisions of this item already handled for the current order.
                    // It is null on the item's first appearance.
                    _dictPoItems.TryGetValue(itemNumber, out lstPOLineNumber);
                    if (lstPOLineNumber != null)
                    {
                        if (string.IsNullOrEmpty(strLineNumber) && lstPOLineNumber.Count > 0)
                        {
                            throw new Sage300Exception(
                                        string.Format(@" Line number must be included when same item [{0}] exists in the PO Acknowledgement", itemNumber));
                        }
                        else if (lstPOLineNumber.Contains(strLineNumber))
                        {
                            bAddedLine = true;
                        }
                    }
                    else
                    {
                        lstPOLineNumber = new List<string>();
                    }

                    // Everything below runs only for a line not yet handled for this order.
                    if (!bAddedLine)
                    {
                        try
                        {
                            int iItemCount = 0;

                            string strBrw = string.Empty;
                            // A value containing a double quote is rejected by
                            // BuildBrowseStringCondition before the browse runs.
                            strBrw = BuildBrowseStringCondition(SAGE_FIELD_ITEMNO, itemNumber);

                            poDetailsView.Browse(strBrw, true);

                            // HasItem records whether any line carries the item, whether or not a
                            // line revision matches later.
                            bool hasData = poDetailsView.GoTop();
                            HasItem = hasData;

                            if (hasData)
                            {
                                // strLineRev and completion keep the values of the last row
                                // visited, which is the matched row on a break. iItemCount counts
                                // the rows passed without a match; with no line number given, that
                                // is every row of the item.
                                while (hasData)
                                {
                                    strLineRev = poDetailsView.Fields.FieldByName(SAGE_FIELD_PORLREV).Value.ToString();
                                    completion = poDetailsView.Fields.FieldByName(SAGE_FIELD_COMPLETION).Value.ToString() == "1";

                                    if (!string.IsNullOrEmpty(strLineNumber) && strLineNumber == strLineRev)
                                    {
                                        bLineMatched = true;
                                        break;
                                    }
                                    iItemCount = iItemCount + 1;

                                    hasData = poDetailsView.GoNext();
                                }

                                // With no line number given, the item is accepted only when it
                                // occurs exactly once. For example, two lines of item X with no
                                // PORLREV leave bLineMatched false, and the multiple-item error is
                                // thrown.
                                if (string.IsNullOrEmpty(strLineNumber) && iItemCount == 1)
                                    bLineMatched = true;
                            }

                            // With removal switched on, a quantity of 0 turns the matched line
                            // into a deletion instead of an update.
                            if (_bRemoveLineItem && edi_quantity == 0)
                            {
                                bDeleteItem = true;
                            }

                            if (HasItem)
                            {
                                if (!bLineMatched)
                                {
                                    if (!string.IsNullOrEmpty(strLineNumber))
                                    {
                                        throw new Sage300Exception(
                                                                    string.Format(@" Line Number [{0}] Item [{1}] is not found on the purchase order.", strLineNumber, itemNumber));
                                    }
                                    else
                                    {
                                        throw new Sage300Exception(
                                                                    string.Format(@" Multiple Item [{0}] is found on the purchase order. Please fill the line number.", itemNumber));
                                    }
                                }
                                
                                LogTrace(string.Format("Line {0} item is: {1} need delete {2}", strLineRev, itemNumber, bDeleteItem.ToString() ));

                                // As in EnterPOHeaderView, the line is changed or deleted only
                                // when COMPLETION reads "1". Any other value throws the
                                // "Completed" error.
                                if (completion == true)
                                {
                                    // Read(false) loads the row the browse stopped on before any
                                    // field is written to it.
                                    poDetailsView.Read(false);
                                    if (!bDeleteItem)
                                    {
                                        try
                                        {
                                            foreach (XElement childElement in element.Elements())
                                            {
                                                if (!childElement.HasElements)
                                                {
                                                    sCurFieldName = childElement.Name.LocalName;
                                                    // ITEMNO is excluded because it identifies the line.
                                                    // UNITCOST is excluded because the price step below
                                                    // decides which cost to write. PORLREV and the other
                                                    // leaves are written as they come.
                                                    if (sCurFieldName != SAGE_FIELD_ITEMNO && sCurFieldName != SAGE_FIELD_UNITCOST)
                                                    {
                                                        sCurFieldValue = childElement.Value;
                                                        poDetailsView.Fields.FieldByName(sCurFieldName).SetValue(sCurFieldValue, true);
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception exc)
                                        {
                                            throw new Sage300Exception(BuildSage300ExceptionString(exc, element.Name.LocalName, sCurFieldName, sCurFieldValue), exc);
                                        }
                                        bLineUpdateFlag = true;
                                    }
                                    else
                                    {
                                         // After a deletion bLineUpdateFlag stays false, so no
                                         // Update follows, but Process and EnterViewInformation
                                         // below still run.
                                         poDetailsView.Delete();
                                    }


                                }
                                else
                                {
                                    throw new Sage300Exception(
                                                                string.Format(@" Line Number [{0}] Item [{1}] is currently in “Completed” status and cannot be updated.", strLineRev, itemNumber));

                                }

                                // Recording the revision lets a repeated element for this line be
                                // skipped, and keeps the header from deleting the line.
                                lstPOLineNumber.Add(strLineRev);
                            }
                            else
                            {

                                // No line has the item, so a new line is prepared. PORLREV comes
                                // from GetSage300POLastLineNumber for the order's PORHSEQ, and the
                                // record is read. Only when that record exists is a new one
                                // generated and its fields filled.
                                porhseq = poDetailsView.Fields.FieldByName(SAGE_FIELD_PORHSEQ).Value.ToString();
                                poDetailsView.Fields.FieldByName(SAGE_FIELD_PORLREV).SetValue(GetSage300POLastLineNumber(porhseq), false);
                                poDetailsView.Read(false);
                                if (poDetailsView.Exists)
                                {
                                    poDetailsView.RecordGenerate(false);

                                    //Process the DetailsView.
                                    curElement = element.Element(SAGE_FIELD_ITEMNO);
                                    if (curElement != null)
                                    {
                                        // ITEMNO is removed from the element before the loop, so
                                        // the loop does not set it again. This changes the
                                        // caller's XML.
                                        curElement.Remove();
                                        itemNumber = curElement.Value;
                                        poDetailsView.Fields.FieldByName(SAGE_FIELD_ITEMNO).SetValue(itemNumber, true);
                                    }
                                    else
                                    {
                                        throw new Sage300Exception("An Item ID must be included to enter an item");
                                    }

                                    try
                                    {
                                        //Process all child field of DetailsView.
                                        foreach (XElement childElement in element.Elements())
                                        {
                                            // Every leaf is written here, UNITCOST included. The
                                            // price step below may then overwrite that cost.
                                            if (!childElement.HasElements)
                                            {
                                                sCurFieldName = childElement.Name.LocalName;
                                                sCurFieldValue = childElement.Value;
                                                poDetailsView.Fields.FieldByName(sCurFieldName).SetValue(sCurFieldValue, true);
                                            }
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        throw new Sage300Exception(BuildSage300ExceptionString(exc, element.Name.LocalName, sCurFieldName, sCurFieldValue), exc);
                                    }
                                }

                                bLineCreateFlag = true;
                                // strLineRev is still empty at this point because no row was
                                // browsed, so an empty revision is recorded. A later element for
                                // the same item without a line number then finds a non-empty list
                                // and is rejected at the check above.
                                _sTransactionWarningList.Add(string.Format(@"Warning item [{0}] is not on the purchase order.", itemNumber));
                                lstPOLineNumber.Add(strLineRev);

                            }
                        }
                        catch (Exception exc)
                        {
                            // Any exception from the block is wrapped here, including a
                            // Sage300Exception thrown above, which becomes the inner exception.
                            throw new Sage300Exception(BuildSage300ExceptionString(exc, element.Name.LocalName, sCurFieldName, sCurFieldValue), exc);
                        }

                        if (bLineUpdateFlag || bLineCreateFlag)
                        {
                            // The price verification setting is read again for each updated or
                            // created line, at partner level when FRAMEWORK_PARTNER_LEVEL is true.
                            bool isPartnerLevelConfiguration = _oConfigSettings.GetBoolValue(FRAMEWORK_PARTNER_LEVEL, false);
                            _sPriceVerification = _oConfigSettings.GetValue(FRAMEWORK_PARAM_PRICE_VERIFICATION, string.Empty, isPartnerLevelConfiguration);

                            // With no setting, the document's unit cost, or 0.0 when absent, is
                            // always written.
                            if (string.IsNullOrWhiteSpace(_sPriceVerification))
                            {
                                poDetailsView.Fields.FieldByName(SAGE_FIELD_UNITCOST).SetValue(edi_unitcost, true);
                            }
                            else
                            {

                                string strPORLSEQ = poDetailsView.Fields.FieldByName(SAGE_FIELD_PORLSEQ).Value.ToString();
                                double sage_price = GetSage300POPrice(strPORLSEQ, itemNumber);

                                // Prices are compared as exact doubles. For example, a Sage price
                                // of 10 against 10.5 from the document adds an error under
                                // ERROR_IF_DIFFERENT, which later blocks the header Update.
                                // USE_SAGE_PRICE and any unlisted setting leave the line's current
                                // cost. "C3" formats each price as current-culture currency with
                                // three decimals.
                                if (sage_price != edi_unitcost)
                                {
                                    switch (_sPriceVerification)
                                    {
                                        case PRICE_VERIFICATION_USE_SAGE_PRICE:

                                            break;
                                        case PRICE_VERIFICATION_USE_EDI_PRICE_WARN:
                                            poDetailsView.Fields.FieldByName(SAGE_FIELD_UNITCOST).SetValue(edi_unitcost, true);
                                            _sTransactionWarningList.Add(
                                                string.Format(PRICE_VERIFICATION_WARN_MSG_USE_EDI_PRICE, itemNumber, edi_unitcost.ToString("C3"), sage_price.ToString("C3")));
                                            break;
                                        case PRICE_VERIFICATION_ERROR_IF_DIFFERENT:
                                            _sTransactionErrorList.Add(string.Format(PRICE_VERIFICATION_ERR_MSG, itemNumber, edi_unitcost.ToString("C3"), sage_price.ToString("C3")));
                                            break;
                                    }
                                }

                            }

                           
                        }
                        // Process runs before the child views are entered, and Update or Insert
                        // comes only after them.
                        poDetailsView.Process();
                        //Enter the Child view information of this item
                        EnterViewInformation(views, element, sDocumentNumber);

                        if (bLineUpdateFlag)
                        {
                            //Updates an existing details record.
                            poDetailsView.Update();
                            CheckSage300Warnings("PODetailsView Update");
                            if (_bDetailedLogging) { LogTrace("Update() function called in PO0630 after item update."); }

                            poDetailsView.Read(false);
                        }
                        if (bLineCreateFlag)
                        {
                            //Inserts a new details record.
                            poDetailsView.Insert();
                            CheckSage300Warnings("PODetailsView Insert");
                            if (_bDetailedLogging) { LogTrace("Insert() function called in PO0630 after item insert."); }

                        }

                        //Add the item into the item dictionary.
                        if (_dictPoItems.Keys.Contains(itemNumber))
                        {
                            _dictPoItems[itemNumber] = lstPOLineNumber;
                        }
                        else
                        {
                            _dictPoItems.Add(itemNumber, lstPOLineNumber);
                        }
                    }
                }

            }
            catch (Sage300Exception sageEx)
            {
                throw;
            }
            catch (Exception ex)
            {
                // A Sage300Exception is passed on as is. Any other failure is logged and then
                // wrapped with the element name.
                LogException(ex);
                throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, "", null), ex);
            }
            LogTrace("Exit function EnterPODetailView()");
        }

        /// <summary>
        /// Builds a browse filter of the form FIELD = "value". For example, ITEMNO with A-100 gives
        /// ITEMNO = "A-100". A value containing a double quote throws, since the quote would end
        /// the literal early. A null value produces an empty literal.
        /// </summary>
        private static string BuildBrowseStringCondition(string sFieldName, string sValue)
        {
            if (sValue != null && sValue.IndexOf('"') >= 0)
            {
                throw new Sage300Exception(string.Format(@" Value [{0}] is not valid for field {1}.", sValue, sFieldName));
            }
            return sFieldName + " = \"" + sValue + "\"";
        }

        /// <summary>
        /// Writes every leaf field of the element into the view and calls Update on its current
        /// record; no record is created here. Failures while setting fields name the field.
        /// Exceptions from Update itself are not wrapped in this method.
        /// </summary>
        private void EnterPO0623View(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterPO0623View()");
            string sCurFieldName = string.Empty;
            string sCurFieldValue = string.Empty;
            

            View poOptionalFieldsView;
            if (views.TryGetValue(element.Name.LocalName, out poOptionalFieldsView))
            {
                try
                {
                    foreach (XElement childElement in element.Elements())
                    {
                        if (!childElement.HasElements)
                        {
                            sCurFieldName = childElement.Name.LocalName;
                            sCurFieldValue = childElement.Value;
                            poOptionalFieldsView.Fields.FieldByName(sCurFieldName).SetValue(sCurFieldValue, true);
                        }
                    }

                }
                catch (Exception exc)
                {
                    throw new Sage300Exception(BuildSage300ExceptionString(exc, element.Name.LocalName, sCurFieldName, sCurFieldValue), exc);
                }

                poOptionalFieldsView.Update();
                CheckSage300Warnings("POOptionalFields Update");
            }

            LogTrace("Exit function EnterPO0623View()");
        }

        /// <summary>
        /// Adds one comment or instruction line to the order. It clears the view's record and
        /// generates a new one. It requires COMMENTTYP and maps "COMMENT" or "1" to "1" and
        /// "INSTRUCTION" or "2" to "2", with any other value throwing. It then copies the remaining
        /// leaf fields and inserts the line.
        /// </summary>
        private void EnterPO0610View(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterPO0610View()");
            // Starting with COMMENTTYP means a failure before the loop is reported against that
            // field.
            string sCurFieldName = "COMMENTTYP";
            object oCurFieldValue = null;

            try
            {
                View poPOCommentView;
                if (views.TryGetValue(element.Name.LocalName, out poPOCommentView))
                {
                   
                    try
                    {
                        poPOCommentView.RecordClear();

                        object PORCREV = poPOCommentView.Fields.FieldByName("PORCREV");
                        if (PORCREV != null)
                        {
                            poPOCommentView.Fields.FieldByName("PORCREV").SetValue(PORCREV, false);
                        }

                        // RecordGenerate(false) creates the new record without inserting it; the
                        // Insert further down adds it.
                        poPOCommentView.RecordGenerate(false);

                        XElement curElement = element.Element(sCurFieldName);
                        if (curElement != null)
                        {
                            // The element is removed from the XML so the generic loop below cannot
                            // overwrite the mapped code with the raw text, such as "INSTRUCTION".
                            curElement.Remove();
                            sCurFieldName = curElement.Name.LocalName;
                            string value = curElement.Value;
                            switch (value)
                            {
                                case "COMMENT":
                                case "1":
                                    value = "1";
                                    break;
                                case "INSTRUCTION":
                                case "2":
                                    value = "2";
                                    break;
                                default:
                                    throw new Sage300Exception(VALID_COMMENT_INSTRUCTION_TYPE_MESSAGE);
                            }
                            poPOCommentView.Fields.FieldByName(sCurFieldName).SetValue(value, true);
                        }
                        else
                        {
                            throw new Sage300Exception(COMMENT_INSTRUCTIONS_TYPE_NOT_PROVIDED_MESSAGE);
                        }


                        try
                        {
                            foreach (XElement childElement in element.Elements())
                            {
                                if (!childElement.HasElements)
                                {
                                    sCurFieldName = childElement.Name.LocalName;
                                    oCurFieldValue = childElement.Value;
                                    poPOCommentView.Fields.FieldByName(sCurFieldName).SetValue(oCurFieldValue, true);
                                }
                            }

                        }
                        catch (Exception exc)
                        {
                            throw new Sage300Exception(BuildSage300ExceptionString(exc, element.Name.LocalName, sCurFieldName, oCurFieldValue), exc);
                        }

                        poPOCommentView.Insert();
                        CheckSage300Warnings("POComment Insert");
                    }
                    catch (Exception ex)
                    {
                        // This inner catch also catches the Sage300Exceptions thrown above and
                        // wraps them once. The outer catch then passes the result on unchanged.
                        throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, sCurFieldName, oCurFieldValue), ex);
                    }
                }
            }
            catch (Sage300Exception sageEx)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, "", null), ex);
            }

            LogTrace("Exit function EnterPO0610View()");
        }
        /// <summary>
        /// PO0632 has no fields set here; only the element's children are entered.
        /// </summary>
        private void EnterPO0632View(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterPO0632View()");
            EnterViewInformation(views, element, sDocumentNumber);
            LogTrace("Exit function EnterPO0632View()");
        }
        /// <summary>
        /// PO0633 elements are handled entirely by EnterOptionalFieldsView.
        /// </summary>
        private void EnterPO0633View(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterPO0633View()");
            EnterOptionalFieldsView(views, element, sDocumentNumber);
            LogTrace("Exit function EnterPO0633View()");
        }
        /// <summary>
        /// Chooses the A/P batch that the invoices go into, then enters the batch element's
        /// children. When CNTBTCH is given, that batch has to exist already; when it is absent, a
        /// new batch record is created, processed and read before the children are entered.
        /// </summary>
        private void EnterAPInvoiceBatch(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterAPInvoiceBatch()");
            string strBatch = string.Empty;

            try
            {
                View apBatchEntryView;
                if (views.TryGetValue(element.Name.LocalName, out apBatchEntryView))
                {

                    XElement curElement = element.Element(SAGE_FIELD_CNTBTCH);
                    if (curElement != null)
                    {
                        strBatch = curElement.Value;
                        if (_bDetailedLogging)
                            LogTrace(string.Format("Current Batch Number is: {0}.", strBatch));

                        apBatchEntryView.Fields.FieldByName(SAGE_FIELD_CNTBTCH).SetValue(strBatch, true);
                        apBatchEntryView.Read(false);
                        if (!apBatchEntryView.Exists)
                        {
                            // The plain exception is logged and wrapped by the outer catch with
                            // the element name.
                            throw new Exception(@" Batch Number does not exist.");
                        }
                    }
                    else
                    {

                        // RecordCreate with Insert, then Process and Read(false), leaves the view
                        // holding the newly created batch.
                        apBatchEntryView.RecordCreate(ViewRecordCreate.Insert);
                        apBatchEntryView.Process();

                        apBatchEntryView.Read(false);
                    }

                    // Enter the child views of ORDERS view.
                    EnterViewInformation(views, element, sDocumentNumber);
                }
            }
            catch (Sage300Exception sageEx)
            {
                throw;
            }
            catch (Exception ex)
            {
                LogException(ex);
                throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, "", null), ex);
            }
            LogTrace("Exit function EnterAPInvoiceBatch()");
        }
        /// <summary>
        /// Creates one A/P invoice in the current batch. It starts a record with DelayKey, sets
        /// vendor and description, and runs PROCESSCMD "7" and then "4". It writes the document
        /// number and the other leaf fields, deletes any detail lines the new record holds, enters
        /// the children and inserts. Unlike the receipt and PO headers, this insert is not gated by
        /// _sTransactionErrorList.
        /// </summary>
        private void EnterAPInvoiceHeader(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {


            LogTrace("Enter function EnterAPInvoiceHeader()");
            string sCurFieldName = null;
            object oCurFieldValue = null;
            try
            {

                View apInvoiceView;
                if (views.TryGetValue(element.Name.LocalName, out apInvoiceView))
                {

                    apInvoiceView.RecordCreate(ViewRecordCreate.DelayKey);


                    //Create the AP Invoice
                    XElement curElement = element.Element(SAGE_FIELD_IDVEND);
                    if (curElement != null)
                    {
                        apInvoiceView.Fields.FieldByName(SAGE_FIELD_IDVEND).SetValue(curElement.Value, true);
                    }

                    curElement = element.Element(SAGE_FIELD_INVCDESC);
                    if (curElement != null)
                    {
                        apInvoiceView.Fields.FieldByName(SAGE_FIELD_INVCDESC).SetValue(curElement.Value, false);
                    }

                    // Both process commands run after vendor and description are set and before
                    // the remaining fields from the XML.
                    apInvoiceView.Fields.FieldByName(SAGE_FIELD_PROCESSCMD).SetValue("7", false);
                    apInvoiceView.Process();

                    apInvoiceView.Fields.FieldByName(SAGE_FIELD_PROCESSCMD).SetValue("4", false);
                    apInvoiceView.Process();


                    LogTrace(string.Format("Document Number:{0}", sDocumentNumber));
                    // IDINVC comes only from sDocumentNumber. The loop below skips any IDINVC
                    // element, so with no document number the view's own value is kept.
                    if (!string.IsNullOrEmpty(sDocumentNumber))
                        apInvoiceView.Fields.FieldByName(SAGE_FIELD_IDINVC).SetValue(sDocumentNumber, true);


                    //Process all child field of APInvoice.
                    foreach (XElement childElement in element.Elements())
                    {
                        if (!childElement.HasElements)
                        {
                            sCurFieldName = childElement.Name.LocalName;
                            oCurFieldValue = childElement.Value;
                            if (sCurFieldName != SAGE_FIELD_IDVEND && sCurFieldName != SAGE_FIELD_INVCDESC && sCurFieldName != SAGE_FIELD_IDINVC)
                            {
                                apInvoiceView.Fields.FieldByName(sCurFieldName).SetValue(oCurFieldValue, true);
                                if (_bDetailedLogging) { LogTrace(string.Format("Field {0} set to {1} in View {2}.", sCurFieldName, oCurFieldValue, element.Name.LocalName)); }
                            }
                        }
                    }

                    View APLinesView;
                    views.TryGetValue(SAGE300VIEW_AP0022_APINVOICES_DETAIL, out APLinesView);

                    // Every existing detail line of the new invoice is read and deleted, so only
                    // the lines entered from the document remain.
                    bool hasData = APLinesView.GoTop() ;

                    while (hasData)
                    {
                        APLinesView.Read(false);
                        APLinesView.Delete();
                        hasData = APLinesView.GoNext();
                    }

                    EnterViewInformation(views, element, sDocumentNumber);

                   



                    apInvoiceView.Insert();
                    if (_bDetailedLogging) { LogTrace(string.Format("Update View {0}.", element.Name.LocalName)); }
                    CheckSage300Warnings("APInoviceHeader Insert");
                    apInvoiceView.Read(false);

                    // The invoice number is read back after insert and kept as the document's
                    // transaction id.
                    _sDocumentTranId = apInvoiceView.Fields.FieldByName(SAGE_FIELD_IDINVC).Value.ToString();



                }
            }
            catch (Sage300Exception sageEx)
            {
                throw;
            }
            catch (Exception ex)
            {
                LogException(ex);
                throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, "", null), ex);
            }
            LogTrace("Exit function EnterAPInvoiceHeader()");
        }
        /// <summary>
        /// Adds one A/P invoice detail line. It creates the record with NoInsert and runs Process,
        /// and it requires IDDIST. It copies the remaining leaf fields and enters the line's
        /// children before inserting it.
        /// </summary>
        private void EnterAPInvoiceDetails(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterAPInvoiceDetails()");
            string sCurFieldName = null;
            object oCurFieldValue = null;

            try
            {
                View apInvoiceLinesView;
                if (views.TryGetValue(element.Name.LocalName, out apInvoiceLinesView))
                {
                    object CNTLINE = apInvoiceLinesView.Fields.FieldByName(SAGE_FIELD_CNTLINE);
                    if (CNTLINE != null)
                    {
                        apInvoiceLinesView.Fields.FieldByName(SAGE_FIELD_CNTLINE).SetValue(CNTLINE, false);
                    }

                    apInvoiceLinesView.RecordCreate(ViewRecordCreate.NoInsert);
                    apInvoiceLinesView.Process();



                    XElement curElement = element.Element(SAGE_FIELD_IDDIST);
                    if (curElement != null)
                    {
                        // IDDIST is removed from the XML before the loop so it is not set a second
                        // time. This changes the caller's element.
                        curElement.Remove();
                        apInvoiceLinesView.Fields.FieldByName(SAGE_FIELD_IDDIST).SetValue(curElement.Value, true);
                    }
                    else
                    {
                        throw new Sage300Exception("An Distribution Code must be included to enter an item");
                    }

                    //Process all child field of DetailsView.
                    foreach (XElement childElement in element.Elements())
                    {
                        if (!childElement.HasElements)
                        {
                            sCurFieldName = childElement.Name.LocalName;
                            oCurFieldValue = childElement.Value;

                            apInvoiceLinesView.Fields.FieldByName(sCurFieldName).SetValue(oCurFieldValue, true);
                            if (_bDetailedLogging) { LogTrace(string.Format("Field {0} set to {1} in View {2}.", sCurFieldName, oCurFieldValue, element.Name.LocalName)); }
                        }
                    }

                    //Enter the Child view information of this item
                    EnterViewInformation(views, element, string.Empty);

                    apInvoiceLinesView.Insert();
                    CheckSage300Warnings("orderDetailsView Insert");
                }
            }
            catch (Sage300Exception sageEx)
            {
                throw;
            }
            catch (Exception ex)
            {
                LogException(ex);
                throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, "", null), ex);
            }
            LogTrace("Exit function EnterAPInvoiceDetails()");
        }
        /// <summary>
        /// Adds one row to the invoice's payment schedule view. It clears the record, generates a
        /// new one, writes each leaf field and inserts. A failure on a field is reported with that
        /// field's name and value.
        /// </summary>
        private void EnterAP0023View(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterAP0023View()");
            string sCurFieldName = "";
            object oCurFieldValue = null;

            try
            {
                View ap0023View;
                if (views.TryGetValue(element.Name.LocalName, out ap0023View))
                {
                    try
                    {
                        ap0023View.RecordClear();
                        ap0023View.RecordGenerate(false);
                        try
                        {
                            foreach (XElement childElement in element.Elements())
                            {
                                if (!childElement.HasElements)
                                {
                                    sCurFieldName = childElement.Name.LocalName;
                                    oCurFieldValue = childElement.Value;
                                    ap0023View.Fields.FieldByName(sCurFieldName).SetValue(oCurFieldValue, true);
                                }
                            }

                        }
                        catch (Exception exc)
                        {
                            throw new Sage300Exception(BuildSage300ExceptionString(exc, element.Name.LocalName, sCurFieldName, oCurFieldValue), exc);
                        }

                        ap0023View.Insert();
                        CheckSage300Warnings("A/P Invoice Payment schedules View Insert");
                    }
                    catch (Exception ex)
                    {
                        // The outer try wraps any failure from Insert or the warning check,
                        // including a Sage300Exception from the field loop, which then becomes the
                        // inner exception.
                        throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, sCurFieldName, oCurFieldValue), ex);
                    }
                }
            }
            catch (Sage300Exception sageEx)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, "", null), ex);
            }
            LogTrace("Exit function EnterAP0023View()");
        }

    }
}
