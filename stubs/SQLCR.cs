// Stand-in for the maker's change model (EllaVanLib.DataBase.SQLCR), which cannot be had here.
// Only the types and members SQLCRLib uses to describe collected SQL changes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace EllaVanLib.DataBase.SQLCR
{
    /// <summary>
    /// The kind of a change. Delete is the DML delete that the audit triggers store as a number.
    /// </summary>
    public enum ChangeType
    {
        Other,
        Created,
        Deleted,
        Modified,
        ADDED,
        Delete
    }

    /// <summary>
    /// How one property change is shown in a report.
    /// </summary>
    public enum ReportChangeType
    {
        Modified,
        ActionListItemAdd,
        WriteAccess,
        MaybeWriteAccess
    }

    /// <summary>
    /// One changed object: one row of the change report, with its changed properties in arrDetails.
    /// </summary>
    [Serializable]
    public class SQLChangeElem
    {
        public ChangeType ctChangeType;
        public string strObjectGuid;
        public string strObjectPath;
        public string strObjectType;
        public string ObjectId;
        public DateTime when;
        public string WhenChanged;
        public string who;
        public string Workstation;
        public string SecurityDescriptor;
        /// <summary>
        /// Holds SQLChangeDetails.
        /// </summary>
        public ArrayList arrDetails = new ArrayList();
    }

    /// <summary>
    /// One changed property of a SQLChangeElem.
    /// </summary>
    [Serializable]
    public class SQLChangeDetails
    {
        public bool bMulti;
        public ReportChangeType ReportChangeType;
        public string strPropName;
        public string strOldVal;
        public string strOldVal_Full;
        public string strNewVal;
        public DateTime when;
        public string WhenChanged;
        public string who;
    }

    /// <summary>
    /// The collected changes kept in a change file.
    /// </summary>
    [Serializable]
    public class SQLObjects
    {
        public List<SQLChangeElem> sql_changes = new List<SQLChangeElem>();
    }

    /// <summary>
    /// One event of a trace log record; when stays text as the log holds it.
    /// </summary>
    public class SQLTraceEvent
    {
        public string strObjectGuid;
        public string strObjectPath;
        public string strObjectType;
        public ChangeType ctChangeType;
        public string who;
        public string when;
        public string details;
        public string workstation;

        /// <summary>
        /// Added, Removed and Modified, in any case, give Created, Deleted and Modified; any other
        /// action is Other.
        /// </summary>
        public void SetType(string action)
        {
            switch ((action ?? string.Empty).ToLowerInvariant())
            {
                case "added":
                    ctChangeType = ChangeType.Created;
                    break;
                case "removed":
                    ctChangeType = ChangeType.Deleted;
                    break;
                case "modified":
                    ctChangeType = ChangeType.Modified;
                    break;
                default:
                    ctChangeType = ChangeType.Other;
                    break;
            }
        }
    }
}
