// Stand-in for the host integration framework (BrateVex.Platform.BSPPlugin): the base class of a
// plug-in, with its trace and the partner configurations kept in an XML file that the setting
// BSP_PARTNER_CONFIG names.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace BrateVex.Platform.BSPPlugin
{
    public abstract class BSPBasePlugin
    {
        /// <summary>
        /// The setting that names the partner configuration file
        /// </summary>
        public const string PARTNER_CONFIG_SETTING = "BSP_PARTNER_CONFIG";

        /// <summary>
        /// The trace of the plug-in, one line a call of LogTrace or LogException
        /// </summary>
        public string LogStr { get; set; } = "";

        protected void LogTrace(string sMessage)
        {
            LogStr += sMessage + Environment.NewLine;
        }

        protected void LogException(Exception ex)
        {
            LogTrace("Exception: " + ex);
        }

        /// <summary>
        /// The configuration of a partner for a document type; an empty one when there is none
        /// </summary>
        protected string RequestTransactionConfiguration(string sAcctId, string sTxnType)
        {
            XElement xConfig = FindConfiguration(LoadPartnerConfigurations(), sAcctId, sTxnType);
            return xConfig != null ? xConfig.ToString() : new XElement("Configuration").ToString();
        }

        /// <summary>
        /// Store a changed configuration of a partner back in the file
        /// </summary>
        protected void UpdateTransactionConfiguration(string sAcctId, string sTxnType, string sXml)
        {
            XDocument xDoc = LoadPartnerConfigurations();
            XElement xNew = XElement.Parse(sXml);
            xNew.SetAttributeValue("AcctId", sAcctId);
            xNew.SetAttributeValue("TransactionType", sTxnType);
            XElement xOld = FindConfiguration(xDoc, sAcctId, sTxnType);
            if (xOld != null)
            {
                xOld.ReplaceWith(xNew);
            }
            else
            {
                xDoc.Root.Add(xNew);
            }
            SavePartnerConfigurations(xDoc);
        }

        /// <summary>
        /// The number after the one stored under the key, of the same width: in the partner's
        /// configurations at partner level, else in the default configuration (AcctId=""). The
        /// number handed out is stored in its place, so that each number is handed out once.
        /// </summary>
        protected string RequestNextDocumentNumber(string sPartner, bool bPartnerLevel, string sKey)
        {
            string sAcctId = bPartnerLevel ? sPartner : string.Empty;
            XDocument xDoc = LoadPartnerConfigurations();
            XElement xParam = xDoc.Root.Elements()
                .Where(c => (string)c.Attribute("AcctId") == sAcctId)
                .SelectMany(c => c.Elements())
                .FirstOrDefault(p => string.Equals((string)p.Attribute("Name"), sKey, StringComparison.OrdinalIgnoreCase));
            string sLast = xParam == null ? "0" : xParam.Value.Trim();
            long lLast;
            if (!long.TryParse(sLast, out lLast))
            {
                lLast = 0;
            }
            string sNext = (lLast + 1).ToString().PadLeft(sLast.Length, '0');
            if (xParam != null)
            {
                xParam.Value = sNext;
                SavePartnerConfigurations(xDoc);
            }
            return sNext;
        }

        private static XDocument LoadPartnerConfigurations()
        {
            string sPath = Environment.GetEnvironmentVariable(PARTNER_CONFIG_SETTING);
            if (string.IsNullOrEmpty(sPath) || !File.Exists(sPath))
            {
                return new XDocument(new XElement("PartnerConfigurations"));
            }
            return XDocument.Load(sPath);
        }

        private static void SavePartnerConfigurations(XDocument xDoc)
        {
            string sPath = Environment.GetEnvironmentVariable(PARTNER_CONFIG_SETTING);
            if (!string.IsNullOrEmpty(sPath))
            {
                xDoc.Save(sPath);
            }
        }

        private static XElement FindConfiguration(XDocument xDoc, string sAcctId, string sTxnType)
        {
            return xDoc.Root.Elements().FirstOrDefault(c => (string)c.Attribute("AcctId") == sAcctId
                                                        && (string)c.Attribute("TransactionType") == sTxnType);
        }
    }
}
