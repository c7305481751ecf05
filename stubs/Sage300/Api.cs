// Stand-in for the Sage 300 .NET view API (ACCPAC.Advantage): surface only, filled in by the SQLite stand-in.
using System;
using System.Collections.Generic;
using ACCPAC.Advantage.Types;

namespace ACCPAC.Advantage.Types
{
    public enum ViewFieldType { Char, Time, Date, Int, Long, Decimal, Real, Bool }
}

namespace ACCPAC.Advantage
{
    public enum ViewRecordCreate { Insert, DelayKey, NoInsert }

    public class Session
    {
        public Errors Errors { get; } = new Errors();
        public void Init(string objectHandle, string appId, string programName, string appVersion) => throw new NotImplementedException();
        public void Open(string userId, string password, string companyId, DateTime sessionDate, int flags) => throw new NotImplementedException();
        public DBLink OpenDBLink(DBLinkType type, DBLinkFlags flags) => throw new NotImplementedException();
        public bool IsOpened => throw new NotImplementedException();
        public void Close() => throw new NotImplementedException();
    }

    public enum DBLinkType { Company, System }
    [Flags] public enum DBLinkFlags { ReadWrite = 0, ReadOnly = 1 }

    public class Error { public string Message { get; set; } }

    public class Errors
    {
        private readonly List<Error> _list = new List<Error>();
        public int Count => _list.Count;
        public Error this[int index] => _list[index];
        public void Clear() => _list.Clear();
        internal void Put(string message) => _list.Add(new Error { Message = message });
    }

    public class DBLink
    {
        public View OpenView(string viewId) => throw new NotImplementedException();
    }

    public class View
    {
        public string ViewID { get; }
        public ViewFields Fields { get; }
        public int Order { get; set; }
        public bool Exists => throw new NotImplementedException();
        public void Browse(string filter, bool ascending) => throw new NotImplementedException();
        public bool Fetch(bool lockRecord) => throw new NotImplementedException();
        public bool Read(bool lockRecord) => throw new NotImplementedException();
        public bool GoTop() => throw new NotImplementedException();
        public bool GoNext() => throw new NotImplementedException();
        public void Insert() => throw new NotImplementedException();
        public void Update() => throw new NotImplementedException();
        public void Delete() => throw new NotImplementedException();
        public void Process() => throw new NotImplementedException();
        public void Cancel() => throw new NotImplementedException();
        public void Init() => throw new NotImplementedException();
        public void RecordClear() => throw new NotImplementedException();
        public void RecordGenerate(bool insert) => throw new NotImplementedException();
        public void RecordCreate(ViewRecordCreate mode) => throw new NotImplementedException();
        public void InternalSet(int option) { }
        public void Compose(View[] views) => throw new NotImplementedException();
    }

    public class ViewFields
    {
        public int Count => throw new NotImplementedException();
        public ViewField this[int index] => throw new NotImplementedException();
        public ViewField FieldByName(string name) => throw new NotImplementedException();
    }

    public class Field
    {
        public string Name { get; }
        public ViewFieldType Type { get; }
        public object Value => throw new NotImplementedException();
        public void SetValue(object value, bool verify) => throw new NotImplementedException();
    }

    public class ViewField : Field
    {
    }
}
