using ACCPAC.Advantage;
using System.Xml.Linq;
using System;
using System.Linq;
using System.Collections.Generic;

namespace BrateVex.Platform.BSPSage300
{
    public partial class BSPSage300
    {
        /// <summary>
        /// Process a Shipment Detail (OE0691) node
        /// </summary>
        /// <param name="views">A collection of ACCPAC views</param>
        /// <param name="element">An XML element for a shipment detail</param>
        /// <param name="sDocumentNumber">The ACCPAC order number for the shipment</param>
        private void EnterOe0691View(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            // This is a Shipping Document view

            LogTrace("Enter function EnterOe0691View()");

            try
            {
                object obj = null;
                bool bItemProcessed;
                bool hasLotSerial = false;
                string sageFieldName = string.Empty;
                string sItemName = string.Empty;
                int qtyOrdered = 0;
                View view;
                // A missing view is not an error: the node is skipped and nothing is written or
                // processed.
                if (views.TryGetValue(element.Name.LocalName, out view))
                {
                    // Clears any values left on the shared view by the previous shipment line.
                    view.RecordClear();


                    if (_bDetailedLogging)
                    {
                        LogTrace("RecordClear View OE0691.");
                    }

                    try
                    {
                        //So the problem is in the pick and pack shipment, because there is no item in the shipment details, it will insert it in all the times, here only deals with inserting situation when there is no pick an pack shipment. when it is a pick and pack shipment, we will need to create the item check thing after we consolidated it.

                        string temp;
                        int QtyShipped = 0;

                        // get the item name so we can update it, if it exists
                        var itemElement = element.Element(SAGE_FIELD_ITEM);
                        // With no ITEM child the name stays empty, which selects the
                        // create-and-insert path below.
                        if (itemElement != null)
                        {
                            sItemName = itemElement.Value;
                        }
                        if (_bDetailedLogging)
                        {
                            LogTrace(string.Format("Current item is: {0}.", sItemName));
                        }

                        // An empty item name means a new line: it is created here and inserted
                        // after its fields are set.
                        if (string.IsNullOrEmpty(sItemName))
                        {
                            //NOTE: "Create" record for new ones, "Generate" for ones already in the system
                            view.RecordCreate(ViewRecordCreate.NoInsert);
                            LogTrace("RecordCreate OE0691");
                        }
                       
                        //if this field has LOTNUMBERF or SERIALNUMF, we need to insert lotserial line AFTER the shipment update.
                        if (_sDocumentType == DOCUMENTTYPE_SHIPMENT_PICKANDPACK)
                        {
                            LogTrace("PackAndShip");
                            foreach (var li in _lsConsolidatedItemsList)
                            {
                                LogTrace(li.ToString());
                            }
                            LogTrace("ItemName:" + sItemName);

                            // Pick and pack replaces the element with its consolidated copy; a line
                            // with no copy, such as an item without shipped quantities, stays as
                            // it is.
                            if (!string.IsNullOrEmpty(sItemName))
                            {
                                element = _lsConsolidatedItemsList.Find(
                                    node => (node.Element(SAGE_FIELD_ITEM) != null) && (node.Element(SAGE_FIELD_ITEM).Value == sItemName)) ?? element;
                            }
                            else
                            {
                                LogTrace("finding null item");
                                // Items without a name are taken one at a time and removed from
                                // the list, so each call gets the next unnamed entry.
                                element = _lsConsolidatedItemsList.Where(i => (i.Element(SAGE_FIELD_ITEM) == null)).FirstOrDefault() ?? element;
                                LogTrace("found null item");
                                _lsConsolidatedItemsList.Remove(element);
                            }

                            LogTrace("consolidated element is " + element.ToString());
                        }


                        // Computed on the consolidated element, so lot or serial children decide
                        // whether QTYSHIPPED is held back from the first update.
                        if (element.Descendants(SAGE300VIEW_OE0708_Shipment_Detail_Lot_Numbers).Any() || element.Descendants(SAGE300VIEW_OE0709_Shipment_Detail_Serial_Numbers).Any())
                        {
                            hasLotSerial = true;
                        }
                        var qtyElement = element.Element(SAGE_FIELD_QTYSHIPPED);
                        if (qtyElement != null)
                        {
                            // A value that does not parse leaves QtyShipped as set by
                            // TryParseIntPlus; the result is only logged here.
                            TryParseIntPlus(qtyElement.Value, out QtyShipped);
                        }
                       
                        LogTrace(string.Format("Field {0} is: {1}.", SAGE_FIELD_QTYSHIPPED, QtyShipped));

                        qtyElement = element.Element(SAGE_FIELD_QTYORDERED);
                        if (qtyElement != null)
                        {
                            TryParseIntPlus(qtyElement.Value, out qtyOrdered);
                            LogTrace(string.Format("Field {0} is: {1}.", SAGE_FIELD_QTYORDERED, qtyOrdered));
                        }
                        // bItemProcessed stays false when the item is not in the dictionary, so the
                        // first sighting of an item is processed and later ones are skipped.
                        _dictItemHasBeenProcessed.TryGetValue(sItemName, out bItemProcessed);
                        // Shipments and standard ASNs always write the fields; pick and pack
                        // writes an item only once, since its lines were already consolidated.
                        if( _sDocumentType == DOCUMENTTYPE_SHIPMENT || _sDocumentType == DOCUMENTTYPE_SHIPMENT_ASN || (_sDocumentType == DOCUMENTTYPE_SHIPMENT_PICKANDPACK && !bItemProcessed)){
                        // for each XElement, populate the equivalent view
                        foreach (var e in element.Elements())
                        {
                            // Only leaf elements are fields; nested elements are child views
                            // handled by EnterViewInformation.
                            if (!e.HasElements)
                            {
                                sageFieldName = e.Name.LocalName;
                                obj = e.Value;
                                if (_bDetailedLogging)
                                {
                                    LogTrace(string.Format("Field {0} exists as {1} in View {2}.", sageFieldName, obj, element.Name.LocalName));
                                }

                                //also, for some reason I can't understand, I need to update the value as a string, when it's not a null conversion.
                                temp = obj.ToString(); //NOTE: Not sure but might be essential for the "null SHIPMENT PICK LINE insertion"..

                                // Filter for Browse, for example Item = "A100"; every field of a
                                // named item is written to each matching line.
                                string stringfilter = "Item = " + '"' + sItemName + '"';

                                bool gotOne = false;

                                if (!string.IsNullOrEmpty(sItemName))
                                {
                                    view.Browse(stringfilter, true);
                                    LogTrace("browse OE0691");
                                    gotOne = view.GoTop();
                                    LogTrace("gotone " + gotOne.ToString());
                                    LogTrace(string.Format("gotop View OE0691.", element.Name.LocalName));
                                }

                                //NOTE, what if there are more than one item w/ the same name?
                                if (gotOne)
                                {
                                    // Writes the field into every line with this item, not only
                                    // the first.
                                    while (gotOne)
                                    {
                                        view.Read(false);
                                        LogTrace(string.Format("read View OE0691.", element.Name.LocalName));
                                        // Prohibited fields are read but never written to an
                                        // existing line.
                                        if (!_lsSage300ShipmentProhibitedFields.Contains(sageFieldName))
                                        {
                                            view.Fields.FieldByName(sageFieldName).SetValue(temp, false);
                                            if (_bDetailedLogging)
                                            {
                                                LogTrace(string.Format("Field {0} updated as {1} in View {2}.", sageFieldName, temp, element.Name.LocalName));
                                            }
                                            //only if LOTSERIAL and QTYSHIPPED not update it,
                                            if (!hasLotSerial || (hasLotSerial && sageFieldName != SAGE_FIELD_QTYSHIPPED))
                                            {
                                                // For lot or serial items the shipped quantity is
                                                // not updated here; it is set after the lot and
                                                // serial records exist.
                                                view.Update();
                                              
                                                LogTrace(string.Format("update1 View {0}.", element.Name.LocalName));
                                                CheckSage300Warnings("Item: " + sItemName);
                                                if (_bDetailedLogging)
                                                {
                                                    LogTrace("Update() function called in OE0691 after item insert.");
                                                }
                                            }
                                        }
                                        gotOne = view.GoNext();
                                        LogTrace(string.Format("gonext1 View {0}.", element.Name.LocalName));
                                    }
                                }
                                else
                                {
                                    //modified this to catch the "core" insertion..
                                    if (sItemName != null && !string.IsNullOrEmpty(sItemName))
                                    {
                                      // A named item must already be on the order; this aborts the
                                      // whole line.
                                      throw new Sage300Exception(string.Format("No item exists on the order for {0}.", sItemName));
                                    }
                                    LogTrace("no item named ");
                                    // For a new line the field is only staged and saved by the
                                    // Insert below.
                                    if (sageFieldName != null)
                                    {
                                        view.Fields.FieldByName(sageFieldName).SetValue(temp, false);

                                        if (_bDetailedLogging)
                                        {
                                            LogTrace(string.Format("null item Field {0} updated as {1} in View {2}.", sageFieldName, temp, element.Name.LocalName));
                                        }
                                    }
                                }
                               

                               
                                LogTrace("Item Check is done");
                            }


                        }

                       
                            // Existing lines were already saved by Update inside the loop.
                            if (string.IsNullOrEmpty(sItemName))
                            {
                                view.Insert();
                                LogTrace("Insert oe0691");
                            }
                            else
                            {
                                // Marks the item so a later pick-and-pack line with the same name
                                // skips field writing.
                                _dictItemHasBeenProcessed[sItemName] = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {                        
                        throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, sageFieldName, obj), ex);
                    }

                    // Runs the process command only for the first pass of an item that has lot or
                    // serial children.
                    if (!bItemProcessed)
                    {
                        if (element.Descendants(SAGE300VIEW_OE0708_Shipment_Detail_Lot_Numbers).Any() || element.Descendants(SAGE300VIEW_OE0709_Shipment_Detail_Serial_Numbers).Any())
                        {
                            view.Fields.FieldByName(SAGE_FIELD_PROCESSCMD).SetValue("29", false); //29 PROCESSCMD="Print from SHIPMENT PICK to SHIPMENT";                                
                            LogTrace(string.Format("processcmd 29 View OE0691.", element.Name.LocalName));
                            view.Process();
                            LogTrace(string.Format("process View OE0691.", element.Name.LocalName));
                        }
                    }
               
                    // If some transaction information exists, create the appropriate views and put the information
                    if (!bItemProcessed)
                    {
                        // Child nodes such as lot and serial numbers are written after the line
                        // exists and has been processed.
                        EnterViewInformation(views, element, sDocumentNumber);
                    }



                    // The shipped quantity is set again after lots and serials so the final Update
                    // stores the quantity from the XML.
                    if (!bItemProcessed & hasLotSerial && element.Element(SAGE_FIELD_QTYSHIPPED) != null)
                    {
                        string sQtyShipped = element.Element(SAGE_FIELD_QTYSHIPPED).Value;
                        view.Fields.FieldByName(SAGE_FIELD_QTYSHIPPED).SetValue(sQtyShipped, false); //Dangerous call, Sage process SAGE_FIELD_QTYSHIPPED = ZERO during Insert but to remain transaction impotency if QtyShip={0} in processed.xml Here will be called
                        LogTrace("OE0691 SAGE_FIELD_QTYSHIPPED " + sQtyShipped);

                    }

                    //but this will not need lotserial because it has already been updated previously
                    if (!bItemProcessed)
                    {
                        // Saves the line, including the deferred shipped quantity, then rereads it
                        // so the view holds current values.
                        view.Update();  //Update required for work in all methods - do not remove.
                        LogTrace("Update()2 function called in OE0691 ");
                        LogTrace("Set shipmentDetailsView.SAGE_FIELD_QTYSHIPPED to " + view.Fields.FieldByName(SAGE_FIELD_QTYSHIPPED).Value.ToString());
                        CheckSage300Warnings("shipmentDetailsView Update");
                        if (_bDetailedLogging)
                        {
                            LogTrace("Update() function called in OE0691 after item insert.");
                        }
                        view.Read(false);
                        LogTrace("Read on OE0691");
                    }
                }
               
            }            
            catch (Sage300Exception)
            {
                throw;
            }
            catch (Exception ex)
            {
                LogException(ex);
                throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName), ex);
            }


            LogTrace("Exit function EnterOe0691View()");
        }
    }
}
