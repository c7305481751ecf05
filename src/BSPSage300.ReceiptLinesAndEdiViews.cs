/*
 * Moves receipt, shipment and packing data from XML elements into Sage 300 views, which are held
 * in a dictionary keyed by element name. Before receipt lines are entered, ConsolidateItemNode
 * folds all the detail lines of one item number into the first of them. It sums their quantities,
 * merges their lots, serials and optional fields, and records that line in
 * _lsConsolidatedItemsList and the item in _dictItemHasBeenProcessed. EnterReceiptDetailView then
 * swaps each receipt line for its consolidated line, adds its quantity to the stored one and marks
 * the item entered, so later lines of that item are skipped. EnterTh0170View resets the package
 * counter and EnterTh0140View resets the line counter, so packages and lines count from 1 when
 * each comes after its parent. Most other methods clear and generate a record, copy each leaf
 * child into the field of the same name, and then call EnterViewInformation on the element.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using BrateVex.Platform.BSPPlugin;
using ACCPAC.Advantage;
#endregion Using Directives

namespace BrateVex.Platform.BSPSage300
{
    public partial class BSPSage300 : BSPBasePlugin
    {
        /// <summary>
        /// Groups every sDetailViewNode descendant of element by the text of its single
        /// sItemNodeName descendant. Single throws when a line has none or several. Only groups
        /// with a quantity somewhere are handled, and a group of one line is handled too, so that
        /// item is still registered. Calling this again for an item number already in
        /// _dictItemHasBeenProcessed throws, because Dictionary.Add rejects the duplicate key.
        /// </summary>
        private void ConsolidateItemNode(string sDetailViewNode, XElement element, string sItemNodeName, string sItemQtyNodeName, string sLotViewNode, string sSerialViewNode, string sOptionalFieldView)
        {
            // The loop works on the live document, so nodes merged into a first line are visible
            // to later groups only through that line.
            foreach (var duplicate_item_grp in
                   from item in element.Descendants(sDetailViewNode)
                   group item by new
                   {
                       // Anonymous-type keys compare by value, so lines group on the exact,
                       // case-sensitive item text.
                       itemNode = (item.Descendants(sItemNodeName).Single().Value),
                   } into itemGroup
                   select itemGroup)
            {
                // If there are descendant on the Item detail nde for items that are duplicated with different dates. 
                if (duplicate_item_grp.Descendants(sItemQtyNodeName).Any())
                {
                    // A line without a quantity child counts as 0; a repeated one throws here.
                    // Two lines of 5 and 3 give 8.
                    decimal iItemQty = duplicate_item_grp.Sum(item => decimal.Parse(item.Descendants(sItemQtyNodeName).SingleOrDefault()?.Value ?? "0"));

                    //the first item in the item group will be the node we will add the consolidated item qty to
                    XElement first_item = duplicate_item_grp.First();

                    //add or update item qty shipped element value
                    if (first_item.Element(sItemQtyNodeName) != null)
                    {
                        // Element looks only at direct children, while the sum used Descendants. A
                        // quantity nested deeper is still summed, but the else branch then adds a
                        // new direct child beside it. Example: lines of 5 and 3 store "8" here,
                        // written with the current culture's ToString.
                        first_item.Element(sItemQtyNodeName).Value = iItemQty.ToString();
                    }
                    else
                    {
                        // LINQ to XML writes the decimal content in invariant form, whereas the
                        // branch above uses culture-dependent ToString.
                        first_item.Add(new XElement(sItemQtyNodeName, iItemQty));
                    }

                    LogTrace("Consolidated qty shipped " + iItemQty.ToString());

                    //delete audit trails which has lot number and lot quantity that is the same
                    if (duplicate_item_grp.Descendants(sLotViewNode).Any() || duplicate_item_grp.Descendants(sSerialViewNode).Any())
                    {
                        // Both lists hold the lot and serial nodes of every line in the group, the
                        // first line's own nodes included. The next loop takes the first line's
                        // lots back out of grpNodeLots, so only lots from the other lines remain
                        // to merge.
                        var grpNodeLots = duplicate_item_grp.Descendants(sLotViewNode).ToList();
                        var grpNodeSerial = duplicate_item_grp.Descendants(sSerialViewNode).ToList();
                        // These live outside the loops, so a node lacking the field keeps the
                        // previous node's value.
                        string sLotNo = string.Empty;
                        string sSerialNo = string.Empty;
                        string sLotQty = string.Empty;
                        int iLotQty;


                        //remove LotNumbers that are in both Lot and Serial Views.
                        foreach (var lotrs in first_item.Descendants(sLotViewNode).ToList())
                        {
                            string sCurLotNo = string.Empty;
                            string sCurLotQty = string.Empty;
                            // A lot of the first line with no lot number is deleted from the
                            // document. It stays in grpNodeLots, but the condense loop passes over
                            // it because it has no lot number there either.
                            if (lotrs.Element(SAGE_FIELD_LOTNUMF) != null)
                            {
                                sCurLotNo = lotrs.Element(SAGE_FIELD_LOTNUMF).Value;
                                sCurLotQty = lotrs.Element(SAGE_FIELD_QTY).Value;

                                bool isLotFound = false;
                                int iCounter = 0;
                                // Removes only the first entry that matches both lot number and
                                // quantity text, so two identical lots on the first line each take
                                // out one entry. The comparison is on text, so "5" and "5.0" do
                                // not match.
                                while (!isLotFound && iCounter < grpNodeLots.Count)
                                {
                                    string sMatchLot = grpNodeLots[iCounter].Element(SAGE_FIELD_LOTNUMF).Value;
                                    string sMatchQty = grpNodeLots[iCounter].Element(SAGE_FIELD_QTY).Value;

                                    if (sCurLotNo == sMatchLot && sCurLotQty == sMatchQty)
                                    {
                                        grpNodeLots.RemoveAt(iCounter);
                                        isLotFound = true;
                                    }
                                    else
                                    {
                                        iCounter++;
                                    }
                                }
                            }
                            else
                            {
                                lotrs.Remove();
                            }
                        }

                        //Condense Lot transactions 
                        foreach (var lotcursor in grpNodeLots)
                        {
                            // Each remaining lot comes from a later line of the group. If the
                            // first line has a lot with the same number, the quantities are added
                            // into it; otherwise the node is attached to the first line.
                            var lotNumEle = lotcursor.Element(SAGE_FIELD_LOTNUMF);
                            if (lotNumEle != null)
                            {
                                sLotNo = lotNumEle.Value;
                                var qtyEle = lotcursor.Element(SAGE_FIELD_QTY);
                                if (qtyEle != null)
                                {
                                    sLotQty = qtyEle.Value;
                                }
                                TryParseIntPlus(sLotQty, out iLotQty);


                                bool bIsLotFound = false;
                                // This list is re-read on each pass, so lots attached by earlier
                                // passes are matched too. If two later lines both carry lot A,
                                // both add into one node on the first line.
                                List<XElement> FirstItemLotGrpNodes = first_item.Descendants(sLotViewNode).ToList();
                                string sFoundLotNumQty = string.Empty;
                                int iFirstItemLotQty;
                                int iLotSum = 0;
                                //Search the first item lot group if our current Lot Serial Number is found.
                                foreach (var firstItemLotGrp in FirstItemLotGrpNodes)
                                {
                                    var lotNoEle = firstItemLotGrp.Element(SAGE_FIELD_LOTNUMF);
                                    // Lots match on lot-number text alone; the quantity plays no
                                    // part in finding the match.
                                    if (lotNoEle != null && sLotNo == lotNoEle.Value)
                                    {
                                        bIsLotFound = true;

                                        //if lot is found on the first item group. Get its current qty value.
                                        var qtyNodeEle = firstItemLotGrp.Element(SAGE_FIELD_QTY);
                                        if (qtyNodeEle != null)
                                        {
                                            sFoundLotNumQty = qtyNodeEle.Value;
                                        }


                                        // A lot whose quantity element is missing or does not
                                        // parse goes through TryParseIntPlus with whatever text
                                        // was last read.
                                        TryParseIntPlus(sFoundLotNumQty, out iFirstItemLotQty);

                                        string sCurrentQty = string.Empty;

                                        var lotQtyNodeEle = lotcursor.Element(SAGE_FIELD_QTY);
                                        if (lotQtyNodeEle != null)
                                        {
                                            sCurrentQty = lotQtyNodeEle.Value;
                                        }

                                        int iCurrentQty;
                                        TryParseIntPlus(sCurrentQty, out iCurrentQty);

                                        //add current Lot num qty to the Lot node found on the item group
                                        iLotSum += iFirstItemLotQty + iCurrentQty;

                                        // Example: the first line has lot A at 2 and a later line
                                        // has lot A at 3, so the first line's node is set to 5. A
                                        // matched node with no quantity element is left unchanged.
                                        if (qtyNodeEle != null)
                                        {
                                            qtyNodeEle.SetValue(iLotSum.ToString());
                                        }
                                    }
                                }

                                //if lot not found on first item group, create a new Lot node and add to the first item group
                                if (!bIsLotFound)
                                {
                                    // The cursor still belongs to its own line, so LINQ to XML
                                    // attaches a copy and leaves the original in place. The copy
                                    // becomes a direct child of the first line.
                                    first_item.Add(lotcursor);
                                }
                            }
                        }

                        //Condense serial transactions 
                        foreach (var serialcursor in grpNodeSerial)
                        {
                            // Serials are matched on number only and never summed. The group list
                            // includes the first line's own serials; these are found on the first
                            // line and so are not added again. A serial that appears on several
                            // later lines is added once, because its first copy is found on later
                            // passes.
                            var serialNumEle = serialcursor.Element(SAGE_FIELD_SERIALNUMF);
                            if (serialNumEle != null)
                            {
                                sSerialNo = serialNumEle.Value;
                            }
                            bool bIsSerialFound = false;
                            foreach (var firstItemSerialGrp in first_item.Descendants(sSerialViewNode).ToList())
                            {
                                var serNumEle = firstItemSerialGrp.Element(SAGE_FIELD_SERIALNUMF);
                                if (serNumEle != null && sSerialNo == serNumEle.Value)
                                {
                                    bIsSerialFound = true;
                                }
                            }

                            //if serial not found on first item group, add the serial node to the first item group
                            if (!bIsSerialFound)
                            {
                                first_item.Add(serialcursor);
                            }
                        }
                    }

                    //for optional fields, find if element/fields is not existing on the first instance of the same item group, then add them in the first instance. 
                    if (duplicate_item_grp.Descendants(sOptionalFieldView).Any())
                    {
                        // Every optional-field view in the group, including the first line's own,
                        // is merged into every optional-field view of the first line. First throws
                        // when a view has no OptionalFieldList descendant.
                        foreach (var dupOpFieldView in duplicate_item_grp.Descendants(sOptionalFieldView).ToList())
                        {
                            // Descendants of the list, not only its children, so elements nested
                            // inside a field are compared as fields too.
                            List<XElement> listDupOpFields = dupOpFieldView.Descendants("OptionalFieldList").First().Descendants().ToList();

                            foreach (var firstItemOpFieldView in first_item.Descendants(sOptionalFieldView).ToList())
                            {
                                List<XElement> listFirstItemOpFields = firstItemOpFieldView.Descendants("OptionalFieldList").First().Descendants().ToList();
                                // When the group view is one of the first line's own, every field
                                // matches itself by name and value, so nothing is added.
                                ConsolidateFieldNotExist(listFirstItemOpFields, listDupOpFields);
                            }
                        }
                    }

                    // EnterReceiptDetailView swaps in only lines that reach this point. The false
                    // flag means the item's receipt line has not been entered yet.
                    _lsConsolidatedItemsList.Add(first_item);
                    // The key is the item text of the group's first line, which is the same text
                    // the group was keyed on.
                    _dictItemHasBeenProcessed.Add(duplicate_item_grp.Descendants(sItemNodeName).First().Value, false);
                }
            }
        }

        /// <summary>
        /// Appends to the item's optional-field list every group field whose name the item lacks,
        /// or whose value differs from the item's field of that name. Example: item A=1,B=2 with
        /// group A=1,B=3,C=4 collects B=3 and C=4 (C twice), so the list ends up A=1,B=2,B=3,C=4.
        /// Distinct compares by reference and drops the repeated C node. An empty item list adds
        /// nothing.
        /// </summary>
        private void ConsolidateFieldNotExist(List<XElement> opFieldListInMyItem, List<XElement> opFieldListInGroup)
        {
            List<XElement> myItemNewFields = new List<XElement>();
            List<string> listOpFieldListInMyItem = opFieldListInMyItem.Select(field => field.Name.ToString()).ToList();


            foreach (XElement myItemField in opFieldListInMyItem)
            {
                foreach (XElement GroupField in opFieldListInGroup)
                {

                    // A group field whose name is missing from this item's list is collected
                    // once for every field this item has, and added once below.
                    if (listOpFieldListInMyItem.Contains(GroupField.Name.ToString()))
                    {
                        // For a same-named pair with different text, the group field is collected
                        // and later sits beside the item's own field rather than replacing it.
                        if (GroupField.Name == myItemField.Name && GroupField.Value != myItemField.Value)
                        {
                            myItemNewFields.Add(GroupField);
                        }

                    }
                    else
                    {
                        myItemNewFields.Add(GroupField);
                    }
                }
            }

            foreach (XElement field in myItemNewFields.Distinct())
            {
                // New nodes go under the parent of the item's first field. The group nodes still
                // belong to their own list, so Add attaches copies.
                opFieldListInMyItem.First().Parent.Add(field);
            }
        }

        /// <summary>
        /// Enters one receipt detail line into the view named after the element; an element without
        /// a matching view is ignored. It finds the PO line by item number, adds the XML received
        /// quantity to the stored one, records the receipt line revision, processes the view,
        /// enters the element's nested data and updates the record. Every failure leaves as a
        /// Sage300Exception.
        /// </summary>
        private void EnterReceiptDetailView(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterReceiptDetailView()");
            try
            {
                string currentField = null;
                // Neither flag is changed anywhere in this method, so the quantity step and the
                // update always run.
                bool bAddItemsOnly = false;
                bool dontUpdateView = false;
                string sColumnValue = string.Empty;
                string sItemName = string.Empty;
                string sQtyToReceive = "0";
                View myView;
                if (views.TryGetValue(element.Name.LocalName, out myView))
                {
                    XElement ItemNoEle = element.Element(SAGE_FIELD_ITEMNO);
                    if (ItemNoEle != null)
                    {
                        sItemName = ItemNoEle.Value;
                    }

                    if (_bDetailedLogging)
                        LogTrace(String.Format("Current item is: {0}.", sItemName));

                    // A later line of a consolidated item: its first line entered the whole
                    // quantity with the lots and serials.
                    bool bItemProcessed;
                    // Items missing from the dictionary, or still marked false, carry on to be
                    // entered.
                    if (_sDocumentType == DOCUMENTTYPE_PO_RECEIPT_SOPI && _dictItemHasBeenProcessed.TryGetValue(sItemName, out bItemProcessed) && bItemProcessed)
                    {
                        LogTrace("Exit function EnterReceiptDetailView()");
                        return;
                    }

                    if (!bAddItemsOnly)
                        try
                        {
                            if (_sDocumentType == DOCUMENTTYPE_PO_RECEIPT_SOPI)
                            {
                                // For receipt documents the consolidated line is used in place of
                                // the incoming element. A line whose item was never consolidated,
                                // having no quantity, keeps its own element.
                                element = _lsConsolidatedItemsList.Where(itemNode => (itemNode.Element(SAGE_FIELD_ITEMNO) != null && itemNode.Element(SAGE_FIELD_ITEMNO).Value == sItemName)).FirstOrDefault() ?? element;
                            }
                            //Browse detail view with unique sItemName
                            string myViewFilter = "ITEMNO = \"" + sItemName + "\"";
                            // The item number is placed between double quotes exactly as given in
                            // the XML.
                            myView.Browse(myViewFilter, true);
                            bool myViewReadStatus = myView.GoTop();
                            string PORHSEQ = string.Empty;
                            string sReceiptLineRev = string.Empty;


                            if (myViewReadStatus)
                            {
                                // Only the first matching record is used: the loop breaks after
                                // one pass, so an item on several PO lines is received on the
                                // first of them.
                                while (myViewReadStatus)
                                {
                                    // Revision and header sequence are taken from the browsed
                                    // record before Read is called.
                                    sReceiptLineRev = myView.Fields.FieldByName(SAGE_FIELD_RCPLREV).Value.ToString();
                                    PORHSEQ =  myView.Fields.FieldByName(SAGE_FIELD_PORHSEQ).Value.ToString();
                                    myView.Read(false);

                                    //Get Read Invoice Value from XML File.
                                    XElement QtyToReceiveEle = element.Element(SAGE_FIELD_RQRECEIVED);
                                    // If the element has no received-quantity child, sQtyToReceive
                                    // stays 0 and the stored quantity is kept.
                                    if (QtyToReceiveEle != null)
                                    {
                                        sQtyToReceive = QtyToReceiveEle.Value;
                                    }

                                    if (_bDetailedLogging)
                                    {
                                        LogTrace(String.Format("Current Received Qty:{0}", sQtyToReceive));
                                    }

                                    // This is the ordered quantity for the item on this PO header
                                    // sequence. Exceeding it only queues a warning and does not
                                    // stop the receipt.
                                    decimal dCurOrderedQty = GetCurItemOrderedQty(PORHSEQ, sItemName);

                                    // An XML quantity that does not parse as a decimal throws
                                    // here, and the catch below wraps it.
                                    if (decimal.Parse(sQtyToReceive) > dCurOrderedQty)
                                    {
                                        AddSage300Warnings(string.Format("Item {0} Receipt quantity is greater than PO quantity.", sItemName));
                                    }




                                    string beforeUpdateQty = myView.Fields.FieldByName(SAGE_FIELD_RQRECEIVED).Value.ToString();
                                    LogTrace("Current value:" + beforeUpdateQty);
                                    // Adds to what the line already holds. Example: stored 2 and
                                    // XML 5 set 7. decimal.Parse follows the current culture, so
                                    // the XML must use its decimal separator.
                                    decimal sum = decimal.Parse(beforeUpdateQty) + decimal.Parse(sQtyToReceive);

                                    myView.Fields.FieldByName(SAGE_FIELD_RQRECEIVED).SetValue(sum.ToString(), false);
                                    if (_bDetailedLogging)
                                    {
                                        LogTrace(String.Format("Field {0} updated as {1} in View {2}.", SAGE_FIELD_RQRECEIVED, sum.ToString(), element.Name.LocalName));
                                    }

                                    // Each entered item adds its receipt line revision once, in
                                    // entry order.
                                    _RcptInvLineNumberList.Add(sReceiptLineRev);
                                    LogTrace("Line Number added: " + sReceiptLineRev);

                                    break;
                                }
                            }
                            else
                            {
                                // This is thrown inside the inner try, so the catch below wraps it
                                // once more with the view name.
                                throw new Sage300Exception(String.Format("  Item {0} not present on the PO.", sItemName));
                            }
                            
                            // The item is marked after the quantity step succeeds, so later lines
                            // of it return early. The indexer also adds items that were never
                            // consolidated.
                            _dictItemHasBeenProcessed[sItemName] = true;
                        }
                        catch (Exception ex)
                        {
                            throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, sColumnValue, currentField), ex);
                        }

                    // Process runs with the new quantity before EnterViewInformation. For
                    // receipts, EnterViewInformation receives the consolidated element with all
                    // its children.
                    myView.Fields.FieldByName(SAGE_FIELD_PROCESSCMD).SetValue("1", false);
                    myView.Process();
                    EnterViewInformation(views, element, sDocumentNumber);
                   
                    if (!dontUpdateView)
                    {
                        myView.Update();
                        CheckSage300Warnings("shipmentDetailsView Update");
                        if (_bDetailedLogging)
                        {
                            LogTrace("Update() function called in OE0691 after item insert.");
                        }
                        myView.Read(false);
                    }
                }
            }
            catch (Sage300Exception)
            {
                // Errors that are already Sage300Exception pass through unchanged; any other error
                // is logged and then wrapped with the view name.
                throw;
            }
            catch (Exception ex)
            {
                LogException(ex);
                throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, "", null), ex);
            }

            LogTrace("Exit function EnterReceiptDetailView()");
        }

        /// <summary>
        /// Queues the text "Sage Warning:  - " followed by the identifier on
        /// _sTransactionWarningList; no view is touched.
        /// </summary>
        private void AddSage300Warnings(string sIdentifier)
        {
            LogTrace("Enter function CheckSage300Warnings()");
            StringBuilder sbWarning = new StringBuilder("Sage Warning: ");
            sbWarning.Append(" - " + sIdentifier);
            _sTransactionWarningList.Add(sbWarning.ToString());
            LogTrace("Exit function CheckSage300Warnings()");
        }

        /// <summary>
        /// Returns OQORDERED for the item on the given PO header sequence, read from the PO detail
        /// table. The sequence is parsed as a decimal and rewritten in invariant form, so only a
        /// number enters the query, and single quotes in the item number are doubled. With no row
        /// the result is 0; with several rows the last fetched value wins, so rows of 10 and 4
        /// return 4.
        /// </summary>
        private decimal GetCurItemOrderedQty(string sPORHSEQ, string sItemNo)
        {
            try
            {
                decimal iQtyOrdered = 0;

                //BUILD VIEW TO GET PO QTY ORDERED
                string sagePoporlTable = SAGE300TABLE_POPORL_PO0630_PO_DETAIL;
                string sSafePorhSeq = decimal.Parse(sPORHSEQ).ToString(CultureInfo.InvariantCulture);
                string sSafeItemNo = (sItemNo ?? string.Empty).Replace("'", "''");
                string sQuery = "SELECT * FROM [" + sagePoporlTable + "] WHERE PORHSEQ = " + sSafePorhSeq + " and ITEMNO ='" + sSafeItemNo + "'";

                View poDetails = RunSage300QueryableView(sQuery);
                poDetails.Browse(sQuery, true);

                poDetails.InternalSet(256);
                while (poDetails.Fetch(false))
                {
                    iQtyOrdered = decimal.Parse(poDetails.Fields.FieldByName(SAGE_FIELD_OQORDERED).Value.ToString());
                }


                return iQtyOrdered;
            }
            catch (Exception ex)
            {
                throw new Sage300Exception(BuildSage300ExceptionString(ex, "", "", null), ex);
            }
        }

        /// <summary>
        /// Creates one receipt vendor record: clears the view, generates a fresh record, copies the
        /// leaf children, processes, enters nested data and inserts. A field error reports the
        /// field and value it failed on. An element without a matching view does nothing.
        /// </summary>
        private void EnterReceiptsVendorView(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterPo0718View()");
            string currentField = "";
            object sColumnValue = null;

            try
            {
                View myView;
                if (views.TryGetValue(element.Name.LocalName, out myView))
                {
                    
                    try
                    {
                        myView.RecordClear();
                        myView.RecordGenerate(false);
                        try
                        {
                            
                            foreach (XElement nodeEle in element.Elements())
                            {
                                
                                // Children that have children of their own are skipped here; only
                                // text-only children are mapped to fields.
                                if (!nodeEle.HasElements)
                                {
                                    currentField = nodeEle.Name.LocalName;
                                    sColumnValue = nodeEle.Value;
                                    myView.Fields.FieldByName(currentField).SetValue(sColumnValue, true);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The outer catch takes every Exception, so this wrapped error is
                            // wrapped once more before it leaves.
                            throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, currentField, sColumnValue), ex);
                        }

                        // Process comes before EnterViewInformation and Insert, so nested data is
                        // entered against the processed record before it is inserted.
                        myView.Process();
                        EnterViewInformation(views, element, sDocumentNumber);
                        myView.Insert();
                        CheckSage300Warnings("Receipt Vendor View Insert");
                    }
                    catch (Exception ex)
                    {
                        throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, currentField, sColumnValue), ex);
                    }

                }
            }
            catch (Sage300Exception)
            {

                throw;
            }
            catch (Exception ex)
            {
                throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, "", null), ex);
            }
            LogTrace("Exit function EnterPo0718View()");
        }

        /// <summary>
        /// Copies fields the same way as the vendor view but has no Process or EnterViewInformation
        /// step. Nested children are not entered, and the record is inserted right away.
        /// </summary>
        private void EnterReceiptsOtherView(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterPo0718View()");
            string currentField = "";
            object sColumnValue = null;

            try
            {
                View myView;
                if (views.TryGetValue(element.Name.LocalName, out myView))
                {

                    try
                    {
                        myView.RecordClear();
                        myView.RecordGenerate(false);
                        try
                        {

                            foreach (XElement nodeEle in element.Elements())
                            {

                                if (!nodeEle.HasElements)
                                {
                                    currentField = nodeEle.Name.LocalName;
                                    sColumnValue = nodeEle.Value;
                                    myView.Fields.FieldByName(currentField).SetValue(sColumnValue, true);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, currentField, sColumnValue), ex);
                        }

                        myView.Insert();
                        CheckSage300Warnings("Receipt Others View Insert");
                    }
                    catch (Exception ex)
                    {
                        throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, currentField, sColumnValue), ex);
                    }

                }
            }
            catch (Sage300Exception)
            {

                throw;
            }
            catch (Exception ex)
            {
                throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, "", null), ex);
            }
            LogTrace("Exit function EnterPo0718View()");
        }

        /// <summary>
        /// This and the Oe methods that follow only call EnterViewInformation between entry and
        /// exit traces.
        /// </summary>
        private void EnterOe0521View(Dictionary<string, View> view, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterOe0521View()");

            EnterViewInformation(view, element, sDocumentNumber);

            LogTrace("Exit function EnterOe0521View()");
        }

        private void EnterOe0526View(Dictionary<string, View> view, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterOe0526View()");

            EnterViewInformation(view, element, sDocumentNumber);

            LogTrace("Exit function EnterOe0526View()");
        }

        private void EnterOe0504View(Dictionary<string, View> view, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterOe0504View()");

            EnterViewInformation(view, element, sDocumentNumber);

            LogTrace("Exit function EnterOe0504View()");
        }

        private void EnterOe0506View(Dictionary<string, View> view, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterOe0506View()");

            EnterViewInformation(view, element, sDocumentNumber);

            LogTrace("Exit function EnterOe0506View()");
        }

        private void EnterOe0503View(Dictionary<string, View> view, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterOe0503View()");

            EnterViewInformation(view, element, sDocumentNumber);

            LogTrace("Exit function EnterOe0503View()");
        }

        private void EnterOe0502View(Dictionary<string, View> view, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterOe0502View()");

            EnterViewInformation(view, element, sDocumentNumber);

            LogTrace("Exit function EnterOe0502View()");
        }

        /// <summary>
        /// Fills the current order-info record from the element's leaf children. It runs only when
        /// both the element's view and the THORDX order-info view are in the dictionary. Process is
        /// called before the record is cleared and regenerated, and nothing is inserted or updated
        /// here.
        /// </summary>
        private void EnterTh0160View(Dictionary<string, View> dictView, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterTh0160View()");

            View shipmentUpdateView;
            View curDCView;
            object sColumnValue = string.Empty;
            string f = null;
            if (dictView.TryGetValue(element.Name.LocalName, out curDCView) && dictView.TryGetValue(SAGE300VIEW_THORDX_TH0160_OrderInfo, out shipmentUpdateView))
            {
                try
                {
                    curDCView.Process();
                    curDCView.RecordClear();
                    curDCView.RecordGenerate(false);
                    try
                    {
                        foreach (XElement nodeEle in element.Elements())
                        {
                            if (!nodeEle.HasElements)
                            {
                                f = nodeEle.Name.LocalName;
                                sColumnValue = nodeEle.Value;

                                //STORENO and DCCODE are only set when the custom tables exist
                                if ((f == "STORENO" || f == SAGE_FIELD_DCCODE) && (!_bHasTCTables))
                                {
                                    //Don't Set DC and STORE NO
                                    continue;
                                }
                                try
                                {
                                    curDCView.Fields.FieldByName(f).SetValue(sColumnValue, true);
                                }
                                catch
                                {
                                    throw;
                                }
                            }
                        }
                        // EnterViewInformation sits inside the copy try, so its failures are
                        // wrapped with the last field name and value, and then wrapped again by
                        // the outer handler.
                        EnterViewInformation(dictView, element, sDocumentNumber);
                    }
                    catch (Exception copyex)
                    { throw new Sage300Exception(BuildSage300ExceptionString(copyex, element.Name.LocalName, f, sColumnValue), copyex); }


                }
                catch (Exception ex)
                {
                    throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, f, sColumnValue), ex);
                }
            }

            LogTrace("Exit function EnterTh0160View()");
        }

        private void EnterTh0170View(Dictionary<string, View> view, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterTh0170View()");
            object sColumnValue = string.Empty;
            string currentField = null;
            try
            {
                // Resets the package counter read by EnterTh0140View, even when the views below
                // are missing. Packages entered after this element are numbered from 1.
                _sage300Field_PACKNO = 1; // Package 1
                View myView;
                View shipmentUpdateView;
                if (view.TryGetValue(element.Name.LocalName, out myView) && view.TryGetValue(SAGE300VIEW_THSHIX_TH0170_ShipmentInfo, out shipmentUpdateView))
                {
                    try
                    {
                        myView.Process();
                        myView.RecordClear();
                        myView.RecordGenerate(false);
                        try
                        {
                            foreach (XElement nodeEle in element.Elements())
                            {
                                if (!nodeEle.HasElements)
                                {
                                    currentField = nodeEle.Name.LocalName;
                                    sColumnValue = nodeEle.Value;
                                    try
                                    {
                                        myView.Fields.FieldByName(currentField).SetValue(sColumnValue, true);
                                    }
                                    catch
                                    {
                                        throw;
                                    }
                                }
                            }

                            // For pick-and-pack documents, PKEXIST is set to 1 when a TH0140 ASN
                            // header appears anywhere under this element. Other document types
                            // keep whatever the copy loop set.
                            if (_sDocumentType == DOCUMENTTYPE_SHIPMENT_PICKANDPACK && element.Descendants(SAGE300VIEW_THASNH_TH0140_ASN_Header).Any())
                            {
                                myView.Fields.FieldByName(SAGE_FIELD_PKEXIST).SetValue("1", true);
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, currentField, sColumnValue), ex);
                        }


                    }
                    catch (Exception ex)
                    {
                        throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, currentField, sColumnValue), ex);
                    }
                    // This call sits outside the field-copy handlers, so its errors reach the
                    // outer catch: a Sage300Exception passes through and anything else is wrapped.
                    EnterViewInformation(view, element, sDocumentNumber);
                }
            }
            catch (Sage300Exception)
            {

                throw;
            }
            catch (Exception ex)
            {
                throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, "", null), ex);
            }
            LogTrace("Exit function EnterTh0170View()");
        }

        private void EnterTh0140View(Dictionary<string, View> view, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterTh0140View()");

            object sColumnValue = string.Empty;
            string f = null;
            // Resets the line counter that EnterTh0141View reads, so lines entered after this
            // package count from 1 again.
            _sage300Field_PKLINENO = 1; //Print line 1 
            try
            {
                View myView;
                if (view.TryGetValue(element.Name.LocalName, out myView))
                {
                    try
                    {
                        myView.Process();
                        myView.RecordClear();
                        myView.RecordGenerate(false);
                        try
                        {
                            // The shipment key and order number come from instance fields, not the
                            // XML. The copy loop below can still overwrite them if the element
                            // carries those fields.
                            myView.Fields.FieldByName(SAGE_FIELD_SHIUNIQ).SetValue(_sage300Field_SHIUNIQ,false);
                            myView.Fields.FieldByName(SAGE_FIELD_ORDNUMBER).SetValue(_sage300Field_ORDNUMBER, false);

                            foreach (XElement nodeEle in element.Elements())
                            {
                                if (!nodeEle.HasElements)
                                {
                                    f = nodeEle.Name.LocalName;
                                    sColumnValue = nodeEle.Value;
                                    try
                                    {
                                        // PACKNO from the XML is ignored; the package counter
                                        // supplies it after the loop.
                                        if(f != SAGE_FIELD_PACKNO){
                                            myView.Fields.FieldByName(f).SetValue(sColumnValue, true);
                                        }
                                    }
                                    catch
                                    {
                                        throw;
                                    }
                                }
                            }
                            myView.Fields.FieldByName(SAGE_FIELD_PACKNO).SetValue(_sage300Field_PACKNO.ToString(), true);
                            // Example: after one shipment-info element, two packages receive
                            // PACKNO 1 and 2.
                            _sage300Field_PACKNO += 1; // Next Package

                        }
                        catch (Exception ex)
                        {
                            throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, f, sColumnValue), ex);
                        }


                    }
                    catch (Exception ex)
                    {
                        throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, f, sColumnValue), ex);
                    }
                    // Nested elements are entered before this package record is inserted.
                    EnterViewInformation(view, element, sDocumentNumber);
                    myView.Insert();
                    CheckSage300Warnings("TH0140View Insert");

                }
            }
            catch (Sage300Exception)
            {

                throw;
            }
            catch (Exception ex)
            {
                throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, "", null), ex);
            }
            LogTrace("Exit function EnterTh0140View()");
        }

        /// <summary>
        /// Creates one package line in the same way as EnterTh0140View, but takes PKLINENO from the
        /// shared counter instead of the XML. Example: a package with three lines gives 1, 2 and 3,
        /// and the next package starts again at 1 once EnterTh0140View resets the counter.
        /// </summary>
        private void EnterTh0141View(Dictionary<string, View> view, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterTh0141View()");
            object sColumnValue = string.Empty;
            string f = null;
            try
            {
                View myView;
                if (view.TryGetValue(element.Name.LocalName, out myView))
                {
                    try
                    {
                        myView.Process();
                        myView.RecordClear();
                        myView.RecordGenerate(false);
                        try
                        {
                            // The Program sets the following 
                            myView.Fields.FieldByName(SAGE_FIELD_SHIUNIQ).SetValue(_sage300Field_SHIUNIQ, false);
                            myView.Fields.FieldByName(SAGE_FIELD_ORDNUMBER).SetValue(_sage300Field_ORDNUMBER, false);

                            foreach (XElement nodeEle in element.Elements())
                            {
                                if (!nodeEle.HasElements)
                                {
                                    f = nodeEle.Name.LocalName;
                                    sColumnValue = nodeEle.Value;
                                    try
                                    {
                                        if (f != SAGE_FIELD_PKLINENO) // If Does not equal PKLINENO, Read the XML
                                        {
                                            myView.Fields.FieldByName(f).SetValue(sColumnValue, true);
                                        }
                                    }
                                    catch
                                    {
                                        throw;
                                    }
                                }
                            }
                            myView.Fields.FieldByName(SAGE_FIELD_PKLINENO).SetValue(_sage300Field_PKLINENO.ToString(), true);
                            _sage300Field_PKLINENO += 1;

                        }
                        catch (Exception ex)
                        {
                            throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, f, sColumnValue), ex);
                        }


                    }
                    catch (Exception exc)
                    {
                        throw new Sage300Exception(BuildSage300ExceptionString(exc, element.Name.LocalName, f, sColumnValue), exc);
                    }
                    EnterViewInformation(view, element, sDocumentNumber);
                    myView.Insert();
                    CheckSage300Warnings("Insert TH0141View");
                }
            }
            catch (Sage300Exception)
            {

                throw;
            }
            catch (Exception ex)
            {
                throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, "", null), ex);
            }
            LogTrace("Exit function EnterTh0141View()");
        }

        /// <summary>
        /// Writes optional fields. Each grandchild element is one field, named by its tag, and its
        /// type is the first attribute value that GetAttributesFromField returns. The type DATE, in
        /// any letter case, writes to VALIFDATE, and any other type writes to the value field. A
        /// field with no type is logged and skipped, and leaf children directly under element are
        /// ignored.
        /// </summary>
        private void EnterOptionalFieldsView(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterOptionalFieldsView()");
            try
            {
                View myView;
                if (views.TryGetValue(element.Name.LocalName, out myView))
                {
                    myView.RecordClear();
                    // One record is created before the loop and reused for every field.
                    myView.RecordCreate(ViewRecordCreate.Insert);


                    foreach (XElement nodes in element.Elements())
                    {
                        if (nodes.HasElements)
                        {
                            foreach (XElement innerNode in nodes.Elements())
                            {
                                List<string> allAttributes = GetAttributesFromField(innerNode);
                                string opFieldType = string.Empty;
                                bool stripFirstChar = false;

                                if (allAttributes.Count > 0)
                                {
                                    opFieldType = allAttributes[0];
                                }
                                if (allAttributes.Count > 1)
                                {

                                    // The strip flag is looked for only when at least two
                                    // attribute values came back.
                                    stripFirstChar = allAttributes.Contains(TC_BSP_ATTRIBUTE_STRIP_FIRST_CHAR);
                                }

                                

                                string sValueFieldName = string.Empty;
                                string currentField = innerNode.Name.LocalName;
                                object sColumnValue = innerNode.Value;

                                if (stripFirstChar)
                                {
                                    // The field name, not the value, goes through StripFirstChar
                                    // before it is used as the OPTFIELD key.
                                    currentField = StripFirstChar(currentField);
                                }

                                if (!string.IsNullOrWhiteSpace(opFieldType))
                                {

                                    // Example: a type of "date" becomes "DATE" after ToUpper and
                                    // selects VALIFDATE; a type of "TEXT" selects the value field.
                                    if (opFieldType.ToUpper() == "DATE")
                                    {
                                        sValueFieldName = "VALIFDATE";
                                    }
                                    else
                                    {
                                        sValueFieldName = SAGE_FIELD_VALUE;
                                    }

                                    //Set Optional Field Field Name Value
                                    myView.Fields.FieldByName(SAGE_FIELD_OPTFIELD).SetValue(currentField, false);

                                    // OPTFIELD is set before Read so Read looks up that field. The
                                    // value is set after Read so that a record it finds cannot
                                    // overwrite it. Whether Read found a record decides between
                                    // Insert and Update.
                                    bool bRecExists = myView.Read(false);

                                    //Set Value Corresponding to Optional Field Value
                                    myView.Fields.FieldByName(sValueFieldName).SetValue(sColumnValue, false);

                                    if (!bRecExists)
                                    {
                                        myView.Insert();
                                    }
                                    else
                                    {
                                        myView.Update();
                                    }
                                    CheckSage300Warnings("myOptionalFieldView Insert or Update");
                                }
                                else
                                {
                                    LogTrace(String.Format("'TYPE' Attribute is null/empty for Optional Field: {0}", currentField));
                                }
                            }
                        }
                    }
                }
            }
            catch (Sage300Exception)
            {

                // Sage300Exception passes through unchanged; any other error is wrapped with the
                // element's view name.
                throw;
            }
            catch (Exception ex)
            {
                throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, "", null), ex);
            }
            LogTrace("Exit function EnterOptionalFieldsView()");
        }
    }
}
