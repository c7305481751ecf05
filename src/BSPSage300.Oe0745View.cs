/*
 * Inserts one payment schedule record, described by an XML element, into the view named after that
 * element. The record is cleared and generated, each leaf child is set as the view field of the
 * same name, and then the record is inserted. Session messages left by the insert go to the
 * warning list. A failure is rethrown as a Sage300Exception that names the view and the last field
 * and value tried.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using System;
using ACCPAC.Advantage;

namespace BrateVex.Platform.BSPSage300
{
    public partial class BSPSage300
    {
        /// <summary>
        /// Write shipment payment schedule information to the SalesOrder Views
        /// </summary>
        /// <param name="views">A collection of ACCPAC Views</param>
        /// <param name="element">An XML Element containing the shipping information to write</param>
        /// <param name="sDocumentNumber">The ACCPAC document number</param>
        private void EnterOe0745View(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterOe0745View()");


            string sageFieldName = "";
            object obj = null;


            try
            {
                View view;
                // If no opened view matches the element's name, the method writes nothing and
                // returns without error.
                if (views.TryGetValue(element.Name.LocalName, out view))
                {
                try
                    {
                       

                        view.RecordClear();
                        // Fields are set on the generated record first, and the record is written
                        // only by the Insert call below once all of them are set.
                        view.RecordGenerate(false);

                        try
                        {
                       
                            // for each XElement, populate the equivalent view
                            foreach (var el in element.Elements())
                            {
                                // The field name comes straight from the element name, so an
                                // unknown name fails in FieldByName; the error then names that
                                // field and its value.
                                if (!el.HasElements)
                                {
                                    sageFieldName = el.Name.LocalName;
                                    obj = el.Value;

                                    view.Fields.FieldByName(sageFieldName).SetValue(obj, true);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, sageFieldName, obj), ex);
                        }
                        view.Insert();

                        CheckSage300Warnings("shipmentPaymentSchedView Insert");
                    }
                    catch (Sage300Exception)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, sageFieldName, obj), ex);
                    }
                }
            }
            catch (Sage300Exception)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName), ex);
            }

            LogTrace("Exit function EnterOe0745View()");
        }
    }
}
