using System;
using System.Collections.Generic;

namespace SQLCRLib.ServerSessions.Version0
{
    /// <summary>
    /// Row-change audit settings for a task: whether auditing is on, who is notified, the row cap
    /// per statement and the include/exclude rules.
    /// </summary>
    public class DMLConfig
    {
        private bool m_Enabled;

        /// <summary>
        /// Starts empty rather than null so callers can add addresses without a null check; the
        /// setter can still replace it with null.
        /// </summary>
        private List<string> m_AdminAddrs = new List<string>();

        /// <summary>
        /// Left at the enum default until set; the trigger script builder only adds a row limit for
        /// Row10, Row100 and Row1000.
        /// </summary>
        private DMLAuditMaximumRows m_MaxRows;

        /// <summary>
        /// Starts empty, not filled from GetDefaultRules; callers that want the defaults must
        /// assign them.
        /// </summary>
        private List<DMLRule> m_Rules = new List<DMLRule>();

        public DMLConfig()
        {
        }

        public bool Enabled
        {
            get
            {
                return this.m_Enabled;
            }
            set
            {
                this.m_Enabled = value;
            }
        }

        public List<string> AdminAddrs
        {
            get
            {
                return this.m_AdminAddrs;
            }
            set
            {
                this.m_AdminAddrs = value;
            }
        }

        public DMLAuditMaximumRows MaxRows
        {
            get
            {
                return this.m_MaxRows;
            }
            set
            {
                this.m_MaxRows = value;
            }
        }

        public List<DMLRule> Rules
        {
            get
            {
                return this.m_Rules;
            }
            set
            {
                this.m_Rules = value;
            }
        }

        /// <summary>
        /// Generate list of default rules
        /// </summary>
        /// <returns></returns>
        public static List<DMLRule> GetDefaultRules()
        {
            // The first default rule has every name at "*" and the default Type, so it matches
            // every server, database, table and column.
            var defaultRules = new List<DMLRule>();
            defaultRules.Add(new DMLRule());
            // The second rule excludes the SSDB database and keeps the "*" wildcard for server,
            // table and column, so the whole database is skipped.
            var ssdbRule = new DMLRule();
            ssdbRule.Type = DMLRuleType.Exclude;
            ssdbRule.DatabaseName = "SSDB";
            defaultRules.Add(ssdbRule);
            // Order matters to anyone reading the list in sequence: the match-all rule comes first
            // and the SSDB exclusion second.
            return defaultRules;
        }
    }

    /// <summary>
    /// Represent rule that will be active for specified trigger
    /// </summary>
    public class DMLRule
    {
        /// <summary>
        /// Every name defaults to the "*" wildcard, so a new rule matches everything until
        /// narrowed.
        /// </summary>
        private string m_ColumnName = "*";

        private string m_DatabaseName = "*";

        private string m_ServerName = "*";

        private string m_TableName = "*";

        /// <summary>
        /// Left at the enum's default value, which is the type of the match-all default rule.
        /// </summary>
        private DMLRuleType m_Type;

        public DMLRule()
        {
        }

        public DMLRuleType Type
        {
            get
            {
                return this.m_Type;
            }
            set
            {
                this.m_Type = value;
            }
        }

        public string ServerName
        {
            get
            {
                return this.m_ServerName;
            }
            set
            {
                this.m_ServerName = value;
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

        public string ColumnName
        {
            get
            {
                return this.m_ColumnName;
            }
            set
            {
                this.m_ColumnName = value;
            }
        }

        public override string ToString()
        {
            // Fields are tab separated inside parentheses; with the defaults this prints the type
            // name and then ALL four times.
            return string.Format("({0}\t{1}\t{2}\t{3}\t{4})", new object[]
                {this.Type.ToString(), this.StringToAll(this.ServerName), this.StringToAll(this.DatabaseName), this.StringToAll(this.TableName), this.StringToAll(this.ColumnName)});
        }

        private string StringToAll(string obj)
        {
            // Only the bare wildcard is shown as ALL, in any case; a pattern such as "db*" prints
            // as is. A null name throws here.
            if (obj.Equals("*", StringComparison.OrdinalIgnoreCase))
                return "ALL";
            return obj;
        }
    }

    /// <summary>
    /// The set of audit triggers and the list of databases they belong to.
    /// </summary>
    [Serializable]
    public class DMLTriggersInfo
    {
        private List<DMLAuditTrigger> m_DMLAuditTriggers = new List<DMLAuditTrigger>();

        private List<string> m_databases = new List<string>();

        public DMLTriggersInfo()
        {
        }

        /// <summary>
        /// Assigns the given lists directly, so the caller and this object share them.
        /// </summary>
        public DMLTriggersInfo(List<DMLAuditTrigger> m_triggers, List<string> m_databases)
        {
            this.DMLAuditTriggers = m_triggers;
            this.Databases = m_databases;
        }

        public List<DMLAuditTrigger> DMLAuditTriggers
        {
            get
            {
                return this.m_DMLAuditTriggers;
            }
            set
            {
                this.m_DMLAuditTriggers = value;
            }
        }

        public List<string> Databases
        {
            get
            {
                return this.m_databases;
            }
            set
            {
                this.m_databases = value;
            }
        }
    }

    /// <summary>
    /// This class to keep list of all the types where need to omit first field
    /// </summary>
    [Serializable]
    public class NewTypesToFirstOmit
    {
        /// <summary>
        /// Both fields start empty; the parameterless constructor, which XmlSerializer needs,
        /// keeps them so.
        /// </summary>
        private string m_property = string.Empty;

        private string m_type = string.Empty;

        public NewTypesToFirstOmit()
        {
        }

        public NewTypesToFirstOmit(string type, string property)
        {
            this.m_type = type;
            this.m_property = property;
        }

        public string Type
        {
            get
            {
                return this.m_type;
            }
            set
            {
                this.m_type = value;
            }
        }

        public string Property
        {
            get
            {
                return this.m_property;
            }
            set
            {
                this.m_property = value;
            }
        }
    }

    /// <summary>
    /// Detailed information about SQL Server session
    /// </summary>
    [Serializable]
    public class ServerSession : IComparable<ServerSession>
    {
        /// <summary>
        /// Types whose first field must be skipped when reading this session's data.
        /// </summary>
        private List<NewTypesToFirstOmit> m_newTypesToFirstOmit = new List<NewTypesToFirstOmit>();

        private string m_errorFile = string.Empty;

        /// <summary>
        /// Defaults to the creation time in UTC; FileName is derived from it, so changing StartTime
        /// renames the session file.
        /// </summary>
        private DateTime m_startTime = DateTime.UtcNow;

        private DMLAuditInfo m_DMLAuditInfo = new DMLAuditInfo();

        private string m_history = string.Empty;

        private EditionType m_edition;

        private string m_serverName;

        /// <summary>
        /// Defaults to MSSQL2005 when no server type is stored.
        /// </summary>
        private ServerType m_serverType = ServerType.MSSQL2005;

        private string m_snapshot = string.Empty;

        /// <summary>
        /// MaxValue means the session has no recorded end.
        /// </summary>
        private DateTime m_endTime = DateTime.MaxValue;

        private string m_traceLog = string.Empty;

        private TraceInfo m_serverTrace = new TraceInfo();

        public ServerSession()
        {
        }

        /// <summary>
        /// Edition of SQL Server Instance
        /// </summary>
        public EditionType Edition
        {
            get
            {
                return this.m_edition;
            }
            set
            {
                this.m_edition = value;
            }
        }

        /// <summary>
        /// (s) Session Server Name
        /// </summary>
        public string ServerName
        {
            get
            {
                return this.m_serverName;
            }
            set
            {
                this.m_serverName = value;
            }
        }

        /// <summary>
        /// File name of current session snapshot
        /// </summary>
        public string Snapshot
        {
            get
            {
                return this.m_snapshot;
            }
            set
            {
                // Null is stored as empty so the file names can always be passed to Path.Combine
                // in Remove.
                this.m_snapshot = (value != null ? value : string.Empty);
            }
        }

        /// <summary>
        /// File name of history of current session (with extensions)
        /// </summary>
        public string History
        {
            get
            {
                return this.m_history;
            }
            set
            {
                this.m_history = (value != null ? value : string.Empty);
            }
        }

        /// <summary>
        /// File name of trace log of current session (with extensions)
        /// </summary>
        public string TraceLog
        {
            get
            {
                return this.m_traceLog;
            }
            set
            {
                this.m_traceLog = (value != null ? value : string.Empty);
            }
        }

        /// <summary>
        /// File name of error that could be occurred during session taking (with extensions)
        /// </summary>
        public string ErrorFile
        {
            get
            {
                return this.m_errorFile;
            }
            set
            {
                this.m_errorFile = (value != null ? value : string.Empty);
            }
        }

        /// <summary>
        /// Start time of current session
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                return this.m_startTime;
            }
            set
            {
                this.m_startTime = value;
            }
        }

        /// <summary>
        /// End time of current session
        /// </summary>
        public DateTime EndTime
        {
            get
            {
                return this.m_endTime;
            }
            set
            {
                this.m_endTime = value;
            }
        }

        /// <summary>
        /// Calculated file path of this session
        /// </summary>
        public string FileName
        {
            get
            {
                // Derived from the start time only, so two sessions with the same StartTime map to
                // the same file.
                return SqlSnapshotFunction.GetSnapshotFileNameWoExt(this.m_startTime) + Globals.SessionFileExtension;
            }
        }

        public TraceInfo ServerTrace
        {
            get
            {
                return this.m_serverTrace;
            }
            set
            {
                this.m_serverTrace = value;
            }
        }

        /// <summary>
        /// Server type that was used for creating this session
        /// </summary>
        public ServerType ServerType
        {
            get
            {
                return this.m_serverType;
            }
            set
            {
                this.m_serverType = value;
            }
        }

        /// <summary>
        /// list of types that must omit first field because it had incorrectly length in init chunk
        /// </summary>
        public List<NewTypesToFirstOmit> NewTypesToFirstOmit
        {
            get
            {
                return this.m_newTypesToFirstOmit;
            }
            set
            {
                this.m_newTypesToFirstOmit = value;
            }
        }

        public DMLAuditInfo DMLAuditInfo
        {
            get
            {
                return this.m_DMLAuditInfo;
            }
            set
            {
                this.m_DMLAuditInfo = value;
            }
        }

        /// <summary>
        /// Sessions sort by start time, oldest first; a null argument throws.
        /// </summary>
        public int CompareTo(ServerSession other)
        {
            return this.m_startTime.CompareTo(other.m_startTime);
        }

        /// <summary>
        /// Remove files from system
        /// </summary>
        /// <param name="sessionDir"></param>
        public void Remove(string sessionDir)
        {
            // Each file is deleted by a name relative to sessionDir; an empty name combines to
            // sessionDir itself.
            SqlSnapshotFunction.DeleteFile(System.IO.Path.Combine(sessionDir, Snapshot));
            SqlSnapshotFunction.DeleteFile(System.IO.Path.Combine(sessionDir, History));
            SqlSnapshotFunction.DeleteFile(System.IO.Path.Combine(sessionDir, TraceLog));
            SqlSnapshotFunction.DeleteFile(System.IO.Path.Combine(sessionDir, ErrorFile));
            SqlSnapshotFunction.DeleteFile(System.IO.Path.Combine(sessionDir, DMLAuditInfo.AuditFileName));
            SqlSnapshotFunction.DeleteFile(System.IO.Path.Combine(sessionDir, DMLAuditInfo.TriggersFileName));
            // The session file is removed last, after the files it lists.
            SqlSnapshotFunction.DeleteFile(System.IO.Path.Combine(sessionDir, FileName));
        }
    }

    [Serializable]
    public class TraceInfo
    {
        private bool m_isTraceRemoved;

        /// <summary>
        /// Locale identifier stored with the trace; 0 until set.
        /// </summary>
        private int m_lcid;

        private string m_pathToLog = string.Empty;

        /// <summary>
        /// Version of trace format is calculated like Sql Agent version of trace : (26-8)
        /// 8 - SQL Server 2000, 26 - SQL Server 2005, 2008, 2008 R2, 2012, 2014. If we will add some trace logic.
        /// that affected to log normalization then this value will be increased. To avoid collision with ClearValue
        /// it must be normalized and to replicate up to SQL version. For this reason in CalcNormVer function
        /// minimum value +2.  
        /// 2 - is sql server 2005, 
        /// 3 - sql server 2008, 
        /// 4 - sql 2008 2008 R2 and so on. 
        /// Also, if archive is processed by compatibility layer and is new version format, then identifier 
        /// CompatibilityLayerConst.VersionExtension will be used to indicate about it.
        /// </summary>
        private int m_version = 2;

        public TraceInfo()
        {
        }

        public string PathToLog
        {
            get
            {
                return this.m_pathToLog;
            }
            set
            {
                this.m_pathToLog = value;
            }
        }

        public int Lcid
        {
            get
            {
                return this.m_lcid;
            }
            set
            {
                this.m_lcid = value;
            }
        }

        public bool IsTraceRemoved
        {
            get
            {
                return this.m_isTraceRemoved;
            }
            set
            {
                this.m_isTraceRemoved = value;
            }
        }

        public int Version
        {
            get
            {
                return this.m_version;
            }
            set
            {
                this.m_version = value;
            }
        }
    }
}
