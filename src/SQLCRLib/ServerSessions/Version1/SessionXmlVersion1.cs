/*
 * Holds the version-1 task settings and DML audit types as serializable classes, and builds the
 * script for a DML audit trigger. CTaskInfo holds scheduling flags, the server list, SMTP settings
 * and a DMLConfig; its constructor sets fixed defaults, and DefaultLoad then fills the values
 * taken from the environment. DMLAuditInfo can be converted implicitly from the Version0 type of
 * the same name. DMLAuditTrigger keeps a table's key columns and audit columns, and
 * GetCreateScript combines them with a maximum-rows choice through format strings read from
 * ResourceStrings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;
using EllaVanLib;

namespace SQLCRLib.ServerSessions.Version1
{
    /// <summary>
    /// Advanced configuration of reports generation
    /// </summary>
    [Serializable]
    public class AdvancedConfig
    {
        /// <summary>
        /// ReportResultType for current task
        /// </summary>
        private ReportResultType m_ReportResultType;
        private bool m_IsArchiveAttach = false;
        public ReportResultType ReportResultType
        {
            get { return m_ReportResultType; }
            set { m_ReportResultType = value; }
        }
		public bool IsArchiveAttach {
			get { return m_IsArchiveAttach; }
			set { m_IsArchiveAttach = value; }
		}
    }
    /// <summary>
    /// Task settings: public fields and wrapped private fields alike go through XML serialization,
    /// and the XmlElement names below keep several elements named after the private fields rather
    /// than the properties.
    /// </summary>
    [Serializable]
    public class CTaskInfo : ISMTPSettings
    {
        public bool bTaskScheduled;
        public string strDomainName;
        public bool useAdminShares;
        public ArrayList lstAdminAddrs;
        public ArrayList lstPolicyAdminAddrs;
        private int nSmtpPort;
        public List<string> ServerList = new List<string>();
        public DMLConfig DMLConfig = new DMLConfig();
        public AdvancedConfig AdvancedConfig = new AdvancedConfig();

        /// <summary>
        /// Only fixed defaults are set here; the admin address lists stay empty and the SMTP
        /// strings stay empty until DefaultLoad is called.
        /// </summary>
        public CTaskInfo()
        {
            lstAdminAddrs = new ArrayList();
            lstPolicyAdminAddrs = new ArrayList();
            bSaveToDB = true;
            bTaskScheduled = true;
            nSmtpPort = 25;
            bSaveHistory = false;
            iMonthsToSave = 24;
        }

        #region errors

        /// <summary>
        /// Static, so one error text is shared by every CTaskInfo instance rather than held per
        /// task.
        /// </summary>
        public static string strError = string.Empty;

        #endregion

        #region smtp settings

        private string strSmtpServer = string.Empty;
        private string strSmtpUser = string.Empty;
        private string strSmtpUserName = string.Empty;
        private string strSmtpPass = string.Empty;
        private bool smtpAuth;
        private bool smtpUseSSL;
        private bool useSSLImplicit;

        #endregion

        public bool bSaveHistory;
        public int iMonthsToSave;

        public bool bTopmost;
        public bool bSaveToDB;

        public string strManagmentObjectName = string.Empty;

        private string localSavePath = string.Empty;

        private static string _dumpDirCommon;

        public string LocalSavePath
        {
            get { return localSavePath; }
            set { localSavePath = value; }
        }

        /// <summary>
        /// The getter rebuilds the path on every read, so a value given to the setter is replaced
        /// the next time the property is read.
        /// </summary>
        private static string DumpDirCommon
        {
            get
            {
                // Cuts the executable path at its last backslash to drop the file name, then
                // appends a resource suffix; for example a path ending in "\tool.exe" keeps its
                // folder part only.
                _dumpDirCommon = Process.GetCurrentProcess().MainModule.FileName;
                _dumpDirCommon = _dumpDirCommon.Remove(_dumpDirCommon.LastIndexOf(@"\"));
                _dumpDirCommon += ResourceStrings.GetResourceString050();
                return _dumpDirCommon;
            }
            set { _dumpDirCommon = value; }
        }

        /// <summary>
        /// Fills domain-based defaults: the domain comes from an environment variable, is
        /// lower-cased, and also becomes the SMTP server.
        /// </summary>
        public void DefaultLoad()
        {
            strDomainName = Environment.GetEnvironmentVariable(ResourceStrings.GetResourceString052());
            if (!string.IsNullOrEmpty(strDomainName))
            {
                strDomainName = strDomainName.ToLower();
            }

            // When the variable is unset or empty, the SMTP server is left null or empty and the
            // sender becomes "none".
            strSmtpServer = strDomainName;
            if (!string.IsNullOrEmpty(strDomainName))
            {
                strSmtpUser = Environment.UserName + "@" + strDomainName;
            }
            else
            {
                strSmtpUser = "none";
            }
            LocalSavePath = DumpDirCommon;

            // Appends rather than replaces, so each further call adds the sender to both admin
            // lists again.
            lstAdminAddrs.Add(strSmtpUser);
            lstPolicyAdminAddrs.Add(strSmtpUser);
        }

        /// <summary>
        /// Extracts server list from current task
        /// </summary>
        /// <returns></returns>
        public List<string> GetServerList()
        {
            var list = ServerList;
            // Deduplicates case-insensitively; an existing key is kept when a later spelling
            // matches it, so "SRV1", "srv1", "SRV2" gives "SRV1" and "SRV2".
            var results = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            foreach (var serverInTask in list)
            {
                results[serverInTask] = 0;
            }
            return new List<string>(results.Keys);
        }

        /// <summary>
        /// Remove odd servers from task
        /// </summary>
        /// <param name="servers"></param>
        public void RemoveOddServers(List<string> servers)
        {
            // Keeps only the task servers that do not appear in the given list, compared
            // case-insensitively; ServerList {A, B, C} with servers {b} becomes {A, C}.
            List<string> results = new List<string>();
            foreach (string serverInTask in ServerList)
            {
                bool found = false;
                foreach (string currentServer in servers)
                {
                    if (serverInTask.Equals(currentServer, StringComparison.OrdinalIgnoreCase))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    results.Add(serverInTask);
                }
            }
            // Assigns a new list, so any caller still holding the old ServerList reference keeps
            // the old contents.
            ServerList = results;
        }

        #region ISMTPSettings Members

        [XmlElement(ElementName = "SmtpAuth")]
        public bool SmtpAuth
        {
            get { return smtpAuth; }
            set { smtpAuth = value; }
        }

        public string SmtpPass
        {
            get { return strSmtpPass; }
            set { strSmtpPass = value; }
        }

        /// <summary>
        /// Serialized under the field name "nSmtpPort"; the constructor default is 25.
        /// </summary>
        [XmlElement(ElementName = "nSmtpPort")]
        public int SmtpPort
        {
            get { return nSmtpPort; }
            set { nSmtpPort = value; }
        }

        [XmlElement(ElementName = "SmtpUseSSL")]
        public bool SmtpUseSSL
        {
            get { return smtpUseSSL; }
            set { smtpUseSSL = value; }
        }

        /// <summary>
        /// The sender address, stored in the same field DefaultLoad fills with user@domain or
        /// "none".
        /// </summary>
        [XmlElement(ElementName = "strSmtpUser")]
        public string SmtpUserFrom
        {
            get { return strSmtpUser; }
            set { strSmtpUser = value; }
        }

        public string SmtpUserName
        {
            get { return strSmtpUserName; }
            set { strSmtpUserName = value; }
        }

        [XmlElement(ElementName = "UseSSLImplicit")]
        public bool UseSSLImplicit {
            get { return useSSLImplicit; }
            set { useSSLImplicit = value; }
        }


        [XmlElement(ElementName = "strSmtpServer")]
        public string SmtpServer {
            get { return strSmtpServer; }
            set { strSmtpServer = value; }
        }

        #endregion

    }

    /// <summary>
    /// Describes simple column with name and expression that will be sent to the client
    /// </summary>
    [Serializable]
    public class DMLAuditColumn
    {
        /// <summary>
        /// "NULL" is the expression for columns built with a name only; both fields are readonly,
        /// so they can be set only in a constructor.
        /// </summary>
        private readonly string m_Expression = "NULL";

        private readonly string m_Name = string.Empty;

        public DMLAuditColumn(string name)
        {
            this.m_Name = name;
        }

        public DMLAuditColumn(string name, string expression)
        {
            this.m_Name = name;
            this.m_Expression = expression;
        }

        public string Name
        {
            get
            {
                return this.m_Name;
            }
        }

        public string Expression
        {
            get
            {
                return this.m_Expression;
            }
        }
    }

    /// <summary>
    /// File name of additional files that will be copied for session if DMLAudit was configured
    /// </summary>
    [Serializable]
    public class DMLAuditInfo
    {
        /// <summary>
        /// The two file name setters turn null into an empty string, so readers never see null here
        /// unless the field default changes.
        /// </summary>
        private string m_AuditFileName = string.Empty;

        private bool m_isAuditRemoved;

        private string m_TriggersFileName = string.Empty;

        public DMLAuditInfo()
        {
        }

        public string AuditFileName
        {
            get
            {
                return this.m_AuditFileName;
            }
            set
            {
                this.m_AuditFileName = (value != null ? value : string.Empty);
            }
        }

        public string TriggersFileName
        {
            get
            {
                return this.m_TriggersFileName;
            }
            set
            {
                this.m_TriggersFileName = (value != null ? value : string.Empty);
            }
        }

        public bool IsAuditRemoved
        {
            get
            {
                return this.m_isAuditRemoved;
            }
            set
            {
                this.m_isAuditRemoved = value;
            }
        }

        /// <summary>
        /// Copies the three values through the setters, so a null file name in the old object
        /// becomes empty; a null argument fails when its first property is read.
        /// </summary>
        public static implicit operator DMLAuditInfo(Version0.DMLAuditInfo old)
        {
            var newInstance = new DMLAuditInfo();
            newInstance.AuditFileName = old.AuditFileName;
            newInstance.IsAuditRemoved = old.IsAuditRemoved;
            newInstance.TriggersFileName = old.TriggersFileName;
            return newInstance;
        }
    }

    /// <summary>
    /// Represent a trigger that is used for dml auditing processing
    /// </summary>
    [Serializable]
    public class DMLAuditTrigger
    {
        private List<DMLAuditColumn> m_AuditColumns = new List<DMLAuditColumn>();

        private string m_DatabaseName = string.Empty;

        private List<string> m_PKeys = new List<string>();

        private string m_TableName = string.Empty;

        private string m_TableSchemaName = string.Empty;

        public DMLAuditTrigger(string databaseName, string tableSchemaName, string tableName)
        {
            this.DatabaseName = databaseName;
            this.TableSchemaName = tableSchemaName;
            this.TableName = tableName;
        }

        /// <summary>
        /// The trigger name is a resource format filled with the schema and table name.
        /// </summary>
        public string Name
        {
            get
            {
                return string.Format(ResourceStrings.GetResourceString015(), this.TableSchemaName, this.TableName);
            }
        }

        public string DatabaseName
        {
            get
            {
                return this.m_DatabaseName;
            }
            set
            {
                this.m_DatabaseName = value;
            }
        }

        public string TableName
        {
            get
            {
                return this.m_TableName;
            }
            set
            {
                this.m_TableName = value;
            }
        }

        public string TableSchemaName
        {
            get
            {
                return this.m_TableSchemaName;
            }
            set
            {
                this.m_TableSchemaName = value;
            }
        }

        public List<string> PKeys
        {
            get
            {
                return this.m_PKeys;
            }
            set
            {
                this.m_PKeys = value;
            }
        }

        public List<DMLAuditColumn> AuditColumns
        {
            get
            {
                return this.m_AuditColumns;
            }
            set
            {
                this.m_AuditColumns = value;
            }
        }

        /// <summary>
        /// Maps the row limit to the count text used in the script; any enum value other than the
        /// three listed gives an empty string.
        /// </summary>
        private string TryGetAuditMaximumRows(DMLAuditMaximumRows maxRows)
        {
            string expr = string.Empty;
            switch (maxRows)
            {
                case DMLAuditMaximumRows.Row10:
                    expr = "10";
                    break;
                case DMLAuditMaximumRows.Row100:
                    expr = "100";
                    break;
                case DMLAuditMaximumRows.Row1000:
                    expr = "1000";
                    break;
            }
            return expr;
        }

        /// <summary>
        /// Row10 keeps the rows with most affected rows, while 100 and 1000 take a random sample
        /// through NEWID(); other values give no ORDER BY clause.
        /// </summary>
        private string TryGetOrderByClause(DMLAuditMaximumRows maxRows)
        {
            string expr = string.Empty;
            switch (maxRows)
            {
                case DMLAuditMaximumRows.Row10:
                    expr = " ORDER BY [AFFECTEDROWS] DESC";
                    break;
                case DMLAuditMaximumRows.Row100:
                    expr = " ORDER BY NEWID()";
                    break;
                case DMLAuditMaximumRows.Row1000:
                    expr = " ORDER BY NEWID()";
                    break;
            }
            return expr;
        }

        /// <summary>
        /// Builds the full trigger script: key conditions first, then one fragment per audit column
        /// for update, insert and delete, then the ordering tail, all placed into one outer
        /// resource format.
        /// </summary>
        public string GetCreateScript(DMLAuditMaximumRows maxRows)
        {
            string updateScript = string.Empty;
            string insertScript = string.Empty;
            string deleteScript = string.Empty;

            string insertUpdateWhere = string.Empty;
            string deleteWhere = string.Empty;

            string topRows = this.TryGetAuditMaximumRows(maxRows);
            string orderByClause = this.TryGetOrderByClause(maxRows);
            string pkWhere = string.Empty;
            // With PKeys {Id, Code} this gives deleteWhere "fields2.[Id] = fields1.[Id] AND
            // fields2.[Code] = fields1.[Code]" after trimming and pkWhere "[Id],[Code]," with its
            // trailing comma kept.
            foreach (var pkField in this.PKeys)
            {
                insertUpdateWhere += string.Format(StringResolver.ResolveString(-815919234), pkField) + " AND ";
                deleteWhere += string.Format("fields2.[{0}] = fields1.[{0}]", pkField) + " AND ";

                pkWhere += string.Format("[{0}],", pkField);
            }
            // Trims the final separator by its length of five characters; with no keys the
            // insert/update condition becomes "1=1", while deleteWhere stays empty.
            insertUpdateWhere = (string.IsNullOrEmpty(insertUpdateWhere)) ? "1=1" : insertUpdateWhere.Remove(insertUpdateWhere.Length - " AND ".Length);
            if (!string.IsNullOrEmpty(deleteWhere))
                deleteWhere = deleteWhere.Remove(deleteWhere.Length - " AND ".Length);
            // Each column contributes its name and expression together with the shared where
            // clause and row count, so the script grows linearly with the column count.
            foreach (var column in this.AuditColumns)
            {
                updateScript += string.Format(ResourceStrings.GetResourceString016(), ResourceStrings.GetResourceString008(), column.Name, insertUpdateWhere,
                    topRows, column.Expression);
                insertScript += string.Format(ResourceStrings.GetResourceString009(), ResourceStrings.GetResourceString008(), column.Name, insertUpdateWhere,
                    topRows, column.Expression);
                if (PKeys.Count != 0)
                    deleteScript += string.Format(ResourceStrings.GetResourceString014(), ResourceStrings.GetResourceString008(), column.Name, deleteWhere,
                        topRows, pkWhere, column.Expression);
            }
            // Without keys the per-column delete fragments were skipped, and the delete part is
            // one fixed fragment that does not depend on the columns.
            if (PKeys.Count == 0)
                deleteScript = string.Format(ResourceStrings.GetResourceString013(), ResourceStrings.GetResourceString008());
            // The ordering tail is added once after all columns; an unkeyed delete gets no tail in
            // either branch.
            if (!string.IsNullOrEmpty(orderByClause))
            {
                updateScript += string.Format(ResourceStrings.GetResourceString010(), orderByClause);
                insertScript += string.Format(ResourceStrings.GetResourceString010(), orderByClause);
                if (PKeys.Count != 0)
                    deleteScript += string.Format(ResourceStrings.GetResourceString011(), orderByClause);
            }
            else
            {
                // When no ORDER BY applies, a keyed delete script still needs its closing fragment
                // from this resource.
                if (PKeys.Count != 0)
                    deleteScript += ResourceStrings.GetResourceString012();
            }

            // Positional arguments 0 to 7 are name, table, the three scripts, the shared resource
            // string, schema and database, so the outer format must use the same order.
            return string.Format(ResourceStrings.GetResourceString017(), this.Name, this.TableName, updateScript, insertScript, deleteScript, ResourceStrings.GetResourceString008(), 
                this.TableSchemaName, this.DatabaseName);
        }
    }
}
