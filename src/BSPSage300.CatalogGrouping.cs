/*
 * Builds the item catalogue for the plugin from Sage 300 data returned as XML rows. GroupCatalog
 * takes stock rows that can repeat an item once per location and groups them into one record per
 * item number. It then left-joins that record to price, unit, tax, option-field and alternate-item
 * data, each grouped by item number beforehand. The result is one XElement per item, with the side
 * data nested in container elements that are present even when empty. The warehouse part is either
 * summed or listed per location, depending on the _sSumQty setting.
 */
#region Using
using System;
using System.Xml.Linq;

using System.Collections.Generic;

using System.Data;
using System.Globalization;
using System.Data.SqlClient;

using System.Linq;

using ACCPAC.Advantage;
#endregion

using BrateVex.Platform.BSPPlugin;

namespace BrateVex.Platform.BSPSage300
{
    public partial class BSPSage300 : BSPBasePlugin
    {
        /// <summary>
        /// Returns one item element per distinct ITEMNO in res, in the order each item first
        /// appears. With an empty res the result is empty, but the five side sources are still
        /// fetched. Fields taken from the stock row come from the first row of each item's group.
        /// The later rows add only their location and quantity.
        /// </summary>
        private List<XElement> GroupCatalog(List<XElement> res)
        {
            // The start and end traces bracket the whole build. If a cast or parse fails while the
            // list is built, the exception propagates and the end trace is never written.
            LogTrace(String.Format(METHOD_START,NAMESPACE,"GroupCatalog"));

            // Price rows are keyed by their ITEMNOPRI element, unlike the other sources, which use
            // SAGE_FIELD_ITEMNO. Grouping makes each item number appear once here, so the later
            // join adds at most one price entry per item and never duplicates catalogue rows. The
            // PRICELIST, BASEPRICE and SALEPRICE elements are kept whole, not as values, so they
            // later appear under their own names.
            var priceArr = from price in GetPriceArr()
                           group price by (string)price.Element("ITEMNOPRI") into g
                           select new { ITEMNO = g.Key,
                                        Prices = g.Select(groups => new { PRICELIST = groups.Element("PRICELIST"),
                                                                          BASEPRICE = groups.Element("BASEPRICE"),
                                                                          SALEPRICE = groups.Element("SALEPRICE") }).ToList() };

            // Unit rows grouped per item: each group keeps the UNIT and CONVERSION elements of
            // every unit row for that item, in source order.
            var unitArr = from unit in GetUnitArr()
                          group unit by (string)unit.Element(SAGE_FIELD_ITEMNO) into g
                          select new { ITEMNO = g.Key,
                                       Units = g.Select(groups => new { UNIT = groups.Element("UNIT"),
                                                                        CONVERSION = groups.Element("CONVERSION") }).ToList() };

            // Tax rows grouped per item. Each entry keeps the authority, the sales and purchase
            // tax classes, and their descriptions as elements, later emitted together inside one
            // TAX element.
            var taxArr = from tax in GetTaxArr()
                         group tax by (string)tax.Element(SAGE_FIELD_ITEMNO) into g
                         select new { ITEMNO = g.Key,
                                      Taxes = g.Select(groups => new { AUTHORITY = groups.Element("AUTHORITY"),
                                                                       SALESTAXCL = groups.Element("SALESTAXCL"),
                                                                       SALESDESC = groups.Element("SALESDESC"),
                                                                       PURCHTAXCL = groups.Element("PURCHTAXCL"),
                                                                       PURDESC = groups.Element("PURDESC") }).ToList() };

            // Option-field rows grouped per item. VALUEDESC is kept as an element here, but later
            // only its trimmed text is re-emitted.
            var optionArr = from opt in GetItemOptionsArr()
                            group opt by (string)opt.Element(SAGE_FIELD_ITEMNO) into g
                            select new { ITEMNO = g.Key,
                                         Options = g.Select(groups => new { OPTFIELD = groups.Element(SAGE_FIELD_OPTFIELD),
                                                                            FIELDDESC = groups.Element("FIELDDESC"),
                                                                            VALUE = groups.Element(SAGE_FIELD_VALUE),
                                                                            VALUEDESC = groups.Element("VALUEDESC") }).ToList() };

            // Alternate-item rows grouped per item, keeping the ALTERNATE and ALTDESC elements for
            // each alternate.
            var alternateArr = from alter in GetAlternateItemArr()
                               group alter by (string)alter.Element(SAGE_FIELD_ITEMNO) into g
                               select new { ITEMNO = g.Key,
                                            Alternates = g.Select(groups => new { ALTERNATE = groups.Element("ALTERNATE"),
                                                                                  ALTDESC = groups.Element("ALTDESC") }).ToList() };

            // Flattens each stock row into typed values. Like the queries above, this query runs
            // only when the ToList call below enumerates it.
            var stockRows = from inv in res
                            select new
                            {
                                // String casts yield null for a missing element. The decimal cast
                                // for QTYONHAND is stricter: it throws if the element is missing
                                // or its text is not a number.
                                ITEMNO = (string)inv.Element(SAGE_FIELD_ITEMNO),
                                DESC = (string)inv.Element("DESC"),
                                FMTITEMNO = (string)inv.Element(SAGE_FIELD_FMTITEMNO),
                                ITEMBRKID = (string)inv.Element("ITEMBRKID"),
                                COMMODIM = (string)inv.Element("COMMODIM"),
                                PICKINGSEQ = (string)inv.Element("PICKINGSEQ"),
                                DEFPRICLST = (string)inv.Element("DEFPRICLST"),
                                CNTLACCT = (string)inv.Element("CNTLACCT"),
                                LASTMODIFY = (string)inv.Element("LASTMODIFY"),
                                ADTIME = (string)inv.Element("ADTIME"),
                                CATEGORY = (string)inv.Element(SAGE_FIELD_CATEGORY),
                                ALLOWONWEB = (string)inv.Element("ALLOWONWEB"),
                                STOCKITEM = (string)inv.Element("STOCKITEM"),
                                UNITWGT = (string)inv.Element(SAGE_FIELD_UNITWGT),
                                SELLABLE = (string)inv.Element("SELLABLE"),
                                COMMENT1 = (string)inv.Element("COMMENT1"),
                                COMMENT2 = (string)inv.Element("COMMENT2"),
                                COMMENT3 = (string)inv.Element("COMMENT3"),
                                COMMENT4 = (string)inv.Element("COMMENT4"),
                                WEIGHTUNIT = (string)inv.Element("WEIGHTUNIT"),
                                SEASONAL = (string)inv.Element("SEASONAL"),
                                LOCATION = (string)inv.Element("LOCATION"),
                                QTYONHAND = (decimal)inv.Element("QTYONHAND"),
                                ITEMTYPE = (string)inv.Element(FRAMEWORK_PARAM_ITEMTYPE),
                                STOCKUNIT = (string)inv.Element("STOCKUNIT"),
                                INACTIVE = (string)inv.Element("INACTIVE"),
                                LOTITEM = (string)inv.Element("LOTITEM"),
                                KITTING = (string)inv.Element("KITTING"),
                                SERIALNO = (string)inv.Element("SERIALNO")
                            };

            // Groups stock rows by item, then left-joins each side source in turn. Every side
            // source has one entry per item number, so each join gives either that single entry or
            // null through DefaultIfEmpty. Because of this, each item group produces exactly one
            // catalogue record.
            var catalogArr = from inv in stockRows
                             group inv by inv.ITEMNO into g
                             join arr in alternateArr on g.Key equals arr.ITEMNO into arrs //Left
                             from arr in arrs.DefaultIfEmpty()
                             join pArr in priceArr on g.Key equals pArr.ITEMNO into prrs //Left
                             from pArr in prrs.DefaultIfEmpty()
                             join uArr in unitArr on g.Key equals uArr.ITEMNO into uArrs //Left
                             from uArr in uArrs.DefaultIfEmpty()
                             join oArr in optionArr on g.Key equals oArr.ITEMNO into oArrs //Left
                             from oArr in oArrs.DefaultIfEmpty()
                             join tArr in taxArr on g.Key equals tArr.ITEMNO into tArrs //Left
                             from tArr in tArrs.DefaultIfEmpty()
                             select new
                             {
                                 // LASTMAINTAINED joins the yyyyMMdd date text with ADTIME,
                                 // left-padded with zeros to eight digits and read as HHmmssff.
                                 // For example, ADTIME "9301500" becomes "09301500", which is
                                 // 09:30:15.00. Any text that does not fit this pattern makes
                                 // ParseExact throw.
                                 ITEMNO = g.Key,
                                 FMTITEMNO = g.First().FMTITEMNO,
                                 DESC = g.First().DESC,
                                 ITEMBRKID = g.First().ITEMBRKID,
                                 COMMODIM = g.First().COMMODIM,
                                 PICKINGSEQ = g.First().PICKINGSEQ,
                                 CNTLACCT = g.First().CNTLACCT,
                                 DEFPRICLST = g.First().DEFPRICLST,
                                 LASTMAINTAINED = DateTime.ParseExact(g.First().LASTMODIFY + " " + g.First().ADTIME.PadLeft(8, '0'), "yyyyMMdd HHmmssff", CultureInfo.InvariantCulture),
                                 CATEGORY = g.First().CATEGORY,
                                 ALLOWONWEB = g.First().ALLOWONWEB,
                                 STOCKITEM = g.First().STOCKITEM,
                                 STOCKUNIT = g.First().STOCKUNIT,
                                 INACTIVE = g.First().INACTIVE,
                                 LOTITEM = g.First().LOTITEM,
                                 KITTING = g.First().KITTING,
                                 SERIALNO = g.First().SERIALNO,
                                 UNITWGT = g.First().UNITWGT,
                                 SELLABLE = g.First().SELLABLE,
                                 COMMENT1 = g.First().COMMENT1,
                                 COMMENT2 = g.First().COMMENT2,
                                 COMMENT3 = g.First().COMMENT3,
                                 COMMENT4 = g.First().COMMENT4,
                                 ITEMTYPE = g.First().ITEMTYPE,
                                 WEIGHTUNIT = g.First().WEIGHTUNIT,
                                 SEASONAL = g.First().SEASONAL,
                                 WAREHOUSELIST = g.Select(w => new { LOCATION = w.LOCATION, QTYONHAND = w.QTYONHAND }).ToList(),
                                 WAREHOUSESUM = new { LOCATION = g.First().LOCATION, QTYONHAND = g.Sum(w => w.QTYONHAND) },
                                 PriceList = pArr != null ? pArr.Prices : null,
                                 Alternate = arr != null ? arr.Alternates : null,
                                 Unit = uArr != null ? uArr.Units : null,
                                 Tax = tArr != null ? tArr.Taxes : null,
                                 OptionField = oArr != null ? oArr.Options : null
                             };
            
            // Turns each record into an item element, renaming some source fields, for example
            // ITEMBRKID to STRUCTURECODE and CNTLACCT to ACCOUNTSETCODE. ToLocalTime treats the
            // parsed time, whose Kind is Unspecified, as UTC, so the written LASTMAINTAINED shifts
            // by the machine's offset. When _sSumQty is exactly "True", WAREHOUSES holds one
            // entry: the first row's location and the total quantity, for example 5 plus 7 giving
            // 12. If that first location is blank, WAREHOUSES is left empty. With any other value,
            // there is one WAREHOUSE per stock row. Side containers are always written and are
            // empty when the join found nothing. Side elements missing from a source row are null
            // content and are left out.
            List<XElement> items = (from g in catalogArr
                                   select new XElement(XML_ITEM,
                                   new XElement(SAGE_FIELD_ITEMNO,             g.ITEMNO),
                                   new XElement(SAGE_FIELD_FMTITEMNO,          g.FMTITEMNO),
                                   new XElement("DESC",                          g.DESC),
                                   new XElement("STRUCTURECODE",                 g.ITEMBRKID),
                                   new XElement("COMMODITYNUMBER",               g.COMMODIM),
                                   new XElement("DEFAULTPICKINGSEQ",             g.PICKINGSEQ),
                                   new XElement("ACCOUNTSETCODE",                g.CNTLACCT),
                                   new XElement("DEFAULTPRICELIST",              g.DEFPRICLST),
                                   new XElement("LASTMAINTAINED",                g.LASTMAINTAINED.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss")),
                                   new XElement(SAGE_FIELD_CATEGORY,             g.CATEGORY),
                                   new XElement("ALLOWONWEB",                    g.ALLOWONWEB),
                                   new XElement("STOCKITEM",                     g.STOCKITEM),
                                   new XElement("STOCKUNIT",                     g.STOCKUNIT),
                                   new XElement("INACTIVE",                      g.INACTIVE),
                                   new XElement("LOTITEM",                       g.LOTITEM),
                                   new XElement("KITTING",                       g.KITTING),
                                   new XElement("SERIALNO",                      g.SERIALNO),
                                   new XElement(SAGE_FIELD_UNITWGT,            g.UNITWGT),
                                   new XElement("SELLABLE",                      g.SELLABLE),
                                   new XElement("COMMENT1",                      g.COMMENT1),
                                   new XElement("COMMENT2",                      g.COMMENT2),
                                   new XElement("COMMENT3",                      g.COMMENT3),
                                   new XElement("COMMENT4",                      g.COMMENT4),
                                   new XElement(FRAMEWORK_PARAM_ITEMTYPE,        g.ITEMTYPE),
                                   new XElement("WEIGHTUNIT",                    g.WEIGHTUNIT),
                                   new XElement("SEASONAL",                      g.SEASONAL),
                                   g.Alternate != null ? new XElement("ALTERNATEITEMS", g.Alternate.Select(a => new XElement("ALTERNATEITEM", a.ALTERNATE, a.ALTDESC))) : new XElement("ALTERNATEITEMS"),
                                   "True".Equals(_sSumQty) ?
                                   string.IsNullOrWhiteSpace(g.WAREHOUSESUM.LOCATION) ? new XElement("WAREHOUSES")
                                   : new XElement ("WAREHOUSES",
                                                   new XElement("WAREHOUSE", 
                                                                new XElement("LOCATION", g.WAREHOUSESUM.LOCATION),
                                                                new XElement("QTYONHAND", g.WAREHOUSESUM.QTYONHAND)))
                                   : new XElement("WAREHOUSES", g.WAREHOUSELIST.Select(w => new XElement("WAREHOUSE", 
                                                                                                               new XElement("LOCATION",             w.LOCATION),
                                                                                                               new XElement("QTYONHAND",            w.QTYONHAND)))),
                                   g.PriceList != null ?
                                   new XElement("PRICELIST", g.PriceList.Select(p => new XElement("ITEMPRICING", p.PRICELIST, p.BASEPRICE, p.SALEPRICE)))
                                   : new XElement("PRICELIST"),
                                   g.Unit != null ?
                                   new XElement("UNITS", g.Unit.Select(p => new XElement("UNIT", p.UNIT, p.CONVERSION)))
                                   : new XElement("UNITS"),
                                   g.Tax != null ?
                                   new XElement("TAXES", g.Tax.Select(p => new XElement("TAX", p.AUTHORITY, p.SALESTAXCL, p.SALESDESC, p.PURCHTAXCL, p.PURDESC )))
                                   : new XElement("TAXES"),
                                   g.OptionField != null ?
                                   new XElement("OPTIONFIELDS", g.OptionField.Select(p => new XElement("OPTIONFIELD", p.OPTFIELD, p.FIELDDESC, p.VALUE, new XElement("VALUEDESC", p.VALUEDESC.Value.Trim()))))        
                                   : new XElement("OPTIONFIELDS")
                                   )).ToList();
            
            
            // Reached only after every item has been built, since ToList above forces all the
            // deferred queries to run.
            LogTrace(String.Format(METHOD_END,NAMESPACE,"GroupCatalog"));
            // Each returned element is newly built here. Nothing in this method attaches it to
            // another document.
            return items;
        }
    }
}
