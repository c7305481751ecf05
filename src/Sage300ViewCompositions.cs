/*
 * Static lookup tables keyed by view code. Five of them map each code to a list of other codes
 * from the same family. The sixth maps three codes to lists of field names, each with a default
 * value and a type tag. The tables are built once by the type initializer and are never changed by
 * code shown here. Relations are not always two-way, and a listed code is not always a key. For
 * example, OE0520 lists OE0521, but OE0521 has an empty list, and OE0999 appears in lists without
 * being a key.
 */
using System.Collections.Generic;

namespace BrateVex.Platform.BSPSage300
{
    /// <summary>
    /// Every field is a public static mutable Dictionary holding mutable List instances. Any change
    /// a caller makes, such as adding a code to a list, is seen by every other caller for the rest
    /// of the process.
    /// </summary>
    public static class Sage300ViewCompositions
    {
        /// <summary>
        /// Collection initializers call Add, which throws on a repeated key. A duplicate line in
        /// any of these tables makes the type initializer fail, and every later access to the class
        /// throws TypeInitializationException. Keys use the default string comparer, so "oe0520"
        /// would not find OE0520.
        /// </summary>
        public static Dictionary<string, List<string>> OrderEntryViewDictionary = new Dictionary<string, List<string>>()
                {
                    {"OE0520", new List<string>(){"OE0500","OE0999","OE0180","OE0740","OE0526","OE0522","OE0521"}},
                    {"OE0500", new List<string>(){"OE0520","OE0501","OE0503","OE0502","OE0508","OE0507"}},
                    {"OE0180", new List<string>(){"OE0520","OE0500"}},
                    {"OE0740", new List<string>(){"OE0520"}},
                    {"OE0526", new List<string>(){"OE0520"}},
                    {"OE0521", new List<string>() },
                    {"OE0522", new List<string>(){"OE0520"}},
                    {"OE0508", new List<string>(){"OE0500"}},
                    {"OE0507", new List<string>(){"OE0500"}},
                    {"OE0501", new List<string>(){"OE0500"}},
                    {"OE0502", new List<string>(){"OE0500","OE0504","OE0506"}},
                    {"OE0504", new List<string>(){"OE0502"}},
                    {"OE0506", new List<string>(){"OE0502"}},
                    {"OE0503", new List<string>(){"OE0500"}},
                    {"TH0160", new List<string>() },
                };

        /// <summary>
        /// The same keying rules apply here: OE0692 and OE0691 each list the other, while OE0692
        /// also lists OE0999, which has no entry.
        /// </summary>
        public static Dictionary<string, List<string>> ShipmentEntryViewDictionary = new Dictionary<string, List<string>>()
                {
                   {"OE0692", new List<string>(){"OE0691","OE0999","OE0190","OE0745","OE0694","OE0704"} },
                {"OE0691",new List<string>{"OE0692","OE0999","OE0702","OE0705","OE0703","OE0709","OE0708" }},
                {"OE0745",new List<string>{"OE0692"} },
                {"OE0190",new List<string>(){"OE0692","OE0691"}},
                {"OE0694",new List<string>{"OE0692"} },
                {"OE0704",new List<string>{"OE0692"}},
                {"OE0708",new List<string>{"OE0691","OE0999"}},
                {"OE0709",new List<string>{"OE0691","OE0999"}},
                {"OE0702",new List<string>{"OE0691"}},
                {"OE0703",new List<string>{"OE0691","OE0706","OE0999","OE0707"}},
                {"OE0706",new List<string>{"OE0703","OE0999"}},
                {"OE0707",new List<string>{"OE0703","OE0999"}},
                {"OE0705",new List<string>{"OE0691"}},
                {"TH0160",new List<string>()},
                {"TH0170",new List<string>()},
                {"TH0140",new List<string>(){"TH0141"}},
                {"TH0141",new List<string>(){"TH0140"}}
                };

        /// <summary>
        /// The largest table, with many two-way pairs. For example, PO0433 lists PO0430 and PO0430
        /// lists PO0433 back. Likewise PO0811 lists only PO0421, and PO0421 includes PO0811 among
        /// its entries. Walking these links without tracking visited codes would cycle, since
        /// PO0415 lists PO0417 and PO0417 lists PO0415.
        /// </summary>
        public static Dictionary<string, List<string>> PurchaseOrderEntryViewDictionary = new Dictionary<string, List<string>>()
            {
               {"PO0415", new List<string>{"PO0440","PO0420","PO0419","PO0417"}},
                {"PO0416",new List<string>{"PO0420","PO0430"}},
                {"PO0417",new List<string>{"PO0421","PO0415","PO0440"}},
                {"PO0419",new List<string>{"PO0420","PO0416","PO0430","PO0436","PO0440","PO0438","PO0444","PO0415"}},
                {"PO0420",new List<string>{"PO0416","PO0430","PO0440","PO0436","PO0419","PO0438","PO0444","PO0423","PO0415"}},
                {"PO0421",new List<string>{"PO0431","PO0441","PO0419","PO0420","PO0430","PO0440","PO0610","PO0619","PO0620","PO0630","PO0632","PO0699","PO0700","PO0710","PO0718","PO0417","PO0818","PO0811"}},
                {"PO0423",new List<string>{"PO0420"}},
                {"PO0430",new List<string>{"PO0420","PO0419","PO0421","PO0431","PO0433","PO0819","PO0810"}},
                {"PO0431",new List<string>{"PO0421","PO0420","PO0430","PO0610","PO0620","PO0630","PO0700","PO0710","PO0619","PO0419"}},
                {"PO0433",new List<string>{"PO0430"}},
                {"PO0436",new List<string>{"PO0420","PO0419"}},
                {"PO0438",new List<string>{"PO0420","PO0419"}},
                {"PO0440",new List<string>{"PO0420","PO0419","PO0421","PO0441","PO0438","PO0444","PO0443","PO0415"}},
                {"PO0441",new List<string>{"PO0421","PO0420","PO0440","PO0700","PO0718","PO0714","PO0419"}},
                {"PO0443",new List<string>{"PO0440"}},
                {"PO0444",new List<string>{"PO0420","PO0419","PO0421","PO0441","PO0440","PO0438","PO0430"}},
                {"PO0610",new List<string>{"PO0620","PO0630"}},
                {"PO0619",new List<string>{"PO0620","PO0610","PO0630","PO0632"}},
                {"PO0620",new List<string>{"PO0610","PO0630","PO0632","PO0619","PO0623"}},
                {"PO0621",new List<string>{"PO0631","PO0619","PO0620","PO0750","PO0759","PO0760","PO0770","PO0777"}},
                {"PO0623",new List<string>{"PO0620"}},
                {"PO0630",new List<string>{"PO0620","PO0610","PO0619","PO0621","PO0631","PO0633"}},
                {"PO0631",new List<string>{"PO0621","PO0619","PO0620","PO0630","PO0760","PO0770"}},
                {"PO0632",new List<string>{"PO0620","PO0619"}},
                {"PO0633",new List<string>{"PO0630"}},
                {"PO0695",new List<string>{"PO0700","PO0710"}},
                {"PO0696",new List<string>{"PO0714","PO0718","PO0700","PO0699","PO0697"}},
                {"PO0697",new List<string>{"PO0701","PO0696","PO0714"}},
                {"PO0699",new List<string>{"PO0700","PO0695","PO0710","PO0714","PO0718","PO0705","PO0696"}},
                {"PO0700",new List<string>{"PO0695","PO0710","PO0718","PO0714","PO0699","PO0705","PO0703","PO0696"}},
                {"PO0701",new List<string>{"PO0711","PO0715","PO0619","PO0620","PO0630","PO0699","PO0700","PO0710","PO0714","PO0718","PO0697","PO0781","PO0788"}},
                {"PO0703",new List<string>{"PO0700"}},
                {"PO0705",new List<string>{"PO0700","PO0699"}},
                {"PO0710",new List<string>{"PO0700","PO0695","PO0699","PO0701","PO0711","PO0717","PO0789","PO0780"}},
                {"PO0711",new List<string>{"PO0701","PO0620","PO0630","PO0700","PO0710","PO0699","PO0619"}},
                {"PO0714",new List<string>{"PO0718","PO0699","PO0700","PO0701","PO0715","PO0719","PO0696"}},
                {"PO0715",new List<string>{"PO0701","PO0700","PO0714","PO0718"}},
                {"PO0717",new List<string>{"PO0710"}},
                {"PO0718",new List<string>{"PO0700","PO0714","PO0699","PO0721"}},
                {"PO0719",new List<string>{"PO0714"}},
                {"PO0721",new List<string>{"PO0718"}},
                {"PO0750",new List<string>{"PO0760","PO0770"}},
                {"PO0759",new List<string>{"PO0760","PO0750","PO0770","PO0777"}},
                {"PO0760",new List<string>{"PO0750","PO0770","PO0759","PO0763","PO0777"}},
                {"PO0763",new List<string>{"PO0760"}},
                {"PO0770",new List<string>{"PO0760","PO0750","PO0759","PO0773","PO0777"}},
                {"PO0773",new List<string>{"PO0770"}},
                {"PO0777",new List<string>{"PO0760","PO0759","PO0770"}},
                {"PO0780",new List<string>{"PO0710","PO0711","PO0788"}},
                {"PO0781",new List<string>{"PO0701"}},
                {"PO0788",new List<string>{"PO0701"}},
                {"PO0789",new List<string>{"PO0710","PO0711","PO0781"}},
                {"PO0810",new List<string>{"PO0430","PO0431","PO0811"}},
                {"PO0811",new List<string>{"PO0421"}},
                {"PO0818",new List<string>{"PO0421"}},
                {"PO0819",new List<string>{"PO0430","PO0431","PO0818"}}
            };     

        /// <summary>
        /// AP0020 and AP0021 each list the other. AP0024 is a key with an empty list and appears in
        /// no other list, so it has no links either way.
        /// </summary>
        public static Dictionary<string, List<string>> APViewDictionary = new Dictionary<string, List<string>>()
            {
                {"AP0020",new List<string>() {"AP0021"}},
                {"AP0021",new List<string>() {"AP0020","AP0022","AP0023","AP0402"}},
                {"AP0022",new List<string>() {"AP0021","AP0020","AP0401"}},
                {"AP0023",new List<string>() {"AP0021"}},
                    {"AP0024",new List<string>()},
                {"AP0401",new List<string>() {"AP0022"}},
                {"AP0402",new List<string>() {"AP0021"}}
            };     

        /// <summary>
        /// Two keys that each list only the other, forming a single symmetric pair.
        /// </summary>
        public static Dictionary<string, List<string>> ARCustomerDictionary = new Dictionary<string, List<string>>()
            {
                  {   "AR0024",new List<string>() { "AR0400"}},
                  {   "AR0400",new List<string>() { "AR0024" }}
            };

        /// <summary>
        /// Maps a view code to the fields it carries, each with a default and a type tag, all held
        /// as strings. Under TH0170, blank defaults carry a blank tag. Most "0" and "1" defaults
        /// are tagged "integer", but CTRAINO, TRAINIT and TRANMET hold "0" tagged "string". Under
        /// TH0140 every default and tag is blank. Under TH0141 every default is blank and tagged
        /// "string". Field names are plain strings, so a repeated name inside one list is not
        /// rejected, unlike a repeated dictionary key.
        /// </summary>
        public static Dictionary<string, List<FieldAndDefault>> DefaultViewValuesDict = new Dictionary<string, List<FieldAndDefault>>()
            {
                {   "TH0170",new List<FieldAndDefault>()
                {
                    new FieldAndDefault() { fieldName = "REFERENCE",        defaultValue= "" , valueType = ""},
                    new FieldAndDefault() { fieldName = "DESC",             defaultValue= "" , valueType = "" },
                    new FieldAndDefault() { fieldName = "SHIPVIA",          defaultValue= "" , valueType = "" },
                    new FieldAndDefault() { fieldName = "VIADESC",          defaultValue= "" , valueType = "" },
                    new FieldAndDefault() { fieldName = "BILNAME",          defaultValue= "" , valueType = "" },
                    new FieldAndDefault() { fieldName = "SHPNAME",          defaultValue= "" , valueType = ""},
                    new FieldAndDefault() { fieldName = "SCAC",             defaultValue= "" , valueType = "" },
                    new FieldAndDefault() { fieldName = "CPRONO",           defaultValue= "" , valueType = "" },
                    new FieldAndDefault() { fieldName = "BILLAND",          defaultValue= "" , valueType = "" },
                    new FieldAndDefault() { fieldName = "SCDELIV",          defaultValue= "0" , valueType = "integer"},
                    new FieldAndDefault() { fieldName = "SHTYPE",           defaultValue= "1" , valueType = "integer"},
                    new FieldAndDefault() { fieldName = "PKTYPE",           defaultValue= "1" , valueType = "integer"},
                    new FieldAndDefault() { fieldName = "CTRAINO",          defaultValue= "0" , valueType = "string"},
                    new FieldAndDefault() { fieldName = "TRAINIT",          defaultValue= "0" , valueType = "string"},
                    new FieldAndDefault() { fieldName = "TRANMET",          defaultValue= "0" , valueType = "string"},
                    new FieldAndDefault() { fieldName = "EDIEXP",           defaultValue= "0",  valueType = "integer" },
                    new FieldAndDefault() { fieldName = "EDIFLAG",          defaultValue= "1" , valueType = "integer"},
                    new FieldAndDefault() { fieldName = "PKEXIST",          defaultValue= "0" , valueType = "integer"},
                    new FieldAndDefault() { fieldName = "TRPTFLAG",         defaultValue= "0" , valueType = "integer"},
                    new FieldAndDefault() { fieldName = "EXPREADY",         defaultValue= "0" , valueType = "integer"},
                    new FieldAndDefault() { fieldName = "CONSFLAG",         defaultValue= "0" , valueType = "integer"},
                    new FieldAndDefault() { fieldName = "TOPROC",           defaultValue= "0" , valueType = "integer"}
                } },
                {   "TH0140",new List<FieldAndDefault>()
                {
                    new FieldAndDefault() { fieldName = "PACKNO",           defaultValue= "" , valueType = ""},
                    new FieldAndDefault() { fieldName = "DESC",             defaultValue= "" , valueType = "" },
                    new FieldAndDefault() { fieldName = "UCCCODE",          defaultValue= "" , valueType = "" },
                    new FieldAndDefault() { fieldName = "COMPONENTS",       defaultValue= "" , valueType = "" },
                    new FieldAndDefault() { fieldName = "PACKSIZE",         defaultValue= "" , valueType = "" },
                    new FieldAndDefault() { fieldName = "PACKWGT",          defaultValue= "" , valueType = ""},
                    new FieldAndDefault() { fieldName = "PACKQTY",          defaultValue= "" , valueType = "" },
                    new FieldAndDefault() { fieldName = "ORDNUMBER",        defaultValue= "" , valueType = "" },
                    new FieldAndDefault() { fieldName = "ORDDTLNUM",        defaultValue= "" , valueType = "" },
                    new FieldAndDefault() { fieldName = "PACKUOM",          defaultValue= "" , valueType = ""}
                } },
                {   "TH0141",new List<FieldAndDefault>()
                {
                    new FieldAndDefault() { fieldName = "SHIUNIQ",           defaultValue= "" , valueType = "string"},
                    new FieldAndDefault() { fieldName = "PACKNO",           defaultValue= "" , valueType = "string" },
                    new FieldAndDefault() { fieldName = "PKLINENO",          defaultValue= "" , valueType = "string" },
                    new FieldAndDefault() { fieldName = "SHLINENO",       defaultValue= "" , valueType = "string" },
                    new FieldAndDefault() { fieldName = "ITEM",         defaultValue= "" , valueType = "string" },
                    new FieldAndDefault() { fieldName = "ITEMDESC",          defaultValue= "" , valueType = "string"},
                    new FieldAndDefault() { fieldName = "ITEMUOM",          defaultValue= "" , valueType = "string" },
                    new FieldAndDefault() { fieldName = "SHPQTY",        defaultValue= "" , valueType = "string" },
                    new FieldAndDefault() { fieldName = "ORDQTY",        defaultValue= "" , valueType = "string" },
                    new FieldAndDefault() { fieldName = "UNITPRICE",          defaultValue= "" , valueType = "string"},
                    new FieldAndDefault() { fieldName = "ITPKSIZE",           defaultValue= "" , valueType = "string" },
                    new FieldAndDefault() { fieldName = "ITEMWGT",          defaultValue= "" , valueType = "string" },
                    new FieldAndDefault() { fieldName = "ORDNUMBER",       defaultValue= "" , valueType = "string" },
                    new FieldAndDefault() { fieldName = "ORDDTLNUM",         defaultValue= "" , valueType = "string" },
                    new FieldAndDefault() { fieldName = "ITEMQTY",         defaultValue= "" , valueType = "string"}
                } }

            };

        /// <summary>
        /// A mutable value type with public fields. A List indexer returns a copy, so assigning to
        /// list[i].defaultValue does not compile; the whole element must be replaced.
        /// default(FieldAndDefault) leaves all three fields null, not empty.
        /// </summary>
        public struct FieldAndDefault
        {
            public string fieldName;
            public string defaultValue;
            /// <summary>
            /// Only "", "integer" and "string" appear as valueType in the tables above.
            /// </summary>
            public string valueType;
        }
    }
}
