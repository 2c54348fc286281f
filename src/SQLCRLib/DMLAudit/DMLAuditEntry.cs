/*
 * Holds one audited data change: when, what kind, which modification, who and from which
 * workstation and application, the database, table, column and key, the before and after values
 * and a row count. Its fields are set once by the constructor and only read afterwards. ToString
 * writes it as one tab-separated line of 13 fields, and the explicit string-to-entry operator
 * parses such a line back. ToSQLChangeDetails builds the report detail, and ToSQLChangeElem wraps
 * that detail in a change element addressed by the database, table and key.
 */
using System;
using EllaVanLib;
using EllaVanLib.DataBase;
using EllaVanLib.DataBase.SQLCR;

namespace SQLCRLib.DMLAudit
{
    public class DMLAuditEntry
    {
        private readonly DateTime dt;
        private readonly ChangeType ct;
        private readonly Guid mid;
        private readonly string who;
        private readonly string workstation;
        private readonly string application;
        private readonly string database;
        private readonly string table;
        private readonly string column;
        private readonly string key;
        private readonly string old;
        private readonly string nw;
        private readonly int cnt;

        public DMLAuditEntry(DateTime changeTime, ChangeType changeType,
            Guid modificationID, string who, string workstation, string application,
            string dataBaseName, string tableName, string columnName, string primaryKeyName,
            string beforeValue, string afterValue, int rowsCount
            )
        {
            this.dt = changeTime;
            this.ct = changeType;
            this.mid = modificationID;
            this.who = who;
            this.workstation = workstation;
            this.application = application;
            this.database = dataBaseName;
            this.table = tableName;
            this.column = columnName;
            this.key = primaryKeyName;
            this.old = beforeValue;
            this.nw = afterValue;
            this.cnt = rowsCount;
        }

        public DateTime ChangeTime
        {
            get { return dt; }
        }

        public ChangeType ChangeType
        {
            get { return ct; }
        }

        public Guid ModificationID
        {
            get { return mid; }
        }

        public string Who
        {
            get { return who; }
        }

        public string Workstation
        {
            get { return workstation; }
        }

        public string Application
        {
            get { return application; }
        }

        public string DataBaseName
        {
            get { return database; }
        }

        public string TableName
        {
            get { return table; }
        }

        public string ColumnName
        {
            get { return column; }
        }

        public string PrimaryKeyName
        {
            get { return key; }
        }

        public string BeforeValue
        {
            get { return old; }
        }

        public string AfterValue
        {
            get { return nw; }
        }

        public int RowsCount
        {
            get { return cnt; }
        }

        /// <summary>
        /// Fields appear in constructor order, with the change type written as its integer value;
        /// the string-to-entry operator below reads exactly this layout by position.
        /// </summary>
        public override string ToString()
        {
            // Text fields are escaped so embedded tabs or line breaks cannot split the line; the
            // time is written in the round-trip format, so it keeps its fractions of a second.
            return string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t{12}",
                ChangeTime.ToString("o"),
                (int)ChangeType,
                ModificationID.ToString(),
                AD_Utils.EscapeString(Who),
                AD_Utils.EscapeString(Workstation),
                AD_Utils.EscapeString(Application),
                AD_Utils.EscapeString(DataBaseName),
                AD_Utils.EscapeString(TableName),
                AD_Utils.EscapeString(ColumnName),
                AD_Utils.EscapeString(PrimaryKeyName),
                AD_Utils.EscapeString(BeforeValue),
                AD_Utils.EscapeString(AfterValue),
                RowsCount.ToString());
        }

        /// <summary>
        /// A null entry makes obj.ToString() throw NullReferenceException.
        /// </summary>
        public static explicit operator string(DMLAuditEntry obj)
        {
            return obj.ToString();
        }

        public static explicit operator DMLAuditEntry(string obj)
        {
            // Trim strips a trailing line break; the first field (a time) and the last (a number)
            // are never empty, so trimming cannot remove a tab between fields.
            string[] parts = obj.Trim().Split('\t');
            // Twelve tabs give 13 parts; escaped text cannot hold a tab, so any other count means
            // the line is damaged.
            if (parts.Length != 13)
                throw new Exception(string.Format("Log entry \"{0}\" is corrupted", obj));

            // The integer cast to ChangeType accepts any number without checking it against the
            // enum; bad number or Guid text throws from Convert or the Guid constructor instead of
            // the corrupted-entry exception.
            DMLAuditEntry res = new DMLAuditEntry(Convert.ToDateTime(parts[0]),
                (ChangeType)Convert.ToInt32(parts[1]),
                new Guid(parts[2]),
                AD_Utils.UnescapeString(parts[3]),
                AD_Utils.UnescapeString(parts[4]),
                AD_Utils.UnescapeString(parts[5]),
                AD_Utils.UnescapeString(parts[6]),
                AD_Utils.UnescapeString(parts[7]),
                AD_Utils.UnescapeString(parts[8]),
                AD_Utils.UnescapeString(parts[9]),
                AD_Utils.UnescapeString(parts[10]),
                AD_Utils.UnescapeString(parts[11]),
                Convert.ToInt32(parts[12]));
                
            return res;
        }

        public SQLChangeElem ToSQLChangeElem()
        {
            SQLChangeElem res = new SQLChangeElem();
            res.arrDetails.Add(ToSQLChangeDetails());
            res.ctChangeType = this.ChangeType;
            // Object GUID and object path both get the same database.table[:key] text.
            res.strObjectGuid = ObjectPath;
            res.strObjectPath = res.strObjectGuid;
            res.strObjectType = "Table";
            res.when = this.ChangeTime;
            res.who = this.Who;
            res.Workstation = this.Workstation;
            return res;
        }

        public SQLChangeDetails ToSQLChangeDetails()
        {
            SQLChangeDetails res = new SQLChangeDetails();
            res.bMulti = false;
            // MaybeWriteAccess is chosen for a row-level entry (no column), or for a non-delete
            // change missing its before or after value; for example, an Update on column Price
            // from "" to "5" gives MaybeWriteAccess, while a Delete on Price from "5" to "" gives
            // WriteAccess.
            res.ReportChangeType = (string.IsNullOrEmpty(this.ColumnName) ||
                                   (this.ChangeType != ChangeType.Delete && (
                                        string.IsNullOrEmpty(this.BeforeValue) ||
                                        string.IsNullOrEmpty(this.AfterValue))))
                ? ReportChangeType.MaybeWriteAccess
                : ReportChangeType.WriteAccess;
            // Without a column the new value carries the row count, so RowsCount 3 yields "3" with
            // the property name "RowsCount".
            res.strNewVal = string.IsNullOrEmpty(this.ColumnName) ? this.RowsCount.ToString() : this.AfterValue;
            res.strOldVal = this.BeforeValue;
            res.strPropName = string.IsNullOrEmpty(this.ColumnName) ? "RowsCount" : string.Format("Data in the [{0}] column", this.ColumnName);
            res.when = this.ChangeTime;
            res.who = this.Who;
            return res;
        }

        private string ObjectPath
        {
            get
            {
                // With DataBaseName "Sales", TableName "Orders" and key "Id" this gives
                // "Sales.Orders:Id"; an empty key gives "Sales.Orders".
                if (!string.IsNullOrEmpty(PrimaryKeyName))
                    return string.Format("{0}.{1}:{2}", DataBaseName, TableName, PrimaryKeyName);
                else
                    return string.Format("{0}.{1}", DataBaseName, TableName);
            }
        }
    }
}
