// Test helper: runs the plug-in's operations on a fresh copy of the sample company, with a partner
// configuration file of the test's own.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Plugin = BrateVex.Platform.BSPSage300.BSPSage300;
using Microsoft.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PluginTests
{
    public sealed class PluginHost : IDisposable
    {
        private readonly string _dir;

        public PluginHost(string partnerConfigurations = "<PartnerConfigurations />")
        {
            _dir = Path.Combine(Path.GetTempPath(), "bspsage300-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
            File.WriteAllText(Path.Combine(_dir, "partners.xml"), partnerConfigurations);
            Environment.SetEnvironmentVariable("SAGE300_COMPANY_DIR", Path.Combine(_dir, "companies"));
            Environment.SetEnvironmentVariable("BSP_PARTNER_CONFIG", Path.Combine(_dir, "partners.xml"));
        }

        /// <summary>
        /// A request on the sample company with the parameters given as name, inner XML pairs
        /// </summary>
        public static string Request(params string[] nameValues)
        {
            XElement parameters = new XElement("Parameters",
                Parameter("COMPANYID", "SAMLTD"), Parameter("USERNAME", "ADMIN"), Parameter("PASSWORD", "ADMIN"));
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                parameters.Add(Parameter(nameValues[i], nameValues[i + 1]));
            }
            return new XElement("Request", parameters).ToString();
        }

        private static XElement Parameter(string name, string innerXml)
        {
            return XElement.Parse(string.Format("<Parameter Name=\"{0}\" Type=\"Configuration\">{1}</Parameter>", name, innerXml));
        }

        public XElement PartnerList(string request) => XElement.Parse(new Plugin().GetPartnerList(request));

        public XElement ItemList(string request) => XElement.Parse(new Plugin().GetItemList(request));

        public XElement Process(string request, Plugin.TransactionMode mode) => XElement.Parse(new Plugin().ProcessTransactions(request, mode));

        /// <summary>
        /// The error messages of a response
        /// </summary>
        public static string[] Errors(XElement response) =>
            response.Element("ResponseStatus").Elements("Status").Where(s => (string)s.Attribute("StatusSeverity") == "Error").Select(s => (string)s.Attribute("StatusMessage")).ToArray();

        /// <summary>
        /// The first column of the rows that a query of the company database gives
        /// </summary>
        public string[] Query(string sql)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(_dir, "companies", "SAMLTD.db") + ";Pooling=False"))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = sql;
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    return Enumerable.Range(0, int.MaxValue).TakeWhile(_ => reader.Read()).Select(_ => Convert.ToString(reader.GetValue(0))).ToArray();
                }
            }
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }
    }
}
