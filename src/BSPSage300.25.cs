using System;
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

        private string GetConsolidationString(XElement xTransaction, string sDocumentType)
        {
            throw new NotImplementedException("Consolidation key: issue 5, Import of A/R and O/E invoices");
        }

        private void SelectLotSerialNodes(string sLotSerialSetting, XElement xTransaction)
        {
            throw new NotImplementedException("Lot/serial selection: issue 5, Import of A/R and O/E invoices");
        }

        private string GetAsnType(XElement xShipment)
        {
            throw new NotImplementedException("ASN kind: issue 6, Import of sales orders, shipments and ASNs");
        }

        private XElement MoveItemNodes(XElement xShipment)
        {
            throw new NotImplementedException("Standard pack ASN: issue 6, Import of sales orders, shipments and ASNs");
        }

        private XElement CreateSOIP(XElement xShipment)
        {
            throw new NotImplementedException("Standard pack ASN: issue 6, Import of sales orders, shipments and ASNs");
        }

        private XElement MovePackageNodes(XElement xShipment)
        {
            throw new NotImplementedException("Pick and pack ASN: issue 6, Import of sales orders, shipments and ASNs");
        }

        private XElement CreateSOPI(XElement xShipment)
        {
            throw new NotImplementedException("Pick and pack ASN: issue 6, Import of sales orders, shipments and ASNs");
        }
    }
}
