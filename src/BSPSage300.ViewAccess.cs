/*
 * Opens Sage 300 views through the shared database link into dictionaries keyed by view ID, and
 * composes header views with the views they work with. It turns the session's error collection
 * into error and warning strings on the transaction's lists. It also reads view fields into XML
 * and runs SQL text through the CS0120 view. The error and warning builders both clear the session
 * errors after reading them, so each message is reported once. The _bHasTCTables flag is only ever
 * cleared here, never set.
 */
using System;
using System.Collections.Generic;
using ACCPAC.Advantage;
using System.Xml.Linq;
using System.Xml;
using System.Net.Mail;
using System.Text;
using BrateVex.Pub.Log;
using System.Linq;
using System.Text.RegularExpressions;
//********Developer Guide**********
//  Use XDocument and XElement to manipulate and inspect the XML instead of XmlDocument/XmlReader/XmlWriter.
//When exception is reported, use BuildSage300ExceptionString() with view, field and value to report time and provide context.
namespace BrateVex.Platform.BSPSage300
{
    public partial class BSPSage300 : BSPPlugin.BSPBasePlugin
    {
        /// <summary>
        /// Add a view to the dictionary, keyed by its view ID, if it is not there yet
        /// </summary>
        private void AddDictionary(ref Dictionary<string, View> viewDict, View view)
        {
            // The first view added for an ID is kept; a later view with the same ID is dropped and
            // stays out of the dictionary.
            if (!viewDict.ContainsKey(view.ViewID))
            {
                viewDict.Add(view.ViewID, view);
            }
        }

        /// <summary>
        /// Open every view of the transaction type and compose each header view with its detail views
        /// </summary>
        /// <param name="currentTransactionTypeDictionary">The view IDs, each with the view IDs it is composed with</param>
        /// <returns>The opened views, keyed by view ID</returns>
        private Dictionary<string, View> openAndComposeViews(Dictionary<string, List<string>> currentTransactionTypeDictionary)
        {
            LogTrace("Enter function openAndComposeViews()");

            var views = new Dictionary<string, View>();
            List<string> openedViewNames;

            // Each key is opened on its own; a view that fails to open is logged and left out
            // instead of stopping the whole set.
            foreach (string viewName in currentTransactionTypeDictionary.Keys)
            {
                try
                {
                    View view = sage300DbLink.OpenView(viewName);
                    views.Add(viewName, view);
                    if (_bDetailedLogging)
                    {
                        LogTrace(string.Format("Opening View {0}.", viewName));
                    }
                }
                catch
                {
                    LogTrace(string.Format("View {0} does not exist.", viewName));
                    views.Remove(viewName);
                }
            }

            openedViewNames = views.Select(pair => pair.Key).ToList();

            // The TH0160 view not opening clears _bHasTCTables; this method never sets the flag
            // back to true.
            if (!openedViewNames.Contains(SAGE300VIEW_THORDX_TH0160_OrderInfo))
            {
                _bHasTCTables = false;
            }

            foreach (var pair in currentTransactionTypeDictionary)
            {
                if (openedViewNames.Contains(pair.Key))
                {
                    try
                    {
                        var composedViews = new List<View>();
                        View headerView;
                        // A composed name whose view did not open yields null from TryGetValue,
                        // and that null is added at its position in the list.
                        foreach (string composedViewName in pair.Value)
                        {
                            View composedView;
                            views.TryGetValue(composedViewName, out composedView);
                            composedViews.Add(composedView);
                        }
                        views.TryGetValue(pair.Key, out headerView);
                        // A header with an empty composition list is left uncomposed; a failure in
                        // Compose is swallowed just below.
                        if (headerView != null && composedViews.Count > 0)
                        {
                            headerView.Compose(composedViews.ToArray());
                        }
                    }
                    catch
                    {
                        // a view that cannot be composed is left as opened
                    }
                }
                else
                {
                    // Any view of the transaction type that did not open also clears
                    // _bHasTCTables.
                    _bHasTCTables = false;
                }
            }

            LogTrace("Exit function openAndComposeViews()");
            return views;
        }

        /// <summary>
        /// Open the views named by the nodes of a transaction and compose each with the order views
        /// </summary>
        /// <param name="txn">An XML element for the transaction</param>
        /// <returns>The opened views, keyed by view ID</returns>
        private Dictionary<string, View> openAndComposeViews(XElement txn)
        {
            var views = new Dictionary<string, View>();
            // The pattern takes two capitals and four digits at the start, so "OE0691" matches;
            // with no end anchor, any longer name with that prefix matches too.
            var viewNamePattern = new Regex("^[A-Z]{2}[0-9]{4}");

            try
            {
                // Descendants visits nested nodes as well, so a child view node is later handled
                // as a header in its own right; AddDictionary keeps the first view opened for each
                // ID.
                foreach (XElement node in txn.Descendants().OfType<XElement>())
                {
                    // Header names are upper-cased before matching but child names are not, so a
                    // lower-case child name does not count as a view.
                    if (viewNamePattern.IsMatch(node.Name.LocalName.ToUpper()))
                    {
                        string headerViewName = node.Name.LocalName;
                        View headerView = sage300DbLink.OpenView(node.Name.LocalName);
                        headerView.Cancel();
                        headerView.Init();
                        AddDictionary(ref views, headerView);

                        var childViews = new List<View>();
                        View composedHeaderView;
                        foreach (XElement child in node.Elements())
                        {
                            if (viewNamePattern.IsMatch(child.Name.LocalName))
                            {
                                View childView = sage300DbLink.OpenView(child.Name.LocalName);
                                AddDictionary(ref views, childView);
                                childViews.Add(childView);
                            }
                        }

                        views.TryGetValue(headerViewName, out composedHeaderView);
                        // Child views only decide whether composition happens; the header is then
                        // composed with the five order views opened here, not with the children.
                        if (composedHeaderView != null && childViews.Count > 0)
                        {
                            var orderViews = new List<View>();
                            orderViews.Add(sage300DbLink.OpenView(SAGE300VIEW_OE0180_Order_CommentsInstructions));
                            orderViews.Add(sage300DbLink.OpenView(SAGE300VIEW_OE0740_Order_Payment_Schedules));
                            orderViews.Add(sage300DbLink.OpenView(SAGE300VIEW_OE0526_Order_from_Quotes));
                            orderViews.Add(sage300DbLink.OpenView(SAGE300VIEW_OE0522_Order_Optional_Fields));
                            orderViews.Add(sage300DbLink.OpenView(SAGE300VIEW_OE0500_Order_Details));
                            composedHeaderView.Compose(orderViews.ToArray());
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
                throw new Sage300Exception(BuildSage300ExceptionString(ex, "ComposeViews"), ex);
            }

            return views;
        }

        /// <summary>
        /// Open a view and browse it with the filter, if one is given
        /// </summary>
        private View GetViewData(string viewName, string filter)
        {
            View view = sage300DbLink.OpenView(viewName);
            // A null or empty filter leaves the view opened but not browsed.
            if (!string.IsNullOrEmpty(filter))
            {
                view.Browse(filter, true);
            }
            return view;
        }

        /// <summary>
        /// Build an error message from the exception and the session errors, and add it to the transaction errors
        /// </summary>
        private string BuildSage300ExceptionString(Exception e, string sageViewName = "", string sageFieldName = "", object sageValue = null)
        {
            var errorBuilder = new StringBuilder("Sage Error: ");
            var exceptionMessage = new StringBuilder();

            // When the exception has no message of its own, the inner exception's message is used
            // instead.
            if (string.IsNullOrEmpty(e.Message))
            {
                exceptionMessage.Append(e.InnerException.Message);
            }
            else
            {
                exceptionMessage.Append(e.Message);
            }

            long errorCount = sage300Session.Errors.Count;
            for (int n = 0; n < errorCount; n++)
            {
                string sessionMessage = sage300Session.Errors[n].Message;
                // Session messages containing "Error occurred when opening view TH" are left out
                // of the text but are still cleared below.
                if (!sessionMessage.Contains("Error occurred when opening view TH"))
                {
                    errorBuilder.Append(sessionMessage + " ");
                    // " - " is added after the last index only when that last message was kept,
                    // e.g. one message "Bad value" gives "Sage Error: Bad value  - ".
                    if (n == errorCount - 1)
                    {
                        errorBuilder.Append(" - ");
                    }
                }
            }
            // Clearing here stops the same session errors being reported again by a later call.
            sage300Session.Errors.Clear();

            // Line breaks are flattened only in the text built so far; the exception message
            // appended at the end keeps its own.
            errorBuilder.Replace('\r', ' ');
            errorBuilder.Replace('\n', ' ');

            // Empty view or field names and a null value are left out, e.g. ("OE0190", "COINTYPE",
            // "X") adds " View: OE0190 Field: COINTYPE Value: X" before the exception message.
            if (sageViewName != "")
            {
                errorBuilder.Append(" View: " + sageViewName);
            }
            if (sageFieldName != "")
            {
                errorBuilder.Append(" Field: " + sageFieldName);
            }
            if (sageValue != null)
            {
                errorBuilder.Append(" Value: " + sageValue.ToString());
            }
            errorBuilder.Append(exceptionMessage);

            // Each call adds an entry, so an error rewrapped at several levels appears once for
            // each level.
            _sTransactionErrorList.Add(errorBuilder.ToString());
            return errorBuilder.ToString();
        }

        /// <summary>
        /// Move the session errors into the transaction warnings
        /// </summary>
        /// <param name="sIdentifier">Names the action the warnings came from</param>
        private void CheckSage300Warnings(string sIdentifier = "")
        {
            LogTrace("Enter function CheckSage300Warnings()");

            var warningBuilder = new StringBuilder("Sage Warning: ");
            long errorCount = sage300Session.Errors.Count;
            bool hasWarnings = false;

            // Session errors are cleared only when there were some; with none, nothing is added or
            // cleared.
            if (sage300Session.Errors.Count > 0)
            {
                for (int n = 0; n < errorCount; n++)
                {
                    string sessionMessage = sage300Session.Errors[n].Message;
                    if (!sessionMessage.Contains("Error occurred when opening view TH"))
                    {
                        // Each kept message is followed by the identifier, with " - " between
                        // entries, e.g. messages A and B with identifier "X" give "Sage Warning: A
                        // ; X - B ; X".
                        warningBuilder.Append(sessionMessage);
                        warningBuilder.Append(" ; " + sIdentifier);
                        if (n != errorCount - 1)
                        {
                            warningBuilder.Append(" - ");
                        }
                        hasWarnings = true;
                    }
                }
                // One warning entry is added per call, and only when at least one message survived
                // the TH filter.
                if (hasWarnings)
                {
                    _sTransactionWarningList.Add(warningBuilder.ToString());
                }
                sage300Session.Errors.Clear();
            }

            LogTrace("Exit function CheckSage300Warnings()");
        }

        /// <summary>
        /// Write the fields of a view into an XML element
        /// </summary>
        /// <param name="viewObject">The view to read</param>
        /// <param name="sParentNodeName">The name of the element to create</param>
        /// <param name="sFieldNameArray">The fields to write; all fields when null</param>
        private XElement ViewToXML(View viewObject, string sParentNodeName, string[] sFieldNameArray = null)
        {
            var parentNode = new XElement(sParentNodeName);

            // With field names given, one child is added per name in the given order, and an
            // unknown name fails in FieldByName; with null, every field of the view is written in
            // index order.
            if (sFieldNameArray != null)
            {
                foreach (string fieldName in sFieldNameArray)
                {
                    parentNode.Add(new XElement(fieldName, viewObject.Fields.FieldByName(fieldName).Value));
                }
            }
            else
            {
                ViewField field = null;
                for (int n = 0; n < viewObject.Fields.Count; n++)
                {
                    field = viewObject.Fields[n];
                    parentNode.Add(new XElement(field.Name, field.Value));
                }
            }

            return parentNode;
        }

        private View BuildSage300QueryableView(SQLParams sqlParams)
        {
            return RunSage300QueryableView(sqlParams.getSQL());
        }

        private View BuildSage300JoinedTableQueryableView(List<SQLParams> sqlParams)
        {
            string sSQL = string.Empty;
            ThrowFeatureNotImplementedException("BuildSage300JoinedTableQueryableView not yet implimented");
            return RunSage300QueryableView(sSQL);
        }

        /// <summary>
        /// Run a query through the CS0120 view, qualifying the key columns of joined header tables
        /// </summary>
        private View RunSage300QueryableView(string sSQL)
        {
            // Qualifying happens only for SQL containing " JOIN " in any case, and only for the
            // first table found in the order OEORDH, POPORH1, POINVH1, POCRNH1.
            if (sSQL.ToUpper().Contains(" JOIN "))
            {
                // The bare key column is qualified with its table name, then the occurrence after
                // " AS " is turned back into a plain column name, e.g. " AS POCRNH1.CRNHSEQ "
                // becomes " CRNHSEQ ".
                if (sSQL.Contains(" OEORDH "))
                {
                    sSQL = sSQL.Replace(" ORDUNIQ ", " OEORDH.ORDUNIQ ");
                    sSQL = sSQL.Replace(" AS OEORDH.ORDUNIQ ", SAGE_FIELD_ORDUNIQ);
                }
                else if (sSQL.Contains(" POPORH1 "))
                {
                    sSQL = sSQL.Replace(" PORHSEQ", " POPORH1.PORHSEQ ");
                    sSQL = sSQL.Replace(" AS POPORH1.PORHSEQ ", " PORHSEQ ");
                }
                else if (sSQL.Contains(" POINVH1 "))
                {
                    sSQL = sSQL.Replace(" INVHSEQ ", " POINVH1.INVHSEQ ");
                    sSQL = sSQL.Replace(" AS POINVH1.INVHSEQ ", " INVHSEQ ");
                }
                else if (sSQL.Contains(" POCRNH1 "))
                {
                    sSQL = sSQL.Replace(" CRNHSEQ ", " POCRNH1.CRNHSEQ ");
                    sSQL = sSQL.Replace(" AS POCRNH1.CRNHSEQ ", " CRNHSEQ ");
                }
            }

            LogTrace(string.Format("CSQRY SQL: {0}", sSQL));
            // The whole SQL text is passed to CS0120 as its browse filter.
            return GetViewData("CS0120", sSQL);
        }
    }
}
