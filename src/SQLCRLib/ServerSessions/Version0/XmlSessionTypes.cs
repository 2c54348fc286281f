/*
 * Settings types for DML auditing and reporting. DMLAuditInfo holds two file names that never read
 * as null. DMLAuditTrigger describes one table: database, schema, name, columns and primary keys.
 * It builds a trigger creation script by filling resource-string templates with per-column
 * fragments, a key match condition and an optional TOP row limit. AdvancedConfig holds a report
 * result type and an archive attach flag.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace SQLCRLib.ServerSessions.Version0
{
    public class AdvancedConfig
    {
        private ReportResultType m_ReportResultType;
        private bool m_IsArchiveAttach;

        public ReportResultType ReportResultType
        {
            get { return m_ReportResultType; }
            set { m_ReportResultType = value; }
        }

        public bool IsArchiveAttach
        {
            get { return m_IsArchiveAttach; }
            set { m_IsArchiveAttach = value; }
        }
    }

    /// <summary>
    /// Содержит занчения, относяшиеся к прочению DML
    /// </summary>
    [Serializable]
    public class DMLAuditInfo
    {
        string m_AuditFileName = string.Empty;
        string m_TriggersFileName = string.Empty;
        bool m_isAuditRemoved = false;

        public string AuditFileName
        {
            get { return m_AuditFileName; }
            // A null assignment is stored as an empty string, so readers never get null from
            // either file name.
            set { m_AuditFileName = (value == null) ? string.Empty : value; }
        }

        public string TriggersFileName
        {
            get { return m_TriggersFileName; }
            set { m_TriggersFileName = (value == null) ? string.Empty : value; }
        }

        public bool IsAuditRemoved
        {
            get { return m_isAuditRemoved; }
            set { m_isAuditRemoved = value; }
        }
    }

    /// <summary>
    /// Содержит информацию о создаваемом триггере
    /// </summary>
    [Serializable]
    public class DMLAuditTrigger
    {
        public DMLAuditTrigger(string databaseName, string tableSchemaName, string tableName)
        {
            DatabaseName = databaseName;
            TableSchemaName = tableSchemaName;
            TableName = tableName;
        }

        string m_DatabaseName = string.Empty;
        string m_TableName = string.Empty;
        string m_TableSchemaName = string.Empty;
        List<string> m_Columns = new List<string>();
        List<string> m_PKeys = new List<string>();

        /// <summary>
        /// The static constructor fills this once, and every instance shares it.
        /// </summary>
        static Dictionary<string, string> ConvertExpressions;

        static DMLAuditTrigger()
        {
            ConvertExpressions = new Dictionary<string, string>();
            ConvertExpressions.Add("equal(inserted.", "dbo.fPotencialUpdateEx(delete.");
            ConvertExpressions.Add("equal(deleted.", "dbo.fPotencialUpdateEx(delete.");
        }

        #region Properties

        /// <summary>
        /// The name is built from schema and table. For example, schema dbo and table Orders give
        /// "Ifdbo_Orders_At8".
        /// </summary>
        public string Name { get { return string.Format("If{0}_{1}_At8", TableSchemaName, TableName); } }

        public string DatabaseName
        {
            get { return m_DatabaseName; }
            set { m_DatabaseName = value; }
        }

        public string TableName
        {
            get { return m_TableName; }
            set { m_TableName = value; }
        }

        public string TableSchemaName
        {
            get { return m_TableSchemaName; }
            set { m_TableSchemaName = value; }
        }

        public List<string> Columns
        {
            get { return m_Columns; }
            set { m_Columns = value; }
        }

        public List<string> PKeys
        {
            get { return m_PKeys; }
            set { m_PKeys = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Maps the enum to a TOP clause padded with spaces. For example, Row100 gives " TOP 100 ".
        /// Any other value gives an empty string, meaning no row limit.
        /// </summary>
        string SelectRowsInsert(DMLAuditMaximumRows max)
        {
            string result=string.Empty;
            switch (max)
            {
                case DMLAuditMaximumRows.Row10: result=" TOP 10 "; break;
                case DMLAuditMaximumRows.Row100: result=" TOP 100 "; break;
                case DMLAuditMaximumRows.Row1000: result=" TOP 1000 "; break;
                default: result=string.Empty; break;
            }
            return result;
        }

        /// <summary>
        /// Uses the same mapping for the update part of the script. The result decides which limit
        /// fragments GetCreateScript appends.
        /// </summary>
        string SelectRowsUpdate(DMLAuditMaximumRows max)
        {
            string result = string.Empty;
            switch (max)
            {
                case DMLAuditMaximumRows.Row10: result = " TOP 10 "; break;
                case DMLAuditMaximumRows.Row100: result = " TOP 100 "; break;
                case DMLAuditMaximumRows.Row1000: result = " TOP 1000 "; break;
                default: result = string.Empty; break;
            }
            return result;
        }

        public string GetCreateScript(DMLAuditMaximumRows maxRows)
        {
            string script1 = string.Empty;
            string script2 = string.Empty;
            string scriptDel = string.Empty;
            string s = string.Empty;
            string s2 = string.Empty;
            string selRowsIns = SelectRowsInsert(maxRows);
            string selRowsUpdate = SelectRowsUpdate(maxRows);
            string dynJoin = string.Empty;

            // For each key column this builds three conditions. s matches deleted rows, s2 matches
            // inserted rows, and dynJoin joins dynDel to dynins. Each piece ends with a joining "
            // AND " or " and".
            foreach (string p in PKeys)
            {
                s += String.Format(@"deleted.{0}=t.{0} AND ", p);
                s2 += String.Format(@"inserted.{0}=t.{0} AND ", p);
                dynJoin += String.Format(@" dynDel.{0}=dynins.{0} and", p);
            }
            // The trailing " AND " is trimmed. For keys Id and Code, s becomes "deleted.Id=t.Id
            // AND deleted.Code=t.Code". With no keys, s becomes "1=2", which is never true, and s2
            // stays empty. dynJoin keeps its trailing " and".
            s = string.IsNullOrEmpty(s) ? "1=2" : s.Remove(s.Length - " AND ".Length);
            if (!string.IsNullOrEmpty(s2))
                s2 = s2.Remove(s2.Length - " AND ".Length);

            // Each column adds one fragment to the insert script and one to the delete script. The
            // template arguments are resource 008, the column, the deleted-row condition and the
            // TOP clause. With keys, it also adds an update fragment that uses the inserted-row
            // condition and dynJoin.
            foreach (string col in Columns)
            {
                script1 += String.Format(ResourceStrings.GetResourceString016(),
                    ResourceStrings.GetResourceString008(),
                    col,
                    s,
                    selRowsIns);

                scriptDel += String.Format(ResourceStrings.GetResourceString009(),
                    ResourceStrings.GetResourceString008(),
                    col,
                    s,
                    selRowsIns);

                if (PKeys.Count > 0)
                {
                    script2 += String.Format(ResourceStrings.GetResourceString014(),
                       ResourceStrings.GetResourceString008(),
                       col,
                       s2,
                       selRowsIns,
                       dynJoin);
                }
            }

            // With no primary keys, the per-column update fragments are never built. The whole
            // update part becomes one template that takes only resource 008.
            if (PKeys.Count == 0)
                script2 = String.Format(ResourceStrings.GetResourceString013(), ResourceStrings.GetResourceString008());

            // A row limit appends a limit template to the insert and delete parts. It is appended
            // to the update part only when keys exist. Without a limit, a keyed table gets a fixed
            // closing fragment instead. A table with no keys and no limit leaves script2 as set
            // above.
            if (!String.IsNullOrEmpty(selRowsUpdate))
            {
                script1 += String.Format(ResourceStrings.GetResourceString010(), selRowsUpdate);
                scriptDel += String.Format(ResourceStrings.GetResourceString010(), selRowsUpdate);

                if (PKeys.Count > 0)
                    script2 += String.Format(ResourceStrings.GetResourceString011(), selRowsUpdate);
            }
            else if (PKeys.Count > 0)
                script2 += ResourceStrings.GetResourceString012();

            // The outer template receives, in order: trigger name, table name, the insert, delete
            // and update parts, resource 008, schema name and database name.
            return String.Format(ResourceStrings.GetResourceString017(),
                Name,
                TableName,
                script1,
                scriptDel,
                script2,
                ResourceStrings.GetResourceString008(),
                TableSchemaName,
                DatabaseName);
        }

        #endregion Methods
    }
}
