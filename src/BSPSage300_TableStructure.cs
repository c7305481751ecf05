/*
 * Builds in-memory trees of TableStructure nodes that lay out each import document across its
 * tables and views: invoices, credit and debit notes, sales orders, purchase orders and shipments.
 * Each builder makes a header root from a table and view name, then adds child nodes whose key
 * lists name the fields that tie a child to its document. In the OE trees that key grows from the
 * document key alone, to the key plus the line number, then to the key plus the line number,
 * PRNCOMPNUM and COMPNUM for kit rows three levels down. The finished roots are kept in the fields
 * _oeInvoiceStructure, _oeCreditDebitStructure, _oeSalesOrderStructure, _poPurchaseOrderStructure
 * and _oeShipmentStructure. Optional field view names are added to _lsOptionalFieldTables as the
 * trees are built. The credit/debit, sales order and purchase order builders return at once when
 * their root already exists, while the invoice and shipment builders rebuild on every call.
 */
using System;
using System.Collections.Generic;
using BrateVex.Platform.BSPPlugin;
using BrateVex.Platform.BSPSage300;


//*******************************************
//  BSPSage300_TableStructure.cs
//  
//***********************************************
namespace BrateVex.Platform.BSPSage300
{
	public partial class BSPSage300 : BSPBasePlugin
	{
        /// <summary>
        /// Builds the invoice import layout of the document at hand: the invoice header is the
        /// root, header-level tables hang off it keyed by INVUNIQ, and line-level tables hang off
        /// the detail record keyed by INVUNIQ plus the line number. When useConsolidation is true,
        /// the layout holds a TH0160 order child keyed by order number, once.
        /// </summary>
        public void initializeOEInvoiceImportStructure(bool useConsolidation = false)
        {
            // The root is built with no key list, because it is the top of the tree; children
            // below it carry the keys that link back to it.
            String tableName = SAGE300TABLE_OEINVH_OE0420_Invoices;
            String viewName = SAGE300VIEW_OE0420_Invoices;
            // There is no check for an existing root, so each call builds a fresh tree and
            // replaces whatever _oeInvoiceStructure held before.
            _oeInvoiceStructure = new TableStructure(tableName, viewName);
            //---------------------------------------------
            tableName = SAGE300TABLE_OEINVD_OE0400_Invoice_Details;
            viewName = SAGE300VIEW_OE0400_Invoice_Details;
            // Every node is handed its own new key list instance, so no two nodes are given the
            // same list object.
            List<string> lsPrimIndex0 = new List<string>() { "INVUNIQ" };
            // The detail node is kept in invDetailRec because the line-level tables further down
            // are added to its ChildList rather than the header's.
            TableStructure invDetailRec = new TableStructure(tableName, viewName, lsPrimIndex0, parent: _oeInvoiceStructure);
            // The upward link is passed as the parent argument and the downward link is made by
            // this Add; here both point at the header.
            _oeInvoiceStructure.ChildList.Add(invDetailRec);
            //---------------------------------------------
            tableName = SAGE300TABLE_OECOINI_OE0160_Invoice_Comments_Instructions;
            viewName = SAGE300VIEW_OE0160_Invoice_CommentsInstructions;
            List<string> lsPrimIndex1 = new List<string>() { "INVUNIQ" };
            // Comment and instruction rows are keyed by INVUNIQ alone, so they attach to the
            // invoice as a whole rather than to any one line.
            TableStructure invCommInstr = new TableStructure(tableName, viewName, lsPrimIndex1, parent: _oeInvoiceStructure);
            _oeInvoiceStructure.ChildList.Add(invCommInstr);
            //---------------------------------------------
            tableName = SAGE300TABLE_OETERMI_OE0720_Invoice_Payment_Schedules;
            viewName = SAGE300VIEW_OE0720_Invoice_Payment_Schedules;
            List<string> lsPrimIndex2 = new List<string>() { "INVUNIQ" };
            // Payment schedule rows are header-level too, keyed by INVUNIQ only.
            TableStructure invTermInstr = new TableStructure(tableName, viewName, lsPrimIndex2, parent: _oeInvoiceStructure);
            _oeInvoiceStructure.ChildList.Add(invTermInstr);
            ////---------------------------------------------
            tableName = SAGE300TABLE_OEINVR_OE0427_Multiple_Shipments_to_Invoice;
            viewName = SAGE300VIEW_OE0427_Multiple_Shipments_to_Invoice;
            List<string> lsPrimIndex3 = new List<string>() { "INVUNIQ" };
            // Multiple-shipments-to-invoice rows are likewise header-level, keyed by INVUNIQ only.
            TableStructure invShip = new TableStructure(tableName, viewName, lsPrimIndex3, parent: _oeInvoiceStructure);
            _oeInvoiceStructure.ChildList.Add(invShip);
            //---------------------------------------------
            tableName = SAGE300TABLE_OEINVHO_OE0422_Invoice_Optional_Fields;
            viewName = SAGE300VIEW_OE0422_Invoice_Optional_Fields;
            List<string> lsPrimIndex4 = new List<string>() { "INVUNIQ" };
            TableStructure invoiceOptionalField = new TableStructure(tableName, viewName, lsPrimIndex4, parent: _oeInvoiceStructure);
            _oeInvoiceStructure.ChildList.Add(invoiceOptionalField);
            // Only the view name is recorded, not the table name. Because this builder has no
            // early return, a second call adds this name to _lsOptionalFieldTables again.
            _lsOptionalFieldTables.Add(viewName);
            ////---------------------------------------------
            tableName = SAGE300TABLE_OEINVDO_OE0401_Invoice_Detail_Optional_Fields;
            viewName = SAGE300VIEW_OE0401_Invoice_Detail_Optional_Fields;
            // From here on the key holds two fields, INVUNIQ and the line number, tying each row
            // to one invoice line. The parent is invDetailRec, not the header.
            List<string> lsPrimIndex5 = new List<string>() { "INVUNIQ", SAGE_FIELD_LINENUM };
            TableStructure invDetOptionalField = new TableStructure(tableName, viewName, lsPrimIndex5, parent: invDetailRec);
            invDetailRec.ChildList.Add(invDetOptionalField);
            // This is the second, line-level optional field view that this builder records. Like
            // the header-level one, it is added again on every call.
            _lsOptionalFieldTables.Add(viewName);
            //---------------------------------------------
            tableName = SAGE300TABLE_OEINVDB_OE0403_Invoice_BOM_Details;
            viewName = SAGE300VIEW_OE0403_Invoice_BOM_Details;
            List<string> lsPrimIndex6 = new List<string>() { "INVUNIQ", SAGE_FIELD_LINENUM };
            // BOM detail rows sit under the detail node and share its INVUNIQ plus line number
            // key.
            TableStructure invBOMDetail = new TableStructure(tableName, viewName, lsPrimIndex6, parent: invDetailRec);
            invDetailRec.ChildList.Add(invBOMDetail);
            //--------------------------------------------------
            tableName = SAGE300TABLE_OEINVDD_OE0402_Invoice_Kitting_Details;
            viewName = SAGE300VIEW_OE0402_Invoice_Kitting_Details;
            List<string> lsPrimIndex7 = new List<string>() { "INVUNIQ", SAGE_FIELD_LINENUM };
            // Kit details are kept in invKitDetail because the kit serial and kit lot nodes are
            // nested one level further down under it.
            TableStructure invKitDetail = new TableStructure(tableName, viewName, lsPrimIndex7, parent: invDetailRec);
            invDetailRec.ChildList.Add(invKitDetail);
            //------------------------------------------------------
            tableName = SAGE300TABLE_OEINVDS_OE0407_Invoice_Detail_Serial_Numbers;
            viewName = SAGE300VIEW_OE0407_Invoice_Detail_Serial_Numbers;
            List<string> lsPrimIndex8 = new List<string>() { "INVUNIQ", SAGE_FIELD_LINENUM };
            // Serial number rows per line hang under the detail node with the same two-field key.
            TableStructure invSerialItems = new TableStructure(tableName, viewName, lsPrimIndex8, parent: invDetailRec);
            invDetailRec.ChildList.Add(invSerialItems);
            ////----------------------------------------------------
            tableName = SAGE300TABLE_OEINVDL_OE0406_Invoice_Detail_Lot_Numbers;
            viewName = SAGE300VIEW_OE0406_Invoice_Detail_Lot_Numbers;
            List<string> lsPrimIndex9 = new List<string>() { "INVUNIQ", SAGE_FIELD_LINENUM };
            // Lot number rows per line follow the same pattern as the serial rows above.
            TableStructure invLotItems = new TableStructure(tableName, viewName, lsPrimIndex9, parent: invDetailRec);
            invDetailRec.ChildList.Add(invLotItems);
            //------------------------------------------------------
            tableName = SAGE300TABLE_OEINVDDS_OE0404_Invoice_Kitting_Serial_Numbers;
            viewName = SAGE300VIEW_OE0404_Invoice_Kitting_Serial_Numbers;
            // Kit serial rows need four key fields: INVUNIQ, the line number, PRNCOMPNUM and
            // COMPNUM. This node is three levels deep: header, detail, kit, then here.
            List<string> lsPrimIndex10 = new List<string>() { "INVUNIQ", SAGE_FIELD_LINENUM, "PRNCOMPNUM", "COMPNUM" };
            TableStructure invKitSerialItems = new TableStructure(tableName, viewName, lsPrimIndex10, parent: invKitDetail);
            invKitDetail.ChildList.Add(invKitSerialItems);
            ////------------------------------------------------------
            tableName = SAGE300TABLE_OEINVDDL_OE0405_Invoice_Kitting_Detail_Lot_Numbers;
            viewName = SAGE300VIEW_OE0405_Invoice_Kitting_Detail_Lot_Numbers;
            List<string> lsPrimIndex11 = new List<string>() { "INVUNIQ", SAGE_FIELD_LINENUM, "PRNCOMPNUM", "COMPNUM" };
            // Kit lot rows use the same four-field key and the same kit parent as the kit serial
            // rows.
            TableStructure invKitLot = new TableStructure(tableName, viewName, lsPrimIndex11, parent: invKitDetail);
            invKitDetail.ChildList.Add(invKitLot);

            // If the setting is absent, the trading-partner tables are assumed to be installed.
            _bHasTCTables = _oConfigSettings.GetBoolValue(FRAMEWORK_PARAM_TC_MODULE_INSTALLED, true);
            // _bHasTCTables is a field, so the value read here stays set on the instance after
            // this call. With useConsolidation true and the setting false, TH0160 is added here.
            // With the setting true, it is added in the block below whatever useConsolidation is.
            // With both false, no TH table is added at all.
            if (useConsolidation == true && _bHasTCTables == false)
            {
                // This TH0160 child is keyed by order number. With the trading-partner tables the
                // TH0160 child below stands for it.
                tableName = SAGE300TABLE_THORDX_TH0160_OrderInfo;
                viewName = SAGE300VIEW_THORDX_TH0160_OrderInfo;
                // The key is SAGE_FIELD_ORDNUMBER rather than INVUNIQ, even though the parent is
                // the invoice header.
                List<string> lsPrimIndex12 = new List<string>() { SAGE_FIELD_ORDNUMBER};
                TableStructure thOrder = new TableStructure(tableName, viewName, lsPrimIndex12, parent: _oeInvoiceStructure);
                _oeInvoiceStructure.ChildList.Add(thOrder);
            }

            // This block depends on the setting alone; useConsolidation plays no part in it. It
            // adds five header-level children.
            if (_bHasTCTables == true)
            {
               
                //-------------------------------TH Shipment
                tableName = SAGE300TABLE_THSHIX_TH0170_ShipmentInfo;
                viewName = SAGE300VIEW_THSHIX_TH0170_ShipmentInfo;
                // Shipment info is keyed by SAGE_FIELD_SHIUNIQ, not INVUNIQ, although its parent
                // is the invoice header.
                List<string> lsPrimIndex13 = new List<string>() { SAGE_FIELD_SHIUNIQ };
                TableStructure thShip = new TableStructure(tableName, viewName, lsPrimIndex13, parent: _oeInvoiceStructure);
                _oeInvoiceStructure.ChildList.Add(thShip);
                //-------------------------------TH Order Mapping
                tableName = SAGE300TABLE_THORDX_TH0160_OrderInfo;
                viewName = SAGE300VIEW_THORDX_TH0160_OrderInfo;
                // This uses the same TH0160 table, view and ORDNUMBER key as the consolidation
                // branch above. The two branches need opposite values of _bHasTCTables, so only
                // one of them can add this node.
                List<string> lsPrimIndex14 = new List<string>() { SAGE_FIELD_ORDNUMBER };
                TableStructure thOrder = new TableStructure(tableName, viewName, lsPrimIndex14, parent: _oeInvoiceStructure);
                _oeInvoiceStructure.ChildList.Add(thOrder);
                //--------------------------------------------------
                tableName = "THCUSTM";
                // Unlike the other nodes, the table name here is a string literal rather than a
                // constant, and it is paired with the AR0024 customer view.
                viewName = SAGE300VIEW_AR0024_Customers;
                List<string> lsPrimIndex15 = new List<string> { SAGE_FIELD_CUSTOMER };
                List<string> lsPrimIndex15New = new List<string> { "CUST" };
                // Customer records are keyed by the header's CUSTOMER, which THCUSTM names CUST.
                // The two-list constructor keeps both names.
                TableStructure CustRec = new TableStructure(tableName, viewName, lsPrimIndex15, lsPrimIndex15New, parent: _oeInvoiceStructure);
                _oeInvoiceStructure.ChildList.Add(CustRec);
                //----------------------------------
                tableName = SAGE300TABLE_THASNH_TH0140_ASN_Header;
                viewName = SAGE300VIEW_THASNH_TH0140_ASN_Header;
                // The ASN header is keyed by SAGE_FIELD_SHIUNIQ and attached directly to the
                // invoice root.
                List<string> lsPrimIndex16 = new List<string>() { SAGE_FIELD_SHIUNIQ };
                TableStructure thAsnHead = new TableStructure(tableName, viewName, lsPrimIndex16, parent: _oeInvoiceStructure);
                _oeInvoiceStructure.ChildList.Add(thAsnHead);
                //--------------------------------------------------
                tableName = SAGE300TABLE_THASND_TH0141_ASN_Details;
                viewName = SAGE300VIEW_THASND_TH0141_ASN_Details;
                // ASN details are also keyed by SAGE_FIELD_SHIUNIQ alone, with no line number, and
                // sit under the root rather than under the detail node.
                List<string> lsPrimIndex17 = new List<string>() { SAGE_FIELD_SHIUNIQ };
                TableStructure thAsnDetail = new TableStructure(tableName, viewName, lsPrimIndex17, parent: _oeInvoiceStructure);
                _oeInvoiceStructure.ChildList.Add(thAsnDetail);
            }



        }
        //------------------------------------------------------------------------------

        public void initializeOECreditDebitImportStructure()
        {
            // This returns at once if the tree was already built. Repeated calls therefore neither
            // rebuild it nor add its optional field views to _lsOptionalFieldTables a second time.
            if (_oeCreditDebitStructure != null)
            {
                return;
            }

            String tableName = SAGE300TABLE_OECRDH_OE0240_Credit_Debit_Notes;
            String viewName = SAGE300VIEW_OE0240_CreditDebit_Notes;
            // The tree has the same shape as the invoice tree, with CRDUNIQ in place of INVUNIQ.
            // It has no payment schedule, multiple-shipment or trading-partner tables.
            _oeCreditDebitStructure = new TableStructure(tableName, viewName);

            //---------------------------------------------
            tableName = SAGE300TABLE_OECRDD_OE0220_Credit_Debit_Details;
            viewName = SAGE300VIEW_OE0220_CreditDebit_Details;
            List<string> lsPrimIndex0 = new List<string>() { "CRDUNIQ" };
            // The detail node is kept in credDetailRec so the line-level children below can be
            // added to its ChildList.
            TableStructure credDetailRec = new TableStructure(tableName, viewName, lsPrimIndex0, parent: _oeCreditDebitStructure);
            _oeCreditDebitStructure.ChildList.Add(credDetailRec);
            //---------------------------------------------
            tableName = SAGE300TABLE_OECOINC_OE0140_Crd_Dbn_Comments_Instructions;
            viewName = SAGE300VIEW_OE0140_CrdDbn_CommentsInstructions;
            List<string> lsPrimIndex1 =  new List<string>() { "CRDUNIQ" };
            // Comment and instruction rows are header-level, keyed by CRDUNIQ only.
            TableStructure credCommInstr = new TableStructure(tableName, viewName, lsPrimIndex1, parent: _oeCreditDebitStructure);
            _oeCreditDebitStructure.ChildList.Add(credCommInstr);
            ////---------------------------------------------
            tableName = SAGE300TABLE_OECRDHO_OE0242_Credit_Debit_Note_Opt_Fields;
            viewName = SAGE300VIEW_OE0242_CreditDebit_Note_Opt_Fields;
            List<string> lsPrimIndex2 = new List<string>() { "CRDUNIQ" };
            TableStructure credOptionalField = new TableStructure(tableName, viewName, lsPrimIndex2, parent: _oeCreditDebitStructure);
            _oeCreditDebitStructure.ChildList.Add(credOptionalField);
            // The header-level optional field view is recorded once per built tree, thanks to the
            // guard at the top.
            _lsOptionalFieldTables.Add(viewName);
            ////---------------------------------------------
            tableName = SAGE300TABLE_OECRDDO_OE0221_Credit_Debit_Detail_Opt_Fields;
            viewName = SAGE300VIEW_OE0221_CreditDebit_Detail_Opt_Fields;
            // The key now pairs CRDUNIQ with the line number, and the parent is the detail node.
            List<string> lsPrimIndex3 = new List<string>() { "CRDUNIQ", SAGE_FIELD_LINENUM };
            TableStructure credDetOptionalField = new TableStructure(tableName, viewName, lsPrimIndex3, parent: credDetailRec);
            credDetailRec.ChildList.Add(credDetOptionalField);
            // This is the line-level optional field view, the second and last one this builder
            // records.
            _lsOptionalFieldTables.Add(viewName);
            //---------------------------------------------
            tableName = SAGE300TABLE_OECRDDB_OE0223_Credit_Debit_BOM_Details;
            viewName = SAGE300VIEW_OE0223_CreditDebit_BOM_Details;
            List<string> lsPrimIndex4 = new List<string>() { "CRDUNIQ", SAGE_FIELD_LINENUM };
            // BOM details hang under the detail node with the two-field key.
            TableStructure credBOMDetail = new TableStructure(tableName, viewName, lsPrimIndex4, parent: credDetailRec);
            credDetailRec.ChildList.Add(credBOMDetail);
            //--------------------------------------------------
            tableName = SAGE300TABLE_OECRDDD_OE0222_Credit_Debit_Kitting_Details;
            viewName = SAGE300VIEW_OE0222_CreditDebit_Kitting_Details;
            List<string> lsPrimIndex5 = new List<string>() { "CRDUNIQ", SAGE_FIELD_LINENUM };
            // Kit details are kept in credKitDetail because the kit serial and kit lot nodes are
            // added beneath them.
            TableStructure credKitDetail = new TableStructure(tableName, viewName, lsPrimIndex5, parent: credDetailRec);
            credDetailRec.ChildList.Add(credKitDetail);
            //------------------------------------------------------
            tableName = SAGE300TABLE_OECRDDS_OE0227_Credit_Debit_Detail_Serial_Nos;
            viewName = SAGE300VIEW_OE0227_CreditDebit_Detail_Serial_Nos;
            List<string> lsPrimIndex6 = new List<string>() { "CRDUNIQ", SAGE_FIELD_LINENUM };
            // Serial number rows per line use the same two-field key under the detail node.
            TableStructure credSerialItems = new TableStructure(tableName, viewName, lsPrimIndex6, parent: credDetailRec);
            credDetailRec.ChildList.Add(credSerialItems);
            ////----------------------------------------------------
            tableName = SAGE300TABLE_OECRDDL_OE0226_Credit_Debit_Detail_Lot_Numbers;
            viewName = SAGE300VIEW_OE0226_CreditDebit_Detail_Lot_Numbers;
            List<string> lsPrimIndex7 = new List<string>() { "CRDUNIQ", SAGE_FIELD_LINENUM };
            // Lot number rows per line match the serial rows in key and parent.
            TableStructure credLotItems = new TableStructure(tableName, viewName, lsPrimIndex7, parent: credDetailRec);
            credDetailRec.ChildList.Add(credLotItems);
            //------------------------------------------------------
            tableName = SAGE300TABLE_OECRDDDS_OE0224_Credit_Debit_Kitting_Serial_Nos;
            viewName = SAGE300VIEW_OE0224_CreditDebit_Kitting_Serial_Nos;
            List<string> lsPrimIndex8 = new List<string>() { "CRDUNIQ", SAGE_FIELD_LINENUM, "PRNCOMPNUM", "COMPNUM" };
            // Kit serial rows add PRNCOMPNUM and COMPNUM to CRDUNIQ and the line number, making
            // four key fields, and sit three levels below the root.
            TableStructure credKitSerialItems = new TableStructure(tableName, viewName, lsPrimIndex8, parent: credKitDetail);
            credKitDetail.ChildList.Add(credKitSerialItems);
            ////------------------------------------------------------
            tableName = SAGE300TABLE_OECRDDDL_OE0225_Credit_Debit_Kitting_Detail_Lot_Numbers;
            viewName = SAGE300VIEW_OE0225_CreditDebit_Kitting_Detail_Lot_Numbers;
            List<string> lsPrimIndex9 = new List<string>() { "CRDUNIQ", SAGE_FIELD_LINENUM, "PRNCOMPNUM", "COMPNUM" };
            // Kit lot rows share the four-field key and the kit parent of the kit serial rows.
            TableStructure credKitLot = new TableStructure(tableName, viewName, lsPrimIndex9, parent: credKitDetail);
            credKitDetail.ChildList.Add(credKitLot);
   
        }

        //------------------------------------------------------------------------------
        public void initializeSalesOrderImportStructure()
        {
            // This returns at once if the tree exists, so the first layout and its optional field
            // entries are kept for the life of the instance.
            if (_oeSalesOrderStructure != null)
            {
                return;
            }

            String tableName = SAGE300TABLE_OEORDH_OE0520_Orders;
            String viewName = SAGE300VIEW_OE0520_Orders;
            // This is the same shape again, keyed by SAGE_FIELD_ORDUNIQ. In place of the invoice's
            // multiple-shipments table it has an orders-from-quotes table at header level.
            _oeSalesOrderStructure = new TableStructure(tableName, viewName);
            //---------------------------------------------
            tableName = SAGE300TABLE_OEORDD_OE0500_Order_Details;
            viewName = SAGE300VIEW_OE0500_Order_Details;
            List<string> lsPrimIndex0 = new List<string>() { SAGE_FIELD_ORDUNIQ };
            // The detail node is kept in so_DetailRec for the line-level children below.
            TableStructure so_DetailRec = new TableStructure(tableName, viewName, lsPrimIndex0, parent: _oeSalesOrderStructure);
            _oeSalesOrderStructure.ChildList.Add(so_DetailRec);
            //---------------------------------------------
            tableName = SAGE300TABLE_OECOINO_OE0180_Order_Comments_Instructions;
            viewName = SAGE300VIEW_OE0180_Order_CommentsInstructions;
            List<string> lsPrimIndex1 = new List<string>() { SAGE_FIELD_ORDUNIQ };
            // Comment and instruction rows attach to the whole order, keyed by SAGE_FIELD_ORDUNIQ
            // alone.
            TableStructure so_CommInstr = new TableStructure(tableName, viewName, lsPrimIndex1, parent: _oeSalesOrderStructure);
            _oeSalesOrderStructure.ChildList.Add(so_CommInstr);
            //---------------------------------------------
            tableName = SAGE300TABLE_OETERMO_OE0740_Order_Payment_Schedules;
            viewName = SAGE300VIEW_OE0740_Order_Payment_Schedules;
            List<string> lsPrimIndex2 = new List<string>() { SAGE_FIELD_ORDUNIQ };
            // Payment schedule rows are header-level, with the same single-field key.
            TableStructure so_TermInstr = new TableStructure(tableName, viewName, lsPrimIndex2, parent: _oeSalesOrderStructure);
            _oeSalesOrderStructure.ChildList.Add(so_TermInstr);
            ////---------------------------------------------
            tableName = SAGE300TABLE_OEORDQ_OE0526_Order_from_Quotes;
            viewName = SAGE300VIEW_OE0526_Order_from_Quotes;
            List<string> lsPrimIndex3 = new List<string>() { SAGE_FIELD_ORDUNIQ };
            // Order-from-quote rows are header-level too, keyed by SAGE_FIELD_ORDUNIQ only.
            TableStructure so_Quote = new TableStructure(tableName, viewName, lsPrimIndex3, parent: _oeSalesOrderStructure);
            _oeSalesOrderStructure.ChildList.Add(so_Quote);
            //---------------------------------------------
            tableName = SAGE300TABLE_OEORDHO_OE0522_Order_Optional_Fields;
            viewName = SAGE300VIEW_OE0522_Order_Optional_Fields;
            List<string> lsPrimIndex4 = new List<string>() { SAGE_FIELD_ORDUNIQ };
            TableStructure so_OptionalField = new TableStructure(tableName, viewName, lsPrimIndex4, parent: _oeSalesOrderStructure);
            _oeSalesOrderStructure.ChildList.Add(so_OptionalField);
            // The header-level optional field view is recorded for this layout.
            _lsOptionalFieldTables.Add(viewName);
            ////---------------------------------------------
            tableName = SAGE300TABLE_OEORDDO_OE0501_Order_Detail_Optional_Fields;
            viewName = SAGE300VIEW_OE0501_Order_Detail_Optional_Fields;
            // From here the key pairs SAGE_FIELD_ORDUNIQ with the line number, and the parent is
            // the detail node.
            List<string> lsPrimIndex5 = new List<string>() { SAGE_FIELD_ORDUNIQ, SAGE_FIELD_LINENUM };
            TableStructure so_DetOptionalField = new TableStructure(tableName, viewName, lsPrimIndex5, parent: so_DetailRec);
            so_DetailRec.ChildList.Add(so_DetOptionalField);
            // The line-level optional field view is recorded as well, giving two entries from this
            // builder.
            _lsOptionalFieldTables.Add(viewName);
            //---------------------------------------------
            tableName = SAGE300TABLE_OEORDDB_OE0503_Order_BOM_Details;
            viewName = SAGE300VIEW_OE0503_Order_BOM_Details;
            List<string> lsPrimIndex6 = new List<string>() { SAGE_FIELD_ORDUNIQ, SAGE_FIELD_LINENUM };
            // BOM detail rows go under the detail node with the two-field key.
            TableStructure so_BomDetail = new TableStructure(tableName, viewName, lsPrimIndex6, parent: so_DetailRec);
            so_DetailRec.ChildList.Add(so_BomDetail);
            //--------------------------------------------------
            tableName = SAGE300TABLE_OEORDDD_OE0502_Order_Kitting_Details;
            viewName = SAGE300VIEW_OE0502_Order_Kitting_Details;
            List<string> lsPrimIndex7 = new List<string>() { SAGE_FIELD_ORDUNIQ, SAGE_FIELD_LINENUM };
            // Kit details are kept in so_KitDetail since the kit serial and kit lot nodes are
            // added to its ChildList.
            TableStructure so_KitDetail = new TableStructure(tableName, viewName, lsPrimIndex7, parent: so_DetailRec);
            so_DetailRec.ChildList.Add(so_KitDetail);
            //------------------------------------------------------
            tableName = SAGE300TABLE_OEORDDS_OE0508_Order_Detail_Serial_Numbers;
            viewName = SAGE300VIEW_OE0508_Order_Detail_Serial_Numbers;
            List<string> lsPrimIndex8 = new List<string>() { SAGE_FIELD_ORDUNIQ, SAGE_FIELD_LINENUM };
            // Serial number rows per order line use the two-field key.
            TableStructure so_SerialItems = new TableStructure(tableName, viewName, lsPrimIndex8, parent: so_DetailRec);
            so_DetailRec.ChildList.Add(so_SerialItems);
            ////----------------------------------------------------
            tableName = SAGE300TABLE_OEORDDL_OE0507_Order_Detail_Lot_Numbers;
            viewName = SAGE300VIEW_OE0507_Order_Detail_Lot_Numbers;
            List<string> lsPrimIndex9 = new List<string>() { SAGE_FIELD_ORDUNIQ, SAGE_FIELD_LINENUM };
            // Lot number rows per order line use the same key and parent.
            TableStructure so_LotItems = new TableStructure(tableName, viewName, lsPrimIndex9, parent: so_DetailRec);
            so_DetailRec.ChildList.Add(so_LotItems);
            //------------------------------------------------------
            tableName = SAGE300TABLE_OEORDDDS_OE0504_Order_Kitting_Serial_Numbers;
            viewName = SAGE300VIEW_OE0504_Order_Kitting_Serial_Numbers;
            List<string> lsPrimIndex10 = new List<string>() { SAGE_FIELD_ORDUNIQ, SAGE_FIELD_LINENUM, "PRNCOMPNUM", "COMPNUM" };
            // Kit serial rows use four key fields: SAGE_FIELD_ORDUNIQ, the line number, PRNCOMPNUM
            // and COMPNUM.
            TableStructure so_KitSerialItems = new TableStructure(tableName, viewName, lsPrimIndex10, parent: so_KitDetail);
            so_KitDetail.ChildList.Add(so_KitSerialItems);
            ////------------------------------------------------------
            tableName = SAGE300TABLE_OEORDDDL_OE0506_Order_Kitting_Detail_Lot_Numbers;
            viewName = SAGE300VIEW_OE0506_Order_Kitting_Detail_Lot_Numbers;
            List<string> lsPrimIndex11 = new List<string>() { SAGE_FIELD_ORDUNIQ, SAGE_FIELD_LINENUM, "PRNCOMPNUM", "COMPNUM" };
            // Kit lot rows use the same four-field key under the kit node.
            TableStructure so_KitLot = new TableStructure(tableName, viewName, lsPrimIndex11, parent: so_KitDetail);
            so_KitDetail.ChildList.Add(so_KitLot);

        }
        //------------------------------------------------------------------------------

        public void initializePurchaseOrderImportStructure()
        {
            // This returns at once if the tree was already built, so _poPurchaseOrderStructure
            // keeps its first layout.
            if (_poPurchaseOrderStructure != null)
            {
                return;
            }

            String tableName = SAGE300TABLE_POPORH1_PO0620_PURCHASE_ORDER;
            String viewName = SAGE300VIEW_PO0620_PURCHASE_ORDER;
            // The root pairs the POPORH1 table with the PO0620 view. Every node below is keyed
            // starting with SAGE_FIELD_PORHSEQ rather than a field ending in UNIQ.
            _poPurchaseOrderStructure = new TableStructure(tableName, viewName);

            //---------------------------------------------
            tableName = SAGE300TABLE_POPORH2_PO0620_PURCHASE_ORDER;
            // POPORH2 is paired with the same PO0620 view as the root and joins it on
            // SAGE_FIELD_PORHSEQ alone.
            viewName = SAGE300VIEW_PO0620_PURCHASE_ORDER;
            List<string> lsPrimIndex0 = new List<string>() { SAGE_FIELD_PORHSEQ };
            TableStructure po_Header2Rec = new TableStructure(tableName, viewName, lsPrimIndex0, parent: _poPurchaseOrderStructure);
            _poPurchaseOrderStructure.ChildList.Add(po_Header2Rec);
            //---------------------------------------------
            tableName = SAGE300TABLE_POPORL_PO0630_PO_DETAIL;
            viewName = SAGE300VIEW_PO0630_PO_Details;
            // Detail rows are keyed by SAGE_FIELD_PORHSEQ only, with no line field, unlike the OE
            // detail nodes.
            List<string> lsPrimIndex1 = new List<string>() { SAGE_FIELD_PORHSEQ };
            // The detail table is added straight under the header.
            TableStructure po_DetailRec = new TableStructure(tableName, viewName, lsPrimIndex1, parent: _poPurchaseOrderStructure);
            // The node is kept in po_DetailRec because the comment and detail optional field nodes
            // below are added to its ChildList.
            _poPurchaseOrderStructure.ChildList.Add(po_DetailRec);
            //---------------------------------------------
            tableName = SAGE300TABLE_POPORR_PO0632_PO_Requisitions;
            viewName = SAGE300VIEW_PO0632_PO_Requisitions;
            List<string> lsPrimIndex2 = new List<string>() { SAGE_FIELD_PORHSEQ };
            // Requisition rows are header-level, keyed by SAGE_FIELD_PORHSEQ.
            TableStructure po_Requisition = new TableStructure(tableName, viewName, lsPrimIndex2, parent: _poPurchaseOrderStructure);
            _poPurchaseOrderStructure.ChildList.Add(po_Requisition);
            ////---------------------------------------------
            tableName = SAGE300TABLE_POPORHO_PO0623_PO_Optional_Fields;
            viewName = SAGE300VIEW_PO0623_PO_Optional_Fields;
            List<string> lsPrimIndex3 = new List<string>() { SAGE_FIELD_PORHSEQ };
            // Header optional field rows are likewise keyed by SAGE_FIELD_PORHSEQ and attached to
            // the root.
            TableStructure po_OptionalField = new TableStructure(tableName, viewName, lsPrimIndex3, parent: _poPurchaseOrderStructure);
            _poPurchaseOrderStructure.ChildList.Add(po_OptionalField);
            //---------------------------------------------
            tableName = SAGE300TABLE_POPORC_PO0610_PO_Comments;
            viewName = SAGE300VIEW_PO0610_PO_Comments;
            // Comment rows are keyed by two fields, SAGE_FIELD_PORHSEQ plus PORCSEQ, rather than
            // the single header key.
            List<string> lsPrimIndex4 = new List<string>() { SAGE_FIELD_PORHSEQ, "PORCSEQ" };
            // The parent argument is the header, but the node is added to the detail node's
            // ChildList.
            TableStructure po_Comment = new TableStructure(tableName, viewName, lsPrimIndex4, parent: _poPurchaseOrderStructure);
            po_DetailRec.ChildList.Add(po_Comment);
            ////---------------------------------------------
            tableName = SAGE300TABLE_POPORLO_PO0633_PO_Detail_Optional_Fields;
            viewName = SAGE300VIEW_PO0633_PO_Detail_Optional_Fields;
            // Detail optional field rows pair SAGE_FIELD_PORHSEQ with SAGE_FIELD_PORLREV rather
            // than with a line number field.
            List<string> lsPrimIndex5 = new List<string>() { SAGE_FIELD_PORHSEQ, SAGE_FIELD_PORLREV };
            TableStructure po_DetOptionalField = new TableStructure(tableName, viewName, lsPrimIndex5, parent: _poPurchaseOrderStructure);
            // This node too is given the header as parent but sits in the detail node's ChildList.
            // Unlike the OE layouts, no purchase order view is added to the optional field list.
            po_DetailRec.ChildList.Add(po_DetOptionalField);
        }

        //------------------------------------------------------------------------------
        public void initializeShipmentImportStructure(string sShipType)
        {
            // Builds the shipment layout keyed by the shipment key, adding the trading-partner
            // tables only when sShipType is exactly "ASN" (case-sensitive).
            String tableName = SAGE300TABLE_OESHIH_OE0692_Shipments;
            String viewName = SAGE300VIEW_OE0692_Shipments;
            // There is no existing-tree check, so each call replaces _oeShipmentStructure. A later
            // call with a different sShipType gives a tree with or without the trading-partner
            // nodes.
            _oeShipmentStructure = new TableStructure(tableName, viewName);
            //---------------------------------------------
            tableName = SAGE300TABLE_OESHID_OE0691_Shipment_Details;
            viewName = SAGE300VIEW_OE0691_Shipment_Details;
            List<string> lsPrimIndex0 = new List<string>() { SAGE_FIELD_SHIUNIQ };
            // The detail node is kept in shipDetailRec because the day-end and line-level children
            // below are added under it.
            TableStructure shipDetailRec = new TableStructure(tableName, viewName, lsPrimIndex0, parent: _oeShipmentStructure);
            _oeShipmentStructure.ChildList.Add(shipDetailRec);
            //---------------------------------------------
            tableName = SAGE300TABLE_OECOINS_OE0190_Shipment_Comments_Instructions;
            viewName = SAGE300VIEW_OE0190_Shipment_CommentsInstructions;
            List<string> lsPrimIndex1 = new List<string>() { SAGE_FIELD_SHIUNIQ };
            // Comment and instruction rows are header-level, keyed by SAGE_FIELD_SHIUNIQ only.
            TableStructure shipCommInstr = new TableStructure(tableName, viewName, lsPrimIndex1, parent: _oeShipmentStructure);
            _oeShipmentStructure.ChildList.Add(shipCommInstr);
            ////---------------------------------------------
            tableName = SAGE300TABLE_OETERMS_OE0745_Shipment_Payment_Schedules;
            viewName = SAGE300VIEW_OE0745_Shipment_Payment_Schedules;
            List<string> lsPrimIndex2 = new List<string>() { SAGE_FIELD_SHIUNIQ };
            // Payment schedule rows attach to the shipment as a whole.
            TableStructure shipTermInstr = new TableStructure(tableName, viewName, lsPrimIndex2, parent: _oeShipmentStructure);
            _oeShipmentStructure.ChildList.Add(shipTermInstr);
            ////---------------------------------------------
            tableName = SAGE300TABLE_OESHIR_OE0694_Multiple_Orders_to_Shipment;
            viewName = SAGE300VIEW_OE0694_Multiple_Orders_to_Shipment;
            List<string> lsPrimIndex3 = new List<string>() { SAGE_FIELD_SHIUNIQ };
            // Multiple-orders-to-shipment rows are header-level, with the single shipment key.
            TableStructure shipOrder = new TableStructure(tableName, viewName, lsPrimIndex3, parent: _oeShipmentStructure);
            _oeShipmentStructure.ChildList.Add(shipOrder);
            ////---------------------------------------------
            tableName = SAGE300TABLE_OESHIHO_OE0704_Shipment_Optional_Fields;
            viewName = SAGE300VIEW_OE0704_Shipment_Optional_Fields;
            List<string> lsPrimIndex4 = new List<string>() { SAGE_FIELD_SHIUNIQ };
            TableStructure shipmentOptionalField = new TableStructure(tableName, viewName, lsPrimIndex4, parent: _oeShipmentStructure);
            _oeShipmentStructure.ChildList.Add(shipmentOptionalField);
            // The header-level optional field view is recorded. Since there is no guard, it is
            // recorded again on each call.
            _lsOptionalFieldTables.Add(viewName);
            //---------------------------------------------
            tableName = SAGE300TABLE_OESHTD_OE0697_Shipment_Day_End_Details;
            viewName = SAGE300VIEW_OE0697_Shipment_Day_End_Details;
            // Day-end detail rows are keyed by SAGE_FIELD_SHIUNIQ plus DETAILNUM, not the line
            // number field, and sit under the detail node.
            List<string> lsPrimIndex5 = new List<string>() { SAGE_FIELD_SHIUNIQ, "DETAILNUM" };
            TableStructure sdrecShipDayEndDetail = new TableStructure(tableName, viewName, lsPrimIndex5, parent: shipDetailRec);
            shipDetailRec.ChildList.Add(sdrecShipDayEndDetail);
              //---------------------------------------------
            tableName = SAGE300TABLE_OESHIDO_OE0702_Shipment_Detail_Optional_Fields;
            viewName = SAGE300VIEW_OE0702_Shipment_Detail_Optional_Fields;
            List<string> lsPrimIndex6 = new List<string>() { SAGE_FIELD_SHIUNIQ, SAGE_FIELD_LINENUM };
            // From here the line-level rows pair SAGE_FIELD_SHIUNIQ with the line number.
            TableStructure shipDetOptionalField = new TableStructure(tableName, viewName, lsPrimIndex6, parent: shipDetailRec);
            shipDetailRec.ChildList.Add(shipDetOptionalField);
            // This is the second optional field view recorded by this builder, the line-level one.
            _lsOptionalFieldTables.Add(viewName);
            //---------------------------------------------
            tableName = SAGE300TABLE_OESHIDB_OE0705_Shipment_BOM_Details;
            viewName = SAGE300VIEW_OE0705_Shipment_BOM_Details;
            List<string> lsPrimIndex7 = new List<string>() { SAGE_FIELD_SHIUNIQ, SAGE_FIELD_LINENUM };
            // BOM details hang under the detail node with the two-field key.
            TableStructure shipBomDetail = new TableStructure(tableName, viewName, lsPrimIndex7, parent: shipDetailRec);
            shipDetailRec.ChildList.Add(shipBomDetail);
            //--------------------------------------------------
            tableName = SAGE300TABLE_OESHIDD_OE0703_Shipment_Kitting_Details;
            viewName = SAGE300VIEW_OE0703_Shipment_Kitting_Details;
            List<string> lsPrimIndex8 = new List<string>() { SAGE_FIELD_SHIUNIQ, SAGE_FIELD_LINENUM };
            // Kit details are kept in shipKitDetail for the three kit-level nodes that follow.
            TableStructure shipKitDetail = new TableStructure(tableName, viewName, lsPrimIndex8, parent: shipDetailRec);
            shipDetailRec.ChildList.Add(shipKitDetail);
            //------------------------------------------------------
            tableName = SAGE300TABLE_OESHIDS_OE0709_Shipment_Detail_Serial_Numbers;
            viewName = SAGE300VIEW_OE0709_Shipment_Detail_Serial_Numbers;
            List<string> lsPrimIndex9 = new List<string>() { SAGE_FIELD_SHIUNIQ, SAGE_FIELD_LINENUM };
            // Serial number rows per shipment line use the two-field key.
            TableStructure shipSerialItems = new TableStructure(tableName, viewName, lsPrimIndex9, parent: shipDetailRec);
            shipDetailRec.ChildList.Add(shipSerialItems);
            ////----------------------------------------------------
            tableName = SAGE300TABLE_OESHIDL_OE0708_Shipment_Detail_Lot_Numbers;
            viewName = SAGE300VIEW_OE0708_Shipment_Detail_Lot_Numbers;
            List<string> lsPrimIndex10 = new List<string>() { SAGE_FIELD_SHIUNIQ, SAGE_FIELD_LINENUM };
            // Lot number rows per shipment line use the same key and parent.
            TableStructure shipLotItems = new TableStructure(tableName, viewName, lsPrimIndex10, parent: shipDetailRec);
            shipDetailRec.ChildList.Add(shipLotItems);
            //------------------------------------------------------
            tableName = SAGE300TABLE_OESHIDDS_OE0706_Shipment_Kitting_Serial_Numbers;
            viewName = SAGE300VIEW_OE0706_Shipment_Kitting_Serial_Numbers;
            // Kit serial rows use four key fields: SAGE_FIELD_SHIUNIQ, the line number, PRNCOMPNUM
            // and COMPNUM.
            List<string> lsPrimIndex11 = new List<string>() { SAGE_FIELD_SHIUNIQ, SAGE_FIELD_LINENUM, "PRNCOMPNUM", "COMPNUM" };
            TableStructure shipKitSerialItems = new TableStructure(tableName, viewName, lsPrimIndex11, parent: shipKitDetail);
            shipKitDetail.ChildList.Add(shipKitSerialItems);
            //------------------------------------------------------
            tableName = SAGE300TABLE_OESHTDD_OE0699_Shipment_Day_End_Details_of_Details;
            viewName = SAGE300VIEW_OE0699_Shipment_Day_End_Details_of_Details;
            // These day-end rows hang under the kit node but are keyed by SAGE_FIELD_SHIUNIQ,
            // DETAILNUM and COMPNUM. They lack the line number and PRNCOMPNUM that the other kit
            // children use.
            List<string> lsPrimIndex12 = new List<string>() { SAGE_FIELD_SHIUNIQ, "DETAILNUM", "COMPNUM" };
            TableStructure sdrecShipDayEndDetailKit = new TableStructure(tableName, viewName, lsPrimIndex12, parent: shipKitDetail);
            shipKitDetail.ChildList.Add(sdrecShipDayEndDetailKit);
            ////------------------------------------------------------
            tableName = SAGE300TABLE_OESHIDDL_OE0707_Shipment_Kitting_Detail_Lot_Numbers;
            viewName = SAGE300VIEW_OE0707_Shipment_Kitting_Detail_Lot_Numbers;
            List<string> lsPrimIndex13 = new List<string>() { SAGE_FIELD_SHIUNIQ, SAGE_FIELD_LINENUM, "PRNCOMPNUM", "COMPNUM" };
            // Kit lot rows return to the four-field key used by the kit serial rows.
            TableStructure shipKitLot = new TableStructure(tableName, viewName, lsPrimIndex13, parent: shipKitDetail);
            shipKitDetail.ChildList.Add(shipKitLot);

            // With sShipType "ASN", five trading-partner nodes are added to the root. With "asn",
            // null or any other value, none are added and the tree holds only the OE tables.
            if (sShipType == "ASN")
            {

                //-------------------------------TH Shipment
                tableName = SAGE300TABLE_THSHIX_TH0170_ShipmentInfo;
                viewName = SAGE300VIEW_THSHIX_TH0170_ShipmentInfo;
                List<string> lsPrimIndex13New = new List<string>() { SAGE_FIELD_SHIUNIQ };
                // Shipment info is keyed by SAGE_FIELD_SHIUNIQ, the same key as the shipment
                // root's OE children.
                TableStructure thShip = new TableStructure(tableName, viewName, lsPrimIndex13New, parent: _oeShipmentStructure);
                _oeShipmentStructure.ChildList.Add(thShip);
                //-------------------------------TH Order Mapping
                tableName = SAGE300TABLE_THORDX_TH0160_OrderInfo;
                viewName = SAGE300VIEW_THORDX_TH0160_OrderInfo;
                // Here TH0160 is keyed by SAGE_FIELD_ORDUNIQ, whereas the invoice tree keys the
                // same table by SAGE_FIELD_ORDNUMBER.
                List<string> lsPrimIndex14 = new List<string>() { SAGE_FIELD_ORDUNIQ };
                TableStructure thOrder = new TableStructure(tableName, viewName, lsPrimIndex14, parent: _oeShipmentStructure);
                _oeShipmentStructure.ChildList.Add(thOrder);
                //--------------------------------------------------
                tableName = "THCUSTM";
                // As in the invoice tree, the table name is a literal paired with the AR0024
                // customer view. Two key lists are passed, CUSTOMER and CUST.
                viewName = SAGE300VIEW_AR0024_Customers;
                List<string> lsPrimIndex15 = new List<string> { SAGE_FIELD_CUSTOMER };
                List<string> lsPrimIndex15New = new List<string> { "CUST" };
                // Customer records are keyed by the header's CUSTOMER, which THCUSTM names CUST.
                TableStructure CustRec = new TableStructure(tableName, viewName, lsPrimIndex15, lsPrimIndex15New, parent: _oeShipmentStructure);
                _oeShipmentStructure.ChildList.Add(CustRec);
                //----------------------------------
                tableName = SAGE300TABLE_THASNH_TH0140_ASN_Header;
                viewName = SAGE300VIEW_THASNH_TH0140_ASN_Header;
                // The ASN header is keyed by SAGE_FIELD_SHIUNIQ directly under the shipment root.
                List<string> lsPrimIndex16 = new List<string>() { SAGE_FIELD_SHIUNIQ };
                TableStructure thAsnHead = new TableStructure(tableName, viewName, lsPrimIndex16, parent: _oeShipmentStructure);
                _oeShipmentStructure.ChildList.Add(thAsnHead);
                //--------------------------------------------------
                tableName = SAGE300TABLE_THASND_TH0141_ASN_Details;
                viewName = SAGE300VIEW_THASND_TH0141_ASN_Details;
                // ASN details are keyed by SAGE_FIELD_SHIUNIQ alone and attached to the root, not
                // to the detail node.
                List<string> lsPrimIndex17 = new List<string>() { SAGE_FIELD_SHIUNIQ };
                TableStructure thAsnDetail = new TableStructure(tableName, viewName, lsPrimIndex17, parent: _oeShipmentStructure);
                _oeShipmentStructure.ChildList.Add(thAsnDetail);
            }
        }
	}
}
