// Stand-in for the Sage 300 .NET view API (ACCPAC.Advantage): a view over one table of the company
// database (or, for CS0120, over the rows of an SQL query), with its current record, its browse and
// its composition with header and detail views.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ACCPAC.Advantage.Types;
using Microsoft.Data.Sqlite;

namespace ACCPAC.Advantage.Types
{
    public enum ViewFieldType { Char, Date, Time, Int, Long, Decimal }
}

namespace ACCPAC.Advantage
{
    public class View
    {
        /// <summary>
        /// The view that runs the SQL given to Browse
        /// </summary>
        internal const string QUERY_VIEW = "CS0120";

        private readonly DBLink _link;
        private readonly string _table;
        private readonly string _parentViewId;
        private readonly string _numberField;
        private readonly string _numberPrefix;
        private readonly List<View> _composed = new List<View>();
        private List<object[]> _rows = new List<object[]>();
        private int _position = -1;
        private string _filter = string.Empty;

        public string ViewID { get; }
        public ViewFields Fields { get; private set; }
        public int Order { get; set; }

        internal View(DBLink link, string viewId, string table)
        {
            _link = link;
            ViewID = viewId;
            _table = table;
            Fields = new ViewFields(this, new List<ViewField>());
            if (table == null)
            {
                return;
            }
            using (SqliteCommand command = Command("SELECT PARENTVIEW, NUMBERFIELD, NUMBERPREFIX FROM SAGEVIEWS WHERE VIEWID = $0", viewId))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                reader.Read();
                _parentViewId = reader.IsDBNull(0) ? null : reader.GetString(0);
                _numberField = reader.IsDBNull(1) ? null : reader.GetString(1);
                _numberPrefix = reader.IsDBNull(2) ? string.Empty : reader.GetString(2);
            }
            List<ViewField> fields = new List<ViewField>();
            using (SqliteCommand command = Command("SELECT name, type, pk FROM pragma_table_info($0)", table))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    fields.Add(new ViewField(this, reader.GetString(0), TypeOf(reader.GetString(1)), reader.GetInt32(2)));
                }
            }
            Fields = new ViewFields(this, fields);
            RecordClear();
        }

        internal Session Session => _link.Session;

        private View Parent => _composed.FirstOrDefault(v => v.ViewID == _parentViewId);

        private List<ViewField> KeyFields => Fields.All.Where(f => f.KeyIndex > 0).OrderBy(f => f.KeyIndex).ToList();

        /// <summary>
        /// True when a record with the key values of the current record is in the table
        /// </summary>
        public bool Exists => _table != null && FindByKey() != null;

        public void Browse(string filter, bool ascending)
        {
            _filter = filter;
            if (_table == null)
            {
                BrowseQuery(filter);
                return;
            }
            List<object> values = new List<object>();
            List<string> clauses = new List<string>();
            View parent = Parent;
            if (parent != null)
            {
                foreach (ViewField key in parent.KeyFields.Where(k => Fields.Find(k.Name) != null))
                {
                    clauses.Add(string.Format("[{0}] = ${1}", key.Name, values.Count));
                    values.Add(key.Stored);
                }
            }
            if (!string.IsNullOrWhiteSpace(filter))
            {
                clauses.Add("(" + SageFilter.ToSql(filter, name => Fields.FieldByName(name).Name, values) + ")");
            }
            string order = string.Join(", ", KeyFields.Select(f => "[" + f.Name + "]" + (ascending ? "" : " DESC")));
            string sql = string.Format("SELECT * FROM [{0}]{1}{2}", _table,
                clauses.Count > 0 ? " WHERE " + string.Join(" AND ", clauses) : "",
                order.Length > 0 ? " ORDER BY " + order : "");
            _rows = ReadRows(Command(sql, values.ToArray()), null);
            _position = -1;
        }

        /// <summary>
        /// The lockRecord argument is ignored in this stub, unlike Sage 300, where true locks the
        /// record that is fetched.
        /// </summary>
        public bool Fetch(bool lockRecord) => GoNext();

        /// <summary>
        /// The first record that the last Browse filter selects
        /// </summary>
        public bool GoTop()
        {
            Browse(_filter, true);
            return GoNext();
        }

        public bool GoNext()
        {
            if (_position + 1 >= _rows.Count)
            {
                _position = _rows.Count;
                return false;
            }
            _position++;
            Load(_rows[_position]);
            return true;
        }

        /// <summary>
        /// Read the record whose key fields hold the values set; the key is the one that Order
        /// names: 0 the table's primary key, n the columns of its index TABLE_KEYn
        /// </summary>
        public bool Read(bool lockRecord)
        {
            // The lockRecord argument is ignored in this stub, unlike Sage 300, where true locks
            // the record that is read.
            object[] row = FindByKey(OrderKeyFields());
            if (row == null)
            {
                return false;
            }
            Load(row);
            return true;
        }

        public void Insert()
        {
            TakeParentKeys();
            if (FindByKey() != null)
            {
                throw Fail(string.Format("{0}: record already exists.", ViewID));
            }
            if (_numberField != null && string.IsNullOrEmpty(Fields.FieldByName(_numberField).Value.ToString()))
            {
                long count = (long)Command(string.Format("SELECT COUNT(*) FROM [{0}]", _table)).ExecuteScalar();
                Fields.FieldByName(_numberField).Stored = _numberPrefix + (count + 1).ToString("D6");
            }
            List<ViewField> fields = Fields.All;
            string sql = string.Format("INSERT INTO [{0}] ({1}) VALUES ({2})", _table,
                string.Join(", ", fields.Select(f => "[" + f.Name + "]")),
                string.Join(", ", fields.Select((f, i) => "$" + i)));
            Command(sql, fields.Select(f => f.Stored).ToArray()).ExecuteNonQuery();
        }

        public void Update()
        {
            List<ViewField> keys = KeyFields;
            List<ViewField> fields = Fields.All.Where(f => f.KeyIndex == 0).ToList();
            List<object> values = fields.Select(f => f.Stored).Concat(keys.Select(k => k.Stored)).ToList();
            string sql = string.Format("UPDATE [{0}] SET {1} WHERE {2}", _table,
                string.Join(", ", fields.Select((f, i) => string.Format("[{0}] = ${1}", f.Name, i))),
                string.Join(" AND ", keys.Select((k, i) => string.Format("[{0}] = ${1}", k.Name, fields.Count + i))));
            if (fields.Count == 0 || Command(sql, values.ToArray()).ExecuteNonQuery() == 0)
            {
                throw Fail(string.Format("{0}: record does not exist.", ViewID));
            }
        }

        public void Delete()
        {
            if (Command(string.Format("DELETE FROM [{0}] WHERE {1}", _table, KeyClause()), KeyFields.Select(k => k.Stored).ToArray()).ExecuteNonQuery() == 0)
            {
                throw Fail(string.Format("{0}: record does not exist.", ViewID));
            }
        }

        /// <summary>
        /// Drop what is pending: a header that was never inserted loses the detail lines loaded for
        /// it, and the current record is cleared
        /// </summary>
        public void Cancel()
        {
            if (_table != null && FindByKey() == null)
            {
                DropDetails(this);
            }
            RecordClear();
        }

        /// <summary>
        /// Delete the lines, and their own details, that the details of this view hold under the
        /// header's current key
        /// </summary>
        private void DropDetails(View header)
        {
            foreach (View detail in _composed.Where(v => v.Parent == this))
            {
                detail.Command(string.Format("DELETE FROM [{0}] WHERE {1}", detail._table, header.KeyClause()), header.KeyFields.Select(k => k.Stored).ToArray()).ExecuteNonQuery();
                detail.DropDetails(header);
            }
        }

        public void Init() => RecordGenerate(false);

        public void RecordClear()
        {
            foreach (ViewField field in Fields.All)
            {
                field.Stored = field.Type == ViewFieldType.Char ? (object)string.Empty : 0L;
            }
            TakeParentKeys();
        }

        /// <summary>
        /// Start a new record: the keys of the current header, and the next free number in the last
        /// integer key field (a header drops the lines left under that number)
        /// </summary>
        public void RecordGenerate(bool insert)
        {
            RecordClear();
            TakeParentKeys();
            View parent = Parent;
            List<ViewField> shared = parent == null ? new List<ViewField>() : KeyFields.Where(k => parent.KeyFields.Any(p => p.Name == k.Name)).ToList();
            ViewField counter = KeyFields.LastOrDefault();
            if (counter != null && counter.Type != ViewFieldType.Char && !shared.Contains(counter))
            {
                string sql = string.Format("SELECT COALESCE(MAX([{0}]), 0) + 1 FROM [{1}]{2}", counter.Name, _table,
                    shared.Count > 0 ? " WHERE " + string.Join(" AND ", shared.Select((k, i) => string.Format("[{0}] = ${1}", k.Name, i))) : "");
                counter.Stored = Convert.ToInt64(Command(sql, shared.Select(k => k.Stored).ToArray()).ExecuteScalar());
                if (parent == null)
                {
                    // lines left under this number belong to a header that was never inserted
                    DropDetails(this);
                }
            }
            if (insert)
            {
                Insert();
            }
        }

        public void RecordCreate(ViewRecordCreate mode) => RecordGenerate(mode == ViewRecordCreate.Insert);

        /// <summary>
        /// The option is ignored in this stub, unlike Sage 300, where InternalSet sets an internal
        /// option of the view.
        /// </summary>
        public void InternalSet(int option)
        {
        }

        public void Compose(View[] views)
        {
            foreach (View view in views.Where(v => v != null))
            {
                if (!_composed.Contains(view))
                {
                    _composed.Add(view);
                }
                if (!view._composed.Contains(this))
                {
                    view._composed.Add(this);
                }
            }
        }

        /// <summary>
        /// Only the document loads: a shipment header given ORDNUMBER loads the order's lines, the
        /// receipt functions with FUNCTION 4 load the lines of the purchase order LOADPORNUM, the
        /// invoice functions with FUNCTION 9 the lines of the receipt LOADRCPNUM, or with FUNCTION 12
        /// those of the receipts listed in PO0438
        /// </summary>
        public void Process()
        {
            switch (ViewID)
            {
                case "OE0692":
                    Load("OE0520", "ORDNUMBER", Value("ORDNUMBER"), "OE0500", this, "OE0691");
                    break;
                case "PO0699":
                    if (Value("FUNCTION") == "4")
                    {
                        Load("PO0620", "PONUMBER", Value("LOADPORNUM"), "PO0630", Find("PO0700"), "PO0710");
                    }
                    break;
                case "PO0419":
                    if (Value("FUNCTION") == "9")
                    {
                        Load("PO0700", "RCPNUMBER", Value("LOADRCPNUM"), "PO0710", Find("PO0420"), "PO0430");
                    }
                    else if (Value("FUNCTION") == "12")
                    {
                        View receipts = Find("PO0438");
                        receipts.Browse(string.Empty, true);
                        List<string> numbers = new List<string>();
                        while (receipts.Fetch(false))
                        {
                            numbers.Add(receipts.Value("RCPNUMBER"));
                        }
                        foreach (string number in numbers)
                        {
                            Load("PO0700", "RCPNUMBER", number, "PO0710", Find("PO0420"), "PO0430");
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Copy the lines of the source document whose match field holds the value into the detail
        /// view of the target header, field by field of the same name; the target header takes
        /// the source header's fields that it leaves empty
        /// </summary>
        private void Load(string sourceViewId, string matchField, string matchValue, string sourceDetailViewId, View target, string targetDetailViewId)
        {
            if (string.IsNullOrEmpty(matchValue))
            {
                return;
            }
            View source = _link.OpenView(sourceViewId);
            source.Browse(string.Format("{0} = \"{1}\"", matchField, matchValue.Replace("\"", "\"\"")), true);
            if (!source.Fetch(false))
            {
                throw Fail(string.Format("{0}: {1} {2} does not exist.", sourceViewId, matchField, matchValue));
            }
            View detail = target.Find(targetDetailViewId);
            detail.Browse(string.Empty, true);
            if (sourceViewId == "OE0520" && detail.Fetch(false))
            {
                return;
            }
            foreach (ViewField field in target.Fields.All.Where(f => f.KeyIndex == 0 && (f.Value.ToString() == string.Empty || f.Value.ToString() == "0")))
            {
                ViewField from = source.Fields.Find(field.Name);
                if (from != null)
                {
                    field.SetValue(from.Value, false);
                }
            }
            View lines = _link.OpenView(sourceDetailViewId);
            lines.Compose(new[] { source });
            lines.Browse(string.Empty, true);
            while (lines.Fetch(false))
            {
                detail.RecordGenerate(false);
                foreach (ViewField field in detail.Fields.All.Where(f => f.KeyIndex == 0))
                {
                    ViewField from = lines.Fields.Find(field.Name);
                    if (from != null)
                    {
                        field.SetValue(from.Value, false);
                    }
                }
                detail.Insert();
            }
        }

        /// <summary>
        /// A view composed with this one, or with one composed with it
        /// </summary>
        private View Find(string viewId)
        {
            return _composed.FirstOrDefault(v => v.ViewID == viewId)
                   ?? _composed.SelectMany(v => v._composed).FirstOrDefault(v => v.ViewID == viewId);
        }

        private string Value(string name) => Fields.FieldByName(name).Value.ToString();

        private void TakeParentKeys()
        {
            View parent = Parent;
            if (parent == null)
            {
                return;
            }
            foreach (ViewField key in parent.KeyFields)
            {
                ViewField mine = Fields.Find(key.Name);
                if (mine != null)
                {
                    mine.Stored = key.Stored;
                }
            }
        }

        private string KeyClause() => string.Join(" AND ", KeyFields.Select((k, i) => string.Format("[{0}] = ${1}", k.Name, i)));

        private object[] FindByKey() => FindByKey(KeyFields);

        private object[] FindByKey(List<ViewField> keys)
        {
            string clause = string.Join(" AND ", keys.Select((k, i) => string.Format("[{0}] = ${1}", k.Name, i)));
            List<object[]> rows = ReadRows(Command(string.Format("SELECT * FROM [{0}] WHERE {1}", _table, clause), keys.Select(k => k.Stored).ToArray()), null);
            return rows.FirstOrDefault();
        }

        private List<ViewField> OrderKeyFields()
        {
            if (Order == 0)
            {
                return KeyFields;
            }
            List<ViewField> keys = new List<ViewField>();
            using (SqliteCommand command = Command("SELECT name FROM pragma_index_info($0) ORDER BY seqno", _table + "_KEY" + Order))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    keys.Add(Fields.FieldByName(reader.GetString(0)));
                }
            }
            return keys.Count > 0 ? keys : KeyFields;
        }

        private void Load(object[] row)
        {
            List<ViewField> fields = Fields.All;
            for (int i = 0; i < fields.Count; i++)
            {
                fields[i].Stored = row[i] is DBNull || row[i] == null ? (fields[i].Type == ViewFieldType.Char ? (object)string.Empty : 0L) : row[i];
            }
        }

        /// <summary>
        /// Run the SQL of CS0120, with TOP n turned into LIMIT n and the date arithmetic below; its
        /// fields are the result's columns, named in upper case as the plug-in reads them
        /// </summary>
        private void BrowseQuery(string sql)
        {
            Match top = Regex.Match(sql, @"^\s*SELECT\s+TOP\s+(\d+)\s+", RegexOptions.IgnoreCase);
            if (top.Success)
            {
                sql = "SELECT " + sql.Substring(top.Length) + " LIMIT " + top.Groups[1].Value;
            }
            // SQL Server date arithmetic: '+' beside a text literal joins text, and a CAST AS
            // datetime compares as a date with the text it meets (collation SQLDATETIME)
            sql = Regex.Replace(sql, @"'(?:[^']|'')*'|\+(?=\s*')|(?<='\s*)\+", m => m.Value == "+" ? "||" : m.Value);
            sql = Regex.Replace(sql, @"\bAS\s+datetime\s*\)", "AS TEXT) COLLATE SQLDATETIME", RegexOptions.IgnoreCase);
            List<ViewField> fields = new List<ViewField>();
            _rows = ReadRows(Command(sql), fields);
            Fields = new ViewFields(this, fields);
            _position = -1;
        }

        private List<object[]> ReadRows(SqliteCommand command, List<ViewField> fields)
        {
            List<object[]> rows = new List<object[]>();
            try
            {
                using (command)
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                    if (fields != null)
                    {
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            List<object> samples = rows.Select(r => r[i]).Where(v => !(v is DBNull)).ToList();
                            fields.Add(new ViewField(this, reader.GetName(i).ToUpperInvariant(), samples.Count == 0 || samples.Any(v => v is string) ? ViewFieldType.Char : samples.Any(v => v is double) ? ViewFieldType.Decimal : ViewFieldType.Long, 0));
                        }
                    }
                }
            }
            catch (SqliteException ex)
            {
                throw Fail(string.Format("{0}: {1}", ViewID, ex.Message));
            }
            return rows;
        }

        private SqliteCommand Command(string sql, params object[] values)
        {
            SqliteCommand command = _link.Connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("$" + i, values[i] ?? DBNull.Value);
            }
            return command;
        }

        internal Exception Fail(string message) => Session.Fail(message);

        private static ViewFieldType TypeOf(string declared)
        {
            switch (declared.ToUpperInvariant())
            {
                case "DATE":
                    return ViewFieldType.Date;
                case "INTEGER":
                    return ViewFieldType.Long;
                case "SMALLINT":
                    return ViewFieldType.Int;
                case "DECIMAL":
                    return ViewFieldType.Decimal;
                default:
                    return ViewFieldType.Char;
            }
        }
    }

    public class ViewFields
    {
        private readonly View _view;
        private readonly List<ViewField> _fields;
        private readonly Dictionary<string, ViewField> _byName;

        internal ViewFields(View view, List<ViewField> fields)
        {
            _view = view;
            _fields = fields;
            _byName = new Dictionary<string, ViewField>(StringComparer.OrdinalIgnoreCase);
            foreach (ViewField field in fields)
            {
                _byName[field.Name] = field;
            }
        }

        internal List<ViewField> All => _fields;

        public int Count => _fields.Count;

        public ViewField this[int index] => _fields[index];

        public ViewField FieldByName(string name)
        {
            ViewField field = Find(name);
            if (field == null)
            {
                throw _view.Fail(string.Format("{0}: field {1} does not exist.", _view.ViewID, name));
            }
            return field;
        }

        internal ViewField Find(string name)
        {
            ViewField field;
            return name != null && _byName.TryGetValue(name, out field) ? field : null;
        }
    }

    public class ViewField
    {
        private readonly View _view;

        internal ViewField(View view, string name, ViewFieldType type, int keyIndex)
        {
            _view = view;
            Name = name;
            Type = type;
            KeyIndex = keyIndex;
        }

        public string Name { get; }
        public ViewFieldType Type { get; }

        /// <summary>
        /// The field's place in the table's key, 0 when it is no key field
        /// </summary>
        internal int KeyIndex { get; }

        /// <summary>
        /// The value as the table keeps it: text, a whole number or a double
        /// </summary>
        internal object Stored { get; set; }

        public object Value
        {
            get
            {
                switch (Type)
                {
                    case ViewFieldType.Char:
                        return Convert.ToString(Stored, CultureInfo.InvariantCulture);
                    case ViewFieldType.Decimal:
                        return Convert.ToDecimal(Stored, CultureInfo.InvariantCulture);
                    default:
                        return Convert.ToInt32(Stored, CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// Set the value, converted to the field's type; a field given as the value gives its value
        /// </summary>
        public void SetValue(object value, bool verify)
        {
            // The verify argument is ignored in this stub, unlike Sage 300, where true has the
            // view validate the field's new value.
            if (value is ViewField field)
            {
                value = field.Value;
            }
            if (value is Enum)
            {
                value = Convert.ToInt64(value, CultureInfo.InvariantCulture);
            }
            try
            {
                Stored = ToStored(value);
            }
            catch (FormatException)
            {
                throw _view.Fail(string.Format("{0}: '{1}' is no valid value of field {2}.", _view.ViewID, value, Name));
            }
        }

        private object ToStored(object value)
        {
            string text = Convert.ToString(value, CultureInfo.InvariantCulture)?.Trim() ?? string.Empty;
            switch (Type)
            {
                case ViewFieldType.Char:
                    return Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
                case ViewFieldType.Decimal:
                    return text.Length == 0 ? 0d : (double)decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
                case ViewFieldType.Date:
                    return text.Length == 0 ? 0L : long.Parse(text.Length > 8 && !text.All(char.IsDigit)
                        ? DateTime.Parse(text, CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture)
                        : text.Replace("-", string.Empty), CultureInfo.InvariantCulture);
                default:
                    return text.Length == 0 ? 0L : (long)decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
        }
    }
}
