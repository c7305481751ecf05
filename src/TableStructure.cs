using System.Collections.Generic;

namespace BrateVex.Platform.BSPSage300
{
    /// <summary>
    /// One table of an import document tree: its table name, its view ID, the key fields that
    /// join it to its parent and the child tables below it
    /// </summary>
    internal class TableStructure
    {
        public string TableName { get; private set; }
        public string TableId { get; private set; }
        public List<TableStructure> ChildList { get; private set; }

        /// <summary>
        /// Key fields as the parent names them
        /// </summary>
        private readonly List<string> _lsParentKeyFields;

        /// <summary>
        /// Key fields as this table names them
        /// </summary>
        private readonly List<string> _lsChildKeyFields;

        public TableStructure(string sTableName, string sTableId)
            : this(sTableName, sTableId, new List<string>(), new List<string>(), null)
        {
        }

        public TableStructure(string sTableName, string sTableId, List<string> lsKeyFields, TableStructure parent)
            : this(sTableName, sTableId, lsKeyFields, lsKeyFields, parent)
        {
        }

        /// <summary>
        /// A table whose key fields are named otherwise in its parent: lsKeyFields names the
        /// parent's fields and lsOtherKeyFields the fields of this table, in the same order
        /// </summary>
        public TableStructure(string sTableName, string sTableId, List<string> lsKeyFields, List<string> lsOtherKeyFields, TableStructure parent)
        {
            TableName = sTableName;
            TableId = sTableId;
            ChildList = new List<TableStructure>();
            _lsParentKeyFields = lsKeyFields;
            _lsChildKeyFields = lsOtherKeyFields;
        }

        /// <summary>
        /// The key fields shared with the parent, each as "parentField~childField"
        /// </summary>
        public List<string> getSharedKeys()
        {
            List<string> lsSharedKeys = new List<string>();
            for (int i = 0; i < _lsParentKeyFields.Count; i++)
            {
                lsSharedKeys.Add(string.Format("{0}~{1}", _lsParentKeyFields[i], _lsChildKeyFields[i]));
            }
            return lsSharedKeys;
        }
    }
}
