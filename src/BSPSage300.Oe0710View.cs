using System.Xml.Serialization;
using System.Xml.Linq;
using System.Collections.Generic;
using ACCPAC.Advantage;

namespace BrateVex.Platform.BSPSage300
{
    public partial class BSPSage300
    {
        /// <summary>
        /// Process a Shipment Prepayment (OE0710) node
        /// </summary>
        /// <param name="view">A collection of ACCPAC views</param>
        /// <param name="element">An XML element for a shipment header</param>
        /// <param name="sDocumentNumber">The ACCPAC order number for the shipment</param>
        private void EnterOe0710View(Dictionary<string, View> view, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterOe0710View()");

            // The prepayment node needs no special handling and goes to the shared view writer.
            EnterViewInformation(view, element, sDocumentNumber);

            LogTrace("Exit function EnterOe0710View()");
        }

    }
}
