// Stand-in for the host integration framework (BrateVex.Platform.BSPPlugin): the records that a
// plug-in hands between its steps and reports back.
using System.Collections.Generic;

namespace BrateVex.Platform.BSPPlugin
{
    /// <summary>
    /// A document asked for by the host: its transaction key and type
    /// </summary>
    public class ImportDocument
    {
        public string TransactionId { get; set; }
        public string TransactionType { get; set; }

        public ImportDocument(string sTransactionId, string sTransactionType)
        {
            TransactionId = sTransactionId;
            TransactionType = sTransactionType;
        }
    }

    /// <summary>
    /// Documents of one type that are written out as one, with their consolidation key
    /// </summary>
    public class ConsolidatedRecords
    {
        public string TransactionType { get; set; }
        public List<string> consolidatedTransactionIDs { get; set; } = new List<string>();
        public string ConsolidationString { get; set; }
    }

    /// <summary>
    /// An error of the transaction at an index
    /// </summary>
    public class ErrorMessage
    {
        public string Message { get; }

        public ErrorMessage(int iIndex, string sMessage)
        {
            Message = sMessage;
        }
    }

    /// <summary>
    /// A warning of a transaction; the plug-in only names the type
    /// </summary>
    public class WarningMessage
    {
    }
}
