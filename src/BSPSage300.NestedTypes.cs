/*
 * Nested enums and small helper classes for the plugin. Each helper keeps a value its caller sets
 * in a field and reads it in one method that takes an XElement.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using ACCPAC.Advantage;
using BrateVex.Platform.BSPPlugin;
using BrateVex.Pub.Log;

namespace BrateVex.Platform.BSPSage300
{
    public partial class BSPSage300 : BSPBasePlugin
    {
        /// <summary>
        /// Values start at 1, so default(OrderType), which is 0, names no member.
        /// </summary>
        enum OrderType
        {
            Active = 1,
            Future = 2,
            Standing = 3,
            Quote = 4
        }

        enum ARDocumentType
        {
            Invoice = 1,
            Debit_Note = 2,
            Credit_Note = 3
        }

        internal enum StatusSeverity
        {
            Info = 1,
            Error = 2,
            Warning = 3,
        }
        
        public enum TransactionMode
        {
            None = 1,
            List = 2,
            Import = 3,
            Export = 4,
            InventoryImport = 5,
            InventoryList = 6,
            Catalog = 7
        }
        
        /// <summary>
        /// No explicit values are given, so Item is 0 and Partner is 1.
        /// </summary>
        enum SyncType
        {
            Item,
            Partner,
        }

        private sealed partial class ItemConsolidationState
        {
            internal string GetItemNodeValue(XElement i)
            {
                return i.Element(sItemNodeName).Value;
            }

            /// <summary>
            /// Descendants searches every depth and takes the first match in document order. With
            /// no match the result stays 0; otherwise it is whatever TryParseIntPlus leaves in qty.
            /// </summary>
            internal int GetItemQuantity(XElement i)
            {
                XElement qtyNode = i.Descendants(sItemQtyNodeName).FirstOrDefault();
                int qty = 0;
                if (qtyNode != null)
                {
                    Owner.TryParseIntPlus(qtyNode.Value, out qty);
                }
                return qty;
            }
        }

        private sealed class RawXmlWriter
        {
            public XmlWriter xmlWriter;

            internal void WriteElementRaw(XElement x)
            {
                // WriteRaw passes x.ToString() through without escaping, so the element goes into
                // xmlWriter as its own indented serialization. xmlWriter must be set before this
                // is called.
                xmlWriter.WriteRaw(x.ToString());
            }
        }

        private sealed class ItemNoFilter
        {
            public string itemCode;

            internal bool MatchesItemNo(XElement e)
            {
                // The comparison with itemCode is ordinal and case-sensitive. Value is read
                // directly, so every element passed in must have an ITEMNOPRI child.
                return e.Element("ITEMNOPRI").Value == itemCode;
            }
        }
    }
}
