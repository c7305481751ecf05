/*
 * Merges inventory rows that share an item number into one XML item per item, for data that
 * arrives as one row per item and location. Each input element is first read into a typed record,
 * with text fields as strings and quantities as decimals. The records are then grouped by item
 * number in order of first appearance. Descriptive fields come from the group's first row,
 * quantities are summed, and locations, days-to-ship and lead times are joined with commas. The
 * grouped records are finally rebuilt as elements with a fixed child order.
 */
using ACCPAC.Advantage;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace BrateVex.Platform.BSPSage300
{
    public partial class BSPSage300 : BSPPlugin.BSPBasePlugin
    {
        #region grouped
        /// <summary>
        /// An empty input list gives an empty result. Every group holds at least one row, so the
        /// comma joins always have a seed value.
        /// </summary>
        private List<XElement> GroupInventoryLocation(List<XElement> res)
        {
            // String casts yield null when a child element is absent. Decimal casts throw when the
            // element is absent or its text cannot be parsed as a decimal.
            return res.Select(inv => new
            {
                ITEMNO = (string)inv.Element(SAGE_FIELD_ITEMNO),
                DESC = (string)inv.Element("DESC"),
                FMTITEMNO = (string)inv.Element(SAGE_FIELD_FMTITEMNO),
                CATEGORY = (string)inv.Element(SAGE_FIELD_CATEGORY),
                STOCKUNIT = (string)inv.Element("STOCKUNIT"),
                UNITWGT = (string)inv.Element(SAGE_FIELD_UNITWGT),
                COMMENT1 = (string)inv.Element("COMMENT1"),
                COMMENT2 = (string)inv.Element("COMMENT2"),
                COMMENT3 = (string)inv.Element("COMMENT3"),
                COMMENT4 = (string)inv.Element("COMMENT4"),
                WEIGHTUNIT = (string)inv.Element("WEIGHTUNIT"),
                QTYONHAND = (decimal)inv.Element("QTYONHAND"),
                QTYONORDER = (decimal)inv.Element("QTYONORDER"),
                QTYOFFSET = (decimal)inv.Element("QTYOFFSET"),
                QTYSHNOCST = (decimal)inv.Element("QTYSHNOCST"),
                QTYRENOCST = (decimal)inv.Element("QTYRENOCST"),
                QTYSALORDR = (decimal)inv.Element("QTYSALORDR"),
                QTYADNOCST = (decimal)inv.Element("QTYADNOCST"),
                DAYSTOSHIP = (string)inv.Element("DAYSTOSHIP"),
                LEADTIME = (string)inv.Element("LEADTIME"),
                QTYMINREQ = (decimal)inv.Element("QTYMINREQ"),
                VALUE = (string)inv.Element("VALUE"),
                LOCATION = (string)inv.Element("LOCATION")
            }).GroupBy(inv => inv.ITEMNO).Select(g => new
            {
                ITEMNO = g.Key,
                DESC = g.First().DESC,
                FMTITEMNO = g.First().FMTITEMNO,
                CATEGORY = g.First().CATEGORY,
                STOCKUNIT = g.First().STOCKUNIT,
                UNITWGT = g.First().UNITWGT,
                COMMENT1 = g.First().COMMENT1,
                COMMENT2 = g.First().COMMENT2,
                COMMENT3 = g.First().COMMENT3,
                COMMENT4 = g.First().COMMENT4,
                VALUE = g.First().VALUE,
                WEIGHTUNIT = g.First().WEIGHTUNIT,
                LOCATION = g.Select(e => e.LOCATION.ToString()).Aggregate((c, n) => c + "," + n),
                QTYONHAND = g.Select(e => e.QTYONHAND).Sum(),
                QTYONORDER = g.Select(e => e.QTYONORDER).Sum(),
                QTYOFFSET = g.Select(e => e.QTYOFFSET).Sum(),
                QTYSHNOCST = g.Select(e => e.QTYSHNOCST).Sum(),
                QTYRENOCST = g.Select(e => e.QTYRENOCST).Sum(),
                QTYSALORDR = g.Select(e => e.QTYSALORDR).Sum(),
                QTYADNOCST = g.Select(e => e.QTYADNOCST).Sum(),
                DAYSTOSHIP = g.Select(e => e.DAYSTOSHIP.ToString()).Aggregate((c, n) => c + "," + n),
                LEADTIME = g.Select(e => e.LEADTIME.ToString()).Aggregate((c, n) => c + "," + n),
                QTYMINREQ = g.Select(e => e.QTYMINREQ).Sum()
            }).Select(g => new XElement(XML_ITEM,
                    new XElement(SAGE_FIELD_ITEMNO, g.ITEMNO),
                    new XElement(SAGE_FIELD_FMTITEMNO, g.FMTITEMNO),
                    new XElement("DESC", g.DESC),
                    new XElement(SAGE_FIELD_CATEGORY, g.CATEGORY),
                    new XElement("STOCKUNIT", g.STOCKUNIT),
                    new XElement(SAGE_FIELD_UNITWGT, g.UNITWGT),
                    new XElement("COMMENT1", g.COMMENT1),
                    new XElement("COMMENT2", g.COMMENT2),
                    new XElement("COMMENT3", g.COMMENT3),
                    new XElement("COMMENT4", g.COMMENT4),
                    new XElement("LOCATION", g.LOCATION),
                    new XElement("QTYONHAND", g.QTYONHAND),
                    new XElement("QTYONORDER", g.QTYONORDER),
                    new XElement("QTYOFFSET", g.QTYOFFSET),
                    new XElement("QTYSHNOCST", g.QTYSHNOCST),
                    new XElement("QTYRENOCST", g.QTYRENOCST),
                    new XElement("QTYSALORDR", g.QTYSALORDR),
                    new XElement("QTYADNOCST", g.QTYADNOCST),
                    new XElement("DAYSTOSHIP", g.DAYSTOSHIP),
                    new XElement("LEADTIME", g.LEADTIME),
                    new XElement("QTYMINREQ", g.QTYMINREQ),
                    new XElement("WEIGHTUNIT", g.WEIGHTUNIT),
                    new XElement("VALUE", g.VALUE))).ToList();
        }
        #endregion
    }
}
