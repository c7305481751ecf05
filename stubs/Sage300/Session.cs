// Stand-in for the Sage 300 .NET view API (ACCPAC.Advantage): the session, its errors and the link
// to a company database. A company is a SQLite file <COMPANYID>.db in the folder that the setting
// SAGE300_COMPANY_DIR names; the sample company is made from the scripts in company/ when missing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace ACCPAC.Advantage
{
    public enum DBLinkType { Company }

    public enum DBLinkFlags { ReadWrite = 0 }

    public enum ViewRecordCreate { NoInsert = 0, Insert = 1, DelayKey = 2 }

    public class Error
    {
        public string Message { get; internal set; }
    }

    public class Errors
    {
        private readonly List<Error> _list = new List<Error>();

        public int Count => _list.Count;

        public Error this[int index] => _list[index];

        public void Clear() => _list.Clear();

        internal void Put(string message) => _list.Add(new Error { Message = message });
    }

    public class Session
    {
        /// <summary>
        /// The setting that names the folder of the company databases
        /// </summary>
        public const string COMPANY_DIR_SETTING = "SAGE300_COMPANY_DIR";

        /// <summary>
        /// The company that the scripts in company/ create
        /// </summary>
        public const string SAMPLE_COMPANY = "SAMLTD";

        private SqliteConnection _connection;

        public Errors Errors { get; } = new Errors();

        public bool IsOpened => _connection != null;

        public void Init(string objectHandle, string appId, string programName, string appVersion)
        {
        }

        public void Open(string userId, string password, string companyId, DateTime sessionDate, int flags)
        {
            string dir = Environment.GetEnvironmentVariable(COMPANY_DIR_SETTING);
            if (string.IsNullOrEmpty(dir))
            {
                dir = Path.Combine(Directory.GetCurrentDirectory(), "companies");
            }
            string file = Path.Combine(dir, (companyId ?? string.Empty).ToUpperInvariant() + ".db");
            bool create = !File.Exists(file);
            if (create && !string.Equals(companyId, SAMPLE_COMPANY, StringComparison.OrdinalIgnoreCase))
            {
                throw Fail(string.Format("Company '{0}' does not exist.", companyId));
            }
            Directory.CreateDirectory(dir);
            _connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, Pooling = false }.ToString());
            _connection.Open();
            _connection.CreateCollation("SQLDATETIME", CompareDateTimes);
            if (create)
            {
                using (SqliteTransaction transaction = _connection.BeginTransaction())
                {
                    foreach (string script in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "company"), "*.sql").OrderBy(s => s, StringComparer.Ordinal))
                    {
                        using (SqliteCommand command = _connection.CreateCommand())
                        {
                            command.CommandText = File.ReadAllText(script);
                            command.ExecuteNonQuery();
                        }
                    }
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Compare two texts as dates and times when both are such, as the company database
        /// compares a datetime with a text (month before day), else as texts
        /// </summary>
        private static int CompareDateTimes(string x, string y)
        {
            DateTime dx, dy;
            if (DateTime.TryParse(x, CultureInfo.InvariantCulture, DateTimeStyles.None, out dx) && DateTime.TryParse(y, CultureInfo.InvariantCulture, DateTimeStyles.None, out dy))
            {
                return dx.CompareTo(dy);
            }
            return string.CompareOrdinal(x, y);
        }

        public DBLink OpenDBLink(DBLinkType type, DBLinkFlags flags)
        {
            return new DBLink(this, _connection);
        }

        public void Close()
        {
            _connection?.Dispose();
            _connection = null;
        }

        /// <summary>
        /// Put the message into Errors and give the exception to throw
        /// </summary>
        internal Exception Fail(string message)
        {
            Errors.Put(message);
            return new InvalidOperationException(message);
        }
    }

    public class DBLink
    {
        internal Session Session { get; }
        internal SqliteConnection Connection { get; }

        internal DBLink(Session session, SqliteConnection connection)
        {
            Session = session;
            Connection = connection;
        }

        /// <summary>
        /// A view by its ID: CS0120 runs SQL, the others stand on the table that SAGEVIEWS names
        /// </summary>
        public View OpenView(string viewId)
        {
            if (viewId == View.QUERY_VIEW)
            {
                return new View(this, viewId, null);
            }
            using (SqliteCommand command = Connection.CreateCommand())
            {
                command.CommandText = "SELECT TABLENAME FROM SAGEVIEWS WHERE VIEWID = $id";
                command.Parameters.AddWithValue("$id", viewId);
                string table = command.ExecuteScalar() as string;
                if (table == null)
                {
                    throw Session.Fail(string.Format("Error occurred when opening view {0}.", viewId));
                }
                return new View(this, viewId, table);
            }
        }
    }
}
