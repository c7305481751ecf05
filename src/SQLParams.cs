using System.Collections.Generic;
using System.Linq;

namespace BrateVex.Platform.BSPSage300
{
    /// <summary>
    /// The parts of a SELECT that is run through the CS0120 view: a table, its columns and the
    /// where clauses, joined with AND. Empty clauses are left out.
    /// </summary>
    internal class SQLParams
    {
        private readonly string _sTableName;
        private readonly List<string> _lsFields;
        private readonly List<string> _lsWhereClauses;

        public SQLParams(string sTableName, List<string> lsFields, List<string> lsWhereClauses)
        {
            _sTableName = sTableName;
            _lsFields = lsFields;
            _lsWhereClauses = lsWhereClauses;
        }

        /// <summary>
        /// Build the SELECT statement
        /// </summary>
        public string getSQL()
        {
            string sSQL = string.Format("SELECT {0} FROM {1}", string.Join(", ", _lsFields), _sTableName);
            List<string> lsClauses = _lsWhereClauses.Where(c => !string.IsNullOrWhiteSpace(c)).ToList();
            if (lsClauses.Count > 0)
            {
                sSQL += " WHERE " + string.Join(" AND ", lsClauses);
            }
            return sSQL;
        }
    }
}
