/*
 * Inserts one comment or instruction record, described by an XML element, into the view named
 * after that element, using a fixed order of steps. The record is cleared, its UNIQUIFIER is set
 * back to its current value, and a new record is generated. The COINTYPE child is then taken out
 * of the element, mapped to its code and set first. The remaining leaf fields are set after it,
 * the record is inserted, and any session messages are moved to the warning list. Any failure is
 * rethrown as a Sage300Exception that names the view and the last field and value tried.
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
        /// Write shipment notes to the SalesOrder Views
        /// </summary>
        /// <param name="views">A collection of ACCPAC Views</param>
        /// <param name="element">An XML Element containing the shipping information to write</param>
        /// <param name="sDocumentNumber">The ACCPAC document number</param>
        /// <remarks>[COINTYPE] can be “COMMENT” or “INSTRUCTION”</remarks>
        private void EnterOe0190View(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterOe0190View()");


            // The [COINTYPE] element is handled first, before the other fields.
            string sageFieldName = "COINTYPE";
            object obj = null;


            try
            {
                View view;
                // If the element's name is not among the opened views, nothing is written and the
                // method returns without error.
                if (views.TryGetValue(element.Name.LocalName, out view))
                {
                    try
                    {
                        view.RecordClear();

                        var uniq = view.Fields.FieldByName("UNIQUIFIER");

                        if (uniq != null)
                        {
                            view.Fields.FieldByName("UNIQUIFIER").SetValue(uniq.Value, false);
                        }

                        view.RecordGenerate(false);

                        var commentTypeElement = element.Element(sageFieldName);
                        if (commentTypeElement != null)
                        {
                            // Detaching the element from the XML tree means the field loop below
                            // never writes COINTYPE a second time; the caller's element loses this
                            // child as well.
                            commentTypeElement.Remove();
                            sageFieldName = commentTypeElement.Name.LocalName;

                            string commentType = commentTypeElement.Value;

                            // The word and code forms end up as the same code: "COMMENT" or "1"
                            // give "1", and "INSTRUCTION" or "2" give "2"; any other value,
                            // including an empty one, stops the record with an error.
                            switch (commentType)
                            {
                                case "COMMENT":
                                case "1":
                                    commentType = "1";
                                    break;
                                case "INSTRUCTION":
                                case "2":
                                    commentType = "2";
                                    break;
                                default:
                                    throw new Sage300Exception(VALID_COMMENT_INSTRUCTION_TYPE_MESSAGE);
                            }

                            view.Fields.FieldByName(sageFieldName).SetValue(commentType, true);
                        }
                        else
                        {
                            // A missing COINTYPE is an error too, so no record is inserted without
                            // a type.
                            throw new Sage300Exception(COMMENT_INSTRUCTIONS_TYPE_NOT_PROVIDED_MESSAGE);
                        }
                        
                        
                        try
                        {
                       
                            // for each XElement, populate the equivalent view
                            foreach (var el in element.Elements())
                            {
                                // Only leaf elements are written as fields; each name must match a
                                // view field, and nested elements are skipped.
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

                        CheckSage300Warnings("shipmentCommentInstr Insert");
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

            LogTrace("Exit function EnterOe0190View()");
        }
    }
}
