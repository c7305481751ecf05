namespace BrateVex.Platform.BSPSage300
{
	#region
	using ACCPAC.Advantage;
    using ACCPAC.Advantage.Types;
    using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Reflection;
	using System.Xml;
	using System.Xml.Linq;
	using BrateVex.Platform.BSPPlugin;
    using BrateVex.Pub.Log;
	
	#endregion

	public partial class BSPSage300 : BSPBasePlugin
    {
		#region variable initialization	
	    #endregion

        #region methods

        private string GetWhereClauseFromTextRange(string fieldString, string sMatchCriteria, string sSearchValue, string sFromValue, string sToValue)
		{
			string sClause = "";

			switch (sMatchCriteria.Replace(" ", string.Empty).ToUpper())
			{
				case MATCHCRITERIA_STARTSWITH:
					sClause = string.Format("{0} LIKE '{1}%'", fieldString, EscapeSqlQuotes(sSearchValue));
					break;

				case MATCHCRITERIA_ENDSWITH:
					sClause = string.Format("{0} LIKE '%{1}'", fieldString, EscapeSqlQuotes(sSearchValue));
					break;

				case MATCHCRITERIA_CONTAINS:
					sClause = string.Format("{0} LIKE '%{1}%'", fieldString, EscapeSqlQuotes(sSearchValue));
					break;

				case MATCHCRITERIA_RANGE:
					sClause = string.Format("{0} BETWEEN '{1}' AND '{2}'", fieldString, EscapeSqlQuotes(sFromValue), EscapeSqlQuotes(sToValue));
					break;
			};

			return sClause;
		}

		private static string EscapeSqlQuotes(string sValue)
		{
			return sValue == null ? null : sValue.Replace("'", "''");
		}

		private static string FormatWhereCondition(string sFieldName, string sValue)
		{
			if (string.IsNullOrEmpty(sFieldName) || !sFieldName.All(char.IsLetterOrDigit))
			{
				throw new Exception(string.Format("Error converting transaction data to XML.  Invalid field name '{0}' in transaction search key.", sFieldName));
			}
			return string.Format("{0} = {1}", sFieldName, FormatConditionValue(sValue));
		}

		private static string FormatConditionValue(string sValue)
		{
			decimal dNumber;
			if (sValue.Length >= 2 && sValue.StartsWith("'") && sValue.EndsWith("'"))
			{
				string sInner = sValue.Substring(1, sValue.Length - 2).Replace("''", "'");
				return string.Format("'{0}'", EscapeSqlQuotes(sInner));
			}
			if (decimal.TryParse(sValue, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out dNumber))
			{
				return sValue;
			}
			return string.Format("'{0}'", EscapeSqlQuotes(sValue));
		}

		private string GetWhereClauseFromDateRange(string fieldString, string sFromValue, string sToValue)
		{
			string sClause = "";

			bool bFromValueIsSet = !string.IsNullOrWhiteSpace(sFromValue);
			bool bToValueIsSet = !string.IsNullOrWhiteSpace(sToValue);
			string sNormalisedFromValue = string.Empty;
			string sNormalisedToValue = string.Empty;

			DateTime dtDate;
			if (bFromValueIsSet && DateTime.TryParse(sFromValue, out dtDate))
			{
				sNormalisedFromValue = dtDate.ToString("yyyyMMdd");
			}

			if (bToValueIsSet && DateTime.TryParse(sToValue, out dtDate))
			{
				sNormalisedToValue = dtDate.ToString("yyyyMMdd");
			}

			if (bFromValueIsSet && bToValueIsSet) // Both From Date and To Date are set
			{
				sClause = string.Format("{0} BETWEEN '{1}' AND '{2}'", fieldString, sNormalisedFromValue, sNormalisedToValue);
			}
			else if (bFromValueIsSet) // From Date set, but not To Date
			{
				sClause = string.Format("{0} >= '{1}'", fieldString, sNormalisedFromValue);
			}
			else if (bToValueIsSet) // To Date is set
			{
				sClause = string.Format("{0} <= '{1}'", fieldString, sNormalisedToValue);
			}

			return sClause;
		}

		private string GetWhereClauseForDayEndProcessed(string sARTableName, string sARKey, string sOEKey, bool bDayEndProcessed)
		{
			string sNOTSyntax = "NOT ";
			if (bDayEndProcessed)
			{
				sNOTSyntax = string.Empty;
			}
			return string.Format("{0} {1}IN (SELECT {2} FROM {3})", sOEKey, sNOTSyntax, sARKey, sARTableName);
		}

		/// <summary>
		/// Take Transaction Keys string and place into list of objects for processing
		/// </summary>
		/// <param name="sTransactionKeys"></param>
		private void ParseTransactionKeyValues(string sTransactionKeys)
		{
			string sMethodName = MethodBase.GetCurrentMethod().Name + "()";
			LogTrace(string.Format(METHOD_START, NAMESPACE, sMethodName));

			string sTransactionToken = string.Empty;
			_ImportTransactions = new List<ImportDocument>();

			try
			{
				// surround with Root tags so that we can convert it to an XML object
				string sTransactionsKeysXml = string.Format("<{0}>{1}</{0}>", "Root", sTransactionKeys);
				XElement TxnTokens = XElement.Parse(sTransactionsKeysXml);
				foreach (XElement xmlValue in TxnTokens.Elements("Value"))
				{
					string sValue = xmlValue.Value;					
					string sType = xmlValue.Attribute(XML_ELEMENT_TRANSACTIONTYPE).Value;
					_ImportTransactions.Add(new ImportDocument(sValue, sType));
				}
			}
			catch (Exception exc)
			{
				LogTrace(string.Format(METHOD_ERROR, NAMESPACE, sMethodName));
				LogException(exc);
				throw;
			}

			LogTrace(string.Format(METHOD_END, NAMESPACE, sMethodName));	
		}

		private XElement GetARInvoiceXml(string sTransactionId)
		{
			XElement arInvoiceXml = new XElement("ARInvoice");

            arInvoiceXml.Add(TransactionViewToXml(sTransactionId, _arInvoiceStructure).Elements());

            try
			{
                string sCustomerId = arInvoiceXml.Descendants(AR_PARTNER_TOKENID).First().Value;
                GetPartnerLevelConfigSettings(sCustomerId, DOCUMENTTYPE_AR_INVOICE_DISPLAY);
			}
			catch
			{
				// If the partner or config settings don't exist, then we default to how the tables were configured over
				// in the admin screen			
			}

			return arInvoiceXml;
		}
		private XElement GetARCreditNoteXml(string sTransactionId)
		{
			XElement arCreditNoteXml = new XElement("ARCredit");

			arCreditNoteXml.Add(TransactionViewToXml(sTransactionId, _arInvoiceStructure).Elements());

			try
			{
                string sCustomerId = arCreditNoteXml.Descendants(AR_PARTNER_TOKENID).First().Value;
                GetPartnerLevelConfigSettings(sCustomerId, DOCUMENTTYPE_AR_CREDITNOTE_DISPLAY);
			}
			catch
			{
				// If the partner or config settings don't exist, then we default to how the tables were configured over
				// in the admin screen			
			}

			return arCreditNoteXml;
		}
		private XElement GetARDebitNoteXml(string sTransactionId)
		{
			XElement arDebitNoteXml = new XElement("ARDebit");

			arDebitNoteXml.Add(TransactionViewToXml(sTransactionId, _arInvoiceStructure).Elements());

			try
			{
                string sCustomerId = arDebitNoteXml.Descendants(AR_PARTNER_TOKENID).First().Value;
                GetPartnerLevelConfigSettings(sCustomerId, DOCUMENTTYPE_AR_DEBITNOTE_DISPLAY);
			}
			catch
			{
				// If the partner or config settings don't exist, then we default to how the tables were configured over
				// in the admin screen			
			}

			return arDebitNoteXml;
		}

		private XElement GetOEInvoiceXml(string sTransactionId)
		{
			string sLotSerialSetting = string.Empty;
			XElement oeInvoiceXml = new XElement("OEInvoice");

            oeInvoiceXml.Add(TransactionViewToXml(sTransactionId, _oeInvoiceStructure, "", true).Elements());

            try
			{
                string sCustomerId = oeInvoiceXml.Descendants(OE_PARTNER_TOKENID).First().Value;
                GetPartnerLevelConfigSettings(sCustomerId, DOCUMENTTYPE_OE_INVOICE_DISPLAY);
				sLotSerialSetting = _oConfigSettings.GetValue(FRAMEWORK_PARAM_INCLUDELOTSERIAL);
            }
            catch
            {
                // If the partner or config settings don't exist, then we default to how the tables were configured over
                // in the admin screen			
            }

			oeInvoiceXml = IncludeComponents(oeInvoiceXml, SAGE300VIEW_OE0402_Invoice_Kitting_Details);

            _sLotSerialTransType = LOT_SERIAL_INVOICE;
            SelectLotSerialNodes(sLotSerialSetting, oeInvoiceXml);

			return oeInvoiceXml;
		}

        private XElement GetOECreditNoteXml(string sTransactionId)
		{
			string sLotSerialSetting = string.Empty;
			XElement oeCreditNoteXml = new XElement("OECreditNote");

			oeCreditNoteXml.Add(TransactionViewToXml(sTransactionId, _oeCreditDebitStructure).Elements());
			try
			{
                string sCustomerId = oeCreditNoteXml.Descendants(OE_PARTNER_TOKENID).First().Value;
                GetPartnerLevelConfigSettings(sCustomerId, DOCUMENTTYPE_OE_CREDITNOTE_DISPLAY);
				sLotSerialSetting = _oConfigSettings.GetValue(FRAMEWORK_PARAM_INCLUDELOTSERIAL);
			}
			catch
			{
			}
			oeCreditNoteXml = IncludeComponents(oeCreditNoteXml, SAGE300VIEW_OE0222_CreditDebit_Kitting_Details);
			_sLotSerialTransType = LOT_SERIAL_CREDITDEBIT;
			SelectLotSerialNodes(sLotSerialSetting, oeCreditNoteXml);

			return oeCreditNoteXml;
		}

		private XElement GetOEDebitNoteXml(string sTransactionId)
		{
			string sLotSerialSetting = string.Empty;
			XElement oeDebitNoteXml = new XElement("OEDebitNote");

			oeDebitNoteXml.Add(TransactionViewToXml(sTransactionId, _oeCreditDebitStructure).Elements());
			try
			{
                string sCustomerId = oeDebitNoteXml.Descendants(OE_PARTNER_TOKENID).First().Value;
                GetPartnerLevelConfigSettings(sCustomerId, DOCUMENTTYPE_OE_DEBITNOTE_DISPLAY);
                sLotSerialSetting = _oConfigSettings.GetValue(FRAMEWORK_PARAM_INCLUDELOTSERIAL);
			}
			catch
			{
			}
			oeDebitNoteXml = IncludeComponents(oeDebitNoteXml, SAGE300VIEW_OE0222_CreditDebit_Kitting_Details);
			_sLotSerialTransType = LOT_SERIAL_CREDITDEBIT;
			SelectLotSerialNodes(sLotSerialSetting, oeDebitNoteXml);

			return oeDebitNoteXml;
		}

		private XElement GetSalesOrderXml(string sTransactionId, string sDocumentName)
		{
			string sLotSerialSetting = string.Empty;
			XElement oeSalesOrderXml = new XElement(sDocumentName);

			oeSalesOrderXml.Add(TransactionViewToXml(sTransactionId, _oeSalesOrderStructure).Elements());
			try
			{
                string sCustomerId = oeSalesOrderXml.Descendants(OE_PARTNER_TOKENID).First().Value;
                GetPartnerLevelConfigSettings(sCustomerId, DOCUMENTTYPE_POACK_DISPLAY);
                sLotSerialSetting = _oConfigSettings.GetValue(FRAMEWORK_PARAM_INCLUDELOTSERIAL);
			}
			catch
			{
			}
			oeSalesOrderXml = IncludeComponents(oeSalesOrderXml, SAGE300VIEW_OE0502_Order_Kitting_Details);
			_sLotSerialTransType = LOT_SERIAL_ORDER;
			SelectLotSerialNodes(sLotSerialSetting, oeSalesOrderXml);

			return oeSalesOrderXml;
		}

        private XElement GetShippingOrderXml(string sTransactionId, string sDocumentName)
        {
            string sLotSerialSetting = string.Empty;
            XElement shippingOrderXml = new XElement(sDocumentName);

            shippingOrderXml.Add(TransactionViewToXml(sTransactionId, _oeSalesOrderStructure).Elements());
            try
            {
                string sCustomerId = shippingOrderXml.Descendants(OE_PARTNER_TOKENID).First().Value;
                GetPartnerLevelConfigSettings(sCustomerId, DOCUMENTTYPE_WAREHOUSESHIPPINGORDER_DISPLAY);
                sLotSerialSetting = _oConfigSettings.GetValue(FRAMEWORK_PARAM_INCLUDELOTSERIAL);
            }
            catch
            {
            }
            shippingOrderXml = IncludeComponents(shippingOrderXml, SAGE300VIEW_OE0502_Order_Kitting_Details);
            _sLotSerialTransType = LOT_SERIAL_ORDER;
            SelectLotSerialNodes(sLotSerialSetting, shippingOrderXml);

            return shippingOrderXml;
        }

		private XElement GetOEShipmentXml(string sTransactionId, string sDocumentName)
		{
			string sLotSerialSetting = string.Empty;
			XElement oeShipmentXml = new XElement(sDocumentName);

			oeShipmentXml.Add(TransactionViewToXml(sTransactionId, _oeShipmentStructure).Elements());
			try
			{
				string sCustomerId = oeShipmentXml.Descendants(OE_PARTNER_TOKENID).First().Value;
				GetPartnerLevelConfigSettings(sCustomerId, DOCUMENTTYPE_SHIPMENT_OE_DISPLAY);
				sLotSerialSetting = _oConfigSettings.GetValue(FRAMEWORK_PARAM_INCLUDELOTSERIAL);
			}
			catch
			{
			}
			oeShipmentXml = IncludeComponents(oeShipmentXml, SAGE300VIEW_OE0703_Shipment_Kitting_Details);
			_sLotSerialTransType = LOT_SERIAL_SHIPMENT;
			SelectLotSerialNodes(sLotSerialSetting, oeShipmentXml);

			return oeShipmentXml;
		}

		private XElement GetASNXml(string sTransactionId, string sDocumentName)
		{
			string sLotSerialSetting = string.Empty;
			string sTransactionType = string.Empty;
			XElement rawTxnElement = TransactionViewToXml(sTransactionId, _oeShipmentStructure, "", true);

            // Check whether the document is of Pick and Pack
		    try
		    {		        
		        sDocumentName = GetAsnType(rawTxnElement);
            }
		    catch (Exception exc)
		    {
		        LogTrace("Error when attemptying to retrieve document type. " + exc.Message);
		    }

            //BEGINDOCUMENT
            XElement oeShipmentXml = new XElement(sDocumentName);
			oeShipmentXml.Add(rawTxnElement.Elements());
			try
			{
				string sCustomerId = oeShipmentXml.Descendants(OE_PARTNER_TOKENID).First().Value;

				switch (sDocumentName)
				{
					case ASN_TYPE_STANDARD:
						sTransactionType = DOCUMENTTYPE_ASN_STANDARD_DISPLAY;
						break;
					case ASN_TYPE_PICKANDPACK:
						sTransactionType = DOCUMENTTYPE_ASN_PICKANDPACK_DISPLAY;
						break;					
					case ASN_TYPE_NOPACK:
						sTransactionType = DOCUMENTTYPE_ASN_NOPACK_DISPLAY;
						break;
				}

				GetPartnerLevelConfigSettings(sCustomerId, sTransactionType);
				sLotSerialSetting = _oConfigSettings.GetValue(FRAMEWORK_PARAM_INCLUDELOTSERIAL);
			}
			catch
			{
				// If the partner or config settings don't exist, then we default to how the tables were configured over
				// in the admin screen		
			}
			oeShipmentXml = IncludeComponents(oeShipmentXml, SAGE300VIEW_OE0703_Shipment_Kitting_Details);

			if (sDocumentName == ASN_TYPE_STANDARD)
			{
				oeShipmentXml = MoveItemNodes(oeShipmentXml);
				oeShipmentXml = CreateSOIP(oeShipmentXml);
			}
			else if (sDocumentName == ASN_TYPE_PICKANDPACK)
			{
				oeShipmentXml = MovePackageNodes(oeShipmentXml);
				oeShipmentXml = CreateSOPI(oeShipmentXml);
			}

			_sLotSerialTransType = LOT_SERIAL_SHIPMENT;
			SelectLotSerialNodes(sLotSerialSetting, oeShipmentXml);

			return oeShipmentXml;	
		}

        /// <summary>
        /// Get Purchase Order as XML from transaction keys passed in
        /// </summary>
		private XElement GetPurchaseOrderXml(string sTransactionId, string sDocumentName)
		{
			string sSalesOrderNo = string.Empty;
			XElement purchaseOrderXml = new XElement(sDocumentName);

			purchaseOrderXml.Add(TransactionViewToXml(sTransactionId, _poPurchaseOrderStructure).Elements());
			try
			{
				string sVendorId = purchaseOrderXml.Descendants(PO_PARTNER_TOKENID).First().Value;
				GetPartnerLevelConfigSettings(sVendorId, DOCUMENTTYPE_PO_PURCHASE_ORDER_DISPLAY);
			}
			catch
			{
				// missing config settings, use default values
			}

			return purchaseOrderXml;
		}

		/// <summary>
		/// Convert a Transaction View into an XML object
		/// </summary>
		/// <param name="sSearchFieldValue">Transaction Key Fields and Values as "Field1_Value~Field2_Value"</param>
		/// <param name="tableStructure">Definition of the view</param>
		/// <param name="sNodeName">Node Name applied to the XML Node</param>
		/// <returns></returns>
		private XElement TransactionViewToXml(string sSearchFieldValue, TableStructure tableStructure, string sNodeName = "", bool bIsInvoiceOrASN = false)
		{

			// set node name
            sNodeName = getNodeName(tableStructure, sNodeName);

			LogTrace(string.Format("Begin TransactionViewToXml for Node '{0}' using Table '{1}/{2}", sNodeName, tableStructure.TableId, tableStructure.TableName));

			XElement TxnElement = new XElement(sNodeName);
            TxnElement.SetAttributeValue("Table", tableStructure.TableName);

            List<string> sTableFields = null;
			List<string> whereConditions = new List<string>();
			View view = null;

			if (sNodeName.Equals(SAGE300VIEW_PO0623_PO_Optional_Fields))
			{
				view = QueryOptionalField(sSearchFieldValue);
			}
			else
			{
				// Always bring back all fields from each table/view
				sTableFields = new List<string>() { "*" };

				foreach (string conditional in sSearchFieldValue.Split('~'))
				{
					string[] sFieldAndValue = conditional.Split('_', 2);

					if (sFieldAndValue.Length == 2)
					{
						whereConditions.Add(FormatWhereCondition(sFieldAndValue[0], sFieldAndValue[1]));
					}
				}

				// if whereConditions = 0 then throw error
				if (whereConditions.Count == 0)
				{
					throw new Exception("Error converting transaction data to XML.  Transaction Search Where Clause count equal to zero.");
				}

				// Add to SQLParams
				SQLParams sqlParams = new SQLParams(tableStructure.TableName, sTableFields, whereConditions);

				view = BuildSage300QueryableView(sqlParams);
			}

			view.InternalSet(256);

			// We create a series of view which has a root. It also technically doesn't matter which order we place them in, but
			// it makes more sense for a root table to encompass subordinant tables
			string sRowTagName = getNodeName(tableStructure);
			while (view.Fetch(false))
			{
                XElement oeXml = ViewToXML(view, sRowTagName);
                oeXml.SetAttributeValue("Table", tableStructure.TableName);

                foreach (TableStructure childView in tableStructure.ChildList)
				{
					string sSharedFilterString = string.Empty;
					foreach (string SharedKey in childView.getSharedKeys())
					{
						string[] fieldWiseKeys = SharedKey.Split('~');
						string sParentKeyFieldName = fieldWiseKeys[0];
						string sChildKeyFieldName = fieldWiseKeys[1];

						ViewField activeField = view.Fields.FieldByName(sParentKeyFieldName);
						string activeFieldValue = activeField.Value.ToString();
						if ((activeField.Type == ViewFieldType.Char) || (activeField.Type == ViewFieldType.Time) ||
							(activeField.Type == ViewFieldType.Date))
						{
							activeFieldValue = string.Format("'{0}'", activeFieldValue);
						}
						string sNewAdditionToSharedFilter = string.Format("{0}_{1}", sChildKeyFieldName, activeFieldValue);

						if (string.IsNullOrWhiteSpace(sSharedFilterString))
						{
							sSharedFilterString = sNewAdditionToSharedFilter;
						}
						else
						{
							sSharedFilterString = string.Format("{0}~{1}", sSharedFilterString, sNewAdditionToSharedFilter);
						}
					}

					// Optional fields tables are handled by their own method
					XElement childXMLvalue;
					if (isOptionalFieldsTable(childView.TableId))
					{
						childXMLvalue = this.OptionalFieldsViewToXml(sSharedFilterString, childView);
					}
					else
					{
						childXMLvalue = TransactionViewToXml(sSharedFilterString, childView);
					}
                    childXMLvalue.SetAttributeValue("Table", childView.TableName);
                    
                    // Prior element name determines where to place the Number Of Packages element
                    if (bIsInvoiceOrASN)
                    {
                        string prevElementName = SAGE_FIELD_ORDNUMBER;

                        if (childXMLvalue.Name.ToString() == SAGE300VIEW_THASNH_TH0140_ASN_Header)
                        {
                            int numberOfPackages = 0;

                            foreach (var descendant in childXMLvalue.Elements())
                            {
                                if (descendant.Name.ToString() == SAGE300VIEW_THASNH_TH0140_ASN_Header && descendant.HasElements)
                                {
                                    numberOfPackages++;
                                }
                            }

                            var xeNumberOfPackages = new XElement(XML_ELEMENT_NUMBEROFPACKAGES);

                            if (numberOfPackages >= 1)
                            {
                                xeNumberOfPackages.SetValue(numberOfPackages);
                            }
                            
                            // Place Number of Packages element after prior element
                            List<XElement> list = oeXml.Elements().ToList(); 
                            var index = list.FindIndex(a => a.Name == prevElementName);

                            if (index >= 0)
                            {
                                list.Insert(index + 1, xeNumberOfPackages);
                                oeXml.ReplaceNodes(list);
                            }
                            else
                            {
                                childXMLvalue.AddFirst(xeNumberOfPackages);                                
                            }
                        }
                    }

                    oeXml.Add(childXMLvalue.Elements());
                }

				TxnElement.Add(oeXml);
			}

			LogTrace("End TransactionViewToXml");

			return TxnElement;
		}

		private View QueryOptionalField(string sSearchFieldValue)
		{
			View view = null;
			// Split the surrogate key 
			string[] sFieldAndValue = sSearchFieldValue.Split('_', 2);

			if (sFieldAndValue.Length == 2)
			{
				string query = @"SELECT ho.*, fh.FDESC,fd.VDESC FROM 
POPORHO ho left join CSOPTFH fh on ho.OPTFIELD = fh.OPTFIELD
left join CSOPTFD fd on ho.VALUE = fd.VALUE
WHERE PORHSEQ = {0}";
				query = string.Format(query, FormatConditionValue(sFieldAndValue[1]));

				view = RunSage300QueryableView(query);
				view.Browse(query, true);
			}
			return view;
		}

        private bool isOptionalFieldsTable(string sTableId)
        {
            return _lsOptionalFieldTables.Contains(sTableId);
        }

		private XElement OptionalFieldsViewToXml(string sSearchFieldValue, TableStructure tableStructure, string sNodeName = "")
		{
			// Retrieves the optional fields but keeps them structured in the way that IPF expects

			// set node name
            sNodeName = getNodeName(tableStructure, sNodeName);

			LogTrace(string.Format("Begin OptionalFieldsViewToXml for Node '{0}' using Table '{1}/{2}", sNodeName, tableStructure.TableId, tableStructure.TableName));

			XElement TxnElement = new XElement(sNodeName);
            TxnElement.SetAttributeValue("Table", tableStructure.TableName);

			List<string> sTableFields = null;
			List<string> whereConditions = new List<string>();

			// Always bring back all fields from each table/view
			sTableFields = new List<string>() { "*" };

			foreach (string conditional in sSearchFieldValue.Split('~'))
			{
				string[] sFieldAndValue = conditional.Split('_', 2);

				if (sFieldAndValue.Length == 2)
				{
					whereConditions.Add(FormatWhereCondition(sFieldAndValue[0], sFieldAndValue[1]));
				}
			}

			// If whereConditions = 0 then throw error
			if (whereConditions.Count == 0)
			{
				throw new Exception("Error converting transaction data to XML.  Transaction Search Where Clause count equal to zero.");
			}

			// Add to SQLParams
			SQLParams sqlParams = new SQLParams(tableStructure.TableName, sTableFields, whereConditions);

			View view = BuildSage300QueryableView(sqlParams);
			view.InternalSet(256);

			// Create a series of view which has a root. 
			XElement oeXml = new XElement(sNodeName);
            oeXml.SetAttributeValue("Table", tableStructure.TableName);
            
			while (view.Fetch(false))
			{
				string sType = view.Fields.FieldByName(SAGE_FIELD_TYPE).Value.ToString();
				string sElementName = view.Fields.FieldByName(SAGE_FIELD_OPTFIELD).Value.ToString();
				string sElementValue = view.Fields.FieldByName(SAGE_FIELD_VALUE).Value.ToString();

				// Check whether the element name contains an invalid character for XML, and if so, prepend an underscore to bring up the conformance level 
				try
				{
					XmlConvert.VerifyName(sElementName);
				}
				catch (System.Xml.XmlException ex)
				{
					LogTrace(string.Format("XMLException occurred: {0}", ex));
					LogTrace(string.Format("Converting string to valid XML name: {0}", sElementName));
					sElementName = "_" + sElementName;
					LogTrace(string.Format("Name has been changed to: {0}", sElementName));
				}

				if (sType == SAGE_FIELD_OPTFIELDTYPE_DATEFORMAT) // field is date
				{
					try
					{
						sElementValue = string.Format("{0}/{1}/{2}", sElementValue.Substring(0, 4), sElementValue.Substring(4, 2), sElementValue.Substring(6, 2));
					}
					catch { } // we can simply ignore this exception
				}

				XElement fieldElement = new XElement(sElementName, sElementValue);
				oeXml.Add(fieldElement);
			}

			TxnElement.Add(oeXml);

			LogTrace("End OptionalFieldsViewToXml");

			return TxnElement;
		}

		/// <summary>
		/// Add Children tags into th xml
		/// </summary>
		private XElement IncludeComponents(XElement xeTransaction, string sKittingDetailsTableViewId)
		{
			bool bPartnerLevelExists = _oConfigSettings.GetBoolValue(FRAMEWORK_PARTNER_LEVEL, false);
			_bIncludeComponents = _oConfigSettings.GetBoolValue(FRAMEWORK_PARAM_INCLUDE_COMPONENTS, false, bPartnerLevelExists);

			// Only process if we're including component details
			if (_bIncludeComponents)
			{
				// Get child list before we process components.  this way we don't process the ones we add in.
				List<XElement> lstChilds = xeTransaction.Descendants(sKittingDetailsTableViewId).ToList();

				// Move through each row of kitting details, moving component under transaction detail row
				// for correct LLG columnar location
				while (lstChilds.Any())
				{
					XElement xeLastComponentNode = lstChilds.Last();
					// Get parent node of loaded row of component details
					XElement xeParentElement = xeLastComponentNode.Parent;

					// SAGE_FIELD_ORDNUMBER FIELD - get Original Order Number from TransactionDetail Line view.
					if (xeParentElement != null)
					{
						XElement xeOrderNumber = xeParentElement.Element(SAGE_FIELD_ORDNUMBER);
						if (xeOrderNumber != null)
						{
							string xeOrigOrderNumber = xeOrderNumber.Value;
							xeLastComponentNode.SetElementValue(SAGE_FIELD_ORDNUMBER, xeOrigOrderNumber);
						}
						else
						{
							XElement xePreviousLevelParentElement = xeParentElement.Parent;
							if (xePreviousLevelParentElement != null)
							{
								// SAGE_FIELD_ORDNUMBER FIELD - get Original Order Number from TransactionDetail Line view.
								XElement xeOrderNumberFromPreviousLevel = xePreviousLevelParentElement.Element(SAGE_FIELD_ORDNUMBER);
								if (xeOrderNumberFromPreviousLevel != null)
								{
									string xeOrigOrderNumber = xeOrderNumberFromPreviousLevel.Value;
									xeLastComponentNode.SetElementValue(SAGE_FIELD_ORDNUMBER, xeOrigOrderNumber);
								}
							}
						}
					}

					// SAGE_FIELD_ITEM FIELD - Kit Name --> SAGE_FIELD_KITNAME FIELD
					if (xeParentElement != null)
					{
						XElement xeItemKitName = xeParentElement.Element(SAGE_FIELD_ITEM);
						if (xeItemKitName != null)
						{
							string xsKitItemName = xeItemKitName.Value;
							xeLastComponentNode.SetElementValue(SAGE_FIELD_KITNAME, xsKitItemName);
						}
					}


					if (xeParentElement != null)
					{
						xeLastComponentNode.Remove(); // kit and quantity details added from above
						// SAGE_FIELD_QTYORDERED FIELD  --> SAGE_FIELD_QTY FIELD - Calculate Child Qty using Parent Qty * Child Qty
						XElement xeParentQty = xeParentElement.Element(SAGE_FIELD_QTYORDERED);
						if (xeParentQty != null)
						{
							string xsParentQty = xeParentQty.Value;

							// replace component attribute with transaction attribute.
							// Set element to desired Structure Element Name, e.g TH0602
							xeLastComponentNode.Name = xeParentElement.Name;
							// Insert Kit details
							// SAGE_FIELD_COMPONENT FIELD --> SAGE_FIELD_ITEM Field
							XElement xeChildItem = xeLastComponentNode.Element(SAGE_FIELD_COMPONENT);
							if (xeChildItem != null)
							{
								xeChildItem.Name = SAGE_FIELD_ITEM;
							}

							// calculate new qty as parent qty * child qty.
							xeLastComponentNode = UpdateComponentValue(xeLastComponentNode, xsParentQty, SAGE_FIELD_QTY);
						}

					}

					// Add the component node to the outer level of the LLG structure for the Tag Order Cloud as well as the 
					// default XML order
					// insert as last element of parent element			
					if (xeParentElement != null)
					{
						xeParentElement.AddAfterSelf(xeLastComponentNode);
					}
					lstChilds.Remove(xeLastComponentNode);  // remove lines already processed
				}
			}

			return xeTransaction;
		}


		private XElement UpdateComponentValue(XElement xeComponent, string sParentValue, string sXmlTagName)
		{
			int iParentOrderQuantity = 0;
			int iChildOrderQuantity = 0;
			string xsChildQuantity = string.Empty;

			xsChildQuantity = xeComponent.Element(sXmlTagName).Value;
			TryParseIntPlus(xsChildQuantity, out iChildOrderQuantity);
			TryParseIntPlus(sParentValue, out iParentOrderQuantity);
			xeComponent.Element(sXmlTagName).Value = (iChildOrderQuantity = (iChildOrderQuantity * iParentOrderQuantity)).ToString();

			return xeComponent;
		}	

        private string getNodeName(TableStructure tableStructure, string sNodeName = "")
        {
            // If the definition doesn't set a node name, we assume it's the table/view name
            if (string.IsNullOrWhiteSpace(sNodeName))
            {
                sNodeName = tableStructure.TableId;
            }

            return sNodeName;
        }

        private bool CheckDuplicatePO(string sPoNum, string sShipToNum)
		{
			try
			{
				bool isDuplicate = false;
				string sTableName = string.Empty;

				if (_sDocumentType == DOCUMENTTYPE_PURCHASEORDER)										//Purchase Order
				{
					sTableName = SAGE300TABLE_OEORDH_OE0520_Orders;
				}
				else if (_sDocumentType == DOCUMENTTYPE_SHIPMENT)													//Shipment
				{
					sTableName = SAGE300TABLE_OESHIH_OE0692_Shipments;
				}					
				else
				{
					return isDuplicate;
				}
				string sql = @"SELECT * FROM [" + sTableName + "] WHERE PONUMBER = '" + EscapeSqlQuotes(sPoNum) + "' AND SHIPTO = '" + EscapeSqlQuotes(sShipToNum) + "'";
				View viewToCheckForDuplicates = RunSage300QueryableView(sql);
				viewToCheckForDuplicates.Browse(sql, true);
				if (viewToCheckForDuplicates.Fetch(false))
				{
					isDuplicate = true;
				} 
				return isDuplicate;
			}
			catch (Exception exc)
			{
				throw new Sage300Exception(BuildSage300ExceptionString(exc), exc);
			}
		}  // End CheckDuplicatePO

		private bool isShipAddressSpecified(XElement txn)
		{
			return
				txn.Descendants()
					.Where(
						shp =>
							(!string.IsNullOrWhiteSpace(shp.Value) && (_shipAddressNodeNames.Contains(shp.Name.ToString()))))
					.Any();
		}


		private bool isStripFirstCharSet(XElement txn)
		{
			// Check if strip first char attribute is defined on any node, including itself, return whether any
			// nodes meet this criteria
			return
				txn.DescendantsAndSelf()
					.Where(
						e =>
							(!string.IsNullOrWhiteSpace(e.Value) && (e.Attribute(TC_BSP_ATTRIBUTE_STRIP_FIRST_CHAR) != null) && (e.Attribute(TC_BSP_ATTRIBUTE_STRIP_FIRST_CHAR).Value.ToUpper() == "YES")))
					.Any();
		}
		private string StripFirstChar(string sValidName)
		{
			return sValidName.Remove(0, 1);
		}

		private List<string> GetAttributesFromField(XElement xeOptField)
		{
			List<string> lAttributesFromField = new List<string>();

			string sMultipleAttributes = string.Empty;
			if (xeOptField.Attribute(SAGE_FIELD_TYPE) != null)
			{
				sMultipleAttributes = xeOptField.Attribute(SAGE_FIELD_TYPE).Value;
			}

			// if attribute is enumerable attribute
			if (!string.IsNullOrWhiteSpace(sMultipleAttributes))
			{
				// Produce list when single attribute given also
				foreach (string sAttributeFromList in sMultipleAttributes.Split('~'))
				{
					lAttributesFromField.Add(sAttributeFromList);
				}
			}
			return lAttributesFromField;
		}

		/// <summary>
		/// Method used to move Package details from TH0141 to the corresponding TH0140 node
		/// </summary>
		/// <returns></returns>
		private List<XElement> MovePackageDetails(XElement txnElement)
		{
			List<XElement> xePackageHeaders = txnElement.Descendants(SAGE300VIEW_THASNH_TH0140_ASN_Header).ToList();
			List<XElement> xePackageDetails = txnElement.Descendants(SAGE300VIEW_THASND_TH0141_ASN_Details).ToList();

			foreach(XElement header in xePackageHeaders)
			{
				foreach(XElement detail in xePackageDetails)
				{
					string headerPackageNo = header.Element(SAGE_FIELD_PACKNO).Value;
					XElement detailPackNo = detail.Element(SAGE_FIELD_PACKNO);

					if (detailPackNo != null)
					{
						string detailPackageNo = detailPackNo.Value;

						if (headerPackageNo == detailPackageNo)
						{
							header.Add(detail);	            
						}
					}
				}
			}

			return xePackageHeaders;
		}
		#endregion

	}
}
