using System.Xml.Serialization;
using System.Xml.Linq;
using System.Collections.Generic;
using System;
using ACCPAC.Advantage;

namespace BrateVex.Platform.BSPSage300
{
    public partial class BSPSage300
    {
        /// <summary>
        /// Process a Shipment Detail Lot Number (OE0708) node
        /// </summary>
        /// <param name="views">A collection of ACCPAC views</param>
        /// <param name="element">An XML element for a shipment header</param>
        /// <param name="sDocumentNumber">The ACCPAC order number for the shipment</param>
        private void EnterOe0708View(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterOe0708View()");

            try
            {
                // create the shipment detail lot serial insertion view
                string sageFieldName = "";
                object obj = null;
                View view;
                if (views.TryGetValue(element.Name.LocalName, out view))
                {
                    try
                    {
                        // Clears values left on the view so the new lot record does not inherit
                        // the previous one.
                        view.RecordClear();
                        // To write the information into an existing line, you can call the RecordGenerate() method.There are two way to achieve this: read the record first, or clear the field by calling RecordClear
                        view.RecordCreate(ViewRecordCreate.NoInsert);
                        try
                        {
                            foreach (var e in element.Elements())
                            {
                                if (!e.HasElements)
                                {
                                    sageFieldName = e.Name.LocalName;
                                    obj = e.Value;


                                    // Every leaf element is written as a field; an unknown name
                                    // fails in FieldByName and aborts the lot.
                                    view.Fields.FieldByName(sageFieldName).SetValue(obj, true);

                                }
                            }
                            
                                // One lot record per node, inserted after all its fields, then
                                // reread so the view holds stored values.
                                view.Insert();
                                CheckSage300Warnings("shipmentDetailLotNumView Insert");
                                view.Read(false);
                        }
                        catch (Exception ex)
                        {
                            throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, sageFieldName, obj), ex);
                        }

                        // Nested child nodes are written only after the lot record exists.
                        EnterViewInformation(views, element, sDocumentNumber);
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


            LogTrace("Exit function EnterOe0708View()");
        }
    }
}
