/*
 * Builds the response-data XML for the plugin's transaction modes, most of it inventory, catalog
 * and price data read from Sage 300 through SQL run on queryable views. WriteResponseDataXml opens
 * one response element and dispatches on the mode. The inventory and catalog writers append
 * BuildCriInventory criteria to a fixed select, fetch every row into an XElement with ViewToXML,
 * post-process the list, write it raw and add a status document to the shared _ResponseStatusList.
 * The Verify methods check the filter fields _sLocation_i, _sCategory and _sPriceListCode against
 * lookup tables and throw on the first unknown code. The unit, tax, option and alternate helpers
 * reuse the same filtered item query as a subquery.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using BrateVex.Platform.BSPPlugin;
using ACCPAC.Advantage;

namespace BrateVex.Platform.BSPSage300
{
    public partial class BSPSage300 : BSPBasePlugin
    {
        /// <summary>
        /// Wraps the mode's output in one response-data element marked as XML mode; a mode not
        /// listed in the switch leaves that element empty.
        /// </summary>
        private void WriteResponseDataXml(XmlWriter writer, List<object> ResponseList, TransactionMode tmTransactionMode)
        {
            writer.WriteStartElement(RESPONSE_DATA_NODE);
            writer.WriteAttributeString(RESPONSE_DATA_MODE_ATTRIBUTE, RESPONSE_DATA_MODE_XML);
            switch (tmTransactionMode)
            {
                case TransactionMode.Import:
                    WriteTransactionImportXml(writer, ResponseList);
                    break;
                case TransactionMode.List:
                    WriteTransactionListXml(writer, ResponseList);
                    break;                
                case TransactionMode.Export:
                    // WriteRaw inserts the rebuilt configuration's markup unescaped, so it must be
                    // well-formed XML on its own.
                    writer.WriteRaw(ReBuildConfig().OuterXml);
                    break;
                case TransactionMode.InventoryImport:
                    WriteImportInventoryReport(writer);
                    break;
                case TransactionMode.InventoryList:
                    WriteInventoryReport(writer);
                    break;
                case TransactionMode.Catalog:
                    WriteImportCatalog(writer);
                    break;
            }


            writer.WriteEndElement();
        }

        /// <summary>
        /// Runs all filter validation before writing anything, so a bad location, category or price
        /// list, or a filter matching no item, throws before any element is written. Only a header
        /// with placeholder values is written here, not item rows.
        /// </summary>
        private void WriteInventoryReport(XmlWriter xmlWriter)
        {
            VerifyFilters();
            // The price list check runs only when a price list filter is set; location and
            // category are checked inside VerifyFilters.
            if (!string.IsNullOrEmpty(this._sPriceListCode))
            {
                this.VerifyPLstCd();
            }

            xmlWriter.WriteStartElement(XML_ELEMENT_TRANSACTIONS);
            xmlWriter.WriteStartElement(XML_ELEMENT_TRANSACTIONS);
            // The comparison is exact and case-sensitive: only "Catalog" gives the Catalog type,
            // and anything else, "catalog" included, gives "Inventory Report".
            xmlWriter.WriteElementString(XML_ELEMENT_TRANSACTIONTYPE, _sInventoryType== "Catalog"?"Catalog": "Inventory Report");
            xmlWriter.WriteElementString(XML_ELEMENT_TRANSACTIONKEY, "0");
            xmlWriter.WriteElementString(XML_ELEMENT_TRANSACTIONID, "");
            // Uses the local machine date in yyyy-MM-dd form, for example 2024-03-05.
            xmlWriter.WriteElementString(XML_ELEMENT_TRANSACTIONDATE, DateTime.Now.ToString("yyyy-MM-dd"));
            xmlWriter.WriteElementString(XML_ELEMENT_TRANSACTIONAMOUNT, "0");
            xmlWriter.WriteElementString(XML_ELEMENT_CUSTOMERNAME, "ALL");
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();

            //Update Response List
            XmlDocument Res = new XmlDocument();
            // This status uses code 1 with severity Successful, while the catalog and inventory
            // import writers add code 0 with severity Info.
            Res.LoadXml("<Status StatusCode=\"1\" StatusSeverity=\"Successful\" StatusMessage=\"Transaction Successful\" />");
            _ResponseStatusList.Add(Res);

        }



        /// <summary>
        /// Checks every semicolon-separated location in _sLocation_i against the distinct ICILOC
        /// locations and throws on the first one not found. A filter of exactly "NULL" skips the
        /// check entirely, and any single "NULL" token is skipped too.
        /// </summary>
        private void VerifyLocationCode()
        {
            if (_sLocation_i == "NULL")
            {
                return;
            }

            #region Verify Location Code
            string sqlQuery = "select distinct LOCATION from ICILOC";
            View view = this.RunSage300QueryableView(sqlQuery);
            view.Browse(sqlQuery, true);
            view.InternalSet(256);
            List<XElement> listLocations = new List<XElement>();
            while ((view).Fetch(false))
            {
                var xml = this.ViewToXML(view, "Locations");
                listLocations.Add(xml);
            }

            // Splits on semicolons, trims, and drops blank tokens; for example " A1 ; ;b2" becomes
            // ["A1", "b2"].
            string[] slocationstxt = _sLocation_i.Split(';').Where(e => !string.IsNullOrEmpty(e.Trim())).Select(e => e.Trim()).ToArray();

            for (int i = 0; i < slocationstxt.Length; i++)
            {
                string code = slocationstxt[i];

                if (code == "NULL")
                {
                    continue;
                }

                // Case-insensitive match on the row element's whole text, so "b2" matches a stored
                // "B2"; with one selected column that text is the location value.
                var foundLocation = listLocations.Where(e => e.Value.ToUpper() == code.ToUpper()).FirstOrDefault();
                if (foundLocation == null)
                {
                    throw new Exception(string.Format("Cannot find Location {0} in Sage 300", code));
                }
            }
            #endregion

        }

        /// <summary>
        /// Same check as the location one against the distinct ICCATG categories, but without a
        /// "NULL" sentinel; it expects _sCategory to be non-null, which VerifyFilters ensures
        /// before calling it.
        /// </summary>
        private void VerifyCategory()
        {
            #region Verify Category
            string sqlQuery = "select DISTINCT CATEGORY from ICCATG";
            View view = this.RunSage300QueryableView(sqlQuery);
            view.Browse(sqlQuery, true);
            view.InternalSet(256);
            List<XElement> listCategory = new List<XElement>();
            while ((view).Fetch(false))
            {
                var xml = this.ViewToXML(view, "Category");
                listCategory.Add(xml);
            }

            string[] categoryTxt = _sCategory.Split(';').Where(e => !string.IsNullOrEmpty(e.Trim())).Select(e => e.Trim()).ToArray();

            for (int i = 0; i < categoryTxt.Length; i++)
            {
                string code = categoryTxt[i];
                // Compares against the row element's full text, which for this single-column query
                // is the category code.
                var foundCategory = listCategory.Where(e => e.Value.ToUpper() == code.ToUpper()).FirstOrDefault();
                if (foundCategory == null)
                {
                    throw new Exception(string.Format("Cannot find Item Category {0} in Sage 300", code));
                }
            }
            #endregion
        }

        /// <summary>
        /// Checks each semicolon-separated code in _sPriceListCode against the distinct ICPRICP
        /// price lists and throws on the first code not found.
        /// </summary>
        private void VerifyPLstCd()
        {
            #region Verify Price List 
            const string sqlQuery = "select DISTINCT PRICELIST from ICPRICP";
            View view = RunSage300QueryableView(sqlQuery);
            view.Browse(sqlQuery, true);
            view.InternalSet(256);
            var listPriceList = new List<XElement>();
            while ((view).Fetch(false))
            {
                var xml = this.ViewToXML(view, "PriceList");
                listPriceList.Add(xml);
            }

            string[] priceListTxt = _sPriceListCode.Split(';').Where(e => !string.IsNullOrEmpty(e.Trim())).Select(e => e.Trim()).ToArray();

            for (int i = 0; i < priceListTxt.Length; i++)
            {
                string code = priceListTxt[i];
                // Unlike the location and category checks, this one reads the PRICELIST child
                // element rather than the row's whole text; the match ignores case.
                var foundPriceList = listPriceList.Where(e => e.Element("PRICELIST").Value.ToUpper() == code.ToUpper()).FirstOrDefault();
                if (foundPriceList == null)
                {
                    throw new Exception(string.Format("Cannot find Price List Code {0} in Sage 300", code));
                }
            }
            #endregion
        }



        /// <summary>
        /// Validates the location and category filters, then probes whether the full inventory
        /// criteria match at least one item. It uses "top 1 1" because only the existence of a row
        /// matters.
        /// </summary>
        private void VerifyFilters()
        {
            // The joins match the ones in the report queries, so the criteria text from
            // BuildCriInventory is appended after the same tables.
            string sqlQuery = @"select top 1 1
from ICITEM left join ICILOC on ICITEM.ITEMNO = ICILOC.ITEMNO
left join 
(select ITEMNO,VALUE,OPTFIELD from ICITEMO
where OPTFIELD = 'ITEMTYPE') OPFiled on ICITEM.ITEMNO =OPFiled.ITEMNO ";

            if (!string.IsNullOrEmpty(_sLocation_i))
            {
                LogTrace("Verify Filters Location:" + _sLocation_i);

                this.VerifyLocationCode();

            }


            if (!string.IsNullOrEmpty(_sCategory))
            {
                LogTrace("Verify Filters category:" + _sCategory);

                this.VerifyCategory();
            }

            LogTrace("Calling BuildCRIInv " + sqlQuery);

            // The criteria string is concatenated as-is after the joins, so it must be SQL that
            // can follow a FROM clause.
            sqlQuery += this.BuildCriInventory();

            LogTrace("QureySql Going to run " + sqlQuery);

            View view = this.RunSage300QueryableView(sqlQuery);
            view.Browse(sqlQuery, true);
            view.InternalSet(256);
           
            // A false first fetch means the filters matched no item, and the whole response is
            // abandoned with an exception.
            if (!view.Fetch(false))
                throw new Exception("No matching record found");
            
            
            

        }

        /// <summary>
        /// Writes one catalog transaction holding every filtered item row. Because ICILOC is
        /// left-joined, an item stocked at several locations first comes back as several rows. The
        /// list returned by GroupCatalog replaces those raw rows before writing.
        /// </summary>
        private void WriteImportCatalog(XmlWriter xmlWriter)
        {

            string methodName = "WriteImportCatalog()";

            LogTrace(string.Format(METHOD_START, NAMESPACE, methodName));
            // QTYONHAND is derived per location as QTYONHAND+QTYRENOCST+QTYADNOCST-QTYSHNOCST; for
            // example 10+2+1-3 gives 10.
            string sqlQuery = @"select FMTITEMNO,ICITEM.ITEMNO ,[DESC],ITEMBRKID,ICITEM.AUDTDATE as LASTMODIFY,ICITEM.AUDTTIME as ADTIME,CATEGORY,ALLOWONWEB,UNITWGT,STOCKITEM,COMMODIM,
ICITEM.PICKINGSEQ,CNTLACCT,DEFPRICLST,STOCKUNIT,INACTIVE,LOTITEM,KITTING,SERIALNO,
SELLABLE,COMMENT1,COMMENT2,COMMENT3,COMMENT4,WEIGHTUNIT,SEASONAL,LOCATION,(QTYONHAND+QTYRENOCST+QTYADNOCST-QTYSHNOCST) as QTYONHAND,OPTFIELD.VALUE as ITEMTYPE
from ICITEM left join ICILOC on ICITEM.ITEMNO = ICILOC.ITEMNO
left join (select ITEMNO,VALUE,OPTFIELD from ICITEMO where OPTFIELD = 'ITEMTYPE') OPTFIELD on ICITEM.ITEMNO =OPTFIELD.ITEMNO ";

            sqlQuery += this.BuildCriInventory();

            // Nesting is Transaction (key "0", empty ID) > Catalog > Catalog > AccountID "ALL"
            // followed by the items; the three end calls below close them in reverse order.
            xmlWriter.WriteStartElement(XML_ELEMENT_TRANSACTION);
            xmlWriter.WriteAttributeString(XML_ELEMENT_TRANSACTIONKEY, "0");
            xmlWriter.WriteAttributeString(XML_ELEMENT_TRANSACTIONID, "");
            xmlWriter.WriteStartElement("Catalog");
            xmlWriter.WriteStartElement("Catalog");
            xmlWriter.WriteElementString("AccountID", "ALL");

            View view = this.RunSage300QueryableView(sqlQuery);
            view.Browse(sqlQuery, true);
            view.InternalSet(256);
            List<XElement> listItems = new List<XElement>();
            while ((view).Fetch(false))
            {
                var xml = this.ViewToXML(view, XML_ITEM);
                listItems.Add(xml);
            }

            listItems = GroupCatalog(listItems);
            // Each item is written as its serialized text with WriteRaw, which bypasses the
            // writer's escaping and state checks.
            listItems.ForEach(item => xmlWriter.WriteRaw(item.ToString()));

            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
            
            //Update Response List
            XmlDocument Res = new XmlDocument();
            Res.LoadXml("<Status StatusCode=\"0\" StatusSeverity=\"Info\" StatusMessage=\"Transaction Successful\" TransactionType=\"Catalog\" TransactionKey=\"0\" TransactionID=\"0\" />");
            _ResponseStatusList.Add(Res);

            LogTrace(string.Format(METHOD_END, NAMESPACE, methodName));
        }

        /// <summary>
        /// Writes the inventory import transaction: item rows per location, optionally merged per
        /// item, each with its price rows attached and empty fields blanked. Prices are always
        /// fetched here, filtered by _sPriceListCode when it is set.
        /// </summary>
        private void WriteImportInventoryReport(XmlWriter xmlWriter)
        {
            string methodName = "WriteImportInventoryReport()";

            LogTrace(string.Format(METHOD_START, NAMESPACE, methodName));
            
            string sqlQuery = @"select FMTITEMNO,ICITEM.ITEMNO ,[DESC],CATEGORY,STOCKUNIT,UNITWGT,COMMENT1,COMMENT2,COMMENT3,COMMENT4,WEIGHTUNIT
,LOCATION,(QTYONHAND+QTYRENOCST+QTYADNOCST-QTYSHNOCST) as QTYONHAND,QTYSALORDR,QTYADNOCST,QTYONORDER,QTYOFFSET,QTYSHNOCST,QTYRENOCST,DAYSTOSHIP,LEADTIME,QTYMINREQ,VALUE
from ICITEM left join ICILOC on ICITEM.ITEMNO = ICILOC.ITEMNO
left join (select ITEMNO,VALUE,OPTFIELD from ICITEMO where OPTFIELD = 'ITEMTYPE') OPFiled on ICITEM.ITEMNO =OPFiled.ITEMNO ";            

            sqlQuery += this.BuildCriInventory();

            xmlWriter.WriteStartElement(XML_ELEMENT_TRANSACTION);
            xmlWriter.WriteAttributeString(XML_ELEMENT_TRANSACTIONKEY, "0");
            xmlWriter.WriteAttributeString(XML_ELEMENT_TRANSACTIONID, "");
            xmlWriter.WriteStartElement("ITEM_IMPORT");
            xmlWriter.WriteStartElement("ITEM_IMPORT");
            xmlWriter.WriteElementString("AccountID", "ALL");

            View view = this.RunSage300QueryableView(sqlQuery);
            view.Browse(sqlQuery, true);
            view.InternalSet(256);
            var listInventory = new List<XElement>();
            while ((view).Fetch(false))
            {
                var xml = this.ViewToXML(view, XML_ITEM);
                listInventory.Add(xml);
            }

            // Grouping by location happens only when _sSumQty is exactly "True"; "true" or "1"
            // leave one row per location.
            if ("True".Equals(_sSumQty))
            {
                listInventory = GroupInventoryLocation(listInventory);
            }

            //Price list
            var listItemPrice = GetPriceArr();

            // For each item, every price row is scanned, so the work grows with items times price
            // rows.
            foreach (var item in listInventory)
            {
                var itemCode = item.Element(SAGE_FIELD_ITEMNO).Value;
                // Each matching price row is copied and the copy loses its ITEMNOPRI key, so the
                // next item still finds the key on every row.
                // The item number match is exact and case-sensitive.
                foreach (var il in listItemPrice.Where(e => e.Element("ITEMNOPRI").Value == itemCode).Select(e=> { e = new XElement(e); e.Element("ITEMNOPRI").Remove(); return e; }).ToList())
                {
                    item.Add(il);
                }
            }

            foreach (var item in listInventory)
            {
                // Logs the item as it is after prices are attached and before empty fields are
                // blanked.
                LogTrace(item.ToString());

                // Only direct children of the item are checked, and an element counts as empty
                // when all of its descendant text is empty.
                var nullNodes = item.Elements().Where(e => string.IsNullOrEmpty(e.Value)).ToList();
                nullNodes.ForEach(e=> e.SetValue("I47021"));
                // Setting Value to an empty string replaces any child nodes with an empty text
                // node, so the element serializes with a start and end tag instead of
                // self-closing; its attribute values are emptied as well.
                nullNodes.ForEach(e => { e.Value = ""; e.Attributes().ToList().ForEach(f=> f.Value = ""); });
                
            }            

            //Write xml
            listInventory.ForEach(item => xmlWriter.WriteRaw(item.ToString()));

            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
            
            //Update Response List
            XmlDocument Res = new XmlDocument();
            Res.LoadXml("<Status StatusCode=\"0\" StatusSeverity=\"Info\" StatusMessage=\"Transaction Successful\" TransactionType=\"InventoryReport\" TransactionKey=\"0\" TransactionID=\"0\" />");
            _ResponseStatusList.Add(Res);
            LogTrace(string.Format(METHOD_END, NAMESPACE, methodName));
        }

        /// <summary>
        /// Returns one ItemPricing row per item and price list, pairing the type '1' unit price as
        /// BASEPRICE with the type '2' price of the same item and list as SALEPRICE. Rows with no
        /// type '1' price are dropped by the final where. SALEPRICE is null when no type '2' price
        /// exists. ITEMNOPRI is the key the inventory writer matches on and then removes.
        /// </summary>
        private List<XElement> GetPriceArr()
        {
            string methodName = "GetPriceArr()";

            LogTrace(string.Format(METHOD_START, NAMESPACE, methodName));
            // Price - Join Retail and sales
            const string sqlQueryPriceArr = @"select ICITEM.ITEMNO as ITEMNOPRI, DPRICee.PRICELIST as PRICELIST, BASEPRICE, SALEPRICE
from ICITEM
left join (select PRICELIST, ITEMNO, UNITPRICE AS BASEPRICE from ICPRICP where DPRICETYPE = '1') DPRICee on ICITEM.ITEMNO = DPRICee.ITEMNO
left join (select ITEMNO,PRICELIST, UNITPRICE AS SALEPRICE from ICPRICP where DPRICETYPE = '2') DPRICee1 on ICITEM.ITEMNO = DPRICee1.ITEMNO and DPRICee.PRICELIST = DPRICee1.PRICELIST
where DPRICee.PRICELIST is not null";

            string sqlQueryPrice = sqlQueryPriceArr;

            if (!string.IsNullOrEmpty(_sPriceListCode))
            {
                string[] pricelists = _sPriceListCode.Split(';').Where(e => !string.IsNullOrEmpty(e.Trim())).Select(e => e.Trim()).ToArray();
                // Single quotes inside each code are doubled before the codes are joined with
                // commas.
                string escapedPriceLists = string.Join(",", pricelists.Select(e => e.Replace("'", "''")));
                // Turning each comma into "','" quotes every code; for example "RET; WHO" becomes
                // " and DPRICee.PRICELIST in ('RET','WHO')".
                string plCriteria = string.Format(" and DPRICee.PRICELIST in ('{0}')", escapedPriceLists.Replace(",", "','"));                
                sqlQueryPrice += plCriteria;
                LogTrace(plCriteria);


            }

            View view = this.RunSage300QueryableView(sqlQueryPrice);
            view.Browse(sqlQueryPrice, true);
            view.InternalSet(256);
            var listItemPrice = new List<XElement>();
            while ((view).Fetch(false))
            {
                var xml = this.ViewToXML(view, "ItemPricing");
                listItemPrice.Add(xml);
            }
            LogTrace(string.Format(METHOD_END, NAMESPACE, methodName));
            return listItemPrice;
        }

        /// <summary>
        /// Returns the ICUNIT rows, each with item, unit and conversion, for every item matching
        /// the inventory criteria. An item with no unit rows still yields one row, with all its
        /// columns null, because every selected column comes from the left-joined side.
        /// </summary>
        private List<XElement> GetUnitArr()
        {
            string methodName = "GetUnitArr()";

            LogTrace(string.Format(METHOD_START, NAMESPACE, methodName));
            // Distinct collapses the one-row-per-location duplicates that the ICILOC join
            // produces, so each item appears once in the subquery.
            string sqlQueryUnitArr = @"select distinct FMTITEMNO,ICITEM.ITEMNO
from ICITEM left join ICILOC on ICITEM.ITEMNO = ICILOC.ITEMNO 
left join (select ITEMNO,VALUE,OPTFIELD from ICITEMO where OPTFIELD = 'ITEMTYPE') OPTFIELD on ICITEM.ITEMNO =OPTFIELD.ITEMNO";

            sqlQueryUnitArr += this.BuildCriInventory();

            string sqlQueryUnits = string.Format(@"select UNIT.ITEMNO, UNIT.UNIT, UNIT.CONVERSION 
from ({0}) as ITEM
left join (select ITEMNO,UNIT,CONVERSION from ICUNIT) UNIT on ITEM.ITEMNO =UNIT.ITEMNO ", sqlQueryUnitArr);

            View view = this.RunSage300QueryableView(sqlQueryUnits);
            view.Browse(sqlQueryUnits, true);
            view.InternalSet(256);
            var listItemUnitArr = new List<XElement>();
            while ((view).Fetch(false))
            {
                var xml = this.ViewToXML(view, "Unit");
                listItemUnitArr.Add(xml);
            }
            LogTrace(string.Format(METHOD_END, NAMESPACE, methodName));
            return listItemUnitArr;
        }

        /// <summary>
        /// Returns one row per item and tax authority from ICITMTX for the filtered items. The
        /// sales and purchase tax classes get their descriptions from TXCLASS rows with CLASSTYPE 1
        /// and 2 respectively, both with CLASSAXIS 2, matched on both class and authority.
        /// </summary>
        private List<XElement> GetTaxArr()
        {
            string methodName = "GetTaxArr()";

            LogTrace(string.Format(METHOD_START, NAMESPACE, methodName));
            string sqlQueryTaxArr = @"select distinct FMTITEMNO,ICITEM.ITEMNO
from ICITEM left join ICILOC on ICITEM.ITEMNO = ICILOC.ITEMNO 
left join (select ITEMNO,VALUE,OPTFIELD from ICITEMO where OPTFIELD = 'ITEMTYPE') OPTFIELD on ICITEM.ITEMNO =OPTFIELD.ITEMNO";

            sqlQueryTaxArr += this.BuildCriInventory();

            string sqlQueryTaxes = string.Format(@"
SELECT  ICITMTX.ITEMNO,ICITMTX.AUTHORITY,ICITMTX.SALESTAXCL,saleClass.[DESC] as SalesDesc, ICITMTX.PURCHTAXCL,purClass.[DESC] as PURDESC
  from ({0}) as ITEM
  left join [ICITMTX] on ITEM.ITEMNO=[ICITMTX].ITEMNO
  left join (select AUTHORITY,CLASSTYPE,CLASSAXIS,CLASS,[DESC] from [TXCLASS] where CLASSTYPE =1 and CLASSAXIS=2 ) as saleClass on [ICITMTX].SALESTAXCL=saleClass.CLASS and ICITMTX.AUTHORITY=saleClass.AUTHORITY
  left join (select AUTHORITY,CLASSTYPE,CLASSAXIS,CLASS,[DESC] from [TXCLASS] where CLASSTYPE =2 and CLASSAXIS=2 ) as purClass on [ICITMTX].PURCHTAXCL=purClass.CLASS and ICITMTX.AUTHORITY=purClass.AUTHORITY ", sqlQueryTaxArr);

            View view = this.RunSage300QueryableView(sqlQueryTaxes);
            view.Browse(sqlQueryTaxes, true);
            view.InternalSet(256);
            var listItemTaxArr = new List<XElement>();
            while ((view).Fetch(false))
            {
                var xml = this.ViewToXML(view, "Taxes");
                listItemTaxArr.Add(xml);
            }
            LogTrace(string.Format(METHOD_END, NAMESPACE, methodName));
            return listItemTaxArr;
        }

        /// <summary>
        /// Returns every optional field on each filtered item, with the field description from
        /// CSOPTFH. It also takes the CSOPTFD.VALUE whose VDESC equals the item's stored value,
        /// while the item's own stored value comes back as VALUEDESC.
        /// </summary>
        private List<XElement> GetItemOptionsArr()
        {
            string methodName = "GetItemOptionsArr()";

            LogTrace(string.Format(METHOD_START, NAMESPACE, methodName));
            string sqlQueryItemOpts = @"select distinct FMTITEMNO,ICITEM.ITEMNO
from ICITEM left join ICILOC on ICITEM.ITEMNO = ICILOC.ITEMNO 
left join (select ITEMNO,VALUE,OPTFIELD from ICITEMO where OPTFIELD = 'ITEMTYPE') OPTFIELD on ICITEM.ITEMNO =OPTFIELD.ITEMNO";

            sqlQueryItemOpts += this.BuildCriInventory();

            string sqlQueryItemOptions = string.Format(@"
SELECT  ICITEMO.ITEMNO, ICITEMO.OPTFIELD as OPTFIELD,CSOPTFH.FDESC as FIELDDESC, CSOPTFD.VALUE, ICITEMO.VALUE as VALUEDESC
  from ({0}) as ITEM
  left join ICITEMO on ITEM.ITEMNO=ICITEMO.ITEMNO
  left join CSOPTFH ON ICITEMO.OPTFIELD=CSOPTFH.OPTFIELD
left join CSOPTFD ON ICITEMO.OPTFIELD=CSOPTFD.OPTFIELD and ICITEMO.VALUE=CSOPTFD.VDESC", sqlQueryItemOpts);

            View view = this.RunSage300QueryableView(sqlQueryItemOptions);
            view.Browse(sqlQueryItemOptions, true);
            view.InternalSet(256);
            var listItemOptionsArr = new List<XElement>();
            while ((view).Fetch(false))
            {
                var xml = this.ViewToXML(view, "OptionField");
                listItemOptionsArr.Add(xml);
            }
            LogTrace(string.Format(METHOD_END, NAMESPACE, methodName));
            return listItemOptionsArr;
        }

        /// <summary>
        /// Returns, for each filtered item, the other items sharing its nonzero ALTSET, with their
        /// formatted number and description. For example, if A, B and C all have ALTSET 5, A gets
        /// rows for B and C.
        /// </summary>
        private List<XElement> GetAlternateItemArr()
        {
            string methodName = "GetAlternateItemArr()";

            LogTrace(string.Format(METHOD_START, NAMESPACE, methodName));
            string sqlQueryAltItems = @"select distinct FMTITEMNO,ICITEM.ITEMNO,ICITEM.ALTSET
from ICITEM left join ICILOC on ICITEM.ITEMNO = ICILOC.ITEMNO 
left join (select ITEMNO,VALUE,OPTFIELD from ICITEMO where OPTFIELD = 'ITEMTYPE') OPTFIELD on ICITEM.ITEMNO =OPTFIELD.ITEMNO";

            sqlQueryAltItems += this.BuildCriInventory();

            // The inner join means items with ALTSET 0 or no partner produce no rows at all, and
            // the != on ITEMNO keeps an item from listing itself.
            string sqlQueryAlternateItems = string.Format(@"
select Parent.ITEMNO, Child.FMTITEMNO as Alternate, Child.[DESC] as AltDesc from ({0}) as Parent
inner join ICITEM Child ON Parent.ALTSET =Child.ALTSET and Parent.ITEMNO != Child.ITEMNO and Parent.ALTSET!=0
", sqlQueryAltItems);

            View view = this.RunSage300QueryableView(sqlQueryAlternateItems);
            view.Browse(sqlQueryAlternateItems, true);
            view.InternalSet(256);
            var listItemAlternateArr = new List<XElement>();
            while ((view).Fetch(false))
            {
                var xml = this.ViewToXML(view, "AlternateItems");
                listItemAlternateArr.Add(xml);
            }
            LogTrace(string.Format(METHOD_END, NAMESPACE, methodName));
            return listItemAlternateArr;
        }
    }
}
