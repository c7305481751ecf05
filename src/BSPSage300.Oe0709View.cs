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
        /// Process a Shipment Detail Serial Number (OE0709) node
        /// </summary>
        /// <param name="views">A collection of ACCPAC views</param>
        /// <param name="element">An XML element for a shipment header</param>
        /// <param name="sDocumentNumber">The ACCPAC order number for the shipment</param>
        private void EnterOe0709View(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterOe0709View()");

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
                        view.RecordClear();
                        // To write the information into an existing line, you can call the RecordGenerate() method.There are two way to achieve this: read the record first, or clear the field by calling RecordClear
                        view.RecordCreate(ViewRecordCreate.NoInsert);
                        try
                        {
                            foreach (var e in element.Elements())
                            {
                                // Nested elements are skipped here and handled by
                                // EnterViewInformation below.
                                if (!e.HasElements)
                                {
                                    sageFieldName = e.Name.LocalName;
                                    obj = e.Value;

                                    //this can only be done for serial numbers
                                    if (sageFieldName == SAGE_FIELD_SERIALNUMF)
                                    {
                                        view.Fields.FieldByName(sageFieldName).SetValue(obj, true);
                                        // Each serial number element inserts its own record, so
                                        // several in one node give several records.
                                        view.Insert();
                                        //To read the line again you can call the Read() method.
                                        view.Read(false);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new Sage300Exception(BuildSage300ExceptionString(ex, element.Name.LocalName, sageFieldName, obj), ex);
                        }

                        // Nested child nodes are written after the serial records are inserted.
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

            LogTrace("Exit function EnterOe0709View()");
        }
    }
}
