/*
 * Turns an order document held as XML into Sage 300 records by copying values from XML elements
 * into ACCPAC views and inserting or updating those records. Each EnterXxxView method looks up its
 * view by the element's local name, copies the leaf children into view fields of the same name,
 * and wraps any failure in a Sage300Exception that names the element, field and value involved.
 * The header and detail methods call EnterViewInformation for nested elements before they insert.
 * Shared fields connect the calls: _sDocumentType switches between the new-order and change-order
 * paths, and an error in _sTransactionErrorList stops the header insert or update. The header
 * steps also set _sDocumentTranId, and _dictSOItems is checked when deciding which existing lines
 * a change order deletes.
 */
using ACCPAC.Advantage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using BrateVex.Platform.BSPPlugin;

namespace BrateVex.Platform.BSPSage300
{
    public partial class BSPSage300 : BSPBasePlugin
    {
        /// <summary>
        /// Optional fields for this element are handled entirely by EnterOptionalFieldsView. The
        /// same document number is passed on unchanged.
        /// </summary>
        private void EnterOe0501View(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterOe0501View()");
            EnterOptionalFieldsView(views, element, sDocumentNumber);
            LogTrace("Exit function EnterOe0501View()");
        }
        /// <summary>
        /// Adds one record built from the element's leaf children. If the views dictionary has no
        /// view for the element's name, it does nothing and does not report that.
        /// </summary>
        private void EnterOe0507View(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterOe0507View()");
            // curParam and curValue live outside the loop so that every catch can report the last
            // field that was tried. If the failure happens before the loop, the empty name is
            // reported.
            var curParam = "";
            object curValue = null;
            try
            {
                View view;
                if (views.TryGetValue(element.Name.LocalName, out view))
                {
                    try
                    {
                        // The record is cleared and a fresh one generated before any field is set,
                        // so values left from an earlier record do not carry over.
                        view.RecordClear();
                        view.RecordGenerate(false);
                        try
                        {
                            foreach (var e in element.Elements())
                            {
                                // Only leaf elements are copied as fields. Elements that have
                                // their own children are skipped here.
                                if (!e.HasElements)
                                {
                                    curParam = e.Name.LocalName;
                                    curValue = e.Value;
                                    view.Fields.FieldByName(curParam).SetValue(curValue,true);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // This wrapper is caught by the catch below and wrapped again, so the
                            // original error ends up two InnerException levels down.
                            throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, curParam, curValue), ex);
                        }
                        view.Insert();
                        // The label passed here is the operation name used when Sage 300 warnings
                        // are checked after the insert.
                        CheckSage300Warnings("orderDetailLotNumView Insert");
                    }
                    catch (Exception ex)
                    {
                        throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, curParam, curValue), ex);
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
            LogTrace("Exit function EnterOe0507View()");
        }
        /// <summary>
        /// Adds a comment or instruction record. The element must contain a COINTYPE child that
        /// names the type.
        /// </summary>
        private void EnterOe0180View(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterOe0180View()");
            // curParam starts as "COINTYPE" so that an error before the loop is reported against
            // that field.
            string curParam = "COINTYPE";
            object curValue = null;
            try
            {
                View view;
                if (views.TryGetValue(element.Name.LocalName, out view))
                {
                    try
                    {
                        view.RecordClear();

                        XElement tempElement;
                        var fld = view.Fields.FieldByName("UNIQUIFIER");
                        if (fld != null)
                        {
                            // UNIQUIFIER is set before RecordGenerate, and only when FieldByName
                            // returns a field.
                            view.Fields.FieldByName("UNIQUIFIER").SetValue(fld,false);
                        }
                        view.RecordGenerate(false);

                        tempElement = element.Element(curParam);
                        if (tempElement != null)
                        {
                            // The COINTYPE element is removed from the caller's XML so the leaf
                            // loop below does not set it a second time. The element stays removed
                            // after this method returns.
                            tempElement.Remove();
                            curParam = tempElement.Name.LocalName;
                            var commentInstructType = tempElement.Value;
                            // The type is normalized to its numeric code. "COMMENT" or "1" becomes
                            // "1", and "INSTRUCTION" or "2" becomes "2". Any other value,
                            // including lowercase "comment", fails.
                            switch (commentInstructType)
                            {
                                case "COMMENT":
                                case "1":
                                    commentInstructType = "1";
                                    break;
                                case "INSTRUCTION":
                                case "2":
                                    commentInstructType = "2";
                                    break;
                                default:
                                    // This throw and the one for a missing COINTYPE are inside the
                                    // try block, so the catch below wraps them again with field
                                    // context.
                                    throw new Sage300Exception(VALID_COMMENT_INSTRUCTION_TYPE_MESSAGE);
                            }
                            view.Fields.FieldByName(curParam).SetValue(commentInstructType,true);
                        }
                        else
                        {
                            throw new Sage300Exception(COMMENT_INSTRUCTIONS_TYPE_NOT_PROVIDED_MESSAGE);
                        }

                        try
                        {
                            // At this point COINTYPE has already been set and removed, so this
                            // loop only sets the remaining leaf fields.
                            foreach (var e in element.Elements())
                            {
                                if (!e.HasElements)
                                {
                                    curParam = e.Name.LocalName;
                                    curValue = e.Value;
                                    view.Fields.FieldByName(curParam).SetValue(curValue,true);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, curParam, curValue), ex);
                        }
                        view.Insert();
                        CheckSage300Warnings("orderCommentInstr Insert");
                    }
                    catch (Exception ex)
                    {
                        throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, curParam, curValue), ex);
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
            LogTrace("Exit function EnterOe0180View()");
        }
        /// <summary>
        /// Optional fields for this element are also handled by EnterOptionalFieldsView.
        /// </summary>
        private void EnterOe0522View(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterOe0522View()");
            EnterOptionalFieldsView(views, element, sDocumentNumber);
            LogTrace("Exit function EnterOe0522View()");
        }
        /// <summary>
        /// Follows the same clear, generate, copy leaves and insert sequence as EnterOe0507View,
        /// but for this element's view.
        /// </summary>
        private void EnterOe0508View(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterOe0508View()");
            var curParam = "";
            object curValue = null;
            try
            {
                View view;
                if (views.TryGetValue(element.Name.LocalName, out view))
                {
                    try
                    {
                        view.RecordClear();
                        view.RecordGenerate(false);
                        try
                        {
                            foreach (var e in element.Elements())
                            {
                                if (!e.HasElements)
                                {
                                    curParam = e.Name.LocalName;
                                    curValue = e.Value;
                                    view.Fields.FieldByName(curParam).SetValue(curValue,true);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, curParam, curValue), ex);
                        }
                        view.Insert();
                        // The warning label passed here tells the warning check which insert just
                        // ran.
                        CheckSage300Warnings("orderDetailSerialNumView Insert");
                    }
                    catch (Exception ex)
                    {
                        throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, curParam, curValue), ex);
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
            LogTrace("Exit function EnterOe0508View()");
        }
        /// <summary>
        /// Uses the same pattern to add one record to the view named by the element.
        /// </summary>
        private void EnterOe0740View(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterOe0740View()");
            var curParam = "";
            object curValue = null;
            try
            {
                View view;
                if (views.TryGetValue(element.Name.LocalName, out view))
                {
                    try
                    {
                        view.RecordClear();
                        view.RecordGenerate(false);
                        try
                        {
                            foreach (var e in element.Elements())
                            {
                                if (!e.HasElements)
                                {
                                    curParam = e.Name.LocalName;
                                    curValue = e.Value;
                                    view.Fields.FieldByName(curParam).SetValue(curValue,true);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, curParam, curValue), ex);
                        }
                        view.Insert();
                        // Any warnings from this insert are checked under their own label right
                        // away, before the caller goes on.
                        CheckSage300Warnings("orderPaymentSchedView Insert");
                    }
                    catch (Exception ex)
                    {
                        throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, curParam, curValue), ex);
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
            LogTrace("Exit function EnterOe0740View()");
        }
        /// <summary>
        /// Enters the order header. For a change document it updates the existing order instead.
        /// </summary>
        private void EnterOe0520View(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterOe0520View()");
            string curParam = null;
            object curValue = null;
            try
            {
                View ordersView;
                if (views.TryGetValue(element.Name.LocalName, out ordersView))
                {
                    // For a change document the whole element is handed to SalesOrderHeaderUpdate,
                    // and the new-order steps below are skipped.
                    if (_sDocumentType == DOCUMENTTYPE_PURCHASEORDER_CHANGE)
                    {
                        SalesOrderHeaderUpdate(views, ordersView, element, sDocumentNumber);
                    }
                    else
                    {
                        // Cancel and then Init discard any pending header, so every new order
                        // starts from view defaults.
                        ordersView.Cancel();
                        ordersView.Init();
                        try
                        {
                            foreach (var e in element.Elements())
                            {
                                if (!e.HasElements)
                                {
                                    curParam = e.Name.LocalName;
                                    curValue = e.Value;
                                    try
                                    {
                                        ordersView.Fields.FieldByName(curParam).SetValue(curValue,true);
                                    }
                                    catch
                                    {
                                        throw;
                                    }
                                }
                            }

                            // The document number is set after the XML fields, so a non-blank
                            // sDocumentNumber overrides any ORDNUMBER in the XML. A null, empty or
                            // whitespace value leaves the XML value or the default in place.
                            if (!string.IsNullOrWhiteSpace(sDocumentNumber))
                            {
                                ordersView.Fields.FieldByName(SAGE_FIELD_ORDNUMBER).SetValue(sDocumentNumber,true);
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, curParam, curValue), ex);
                        }
                        // Process runs once with the current command and again after PROCESSCMD is
                        // set to "1". This happens before the nested elements are entered.
                        ordersView.Process();
                        ordersView.Fields.FieldByName(SAGE_FIELD_PROCESSCMD).SetValue("1",false);
                        ordersView.Process();

                        // Nested child elements, which the leaf loop skipped, are entered through
                        // EnterViewInformation after the header fields are set.
                        EnterViewInformation(views, element, sDocumentNumber);
                        // TYPE is set from _orderType after the nested elements are entered, so
                        // this value is the one in place when the insert runs.
                        ordersView.Fields.FieldByName(SAGE_FIELD_TYPE).SetValue(_orderType,false);
                        // If any error was recorded, for example a price mismatch on a line, the
                        // header is not inserted and no exception is thrown. The method still logs
                        // its exit.
                        if (!_sTransactionErrorList.Any())
                        {
                            ordersView.Insert();
                            CheckSage300Warnings("ordersView Insert");
                            // ORDNUMBER is read after Insert so that _sDocumentTranId holds the
                            // number the view has once the record is added.
                            _sDocumentTranId = ordersView.Fields.FieldByName(SAGE_FIELD_ORDNUMBER).Value.ToString();
                            View TH0160View;
                            // The TH0160 info record is written only when the caller supplied that
                            // view, and only after the order insert has succeeded.
                            if (views.TryGetValue(SAGE300VIEW_THORDX_TH0160_OrderInfo, out TH0160View))
                            {
                                InsertTH0160View(ordersView, TH0160View);
                            }
                            
                        }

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
            LogTrace("Exit function EnterOe0520View()");
        }
        /// <summary>
        /// Creates a customer from the element. It uses TrySetViewField, so any empty XML value
        /// leaves the view's default in place.
        /// </summary>
        private void EnterAR0024View(Dictionary<string, View> views, XElement element)
        {
            View view;
            string curParam = null;
            string curValue = null;
            if (views.TryGetValue(element.Name.LocalName, out view))
            {
                try
                {
                    // The customer number is read and removed from the XML so the generic loop
                    // does not set it again. If the value is empty, the key is not set at all.
                    string customerNumber = GetXElementValueAndRemoveNode(element, AR_PARTNER_TOKENID);
                    TrySetViewField(view, AR_PARTNER_TOKENID, customerNumber);

                    view.Fields.FieldByName(SAGE_FIELD_PROCESSCMD).SetValue("0", false);
                    // Creation refuses to continue if the view reports that the record exists.
                    // That exception is wrapped below with the "Customer creation failed: "
                    // prefix.
                    if (view.Exists)
                    {
                        throw new Exception("Customer creation failed: customer number already exsited! Please use another one.");
                    }

                    view.Process();
                    // Name, national account and statement flag are removed from the XML and set
                    // before the generic loop. The same name value fills both NAMECUST and
                    // NAMECTAC.
                    string name = GetXElementValueAndRemoveNode(element, "NAMECUST");
                    string idnatAcct = GetXElementValueAndRemoveNode(element, "IDNATACCT");
                    string printStatement = GetXElementValueAndRemoveNode(element, "SWPRTSTMT");
                    TrySetViewField(view, "NAMECUST", name);
                    TrySetViewField(view, "NAMECTAC", name);
                    TrySetViewField(view, "IDNATACCT", idnatAcct);
                    TrySetViewField(view, "SWPRTSTMT", printStatement);
                    // PROCESSCMD is set to "0" again before the second Process, after the name and
                    // account fields are in place.
                    view.Fields.FieldByName(SAGE_FIELD_PROCESSCMD).SetValue("0", false);
                    view.Process();

                    foreach (var e in element.Elements())
                    {
                        if (!e.HasElements)
                        {
                            curParam = e.Name.LocalName;
                            curValue = e.Value;
							// Contact phone and fax have spaces and hyphens removed and must then
							// be exactly 11 characters long. For example, "123 4567-8901" becomes
							// "12345678901" and is formatted as "123   45678901".
							if (curParam.Equals("CTACPHONE") || curParam.Equals("CTACFAX"))
							{
								curValue = FormatContactPhone(curValue.Replace(" ", "").Replace("-", ""));
							}
							else if (curParam.Equals("TEXTPHON1") || curParam.Equals("TEXTPHON2"))
							{
								// The text phone numbers only have spaces and hyphens removed. No
								// length is checked.
								curValue = curValue.Replace(" ", "").Replace("-", "");
							}
                            TrySetViewField(view, curParam, curValue);
                        }
                    }

                    view.Insert();
                }
                catch (Exception ex)
                {
                    // Every failure, including ones that are already Sage300Exceptions, is wrapped
                    // again with this prefix, the element name and the last field tried.
                    throw new Sage300Exception("Customer creation failed: " + BuildSage300ExceptionString(ex, element.Name.LocalName, curParam, curValue), ex);
                }
            }
        }

        /// <summary>
        /// Sets a field only when the value is neither null nor empty, so XML elements with no
        /// content never overwrite defaults.
        /// </summary>
        private void TrySetViewField(View view, string field, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                view.Fields.FieldByName(field).SetValue(value, true);
            }
        }

        /// <summary>
        /// Expects a phone number from which separators have already been removed. Inserts three
        /// spaces after the first three characters, so "12345678901" becomes "123   45678901".
        /// </summary>
        private string FormatContactPhone(string phone)
        {
            // Any length other than 11 throws. The customer caller catches this and reports it as
            // a customer creation failure.
            if (phone.Length != 11)
            {
                throw new Exception("Contact Phone or Fax is not correct.");
            }

            return phone.Substring(0, 3) + "   " + phone.Substring(3);
        }

        /// <summary>
        /// Copies ORDUNIQ, CUSTOMER and ORDNUMBER from the order header into the TH0160 view and
        /// inserts it. It runs after the order insert, so the header holds the values of the record
        /// just added.
        /// </summary>
        private void InsertTH0160View(View ordersView, View TH0160View)
        {
            LogTrace("Enter function InsertTH0160View()");
            var value = ordersView.Fields.FieldByName(SAGE_FIELD_ORDUNIQ).Value;
            TH0160View.Fields.FieldByName(SAGE_FIELD_ORDUNIQ).SetValue(value,false);

            value = ordersView.Fields.FieldByName(SAGE_FIELD_CUSTOMER).Value;
            TH0160View.Fields.FieldByName(SAGE_FIELD_CUSTOMER).SetValue(value,false);

            value = ordersView.Fields.FieldByName(SAGE_FIELD_ORDNUMBER).Value;
            TH0160View.Fields.FieldByName(SAGE_FIELD_ORDNUMBER).SetValue(value,false);

            // This method has no catch of its own. A failure propagates to EnterOe0520View, whose
            // outer catch wraps it.
            TH0160View.Insert();
            CheckSage300Warnings("TH0160View Insert");
            LogTrace("Exit function InsertTH0160View()");
        }

        /// <summary>
        /// Copies the shipment's unique key, shipment number, order number and customer from the
        /// parent view, fills any fields still null from configured defaults, and inserts the
        /// TH0170 record.
        /// </summary>
        private void InsertTH0170View(View parentView, View TH0170View)
        {
            LogTrace("Enter function InsertTH0170View()");
            try
            {
                var value = parentView.Fields.FieldByName(SAGE_FIELD_SHIUNIQ).Value;
                TH0170View.Fields.FieldByName(SAGE_FIELD_SHIUNIQ).SetValue(value,false);

                value = parentView.Fields.FieldByName(SAGE_FIELD_SHINUMBER).Value;
                TH0170View.Fields.FieldByName(SAGE_FIELD_SHINUMBER).SetValue(value,false);
                LogTrace($"{SAGE_FIELD_SHINUMBER} is {value}");
                value = parentView.Fields.FieldByName(SAGE_FIELD_ORDNUMBER).Value;
                TH0170View.Fields.FieldByName(SAGE_FIELD_ORDNUMBER).SetValue(value,false);
                LogTrace($"{SAGE_FIELD_ORDNUMBER} is {value}");
                value = parentView.Fields.FieldByName(SAGE_FIELD_CUSTOMER).Value;
                TH0170View.Fields.FieldByName(SAGE_FIELD_CUSTOMER).SetValue(value,false);

                var defaultValues = new List<Sage300ViewCompositions.FieldAndDefault>();
                // Defaults are looked up under the TH0170 view's name. If no entry exists, the
                // record is inserted with only the copied fields.
                if (Sage300ViewCompositions.DefaultViewValuesDict.TryGetValue(SAGE300VIEW_THSHIX_TH0170_ShipmentInfo, out defaultValues))
                {                   
                    foreach (var defaultValue in defaultValues)
                    {
                        // A default is applied only to a field whose value is still null, so the
                        // copied key fields are never overwritten.
                        if (TH0170View.Fields.FieldByName(defaultValue.fieldName).Value == null)
                        {
                            switch (defaultValue.valueType)
                            {
                                case "string":
                                    TH0170View.Fields.FieldByName(defaultValue.fieldName).SetValue(defaultValue.defaultValue, false);
                                    break;
                                // An integer default is applied only when TryParseIntPlus accepts
                                // the configured text. Text it rejects, and any value type other
                                // than "string" or "integer", is skipped without an error.
                                case "integer":
                                    int tempVal;
                                    if (TryParseIntPlus(defaultValue.defaultValue, out tempVal))
                                    {
                                        TH0170View.Fields.FieldByName(defaultValue.fieldName).SetValue(tempVal, false);
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }

                TH0170View.Insert();
                CheckSage300Warnings("TH0170View Insert");
            }
            catch (Exception ex)
            {
                // The message is built with an empty element name and field, so it carries only
                // the underlying error.
                throw new Sage300Exception(BuildSage300ExceptionString(ex, "", "", null), ex);
            }

            LogTrace("Exit function InsertTH0170View()");
        }

        /// <summary>
        /// Only inserts the TH0140 record and checks warnings. Its fields must be filled before
        /// this call.
        /// </summary>
        private void InsertTH0140View(View parentView, View TH0140View)
        {
            LogTrace("Enter function InsertTH0140View()");
            try
            {
                TH0140View.Insert();
                CheckSage300Warnings("TH0140View Insert");
            }
            catch (Exception ex)
            {
                throw new Sage300Exception(BuildSage300ExceptionString(ex, "", "", null), ex);
            }
            LogTrace("Exit function InsertTH0140View()");
        }

        /// <summary>
        /// Only inserts the TH0141 record and checks warnings.
        /// </summary>
        private void InsertTH0141View(View parentView, View TH0141View)
        {
            LogTrace("Enter function InsertTH0141View()");
            try
            {
                TH0141View.Insert();
                CheckSage300Warnings("TH0140View Insert");
            }
            catch (Exception ex)
            {
                throw new Sage300Exception(BuildSage300ExceptionString(ex, "", "", null), ex);
            }
            LogTrace("Exit function InsertTH0141View()");
        }

        /// <summary>
        /// Enters one order detail line, or hands the element to SalesOrderDetailsUpdate for a
        /// change document.
        /// </summary>
        private void EnterOe0500View(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterOe0500View()");
            var curParam = string.Empty;
            object curValue = null;
            double theEdiPrice = 0;
            string itemNumber = string.Empty;
            XElement s = null;
            try
            {
                // The partner-level flag is read first because it also decides how the price
                // verification setting is looked up below.
                var isPartnerSetting = _oConfigSettings.GetBoolValue(FRAMEWORK_PARTNER_LEVEL, false); 
                View view;
                if (views.TryGetValue(element.Name.LocalName, out view))
                {
                    if (_sDocumentType == DOCUMENTTYPE_PURCHASEORDER_CHANGE)
                    {
                        SalesOrderDetailsUpdate(views, view, element, sDocumentNumber,isPartnerSetting);
                    }
                    else
                    {
                        view.RecordClear();
                        // Any LINENUM in the XML is removed from the caller's element and is never
                        // set from it.
                        var tempElement = element.Element(SAGE_FIELD_LINENUM);

                        if (tempElement != null)
                        {
                            tempElement.Remove();
                        }

                        var fld = view.Fields.FieldByName(SAGE_FIELD_LINENUM);
                        if (fld != null)
                        {
                            view.Fields.FieldByName(SAGE_FIELD_LINENUM).SetValue(fld, false);
                        }
                        view.RecordGenerate(false);

                        // The item is removed from the XML and set before any other field, so the
                        // later leaf fields are set after the item is already in place.
                        s = element.Element(SAGE_FIELD_ITEM);
                        var miscChargeElement = element.Element(SAGE_FIELD_MISCCHARGE);

                        if (s != null)
                        {
                            s.Remove();
                            itemNumber = s.Value;
                            view.Fields.FieldByName(SAGE_FIELD_ITEM).SetValue(itemNumber,true);
                        }

                        else if (miscChargeElement == null)
                        {
                            throw new Sage300Exception("An Item ID must be included to enter an item");
                        }

                        curParam = SAGE_FIELD_PRIUNTPRC;
                        tempElement = element.Element(curParam);

                        // The EDI unit price is removed so the loop does not set it. If the
                        // element is absent, theEdiPrice stays 0. Text that double.Parse rejects
                        // falls through to the generic catch, which logs it.
                        if (tempElement != null)
                        {
                            tempElement.Remove();
                            theEdiPrice = double.Parse(tempElement.Value);
                        }
                        
                        try
                        {
                            foreach (var e in element.Elements())
                            {
                                if (!e.HasElements)
                                {
                                    curParam = e.Name.LocalName;
                                    curValue = e.Value;
                                    view.Fields.FieldByName(curParam).SetValue(curValue,true);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, curParam, curValue), ex);
                        }
                        // The verification setting is read again for each line and stored in
                        // _sPriceVerification.
                        _sPriceVerification = _oConfigSettings.GetValue(FRAMEWORK_PARAM_PRICE_VERIFICATION,string.Empty, isPartnerSetting);


                        // With no verification configured, the EDI price is always written, which
                        // is 0 when the XML had none.
                        if (string.IsNullOrWhiteSpace(_sPriceVerification))
                        {
                            view.Fields.FieldByName(SAGE_FIELD_PRIUNTPRC).SetValue(theEdiPrice, true);
                        }                       
                        else
                        {
                            // The comparison is made against PRIBASPRC, the price the view holds
                            // after the item and leaf fields were set. An exact double comparison
                            // is used, so equal prices leave the line unchanged.
                            var sage300UnitPrice = double.Parse(view.Fields.FieldByName("PRIBASPRC").Value.ToString());                           

                            if (sage300UnitPrice != theEdiPrice)
                            {
                                switch (_sPriceVerification)
                                {
                                    // Example: with an EDI price of 10.5 and a Sage price of
                                    // 10.25, the line gets 10.5 and a warning showing both prices
                                    // in currency format with three decimals.
                                    case PRICE_VERIFICATION_USE_EDI_PRICE_WARN:
                                        view.Fields.FieldByName(SAGE_FIELD_PRIUNTPRC).SetValue(theEdiPrice, true);
                                            _sTransactionWarningList.Add(string.Format(PRICE_VERIFICATION_WARN_MSG_USE_EDI_PRICE, itemNumber, theEdiPrice.ToString("C3"), sage300UnitPrice.ToString("C3")));
                                        break;
                                    case PRICE_VERIFICATION_ERROR_IF_DIFFERENT:
                                        // A mismatch records an error but still inserts this line.
                                        // The error list stops the header insert or update later.
                                        _sTransactionErrorList.Add(string.Format(PRICE_VERIFICATION_ERR_MSG, itemNumber, theEdiPrice.ToString("C3"), sage300UnitPrice.ToString("C3")));
                                        break;
                                    default:
                                        //PRICE_VERIFICATION_USE_SAGE_PRICE, do nothing....
                                        break;
                                }
                            }
                        }

                        // PROCESSCMD is set to "1" and processed before nested elements are
                        // entered and the line is inserted.
                        view.Fields.FieldByName(SAGE_FIELD_PROCESSCMD).SetValue("1",false);
                        view.Process();
                        EnterViewInformation(views, element, sDocumentNumber);
                        view.Insert();
                        CheckSage300Warnings("orderDetailsView Insert");
                    }
                }
            }
            catch (Sage300Exception)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Only this generic catch logs the exception before wrapping it. Sage300Exceptions
                // pass through the catch above without being logged.
                LogException(ex);
                throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, "", null), ex);
            }
            LogTrace("Exit function EnterOe0500View()");
        }

        /// <summary>
        /// Updates an existing order for a change document. With the "Update All Items" option, it
        /// deletes existing lines that the incoming lines no longer match.
        /// </summary>
        private void SalesOrderHeaderUpdate(Dictionary<string, View> views, View ordersView, XElement element, string sDocumentNumber)
        {
            string curParam = null;
            object curValue = null;
            Dictionary<String, String> existingLineItems = new Dictionary<string, string>();
            // Each change collects the items of its own lines.
            _dictSOItems.Clear();
            // The order number is read with key path 1. If no such order exists, the method
            // returns without an update or an error.
            ordersView.Order = 1;
            ordersView.Fields.FieldByName(SAGE_FIELD_ORDNUMBER).SetValue(sDocumentNumber,true);
            ordersView.Read(false);
            if (ordersView.Exists)
            {
                //Set the parameters and values.
                foreach (var e in element.Elements())
                {
                    if (!e.HasElements)
                    {
                        curParam = e.Name.LocalName;
                        curValue = e.Value;
                        try
                        {
                            // PONUMBER and SHIPTO from the XML are not applied, so the existing
                            // order keeps its own values.
                            if (curParam != SAGE_FIELD_PONUMBER && curParam != SAGE_FIELD_SHIPTO)
                            {
                                ordersView.Fields.FieldByName(curParam).SetValue(curValue,true);
                            }
                        }
                        catch
                        {
                            throw;
                        }
                    }
                }

                View orderDetailsView;
                // The lookup result is not checked. The details view is taken directly from the
                // dictionary.
                views.TryGetValue(SAGE300VIEW_OE0500_Order_Details, out orderDetailsView);
                //count and read the count
                bool bHasLine = orderDetailsView.GoTop();
                //loop to add the items to the dictionary
                while (bHasLine)
                {
                    // Existing lines are recorded as line number mapped to item before any change
                    // is applied. A repeated line number would make Add throw.
                    string sLineItem = orderDetailsView.Fields.FieldByName(SAGE_FIELD_ITEM).Value.ToString();
                    string lineNum = orderDetailsView.Fields.FieldByName(SAGE_FIELD_LINENUM).Value.ToString();
                    //add to the list
                    orderDetailsView.Read(false);
                    existingLineItems.Add(lineNum, sLineItem);
                    bHasLine = orderDetailsView.GoNext();
                }
                // Entering the nested elements is expected to fill _dictSOItems with the items of
                // the incoming lines. If the collection is still empty afterwards, no line is
                // deleted.
                EnterViewInformation(views, element, sDocumentNumber);
                if (_dictSOItems.Count > 0)
                {
                    // The option text is compared case-sensitively. Any other value keeps every
                    // existing line.
                    if (_sUpdateSoItemOption.Equals("Update All Items"))
                    {
                        bool executeRemoveCommand;
                        foreach (string key in existingLineItems.Keys)
                        {                           
                            executeRemoveCommand = false;
                            //if _dictSOItems does not contain this item yet
                            if (!_dictSOItems.Keys.Contains(existingLineItems[key]))
                            {
                                executeRemoveCommand = true;
                            }
                            else if (_dictSOItems.Keys.Contains(existingLineItems[key]) && !_dictSOItems[existingLineItems[key]].Contains(key))
                            {
                                //separate duplicated sku with same qty but different line number
                                executeRemoveCommand = true;
                            }
                            if (executeRemoveCommand)
                            {
                                // The filter selects the single line with this item and line
                                // number. Browse changes the details view's position and filter
                                // for the steps that follow.
                                var itemRecordConditions = "ITEM = \"" + existingLineItems[key] + "\" AND LINENUM = " + key;
                                orderDetailsView.Browse(itemRecordConditions, true);
                                bHasLine = orderDetailsView.GoTop();
                                if (bHasLine)
                                {
                                    // A line whose COMPLETE value is not "0" stops the whole
                                    // update with an exception. Lines already deleted in earlier
                                    // passes of this loop stay deleted.
                                    if (!(orderDetailsView.Fields.FieldByName(SAGE_FIELD_COMPLETE).Value.ToString()).Equals("0"))
                                    {
                                        throw new Sage300Exception(string.Format(" Line Number [{0}] Item [{1}] is currently in “Completed” status and cannot be updated.", key, existingLineItems[key]));
                                    }
                                    orderDetailsView.Delete();
                                    LogTrace(string.Format("Line Number:{0} Item:{1} is removed", key, existingLineItems[key]));
                                }
                            }

                        }
                    }

                }

                // The header is updated only when no errors were recorded. Lines already deleted
                // above are not put back when errors exist.
                if (!_sTransactionErrorList.Any())
                {
                    ordersView.Update();
                    CheckSage300Warnings("ordersView Update");
                    _sDocumentTranId = ordersView.Fields.FieldByName(SAGE_FIELD_ORDNUMBER).Value.ToString();
                }               
            }
        }
    }
}
