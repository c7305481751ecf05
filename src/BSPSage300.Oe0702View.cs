using System.Xml.Linq;
using System.Collections.Generic;
using ACCPAC.Advantage;

namespace BrateVex.Platform.BSPSage300
{
    public partial class BSPSage300
    {
        /// <summary>
        /// Process a Shipment Detail Optional Field (OE0702) node
        /// </summary>
        /// <param name="views">A collection of ACCPAC views</param>
        /// <param name="element">An XML element for a shipment header</param>
        /// <param name="sDocumentNumber">The ACCPAC order number for the shipment</param>
        private void EnterOe0702View(Dictionary<string, View> views, XElement element, string sDocumentNumber)
        {
            LogTrace("Enter function EnterOe0702View()");
            // Optional fields are written by the shared optional field routine rather than the
            // generic view writer.
            EnterOptionalFieldsView(views, element, sDocumentNumber);
            LogTrace("Exit function EnterOe0702View()");
        }
    }
}
