// Stand-in for the host integration framework (BrateVex.Platform.BSPPlugin): the configuration
// XMLs of one request. Entry 0 is the request's Parameters node, later entries are the partner
// configurations by account and document type. Values are the text of the child whose Name
// attribute is the value's name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace BrateVex.Platform.BSPPlugin
{
    public class ConfigSettings
    {
        private class Entry
        {
            public XmlDocument Xml;
            public string AcctId;
            public string TxnType;
            public bool Updated;
        }

        private readonly List<Entry> _entries = new List<Entry>();
        private int _current = 0;

        public int Count => _entries.Count;

        public void Add(string sXml, string sAcctId, string sTxnType)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.LoadXml(string.IsNullOrWhiteSpace(sXml) ? "<Configuration />" : sXml);
            _entries.Add(new Entry { Xml = xDoc, AcctId = sAcctId, TxnType = sTxnType });
            _current = _entries.Count - 1;
        }

        public void SetIndex(string sAcctId, string sTxnType)
        {
            int ix = _entries.FindIndex(e => e.AcctId == sAcctId && e.TxnType == sTxnType);
            if (ix >= 0)
            {
                _current = ix;
            }
        }

        public bool IsUpdated(int ix) => _entries[ix].Updated;

        public string GetAcctId(int ix) => _entries[ix].AcctId;

        public string GetTxnType(int ix) => _entries[ix].TxnType;

        public XmlNode GetXml(int ix) => _entries[ix].Xml.DocumentElement;

        /// <summary>
        /// A value of the current entry; "" when it has none
        /// </summary>
        public string GetValue(string sName) => GetValue(sName, string.Empty, true);

        /// <summary>
        /// A value of the current (partner) entry when bPartnerLevel is true, else of the request's
        /// </summary>
        public string GetValue(string sName, string sDefault, bool bPartnerLevel)
        {
            XmlNode xParam = FindParam(bPartnerLevel, sName);
            return xParam == null ? sDefault : xParam.InnerText;
        }

        public bool GetBoolValue(string sName, bool bDefault) => GetBoolValue(sName, bDefault, true);

        public bool GetBoolValue(string sName, bool bDefault, bool bPartnerLevel)
        {
            bool bValue;
            return bool.TryParse(GetValue(sName, string.Empty, bPartnerLevel).Trim(), out bValue) ? bValue : bDefault;
        }

        public void SetValue(string sName, string sValue, bool bPartnerLevel)
        {
            if (_entries.Count == 0)
            {
                Add(null, string.Empty, string.Empty);
            }
            Entry entry = _entries[bPartnerLevel ? _current : 0];
            XmlNode xParam = FindParam(bPartnerLevel, sName);
            if (xParam == null)
            {
                XmlElement xRoot = entry.Xml.DocumentElement;
                XmlElement xNew = entry.Xml.CreateElement(xRoot.FirstChild != null ? xRoot.FirstChild.Name : "Parameter");
                xNew.SetAttribute("Name", sName);
                xNew.SetAttribute("Type", "Configuration");
                xRoot.AppendChild(xNew);
                xParam = xNew;
            }
            xParam.InnerText = sValue;
            entry.Updated = true;
        }

        private XmlNode FindParam(bool bPartnerLevel, string sName)
        {
            if (_entries.Count == 0)
            {
                return null;
            }
            XmlElement xRoot = _entries[bPartnerLevel ? _current : 0].Xml.DocumentElement;
            return xRoot.ChildNodes.OfType<XmlElement>()
                .FirstOrDefault(p => string.Equals(p.GetAttribute("Name").Replace(" ", string.Empty), sName.Replace(" ", string.Empty), StringComparison.OrdinalIgnoreCase));
        }
    }
}
