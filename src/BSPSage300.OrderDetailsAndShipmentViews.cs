/*
 * Applies document XML to Sage 300 order-entry views, one detail line per SalesOrderDetailsUpdate
 * call and one whole shipment per EnterOe0692View call. SalesOrderDetailsUpdate finds the order
 * line by item code and line number, then updates, deletes or inserts it. It applies a configured
 * price check and records the handled line numbers in the shared _dictSOItems so repeated lines in
 * one document are caught. EnterOe0692View resets and primes the shipment header, merges same-item
 * pick-and-pack detail elements into one per item, writes the header fields and inserts the
 * shipment. Both methods hand the element to EnterViewInformation before the final
 * Process/Insert/Update.
 */
namespace BrateVex.Platform.BSPSage300
{
    using ACCPAC.Advantage;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using BrateVex.Platform.BSPPlugin;
    using BrateVex.Pub.Log;

    public partial class BSPSage300 : BSPBasePlugin
    {
        /// <summary>
        /// Handles one sales-order detail element. An element whose line number was already handled
        /// for this item in the current document is skipped entirely. Otherwise the line is matched
        /// against the order, then updated, deleted when zero-quantity lines are excluded, or
        /// inserted as a new line. Validation problems are thrown as exceptions, but a price
        /// mismatch under the error setting only adds to _sTransactionErrorList.
        /// </summary>
        private void SalesOrderDetailsUpdate(Dictionary<string, View> views, View orderDetailsView, XElement element, string sDocumentNumber, bool bUsePartnerLevelSettings)
        {
            // sFieldName and oFieldValue keep the last field attempted, so the catch blocks can
            // report which field and value the view rejected.
            string sFieldName = string.Empty;
            object oFieldValue = null;
            // Stays 0 when the document has no price element, and that 0 is what the price step
            // later compares or writes.
            double douValueFromDocument = 0;
            string sItemCode = string.Empty;
            string sLineNumber = null;
            string sOrderUniq = string.Empty;
            double douQuantity;

            bool bExistingItem = false;
            bool bExistingItemLineNumber = false;
            bool foundLine = false;
            bool bNeedDelete = false;
            string sSageLineNumber = null;
            string sCompleteStatus = null;

            bool bUpdateItem = false;
            bool bInsertItem = false;

            XElement temp;

            // reading Item Number
            temp = element.Element(SAGE_FIELD_ITEM);
            if (temp != null)
            {
                sItemCode = temp.Value;
            }
            else
            {
                throw new Sage300Exception("An Item ID must be included to enter an item");
            }

            LogTrace(string.Format("Current item is: {0}.", sItemCode));

            // reading Line Number
            temp = element.Element(SAGE_FIELD_LINENUM);
            if (temp != null)
            {
                sLineNumber = temp.Value;
            }

            // reading Price
            temp = element.Element(SAGE_FIELD_PRIUNTPRC);
            if (temp != null)
            {
                douValueFromDocument = double.Parse(temp.Value);
            }

            // reading Quantity
            temp = element.Element(SAGE_FIELD_QTYORDERED);
            if (temp != null)
            {
                douQuantity = double.Parse(temp.Value);
            }
            else
            {
                throw new Exception(string.Format("No quantity provided for item [{0}].", sItemCode));
            }

            // Check item code from SO Dictionary
            List<String> lsLineNumbers;
            // _dictSOItems maps an item code to the order line numbers already handled for it
            // earlier in this document; TryGetValue leaves lsLineNumbers null for an item not seen
            // yet.
            _dictSOItems.TryGetValue(sItemCode, out lsLineNumbers);

            if (lsLineNumbers != null)
            {
                // Once a line of this item has been handled, every later element for the same item
                // must name its line. Otherwise the single-line shortcut below could match the
                // same order line twice.
                if (string.IsNullOrEmpty(sLineNumber) && lsLineNumbers.Count > 0)
                {
                    throw new Sage300Exception(string.Format(" Line number must be included when same item [{0}] exists in the Purchase Order Change Request", sItemCode));
                }

                // A line number already in the list means this exact line was handled earlier in
                // the document, so the whole update below is skipped.
                if (lsLineNumbers.Contains(sLineNumber))
                {
                    bExistingItemLineNumber = true;
                }
            }
            else
            {
                lsLineNumbers = new List<string>();
            }


            if (!bExistingItemLineNumber)
            {
                int iItemCounter = 0;
                // Query for the line whose item code matches the current item.
                // -------------------------------------------------------------------------------------------------------------------------
                orderDetailsView.Browse(string.Empty, true);

                bool bRecordsExist = orderDetailsView.GoTop();
                // Searches through the order lines of this item for the
                // line that matches the document's line number.
                while (bRecordsExist)
                {
                    string sLineItem = orderDetailsView.Fields.FieldByName(SAGE_FIELD_ITEM).Value.ToString();
                    if (string.Equals(sLineItem.TrimEnd(), sItemCode.TrimEnd(), StringComparison.Ordinal))
                    {
                        bExistingItem = true;
                        sSageLineNumber = orderDetailsView.Fields.FieldByName(SAGE_FIELD_LINENUM).Value.ToString();
                        sCompleteStatus = orderDetailsView.Fields.FieldByName(SAGE_FIELD_COMPLETE).Value.ToString();
                        // either a line number exists in the file, or there is only one Line Item
                        // so match the items, otherwise there could be a good chance we are modifying an ALREADY COMPLETED order, causing a mess
                        if (!string.IsNullOrEmpty(sLineNumber) && sLineNumber == sSageLineNumber)
                        {
                            foundLine = true;
                            break;
                        }
                        // The counter excludes the line that caused the break, so it equals the
                        // item's line count only when no line number was given.
                        iItemCounter++;
                    }

                    bRecordsExist = orderDetailsView.GoNext();
                }

                if (bExistingItem && string.IsNullOrEmpty(sLineNumber) && iItemCounter == 1)
                {
                    foundLine = true;
                    // Position the view on the single line of this item
                    orderDetailsView.Fields.FieldByName(SAGE_FIELD_LINENUM).SetValue(sSageLineNumber, false);
                    orderDetailsView.Read(false);
                }

                // The zero-quantity delete applies only to an existing order line; a new item is
                // inserted whatever its quantity.
                if (_sUpdateSoItemOption.Equals("Do Not Include Zero Qty Items") && douQuantity == 0)
                {
                    bNeedDelete = true;
                }

                // Continue if the ITEM has been found
                if (bExistingItem)
                {
                    // The item exists but no line was chosen: either the given line number is not
                    // on the order, or the item has several lines and no number was given.
                    if (!foundLine)
                    {
                        if (!string.IsNullOrEmpty(sLineNumber))
                        {
                            throw new Exception(string.Format(" Line Number [{0}] Item [{1}] is not found on the sales order.", sLineNumber, sItemCode));
                        }
                        throw new Exception(string.Format(" Multiple Item [{0}] is found on the sales order. Please fill the line number.", sItemCode));
                    }

                    LogTrace(string.Format("Line {0} item is: {1} need delete {2}", sSageLineNumber, sItemCode, bNeedDelete.ToString()));

                    // The completion flag is read as text, and only "0" allows the line to be
                    // changed; any other value throws.
                    if (sCompleteStatus == "0")
                    {

                        // Reloads the chosen line so the field writes below start from its stored
                        // values.
                        orderDetailsView.Read(false);

                        if (!bNeedDelete)
                        {
                            // Go to each child node
                            try
                            {
                                foreach (XElement child in element.Elements())
                                {
                                    if (child.HasElements == false)
                                    {
                                        sFieldName = child.Name.LocalName;
                                        // Ignoring fields that are not from Dataset 131, seems like it will break stuff otherwise
                                        if (sFieldName != SAGE_FIELD_ITEM && sFieldName != SAGE_FIELD_PRIUNTPRC)
                                        {
                                            oFieldValue = child.Value;

                                            orderDetailsView.Fields.FieldByName(sFieldName).SetValue(oFieldValue, true);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, sFieldName, oFieldValue), ex);
                            }
                            bUpdateItem = true;
                        }
                        else
                        {
                            // A deleted line still goes through Process and EnterViewInformation
                            // below. Update is not called because bUpdateItem stays false.
                            orderDetailsView.Delete();
                        }
                    }
                    else
                    {
                        throw new Sage300Exception(string.Format(" Line Number [{0}] Item [{1}] is currently in “Completed” status and cannot be updated.", sSageLineNumber, sItemCode));
                    }

                    // record current so item's current item line number
                    lsLineNumbers.Add(sSageLineNumber);
                }
                else
                {
                    // Clean Record for new addition
                    orderDetailsView.RecordClear();

                    // Get Order UNIQ ID
                    sOrderUniq = orderDetailsView.Fields.FieldByName(SAGE_FIELD_ORDUNIQ).Value.ToString();

                    // The key for the new line comes from GetSage300SOLastLineNumber for this
                    // order's unique key and is set before RecordGenerate builds the record.
                    orderDetailsView.Fields.FieldByName(SAGE_FIELD_LINENUM).SetValue(this.GetSage300SOLastLineNumber(sOrderUniq), false);

                    // New record generation
                    orderDetailsView.RecordGenerate(false);

                    // Set the item code of the new order line
                    temp = element.Element(SAGE_FIELD_ITEM);
                    if (temp != null)
                    {
                        // Removing the ITEM element from the caller's XML keeps the loop below
                        // from writing it a second time. EnterViewInformation later receives the
                        // element without it.
                        temp.Remove();
                        sItemCode = temp.Value;
                        orderDetailsView.Fields.FieldByName(SAGE_FIELD_ITEM).SetValue(sItemCode, true);
                    }
                    else
                    {
                        throw new Sage300Exception("An Item ID must be included to enter an item");
                    }

                    // Go to each child node except the first (expecting <ITEM>...</ITEM> element)
                    try
                    {
                        // Unlike the update path, every remaining leaf child is written here, the
                        // price and any document line number included.
                        foreach (XElement child in element.Elements())
                        {
                            if (child.HasElements == false)
                            {
                                sFieldName = child.Name.LocalName;

                                oFieldValue = child.Value;

                                orderDetailsView.Fields.FieldByName(sFieldName).SetValue(oFieldValue, true);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, sFieldName, oFieldValue), ex);
                    }

                    bInsertItem = true;

                    // Adding an item that is not on the order is not an error; it is reported only
                    // as a warning.
                    _sTransactionWarningList.Add(string.Format("Warning item [{0}] is not on the Sales Order.", sItemCode));
                    // The line number is read after the document fields are written, so it is the
                    // value the view now holds.
                    lsLineNumbers.Add(orderDetailsView.Fields.FieldByName(SAGE_FIELD_LINENUM).Value.ToString());
                }
                if (bUpdateItem || bInsertItem)
                {
                    // The setting is read again on every call. A blank value means no check, and
                    // the document price is written directly.
                    _sPriceVerification = _oConfigSettings.GetValue(FRAMEWORK_PARAM_PRICE_VERIFICATION, string.Empty, bUsePartnerLevelSettings);
                    if (string.IsNullOrWhiteSpace(_sPriceVerification))
                    {
                        orderDetailsView.Fields.FieldByName(SAGE_FIELD_PRIUNTPRC).SetValue(douValueFromDocument, true);
                    }
                    else
                    {
                        // The comparison uses the line's PRIBASPRC field. For example, a document
                        // price of 10.5 against a Sage price of 10 is a mismatch.
                        double sage300UnitPrice = double.Parse(orderDetailsView.Fields.FieldByName("PRIBASPRC").Value.ToString());
                        // reading unit price to check
                        if (sage300UnitPrice != douValueFromDocument)
                        {
                            // A setting value that matches none of the cases leaves the view's
                            // price untouched and adds no message.
                            switch (_sPriceVerification)
                            {
                                case PRICE_VERIFICATION_USE_SAGE_PRICE:
                                    // Keep the Sage 300 price.
                                    break;
                                case PRICE_VERIFICATION_USE_EDI_PRICE_WARN:
                                    orderDetailsView.Fields.FieldByName(SAGE_FIELD_PRIUNTPRC).SetValue(douValueFromDocument, true);
                                    _sTransactionWarningList.Add(string.Format(PRICE_VERIFICATION_WARN_MSG_USE_EDI_PRICE, sItemCode, douValueFromDocument.ToString("C3"), sage300UnitPrice.ToString("C3")));
                                    break;
                                case PRICE_VERIFICATION_ERROR_IF_DIFFERENT:
                                    // Under this setting the mismatch is only queued in
                                    // _sTransactionErrorList. The line is still updated or
                                    // inserted below, keeping the Sage price.
                                    _sTransactionErrorList.Add(string.Format(PRICE_VERIFICATION_ERR_MSG, sItemCode, douValueFromDocument.ToString("C3"), sage300UnitPrice.ToString("C3")));
                                    break;
                            }
                        }
                    }
                }
                // Query Complete
                orderDetailsView.Process();

                // Runs for updated, inserted and deleted lines alike, after Process and before the
                // record is saved.
                EnterViewInformation(views, element, sDocumentNumber);

                // After Update, the record is read back and warnings are checked. An insert only
                // checks warnings.
                if (bUpdateItem)
                {
                    orderDetailsView.Update();
                    CheckSage300Warnings("orderDetailsView Update");

                    if (_bDetailedLogging)
                    {
                        LogTrace("Update() function called in OE0500 after item update.");
                    }

                    orderDetailsView.Read(false);
                }

                if (bInsertItem)
                {
                    orderDetailsView.Insert();
                    CheckSage300Warnings("orderDetailsView Insert");

                    if (_bDetailedLogging)
                    {
                        LogTrace("Insert() function called in OE0500 after item insert.");
                    }
                }

                // The list is written back every time, so the next element for this item sees the
                // line just handled.
                if (_dictSOItems.Keys.Contains(sItemCode))
                {
                    _dictSOItems[sItemCode] = lsLineNumbers;
                }
                else
                {
                    _dictSOItems.Add(sItemCode, lsLineNumbers);
                }
            }
        }

        /// <summary>
        /// Builds one shipment from the element named after the shipment view. If views has no such
        /// view, nothing is done. The header is reset and primed before any document field is
        /// written. Pick-and-pack documents merge their detail lines first. The shipment is
        /// inserted only when no transaction error has been queued.
        /// </summary>
        private void EnterOe0692View(Dictionary<string, View> views,
            XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterOe0692View()");

            string sFieldName = null;
            object oFieldValue = null;

            try
            {
                View shipmentsView;
                // The view is looked up by the element's local name, so the element name must
                // match a key in views.
                if (views.TryGetValue(element.Name.LocalName, out shipmentsView))
                {
                    // Clear the initialization
                    shipmentsView.Cancel();

                    if (_bDetailedLogging)
                    {
                        LogTrace(string.Format("Cancel View {0}.", element.Name.LocalName));
                    }

                    shipmentsView.Init();

                    if (_bDetailedLogging)
                    {
                        LogTrace(string.Format("Initialize View {0}.", element.Name.LocalName));
                    }

                    // Sets the process command to 1 and runs Process on the freshly initialised
                    // header before any document data is applied.
                    shipmentsView.Fields.FieldByName(SAGE_FIELD_PROCESSCMD).SetValue("1", false);

                    if (_bDetailedLogging)
                    {
                        LogTrace(string.Format("Field {0} set to {1} in View {2}.", SAGE_FIELD_PROCESSCMD, 1, element.Name.LocalName));
                    }

                    shipmentsView.Process();

                    if (_bDetailedLogging)
                    {
                        LogTrace(string.Format("Process View {0}.", element.Name.LocalName));
                    }

                    try
                    {
                        XElement temp = element.Element(SAGE_FIELD_ORDNUMBER);
                        if (temp != null)
                        {
                            shipmentsView.Fields.FieldByName(SAGE_FIELD_ORDNUMBER).SetValue(temp.Value, true);
                            // The stored order number is read back from the view, so it holds the
                            // value as the view accepted it.
                            _sage300Field_ORDNUMBER = shipmentsView.Fields.FieldByName(SAGE_FIELD_ORDNUMBER).Value.ToString();

                            if (_bDetailedLogging)
                            {
                                LogTrace(string.Format("{0} is {1}.", SAGE_FIELD_ORDNUMBER, _sage300Field_ORDNUMBER));
                            }
                        }

                        temp = element.Element(SAGE_FIELD_SHIP1ORDER);
                        if (temp != null)
                        {
                            // SHIP1ORDER is always set to "1". Removing any document element for
                            // it keeps the generic field loop from overwriting that value.
                            temp.Remove();
                            shipmentsView.Fields.FieldByName(SAGE_FIELD_SHIP1ORDER).SetValue("1", true);
                        }
                        else
                        {
                            shipmentsView.Fields.FieldByName(SAGE_FIELD_SHIP1ORDER).SetValue("1", true);
                        }

                        shipmentsView.Process();

                        if (_bDetailedLogging)
                        {
                            LogTrace(string.Format("Process View {0}.", element.Name.LocalName));
                        }

                        #region Used to consolidate Same Items for PickAndPack

                        // Only pick-and-pack shipments merge detail elements with the same item
                        // into one element per item. The results go to _lsConsolidatedItemsList
                        // and _dictItemHasBeenProcessed.
                        if (_sDocumentType == DOCUMENTTYPE_SHIPMENT_PICKANDPACK)
                        {
                            LogTrace("Shipment_PickAndpack xml elements are" + element.ToString());

                            IEnumerable<XElement> oXElements = element.Descendants(SAGE300VIEW_OE0691_Shipment_Details);
                            int count = oXElements.Count();
                            LogTrace("Shipment_PickAndpack xml elements count" + count.ToString());



                            if (oXElements != null)
                            {
                                // select only elements with an ITEM
                                var elems = element.Descendants(SAGE300VIEW_OE0691_Shipment_Details)
                                                              .Where(i => i.Element(SAGE_FIELD_ITEM) != null);
                                count = elems.Count();
                                LogTrace("elems xml elements count" + count.ToString());
                                // Groups on the ITEM text exactly as written, so codes that differ
                                // in case or spacing form separate groups.
                                var elemGroups = elems.GroupBy(i => i.Element(SAGE_FIELD_ITEM).Value);
                                count = elemGroups.Count();
                                LogTrace("Size of elems groups is " + count.ToString());
                                // Only consolidate the groups that have shipped quantities
                                foreach (var entMult in elemGroups)
                                {
                                    LogTrace("SHIPMENTPNP Element is" + entMult.ToString());
                                    // A group whose elements carry no shipped quantity is left out
                                    // of the consolidated list.
                                    if (entMult.Descendants(SAGE_FIELD_QTYSHIPPED).Any())
                                    {
                                    	LogTrace("Mult Item Group has descendants");

                                        //Calc qty total item
                                        int qtyTotal = entMult.Sum(i =>
                                        {
                                            XElement elemQtyShipped = i.Descendants(SAGE_FIELD_QTYSHIPPED).FirstOrDefault();
                                            int qtyShipped = 0;
                                            if (elemQtyShipped != null)
                                            {
                                                TryParseIntPlus(elemQtyShipped.Value, out qtyShipped);
                                            }
                                            return qtyShipped;
                                        }
                                            );
                                        LogTrace("qtyTotal is" + qtyTotal.ToString());
                                        // The group's first element becomes the merged element and
                                        // receives the total and the merged lot and serial nodes.
                                        XElement MyItem = entMult.First();

                                        //Set qty total item
                                        if (MyItem.Element(SAGE_FIELD_QTYSHIPPED) != null)
                                        {
                                            MyItem.Element(SAGE_FIELD_QTYSHIPPED).Value = qtyTotal.ToString();
                                            LogTrace("MyItem Element in else is" + MyItem.ToString());
                                        }
                                        else
                                        {
                                            MyItem.Add(new XElement(SAGE_FIELD_QTYSHIPPED, qtyTotal));
                                            LogTrace("MyItem Element in else is" + MyItem.ToString());
                                        }

                                        //Lot / Serial Consolidation
                                        if (entMult.Descendants(SAGE300VIEW_OE0708_Shipment_Detail_Lot_Numbers).Any() ||
                                            entMult.Descendants(SAGE300VIEW_OE0709_Shipment_Detail_Serial_Numbers).Any())
                                        {
                                            // These lists take lot and serial nodes from every
                                            // element of the group, MyItem included, so MyItem's
                                            // own nodes also appear in them.
                                            List<XElement> testLot = entMult.Descendants(SAGE300VIEW_OE0708_Shipment_Detail_Lot_Numbers).ToList();
                                            List<XElement> testSerial = entMult.Descendants(SAGE300VIEW_OE0709_Shipment_Detail_Serial_Numbers).ToList();

                                            string lotNum = string.Empty;
                                            string serialNum = string.Empty;
                                            string qtyString = string.Empty;
                                            int qtyParsed;

                                            #region Remove duplicates from testLot and testSerial
                                            foreach (XElement myItemLotNode in MyItem.Descendants(SAGE300VIEW_OE0708_Shipment_Detail_Lot_Numbers).ToList())
                                            {
                                                LogTrace("myItemLotNode Element in else is" + myItemLotNode.ToString());
                                                string lnVal = myItemLotNode.Element(SAGE_FIELD_LOTNUMF).Value;
                                                string qVal = myItemLotNode.Element(SAGE_FIELD_QTY).Value;
                                                bool nodeRemoved = false;
                                                int t = 0;
                                                while (nodeRemoved == false)
                                                {
                                                    string lnValTest = testLot[t].Element(SAGE_FIELD_LOTNUMF).Value;
                                                    string qValTest = testLot[t].Element(SAGE_FIELD_QTY).Value;
                                                    if (lnVal == lnValTest && qVal == qValTest)
                                                    {
                                                        // The node to remove has the same information as a node in the group, only keep one
                                                        testLot.RemoveAt(t);
                                                        nodeRemoved = true;
                                                    }
                                                }
                                            }
                                            #endregion

                                            #region Lot#

                                            // Lots are merged by lot number. A matching lot on
                                            // MyItem gets the two quantities added, for example
                                            // lot L1 with 5 plus L1 with 2 becomes 7. An unmatched
                                            // lot node is appended to MyItem.
                                            foreach (var itLot in testLot)
                                            {
                                                // check if element with same lot number exists in consolidated item
                                                XElement elemLot = itLot.Element(SAGE_FIELD_LOTNUMF);
                                                // lotNum and qtyString are declared outside the
                                                // loop, so a lot node lacking either element reuses
                                                // the previous node's value.
                                                if (elemLot != null)
                                                {
                                                    lotNum = elemLot.Value;
                                                }

                                                XElement elemQty = itLot.Element(SAGE_FIELD_QTY);
                                                if (elemQty != null)
                                                {
                                                    qtyString = elemQty.Value;
                                                }

                                                TryParseIntPlus(qtyString, out qtyParsed);

                                                bool isExisting = false;
                                                // check if existing in consolidated item
                                                // Clone the list so we don't modify the foreach collection
                                                List<XElement> lsExistingLots = MyItem.Descendants(SAGE300VIEW_OE0708_Shipment_Detail_Lot_Numbers).ToList();
                                                string sExistingQuantities = string.Empty;
                                                int currentQuantity;
                                                int newQuantity = 0;

                                                foreach (var existingLotElement in lsExistingLots)
                                                {
                                                    XElement elemLotExisting = existingLotElement.Element(SAGE_FIELD_LOTNUMF);

                                                    if (elemLotExisting != null && lotNum == elemLotExisting.Value)
                                                    {
                                                        isExisting = true;

                                                        // Quantity: how many pieces are assigned to a LOT# / Serial #
                                                        XElement elemQtyExisting = existingLotElement.Element(SAGE_FIELD_QTY);
                                                        if (elemQtyExisting != null)
                                                        {
                                                            sExistingQuantities = elemQtyExisting.Value;
                                                        }

                                                        TryParseIntPlus(sExistingQuantities, out currentQuantity);

                                                        string sAddedQuantity = string.Empty;
                                                        XElement elemItQty = itLot.Element(SAGE_FIELD_QTY);
                                                        if (elemItQty != null)
                                                        {
                                                            sAddedQuantity = elemItQty.Value;
                                                        }

                                                        int addedQuantity;
                                                        TryParseIntPlus(sAddedQuantity, out addedQuantity);
                                                        // newQuantity starts at 0 for each incoming lot, so
                                                        // a single matching node ends up holding its own
                                                        // quantity plus the incoming one.
                                                        newQuantity += currentQuantity + addedQuantity;

                                                        XElement elemExistingQty = existingLotElement.Element(SAGE_FIELD_QTY);
                                                        if (elemExistingQty != null)
                                                        {
                                                            elemExistingQty.SetValue(newQuantity.ToString());
                                                        }
                                                    }
                                                }

                                                if (!isExisting)
                                                {
                                                    // LINQ to XML adds a copy when the node already has
                                                    // a parent, so the lot also stays on its original
                                                    // element.
                                                    MyItem.Add(itLot);
                                                }
                                            }
                                            #endregion
                                            //Serial
                                            foreach (var itSer in testSerial)
                                            {
                                                // check if element with same serial number exists in consolidated item
                                                XElement elemSerNum = itSer.Element(SAGE_FIELD_SERIALNUMF);

                                                if (elemSerNum != null)
                                                {
                                                    serialNum = elemSerNum.Value;
                                                }

                                                bool isExisting = false;
                                                // check if existing in consolidated item
                                                // Clone the list so we don't modify the foreach collection
                                                List<XElement> existingSerials = MyItem.Descendants(SAGE300VIEW_OE0709_Shipment_Detail_Serial_Numbers).ToList();

                                                foreach (var existingSerialElement in existingSerials)
                                                {
                                                    XElement elemSerNumExisting = existingSerialElement.Element(SAGE_FIELD_SERIALNUMF);
                                                    if (elemSerNumExisting != null && serialNum == elemSerNumExisting.Value)
                                                    {
                                                        isExisting = true;
                                                    }
                                                }

                                                // Serials carry no quantity, so a serial number
                                                // already on MyItem is dropped and a new one is
                                                // appended.
                                                if (!isExisting)
                                                {
                                                    MyItem.Add(itSer);
                                                }
                                           }
                                        }

                                        // Only the merged element of each qualifying group is
                                        // queued. The other elements of the group stay in the XML
                                        // but are not added to the list.
                                        _lsConsolidatedItemsList.Add(MyItem);

                                        // Each item is registered as not yet processed. Group keys
                                        // are distinct within one call, so Add sees each item once
                                        // here.
                                        _dictItemHasBeenProcessed.Add(entMult.Descendants(SAGE_FIELD_ITEM).First().Value, false);

                                    }
                                }
                            }
                            else
                            {
                                LogTrace("Ship elements are null");
                            }
                            // Detail elements without an ITEM cannot be grouped, so they are
                            // queued individually as they are.
                            foreach (XElement xelem in element.Descendants(SAGE300VIEW_OE0691_Shipment_Details)
                                                          .Where(i => i.Element(SAGE_FIELD_ITEM) == null))
                            {
                                LogTrace("Adding " + xelem.ToString());
                                _lsConsolidatedItemsList.Add(xelem);
                            }
                        }

                        #endregion

                        // Go to each child node
                        foreach (XElement child in element.Elements())
                        {
                            // Writes every leaf child of the header element to the shipment view
                            // with verification. Nested detail elements are left for
                            // EnterViewInformation.
                            if (child.HasElements == false)
                            {
                                sFieldName = child.Name.LocalName;

                                oFieldValue = child.Value;

                                shipmentsView.Fields.FieldByName(sFieldName).SetValue(oFieldValue, true);

                                LogTrace(string.Format("Field {0} set to {1} in View {2}.", sFieldName, oFieldValue, element.Name.LocalName));
                            }
                        }

                        // Sets the order-entry command field to 4 after the document fields, so a
                        // document value for that field would be replaced.
                        shipmentsView.Fields.FieldByName(SAGE_FIELD_OECOMMAND).SetValue("4", true);

                        if (_bDetailedLogging)
                        {
                            LogTrace(string.Format("Field {0} set to {1} in View {2}.", SAGE_FIELD_OECOMMAND, 4, element.Name.LocalName));
                        }

                        // The shipment's unique key is captured after all header fields are set
                        // and kept in _sage300Field_SHIUNIQ.
                        _sage300Field_SHIUNIQ = shipmentsView.Fields.FieldByName(SAGE_FIELD_SHIUNIQ).Value.ToString();

                        if (_bDetailedLogging)
                        {
                            LogTrace(string.Format("SHIUNIQ is {0}.", _sage300Field_SHIUNIQ));
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, sFieldName, oFieldValue), ex);
                    }

                    // The consolidation list and dictionary are filled before this call and
                    // emptied right after it, so they last only for this shipment.
                    EnterViewInformation(views, element, sDocumentNumber);

                    _dictItemHasBeenProcessed = new Dictionary<string, bool>();
                    _lsConsolidatedItemsList.Clear();

                    shipmentsView.Process();

                    if (_bDetailedLogging)
                    {
                        LogTrace(string.Format("Process View {0}.", element.Name.LocalName));
                    }

                    // Errors queued anywhere in the transaction, price-check errors included, stop
                    // the insert without throwing.
                    if (!_sTransactionErrorList.Any())
                    {
                        // Inserts the relevent shipment value
                        shipmentsView.Insert();

                        if (_bDetailedLogging)
                        {
                            LogTrace(string.Format("Insert View {0}.", element.Name.LocalName));
                        }

                        CheckSage300Warnings("shipmentsView Insert");

                        shipmentsView.Read(false);
                        // Reading the record after Insert picks up the shipment number the view
                        // assigned, which becomes _sDocumentTranId.
                        _sDocumentTranId = shipmentsView.Fields.FieldByName(SAGE_FIELD_SHINUMBER).Value.ToString();

                        ACCPAC.Advantage.View shipmentInfoView;
                        // The shipment-info view is optional. It is filled only when present and
                        // only after the shipment exists.
                        if (views.TryGetValue(SAGE300VIEW_THSHIX_TH0170_ShipmentInfo, out shipmentInfoView))
                        {
                            InsertTH0170View(shipmentsView, shipmentInfoView);
                        }
                    }

                }
            }

            catch (Sage300Exception)
            {
                // Sage300Exception is rethrown unchanged so the field details added by inner
                // handlers are kept.
                throw;
            }
            catch (Exception ex)
            {
                // Other failures are wrapped with no field name or value, since they happened
                // outside the field-writing steps.
                throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, "", null), ex);
            }

            LogTrace("Exit function EnterOe0692View()");
        }
    }
}
