/*
 * Supplies two orderings for SQLChangeElem items. One groups changes by change type, then object
 * GUID, then time. The other orders them only by time for reporting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EllaVanLib;
using EllaVanLib.DataBase.SQLCR;

namespace SQLCRLib.SQLSnapshot
{
    public class SQLChangeCompare : IComparer<SQLChangeElem>
    {
        #region IComparer<SQLChangeElem> Members

        public int Compare(SQLChangeElem sqlce1, SQLChangeElem sqlce2)
        {
            int compareResult;
            // The enum values are compared by their names as strings, so types sort alphabetically
            // rather than by numeric value.
            compareResult = sqlce1.ctChangeType.ToString().CompareTo(sqlce2.ctChangeType.ToString());
            if (compareResult == 0)
                compareResult = sqlce1.strObjectGuid.CompareTo(sqlce2.strObjectGuid);
            if (compareResult == 0)
                compareResult = sqlce1.when.CompareTo(sqlce2.when);
            return compareResult;
        }

        #endregion
    }

    public class SQLChangeCompareToReport : IComparer<SQLChangeElem>
    {
        #region IComparer<SQLChangeElem> Members

        public int Compare(SQLChangeElem sqlce1, SQLChangeElem sqlce2)
        {
            // Elements with equal times compare as equal, so an unstable sort such as List.Sort
            // may leave them in any order.
            return DateTime.Compare(sqlce1.when, sqlce2.when);
        }

        #endregion
    }
}
