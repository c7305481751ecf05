using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using ACCPAC.Advantage;
using BrateVex.Platform.BSPPlugin;

namespace BrateVex.Platform.BSPSage300
{
    public partial class BSPSage300 : BSPBasePlugin
    {
        #region Public operations

        /// <summary>
        /// Run a request of the host in one transaction mode and return the framework response
        /// </summary>
        /// <param name="sXmlRequest">The request XML with its Parameters node</param>
        /// <param name="tmTransactionMode">List, Import, Export, InventoryImport, InventoryList or Catalog</param>
        public string ProcessTransactions(string sXmlRequest, TransactionMode tmTransactionMode)
        {
            LogTrace("Enter function ProcessTransactions()");

            InitializeTransactionVars();
            InitializeNameSearchFilterVars();
            string sResponse = RunRequest("ProcessTransactions", sXmlRequest, xmlWriter =>
            {
                List<object> ResponseList = new List<object>();
                if (tmTransactionMode == TransactionMode.List)
                {
                    ResponseList.AddRange(getTransactionSearchResults());
                }
                else if (tmTransactionMode == TransactionMode.Export)
                {
                    DoExportTransaction();
                }
                WriteBspFrameworkResponseStart(xmlWriter);
                WriteResponseDataXml(xmlWriter, ResponseList, tmTransactionMode);
                WriteBspFrameworkResponseEnd(xmlWriter);
            });

            LogTrace("Exit function ProcessTransactions()");
            return sResponse;
        }

        /// <summary>
        /// The customers (with PARTNERTYPE CUSTOMER) or else the vendors that the match criteria select
        /// </summary>
        public string GetPartnerList(string sXmlRequest)
        {
            LogTrace("Enter function GetPartnerList()");

            InitializePartnerListVars();
            string sResponse = RunRequest("GetPartnerList", sXmlRequest, xmlWriter =>
            {
                string sFilter = _sPartnerType.ToUpper() == PARTNERTYPE_CUSTOMER
                                     ? SetFilterCriteria(AR_PARTNER_TOKENID, SAGE300TABLE_ARCUS_AR0024_Customers)
                                     : SetFilterCriteria("VENDORID", "APVEN");
                WriteSyncResponseData(xmlWriter, RunSage300QueryableView(sFilter), SyncType.Partner);
            });

            LogTrace("Exit function GetPartnerList()");
            return sResponse;
        }

        /// <summary>
        /// The items that the match criteria, and ITEMTYPE with ITEMVALUE, select
        /// </summary>
        public string GetItemList(string sXmlRequest)
        {
            LogTrace("Enter function GetItemList()");

            InitializeItemListVars();
            string sResponse = RunRequest("GetItemList", sXmlRequest, xmlWriter =>
            {
                string sFilter = SetFilterCriteria(SAGE_FIELD_ITEMNO, SAGE300TABLE_ICITEM_IC0310_Items);
                if (!string.IsNullOrEmpty(_sItemType) && !string.IsNullOrEmpty(_sItemValue))
                {
                    sFilter = AddAdditionalFilters(_sItemType, _sItemValue, sFilter);
                }
                WriteSyncResponseData(xmlWriter, RunSage300QueryableView(sFilter), SyncType.Item);
            });

            LogTrace("Exit function GetItemList()");
            return sResponse;
        }

        #endregion Public operations

        #region Request

        /// <summary>
        /// Read the request, sign on to its company, let the operation write the response and sign
        /// off. A failure is answered with an error status in an empty response.
        /// </summary>
        private string RunRequest(string sMethodName, string sXmlRequest, Action<XmlWriter> writeResponse)
        {
            LogTrace(string.Format(INTEGRATION_VERSION, typeof(BSPSage300).Assembly.GetName().Version));
            LogTrace(string.Format(REQUEST_STRING, sMethodName, Regex.Replace(sXmlRequest, "(Name=\"\\s*PASSWORD\\s*\"[^>]*>)[^<]*", "$1****", RegexOptions.IgnoreCase)));

            _ResponseStatusList = new List<XmlNode>();
            _ErrorMessageList.Clear();
            StringBuilder sbResponse = new StringBuilder();
            try
            {
                XmlDocument xmlRequest = new XmlDocument();
                xmlRequest.LoadXml(sXmlRequest);
                ReadRequestParams(xmlRequest);
                SignOn();
                using (XmlWriter xmlWriter = XmlWriter.Create(sbResponse, new XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    writeResponse(xmlWriter);
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
                _ErrorMessageList.Add(new ErrorMessage(_iCurrentTransactionIndex, ex.Message));
                sbResponse.Clear();
                using (XmlWriter xmlWriter = XmlWriter.Create(sbResponse, new XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    WriteBspFrameworkResponseStart(xmlWriter);
                    xmlWriter.WriteStartElement(RESPONSE_DATA_NODE);
                    xmlWriter.WriteAttributeString(RESPONSE_DATA_MODE_ATTRIBUTE, RESPONSE_DATA_MODE_XML);
                    xmlWriter.WriteEndElement();
                    WriteBspFrameworkResponseEnd(xmlWriter);
                }
            }
            finally
            {
                SignOff();
            }

            LogTrace(string.Format(RESPONSE_STRING, sMethodName, sbResponse));
            return sbResponse.ToString();
        }

        /// <summary>
        /// Open the session on the request's company and the link to its database
        /// </summary>
        private void SignOn()
        {
            LogTrace("Enter function SignOn()");

            if (!sage300Session.IsOpened)
            {
                sage300Session.Init(sessionHandle, appID, programName, appVersion);
                sage300Session.Open(_userName, _password, _companyID, DateTime.Today, 0);
            }
            sage300DbLink = sage300Session.OpenDBLink(DBLinkType.Company, DBLinkFlags.ReadWrite);

            LogTrace("Exit function SignOn()");
        }

        /// <summary>
        /// Close the session unless the request keeps it open (DISABLELOGOUT)
        /// </summary>
        private void SignOff()
        {
            if (!_bDisableLogout && sage300Session.IsOpened)
            {
                sage300Session.Close();
            }
        }

        /// <summary>
        /// Open the TcBspFrameworkResponse envelope
        /// </summary>
        private void WriteBspFrameworkResponseStart(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement(FRAMEWORK_RESPONSE_NODE);
        }

        /// <summary>
        /// Write the ResponseStatus with every status gathered, the error messages as error
        /// statuses, and close the envelope
        /// </summary>
        private void WriteBspFrameworkResponseEnd(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement(RESPONSE_STATUS_NODE);
            foreach (XmlNode xStatus in _ResponseStatusList)
            {
                xStatus.WriteTo(xmlWriter);
            }
            foreach (ErrorMessage errorMessage in _ErrorMessageList)
            {
                xmlWriter.WriteStartElement(STATUS_NODE);
                xmlWriter.WriteAttributeString(STATUSCODE_ATTRIBUTE, "-1");
                xmlWriter.WriteAttributeString(STATUSSEVERITY_ATTRIBUTE, XML_FRAMEWORK_STATUS_SEVERITY_ERROR);
                xmlWriter.WriteAttributeString(STATUSMESSAGE_ATTRIBUTE, errorMessage.Message);
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }

        #endregion Request

        /// <summary>
        /// Parse a whole number that may be written with decimals, such as a quantity "5.0000";
        /// the decimals are dropped. The result is 0 when the text is no number.
        /// </summary>
        private bool TryParseIntPlus(string sValue, out int iResult)
        {
            decimal dValue;
            if (int.TryParse(sValue, out iResult))
            {
                return true;
            }
            if (decimal.TryParse(sValue, NumberStyles.Number, CultureInfo.InvariantCulture, out dValue))
            {
                iResult = (int)dValue;
                return true;
            }
            return false;
        }

        private sealed partial class ItemConsolidationState
        {
            internal BSPSage300 Owner;
            internal string sItemNodeName;
            internal string sItemQtyNodeName;
        }
    }
}
