/*
 * Holds two private helper types nested in the plugin class. The first keeps six strings that
 * describe one financial transaction. The second is an exception type that the class's own code
 * can throw and catch separately from other exceptions.
 */
using System;

using BrateVex.Platform.BSPPlugin;


namespace BrateVex.Platform.BSPSage300
{
	public partial class BSPSage300 : BSPBasePlugin
	{

        //Class to hold the transaction for the financial transaction 
        private class SummaryTransaction
        {
            //Sage Transaction Key
            public String TransactionKey;
            //Sage Customer Key
            public String CustomerNumber;
            //Sage Transaction Type
            public String DocumentType;
            //Sage Document Number
            public String DocumentNumber;
            //Transaction Amount
            public String Amount;
            //Transaction Date
            public String Date;

            //Constructor
            public SummaryTransaction(String sTranKey, String sCustNum, String sDocType, String sDocNum, String sDocAmnt, String sDocDate)
            {
                // The constructor stores each of the six arguments as given, in parameter order.
                // Amount and date stay as text, with no parsing, trimming or null checks, so
                // whatever the caller passes is kept.
                this.TransactionKey = sTranKey;
                this.CustomerNumber = sCustNum;
                this.DocumentType = sDocType;
                this.DocumentNumber = sDocNum;
                this.Amount = sDocAmnt;
                this.Date = sDocDate;
            }
        }

        /// <summary>
        /// Adds no members of its own. Its three constructors pass the message and inner exception
        /// straight through to Exception.
        /// </summary>
        private class Sage300Exception : Exception
        {
            public Sage300Exception()
            {
            }

            public Sage300Exception(String message)
                : base(message)
            {
            }

            public Sage300Exception(String message, Exception innerException)
                : base(message, innerException)
            {
            }
        }
	}
}
