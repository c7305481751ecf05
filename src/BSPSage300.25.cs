using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using BrateVex.Platform.BSPPlugin;

namespace BrateVex.Platform.BSPSage300
{
    public partial class BSPSage300 : BSPBasePlugin
    {
        private string GetCompanyNameFromInvoice(string sDocumentNumber, string sDocumentType)
        {
            throw new NotImplementedException("Invoice consolidation: issue 5, Import of A/R and O/E invoices");
        }

        private string GetInvoiceConsolidationSelection(string sDocumentType, string sCompanyName)
        {
            throw new NotImplementedException("Invoice consolidation: issue 5, Import of A/R and O/E invoices");
        }

        /// <summary>
        /// Least body for the ASN import of issue 6: no consolidation key. The key itself comes with
        /// issue 5, Import of A/R and O/E invoices.
        /// </summary>
        private string GetConsolidationString(XElement xTransaction, string sDocumentType)
        {
            return string.Empty;
        }

        /// <summary>
        /// Least body for the order and shipment imports of issue 6: every lot and serial stays. The
        /// selection itself comes with issue 5, Import of A/R and O/E invoices.
        /// </summary>
        private void SelectLotSerialNodes(string sLotSerialSetting, XElement xTransaction)
        {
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
                bool bPackagesExist = xShipment.Descendants(SAGE300VIEW_THSHIX_TH0170_Order)
                                               .Any(xeShipment => (string)xeShipment.Element(SAGE_FIELD_PKEXIST) == "1");
                sAsnType = bPackagesExist ? ASN_TYPE_PICKANDPACK : ASN_TYPE_STANDARD;
            }

            LogTrace("Exit function GetAsnType()");
            return sAsnType;
        }

        /// <summary>
        /// Standard pack, first step: each package line (TH0141) moves from the shipment to the
        /// shipment line (OE0691) that it packs, whose LINENUM is its SHLINENO
        /// </summary>
        private XElement MoveItemNodes(XElement xShipment)
        {
            LogTrace("Enter function MoveItemNodes()");

            List<XElement> xePackageLines = xShipment.Descendants(SAGE300VIEW_THASND_TH0141_ASN_Details).ToList();
            foreach (XElement xeLine in xShipment.Descendants(SAGE300VIEW_OE0691_Shipment_Details).ToList())
            {
                string sLineNumber = (string)xeLine.Element(SAGE_FIELD_LINENUM);
                xeLine.Add(xePackageLines.Where(xe => (string)xe.Element("SHLINENO") == sLineNumber));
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
                    string sLineNumber = (string)xePackageLine.Element("SHLINENO");
                    xePackageLine.Add(xeLines.Where(xe => (string)xe.Element(SAGE_FIELD_LINENUM) == sLineNumber));
                }
                xeLines.Remove();
            }

            LogTrace("Exit function CreateSOPI()");
            return xShipment;
        }
    }
}
