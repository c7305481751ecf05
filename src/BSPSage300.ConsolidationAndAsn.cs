using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using BrateVex.Platform.BSPPlugin;

namespace BrateVex.Platform.BSPSage300
{
    public partial class BSPSage300 : BSPBasePlugin
    {
        /// <summary>
        /// The customer of the invoice that the transaction key names (CNTBTCH_500~CNTITEM_1 for
        /// an A/R invoice, INVUNIQ_501 for an O/E invoice): the partner whose configuration tells
        /// how its invoices are consolidated. A key that matches no invoice is a Sage failure.
        /// </summary>
        private string GetCustomerNumberFromInvoice(string sDocumentNumber, string sDocumentType)
        {
            LogTrace("Enter function GetCustomerNumberFromInvoice()");

            bool bARInvoice = sDocumentType == DOCUMENTTYPE_AR_INVOICE_DISPLAY;
            string sViewName = bARInvoice ? SAGE300VIEW_AR0032_Invoices : SAGE300VIEW_OE0420_Invoices;
            string sCustomerNumber;
            try
            {
                var invoiceView = sage300DbLink.OpenView(sViewName);
                foreach (string sKeyField in sDocumentNumber.Split('~'))
                {
                    string[] sFieldAndValue = sKeyField.Split('_', 2);
                    if (sFieldAndValue.Length == 2)
                    {
                        invoiceView.Fields.FieldByName(sFieldAndValue[0]).SetValue(sFieldAndValue[1].Trim('\''), false);
                    }
                }
                if (!invoiceView.Read(false))
                {
                    throw new Exception(string.Format("{0} {1} does not exist.", sDocumentType, sDocumentNumber));
                }
                sCustomerNumber = invoiceView.Fields.FieldByName(bARInvoice ? AR_PARTNER_TOKENID : SAGE_FIELD_CUSTOMER).Value.ToString();
            }
            catch (Exception ex)
            {
                throw new Sage300Exception(BuildSage300ExceptionString(ex), ex);
            }

            LogTrace("Exit function GetCustomerNumberFromInvoice()");
            return sCustomerNumber;
        }

        /// <summary>
        /// The consolidation that the partner's configuration for the document type selects
        /// (ConsolidatedInvoices): FRAMEWORK_CONSOLIDATED_INVOICE_PO_AND_DC, or "" when the
        /// partner's invoices are not consolidated
        /// </summary>
        private string GetInvoiceConsolidationSelection(string sDocumentType, string sCustomerNumber)
        {
            LogTrace("Enter function GetInvoiceConsolidationSelection()");

            GetPartnerLevelConfigSettings(sCustomerNumber, sDocumentType);
            string sSelection = _oConfigSettings.GetValue(FRAMEWORK_PARAM_CONSOLIDATE_INVOICE).Trim();
            if (sSelection != FRAMEWORK_CONSOLIDATED_INVOICE_PO_AND_DC)
            {
                sSelection = string.Empty;
            }

            LogTrace("Exit function GetInvoiceConsolidationSelection()");
            return sSelection;
        }

        /// <summary>
        /// The consolidation key of a document as the current partner configuration asks for it:
        /// the PO number (PONUMBER, or CUSTPO of an A/R document), joined with the DC code of its
        /// order information (DCCODE) when the option names the DC code. An ASN follows
        /// ConsolidatedASN, every other document ConsolidatedInvoices. "" when the partner does not
        /// consolidate or the document has no PO number.
        /// </summary>
        private string GetConsolidationString(XElement xTransaction, string sDocumentType)
        {
            LogTrace("Enter function GetConsolidationString()");

            bool bAsn = sDocumentType == DOCUMENTTYPE_ASN_DISPLAY;
            string sSelection = _oConfigSettings.GetValue(bAsn ? FRAMEWORK_PARAM_CONSOLIDATE_ASN : FRAMEWORK_PARAM_CONSOLIDATE_INVOICE).Trim();
            bool bByPO = bAsn && sSelection == FRAMEWORK_CONSOLIDATED_ASN_PO;
            bool bByPOAndDC = bAsn ? sSelection == FRAMEWORK_CONSOLIDATED_ASN_PO_DC : sSelection == FRAMEWORK_CONSOLIDATED_INVOICE_PO_AND_DC;

            string sPONumber = string.Empty;
            string sDCCode = string.Empty;
            foreach (XElement xField in xTransaction.Descendants())
            {
                string sName = xField.Name.LocalName;
                if (sPONumber.Length == 0 && (sName == SAGE_FIELD_PONUMBER || sName == SAGE_FIELD_CUSTPO) && !xField.HasElements)
                {
                    sPONumber = xField.Value.Trim();
                }
                else if (sDCCode.Length == 0 && sName == SAGE_FIELD_DCCODE && !xField.HasElements)
                {
                    sDCCode = xField.Value.Trim();
                }
            }

            string sConsolidationString = string.Empty;
            if (sPONumber.Length > 0 && (bByPO || bByPOAndDC))
            {
                sConsolidationString = bByPOAndDC ? sPONumber + CONSOLIDATION_DELIMITER + sDCCode : sPONumber;
            }

            LogTrace("Exit function GetConsolidationString()");
            return sConsolidationString;
        }

        /// <summary>
        /// Keep the lots or the serial numbers alone as the partner's IncludeLotSerial setting
        /// asks (FRAMEWORK_INCLUDE_LOT, FRAMEWORK_INCLUDE_SERIAL): the other kind's rows, of the
        /// lines and of the kit components, are removed from the document of the family that
        /// _sLotSerialTransType names. Any other setting keeps both.
        /// </summary>
        private void SelectLotSerialNodes(string sLotSerialSetting, XElement xTransaction)
        {
            LogTrace("Enter function SelectLotSerialNodes()");

            string[] lsLotViews;
            string[] lsSerialViews;
            switch (_sLotSerialTransType)
            {
                case LOT_SERIAL_INVOICE:
                    lsLotViews = new[] { SAGE300VIEW_OE0406_Invoice_Detail_Lot_Numbers, SAGE300VIEW_OE0405_Invoice_Kitting_Detail_Lot_Numbers };
                    lsSerialViews = new[] { SAGE300VIEW_OE0407_Invoice_Detail_Serial_Numbers, SAGE300VIEW_OE0404_Invoice_Kitting_Serial_Numbers };
                    break;
                case LOT_SERIAL_CREDITDEBIT:
                    lsLotViews = new[] { SAGE300VIEW_OE0226_CreditDebit_Detail_Lot_Numbers, SAGE300VIEW_OE0225_CreditDebit_Kitting_Detail_Lot_Numbers };
                    lsSerialViews = new[] { SAGE300VIEW_OE0227_CreditDebit_Detail_Serial_Nos, SAGE300VIEW_OE0224_CreditDebit_Kitting_Serial_Nos };
                    break;
                case LOT_SERIAL_ORDER:
                    lsLotViews = new[] { SAGE300VIEW_OE0507_Order_Detail_Lot_Numbers, SAGE300VIEW_OE0506_Order_Kitting_Detail_Lot_Numbers };
                    lsSerialViews = new[] { SAGE300VIEW_OE0508_Order_Detail_Serial_Numbers, SAGE300VIEW_OE0504_Order_Kitting_Serial_Numbers };
                    break;
                case LOT_SERIAL_SHIPMENT:
                    lsLotViews = new[] { SAGE300VIEW_OE0708_Shipment_Detail_Lot_Numbers, SAGE300VIEW_OE0707_Shipment_Kitting_Detail_Lot_Numbers };
                    lsSerialViews = new[] { SAGE300VIEW_OE0709_Shipment_Detail_Serial_Numbers, SAGE300VIEW_OE0706_Shipment_Kitting_Serial_Numbers };
                    break;
                default:
                    lsLotViews = new string[0];
                    lsSerialViews = new string[0];
                    break;
            }

            string sSetting = (sLotSerialSetting ?? string.Empty).Trim();
            string[] lsDropViews = sSetting == FRAMEWORK_INCLUDE_LOT ? lsSerialViews
                                 : sSetting == FRAMEWORK_INCLUDE_SERIAL ? lsLotViews
                                 : new string[0];
            foreach (string sViewName in lsDropViews)
            {
                xTransaction.Descendants(sViewName).Remove();
            }

            LogTrace("Exit function SelectLotSerialNodes()");
        }

        /// <summary>
        /// The kind of an ASN: NoPack when the shipment has no TH0140 package; PickAndPack when its
        /// TH0170 record says that packages exist (PKEXIST, as the pick-and-pack export sets it);
        /// StandardPack otherwise
        /// </summary>
        private string GetAsnType(XElement xShipment)
        {
            LogTrace("Enter function GetAsnType()");

            string sAsnType = ASN_TYPE_NOPACK;
            if (xShipment.Descendants(SAGE300VIEW_THASNH_TH0140_ASN_Header).Any())
            {
                bool bPackagesExist = xShipment.Descendants(SAGE300VIEW_THSHIX_TH0170_ShipmentInfo)
                                               .Any(xeShipment => (string)xeShipment.Element(SAGE_FIELD_PKEXIST) == "1");
                sAsnType = bPackagesExist ? ASN_TYPE_PICKANDPACK : ASN_TYPE_STANDARD;
            }

            LogTrace("Exit function GetAsnType()");
            return sAsnType;
        }

        /// <summary>
        /// Whether a package line (TH0141) packs a shipment line (OE0691): the line whose LINENUM is
        /// its SHLINENO or, where SHLINENO is not set (as the ASN and pick-and-pack exports leave
        /// it), the line of its ITEM; a kit component line goes by its kit (KITNAME)
        /// </summary>
        private bool PacksShipmentLine(XElement xePackageLine, XElement xeLine)
        {
            LogTrace("Enter function PacksShipmentLine()");

            int iShipmentLineNumber;
            TryParseIntPlus((string)xePackageLine.Element("SHLINENO"), out iShipmentLineNumber);
            bool bPacks = iShipmentLineNumber > 0
                              ? (string)xeLine.Element(SAGE_FIELD_LINENUM) == iShipmentLineNumber.ToString()
                              : (string)(xeLine.Element(SAGE_FIELD_KITNAME) ?? xeLine.Element(SAGE_FIELD_ITEM)) == (string)xePackageLine.Element(SAGE_FIELD_ITEM);

            LogTrace("Exit function PacksShipmentLine()");
            return bPacks;
        }

        /// <summary>
        /// Standard pack, first step: each package line (TH0141) moves from the shipment to the
        /// shipment line (OE0691) that it packs; kit component lines take none
        /// </summary>
        private XElement MoveItemNodes(XElement xShipment)
        {
            LogTrace("Enter function MoveItemNodes()");

            List<XElement> xePackageLines = xShipment.Descendants(SAGE300VIEW_THASND_TH0141_ASN_Details).ToList();
            foreach (XElement xeLine in xShipment.Descendants(SAGE300VIEW_OE0691_Shipment_Details).Where(xe => xe.Element(SAGE_FIELD_KITNAME) == null).ToList())
            {
                xeLine.Add(xePackageLines.Where(xe => PacksShipmentLine(xe, xeLine)));
            }
            xePackageLines.Remove();

            LogTrace("Exit function MoveItemNodes()");
            return xShipment;
        }

        /// <summary>
        /// Standard pack, second step (shipment, order, item, pack): each package line under a
        /// shipment line is put inside a copy of its package (TH0140, by PACKNO), and the packages
        /// leave the shipment
        /// </summary>
        private XElement CreateSOIP(XElement xShipment)
        {
            LogTrace("Enter function CreateSOIP()");

            List<XElement> xePackages = xShipment.Descendants(SAGE300VIEW_THASNH_TH0140_ASN_Header).ToList();
            foreach (XElement xePackageLine in xShipment.Descendants(SAGE300VIEW_THASND_TH0141_ASN_Details).ToList())
            {
                XElement xePackage = xePackages.FirstOrDefault(xe => (string)xe.Element(SAGE_FIELD_PACKNO) == (string)xePackageLine.Element(SAGE_FIELD_PACKNO));
                if (xePackage != null)
                {
                    XElement xeItemPackage = new XElement(xePackage);
                    xeItemPackage.Add(xePackageLine);
                    xePackageLine.ReplaceWith(xeItemPackage);
                }
            }
            xePackages.Remove();

            LogTrace("Exit function CreateSOIP()");
            return xShipment;
        }

        /// <summary>
        /// Pick and pack, first step: MovePackageDetails puts the package lines (TH0141) in their
        /// packages (TH0140), and they leave the shipment
        /// </summary>
        private XElement MovePackageNodes(XElement xShipment)
        {
            LogTrace("Enter function MovePackageNodes()");

            List<XElement> xePackageLines = xShipment.Descendants(SAGE300VIEW_THASND_TH0141_ASN_Details).ToList();
            MovePackageDetails(xShipment);
            xePackageLines.Remove();

            LogTrace("Exit function MovePackageNodes()");
            return xShipment;
        }

        /// <summary>
        /// Pick and pack, second step (shipment, order, pack, item): with the GETOE0691SOPI setting
        /// each package line takes a copy of the shipment line (OE0691) that it packs, with its lots,
        /// serials and components, and the shipment lines leave the shipment; without it they stay
        /// </summary>
        private XElement CreateSOPI(XElement xShipment)
        {
            LogTrace("Enter function CreateSOPI()");

            bool bPartnerLevelExists = _oConfigSettings.GetBoolValue(FRAMEWORK_PARTNER_LEVEL, false);
            if (_oConfigSettings.GetBoolValue(FRAMEWORK_PARAM_GET_OE0691_SOPI, false, bPartnerLevelExists))
            {
                List<XElement> xeLines = xShipment.Descendants(SAGE300VIEW_OE0691_Shipment_Details).ToList();
                foreach (XElement xePackageLine in xShipment.Descendants(SAGE300VIEW_THASND_TH0141_ASN_Details).ToList())
                {
                    xePackageLine.Add(xeLines.Where(xe => PacksShipmentLine(xePackageLine, xe)));
                }
                xeLines.Remove();
            }

            LogTrace("Exit function CreateSOPI()");
            return xShipment;
        }
    }
}
