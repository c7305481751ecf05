// Example host: creates the plug-in, calls the operation named on the command line with a request
// XML file and prints the response.
//   dotnet run --project example -- <operation> <request.xml> [--trace]
// operation: PartnerList, ItemList, or a TransactionMode (List, Import, Export, InventoryImport,
// InventoryList, Catalog).
using System;
using System.IO;
using BrateVex.Platform.BSPSage300;

if (args.Length < 2)
{
    Console.Error.WriteLine("usage: <PartnerList|ItemList|List|Import|Export|InventoryImport|InventoryList|Catalog> <request.xml> [--trace]");
    return 2;
}

string here = AppContext.BaseDirectory;
string exampleDir = Path.GetFullPath(Path.Combine(here, "../../../"));
if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SAGE300_COMPANY_DIR")))
{
    Environment.SetEnvironmentVariable("SAGE300_COMPANY_DIR", Path.Combine(exampleDir, "companies"));
}
if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("BSP_PARTNER_CONFIG")))
{
    // The host stores changed partner configurations back, so it works on a copy of partners.xml.
    string partners = Path.Combine(Environment.GetEnvironmentVariable("SAGE300_COMPANY_DIR"), "partners.xml");
    if (!File.Exists(partners))
    {
        Directory.CreateDirectory(Path.GetDirectoryName(partners));
        File.Copy(Path.Combine(exampleDir, "partners.xml"), partners);
    }
    Environment.SetEnvironmentVariable("BSP_PARTNER_CONFIG", partners);
}

string request = File.ReadAllText(args[1]);
BSPSage300 plugin = new BSPSage300();
string response = args[0] switch
{
    "PartnerList" => plugin.GetPartnerList(request),
    "ItemList" => plugin.GetItemList(request),
    _ => plugin.ProcessTransactions(request, Enum.Parse<BSPSage300.TransactionMode>(args[0])),
};
Console.WriteLine(response);
if (args.Length > 2 && args[2] == "--trace")
{
    Console.Error.WriteLine(plugin.LogStr);
}
return 0;
