namespace SQLCRLib.ServerSessions.Version1
{
    /// <summary>
    /// DML changes tracking settings.
    /// </summary>
    [System.Serializable()]
    public class DMLConfig
    {
        /// <summary>
        /// DML changes tracking enabling option. Only snapshots taken with DML tracking enabled can be used to get DML changes.
        /// </summary>
        private bool m_Enabled;
        /// <summary>
        /// Maximum number of rows, which can be stored in one DML changes data snapshot for one database.
        /// </summary>
        private DMLAuditMaximumRows m_MaxRows;
        /// <summary>
        /// DML changes tracking rules.
        /// </summary>
        private System.Collections.Generic.List<DMLRule> m_Rules = new System.Collections.Generic.List<DMLRule>();

        /// <summary>
        /// DMLConfig constructor. Initialization of default values.
        /// </summary>
        public DMLConfig()
        {
        }

        /// <summary>
        /// Specifies DML changes tracking enabling option.
        /// </summary>
        public bool Enabled
        {
            // Snapshots taken while this is false cannot be used to get DML changes later, so
            // turning it on affects only later snapshots.
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        /// <summary>
        /// Specifies administrators media addresses.
        /// </summary>
        public System.Collections.Generic.List<string> AdminAddrs
        {
            get { return m_AdminAddrs; }
            set { m_AdminAddrs = value; }
        }
        private System.Collections.Generic.List<string> m_AdminAddrs = new System.Collections.Generic.List<string>();

        /// <summary>
        /// Specifies maximum number of rows, which can be stored in one DML changes data db.
        /// </summary>
        public DMLAuditMaximumRows MaxRows
        {
            // Caps the rows kept in one DML changes snapshot for one database.
            get { return m_MaxRows; }
            set { m_MaxRows = value; }
        }

        /// <summary>
        /// Specifies DML changes tracking rules.
        /// </summary>
        public System.Collections.Generic.List<DMLRule> Rules
        {
            // The setter stores the list it is given, so callers that keep a reference share it
            // with this config.
            get { return m_Rules; }
            set { m_Rules = value; }
        }

        /// <summary>
        /// Create and return default dml rules.
        /// </summary>
        public static System.Collections.Generic.List<DMLRule> GetDefaultRules()
        {
            System.Collections.Generic.List<DMLRule> defaultRules = new System.Collections.Generic.List<DMLRule>();
            // The first rule keeps every default, so it has "(All)" for server, database, table
            // and column and the default rule type.
            defaultRules.Add(new DMLRule());
            DMLRule rule = new DMLRule();
            // The second rule excludes databases matching this pattern on any server, table and
            // column.
            rule.Type = DMLRuleType.Exclude;
            rule.DatabaseName = "[.\\s........\\s.]";
            defaultRules.Add(rule);
            return defaultRules;
        }
    }

    /// <summary>
    /// DML changes tracking rule.
    /// </summary>
    [System.Serializable()]
    public class DMLRule
    {
        /// <summary>
        /// DML tracking rule type.
        /// </summary>
        private DMLRuleType m_Type;
        /// <summary>
        /// Name of serves to apply rule.
        /// </summary>
        private string m_ServerName = "(All)";
        /// <summary>
        /// Name of database to apply rule.
        /// </summary>
        private string m_DatabaseName = "(All)";
        /// <summary>
        /// Name of table to apply rule.
        /// </summary>
        private string m_TableName = "(All)";
        /// <summary>
        /// Name of table column.
        /// </summary>
        private string m_ColumnName = "(All)";

        /// <summary>
        /// DMLRule constructor. Initialization of rule default values.
        /// </summary>
        public DMLRule()
        {
        }

        /// <summary>
        /// Type of DMLRule.
        /// </summary>
        public DMLRuleType Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        /// <summary>
        /// Name of server in DMLRule.
        /// </summary>
        public string ServerName
        {
            get { return m_ServerName; }
            set { m_ServerName = value; }
        }

        /// <summary>
        /// Name of database in DMLRule.
        /// </summary>
        public string DatabaseName
        {
            get { return m_DatabaseName; }
            set { m_DatabaseName = value; }
        }

        /// <summary>
        ///  Name of table in DMLRule.
        /// </summary>
        public string TableName
        {
            get { return m_TableName; }
            set { m_TableName = value; }
        }

        /// <summary>
        /// Name of column in DMLRule.
        /// </summary>
        public string ColumnName
        {
            get { return m_ColumnName; }
            set { m_ColumnName = value; }
        }

        /// <summary>
        /// Return string stream of DMLRule parameters.
        /// </summary>
        public override string ToString()
        {
            // Output has the form "[Type]:[server][database][table][column]". A rule with every
            // name left at "(All)" gives "[Type]:[*][*][*][*]".
            return string.Format("[{0}]:[{1}][{2}][{3}][{4}]", Type.ToString(), StringToAll(ServerName), StringToAll(DatabaseName), StringToAll(TableName), StringToAll(ColumnName));
        }

        /// <summary>
        /// If object string equals (ALL) replace it with *.</summary>
        /// <param name="obj">The string value to replace. </param>
        /// <returns> If string equals ALL return *, else return input parameter without changes.</returns>
        private string StringToAll(string obj)
        {
            // The match ignores case, so "(ALL)" and "(all)" also become "*". A null name throws
            // here.
            if (obj.Equals("(All)", System.StringComparison.OrdinalIgnoreCase))
                return "*"; 
            return obj;
        }

    }


    /// <summary>
    /// Storage for DML audit triggers information.
    /// </summary>
    [System.Serializable()]
    public class DMLTriggersInfo
    {
        /// <summary>
        /// Container for all DML triggers information structures.
        /// </summary>
        private System.Collections.Generic.List<DMLAuditTrigger> m_DMLAuditTriggers = new System.Collections.Generic.List<DMLAuditTrigger>();

        /// <summary>
        /// Container for all databases names, which have DML audit triggers.
        /// </summary>
        private System.Collections.Generic.List<string> m_databases = new System.Collections.Generic.List<string>();

        /// <summary>
        /// DMLTriggersInfo constructor. Initialization of triggers containers default parameters.
        /// </summary>
        public DMLTriggersInfo()
        {

        }

        /// <summary>
        /// DMLTriggersInfo constructor. Initialization of triggers containers input parameters.
        /// </summary>
        /// <param name="m_triggers">Container for all DML triggers information structures.</param>
        /// <param name="m_databases">Container for all databases names, which have DML audit triggers.</param>
        public DMLTriggersInfo(System.Collections.Generic.List<DMLAuditTrigger> m_triggers, System.Collections.Generic.List<string> m_databases)
        {
            // Both lists are stored as given, not copied, so later changes by the caller show up
            // here.
            this.DMLAuditTriggers = m_triggers;
            this.Databases = m_databases;
        }
       
        /// <summary>
        /// Container for all DML triggers information structures.
        /// </summary>
        public System.Collections.Generic.List<DMLAuditTrigger> DMLAuditTriggers
        {
            get { return m_DMLAuditTriggers; }
            set { m_DMLAuditTriggers = value; }
        }

        /// <summary>
        /// Container for all databases names, which have DML audit triggers.
        /// </summary>
        public System.Collections.Generic.List<string> Databases
        {
            get { return m_databases; }
            set { m_databases = value; }
        }
    }

    /// <summary>
    /// Storage for types to omit.
    /// </summary>
    [System.Serializable()]
    public partial class NewTypesToFirstOmit
    {
        private string m_type = string.Empty;
        private string m_property = string.Empty;

        /// <summary>
        /// Constructor for instance of type NewTypesToFirstOmit.
        /// </summary>
        /// <param name="type">Type name.</param>
        /// <param name="property">Type property.</param>
        public NewTypesToFirstOmit(string type, string property)
        {
            m_type = type;
            m_property = property;
        }

        /// <summary>
        /// Type name.
        /// </summary>
        public string Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        /// <summary>
        /// Type property.
        /// </summary>
        public string Property
        {
            get { return m_property; }
            set { m_property = value; }
        }

        public static implicit operator NewTypesToFirstOmit(SQLCRLib.ServerSessions.Version0.NewTypesToFirstOmit old)
        {
            // Only Type and Property are carried over from the older format.
            NewTypesToFirstOmit is_var = new NewTypesToFirstOmit();
            is_var.Property = old.Property;
            is_var.Type = old.Type;
            return is_var;
        }
    }


    /// <summary>
    /// Represent session saved in Sql snapshot.
    /// </summary>
    [System.Serializable()]
    public class ServerSession : System.IComparable<ServerSession>, SQLCRLib.ConfigVersion.IConverter
    {
        // Indicates to which edition of the program this session belongs to.
        private EditionType m_edition;
        // Name of the server for which this session was performed.
        private string m_serverName;
        // Name of the snapshot file.
        private string m_snapshot = string.Empty;
        // Name of the history file.
        private string m_history = string.Empty;
        // Name of the trace log file.
        private string m_traceLog = string.Empty;
        // Name of the errors file.
        private string m_errorFile = string.Empty;
        // Indicates when this session was started.
        private System.DateTime m_startTime = System.DateTime.UtcNow;
        // Indicates when this session was completed.
        private System.DateTime m_endTime = System.DateTime.MaxValue;
        // Represents a structure which stores information about session trace.
        private TraceInfo m_serverTrace = new TraceInfo();
        // Specifies a type of session server.
        private ServerType m_serverType = ServerType.MSSQL2005;
        // Types to exclude from audit by first_omit_properties.
        private System.Collections.Generic.List<NewTypesToFirstOmit> m_newTypesToFirstOmit = new System.Collections.Generic.List<NewTypesToFirstOmit>();
        // Data needed to get User activity.
        private DMLAuditInfo m_DMLAuditInfo = new DMLAuditInfo();

        /// <summary>
        /// Defaults: StartTime is the current UTC time, EndTime is DateTime.MaxValue until set, and
        /// the server type is MSSQL2005.
        /// </summary>
        public ServerSession()
        {
        }

        /// <summary>
        /// Get or set edition to which this session belongs to.
        /// </summary>
        public EditionType Edition
        {
            get { return m_edition; }
            set { m_edition = value; }
        }

        /// <summary>
        /// Get or set server name of this session.
        /// </summary>
        public string ServerName
        {
            get { return m_serverName; }
            set { m_serverName = value; }
        }

        /// <summary>
        /// Get or set name of the snapshot file.
        /// </summary>
        public string Snapshot
        {
            get { return m_snapshot; }
            // Null is stored as an empty string, so the getter never returns null. History,
            // TraceLog and ErrorFile work the same way.
            set { m_snapshot = value != null ? value : string.Empty; }
        }

        /// <summary>
        /// Get or set name of the history file.
        /// </summary>
        public string History
        {
            get { return m_history; }
            set { m_history = value != null ? value : string.Empty; }
        }

        /// <summary>
        /// Get or set name of the trace log file.
        /// </summary>
        public string TraceLog
        {
            get { return m_traceLog; }
            set { m_traceLog = value != null ? value : string.Empty; }
        }

        /// <summary>
        /// Get or set name of the error file.
        /// </summary>
        public string ErrorFile
        {
            get { return m_errorFile; }
            set { m_errorFile = value != null ? value : string.Empty; }
        }

        /// <summary>
        /// Get or set time when this session was started.
        /// </summary>
        public System.DateTime StartTime
        {
            get { return m_startTime; }
            set { m_startTime = value; }
        }

        /// <summary>
        /// Get or set time when this session was completed.
        /// </summary>
        public System.DateTime EndTime
        {
            get { return m_endTime; }
            set { m_endTime = value; }
        }


        /// <summary>
        /// Gets the filename of this session.
        /// </summary>
        public string FileName
        {
            // The name comes from StartTime alone. Changing StartTime therefore changes which file
            // Remove deletes.
            get { return SqlSnapshotFunction.GetSnapshotFileNameWoExt(m_startTime) + Globals.SessionFileExtension; }
        }

        /// <summary>
        /// Get or set server trace used for this session.
        /// </summary>
        public TraceInfo ServerTrace
        {
            get { return m_serverTrace; }
            set { m_serverTrace = value; }
        }

        /// <summary>
        /// Get or set type of server used for this session.
        /// </summary>
        public ServerType ServerType
        {
            get { return m_serverType; }
            set { m_serverType = value; }
        }

        /// <summary>
        /// Get or set types to exclude from audit by first_omit_properties.
        /// </summary>
        public System.Collections.Generic.List<NewTypesToFirstOmit> NewTypesToFirstOmit
        {
            get { return m_newTypesToFirstOmit; }
            set { m_newTypesToFirstOmit = value; }
        }

        /// <summary>
        /// Get or set data needed to get User activity.
        /// </summary>
        public DMLAuditInfo DMLAuditInfo
        {
            get { return m_DMLAuditInfo; }
            set { m_DMLAuditInfo = value; }
        }

        /// <summary>
        /// Compares this instance with another ServerSession object.
        /// </summary>
        /// <param name="other">ServerSession object to compare with.</param>
        /// <returns>A 32-bit signed integer that indicates whether this instance precedes,
        /// follows, or appears in the same position in the sort order as the value parameter.</returns>
        public int CompareTo(ServerSession other)
        {
            // Sessions are ordered by start time only, so two sessions that start at the same
            // moment compare as equal. A null argument throws.
            return m_startTime.CompareTo(other.m_startTime);
        }

        /// <summary>
        /// Removes session files.
        /// </summary>
        /// <param name="sessionDir">Directory where session is stored.</param>
        public void Remove(string sessionDir)
        {
            // Each file is combined with the session directory and deleted in turn, and the
            // session file itself is deleted last.
            SqlSnapshotFunction.DeleteFile(System.IO.Path.Combine(sessionDir, Snapshot));
            SqlSnapshotFunction.DeleteFile(System.IO.Path.Combine(sessionDir, History));
            SqlSnapshotFunction.DeleteFile(System.IO.Path.Combine(sessionDir, TraceLog));
            SqlSnapshotFunction.DeleteFile(System.IO.Path.Combine(sessionDir, ErrorFile));
            SqlSnapshotFunction.DeleteFile(System.IO.Path.Combine(sessionDir, this.DMLAuditInfo.AuditFileName));
            SqlSnapshotFunction.DeleteFile(System.IO.Path.Combine(sessionDir, this.DMLAuditInfo.TriggersFileName));
            SqlSnapshotFunction.DeleteFile(System.IO.Path.Combine(sessionDir, FileName));
        }

        /// <summary>
        /// Fill the list of types which this converter can convert from.
        /// </summary>
        /// <returns>List of <see cref="System.Type"/> with types which this converter can convert from.</returns>
        public System.Collections.Generic.List<System.Type> CanConvertFrom()
        {
            return new System.Collections.Generic.List<System.Type>(new System.Type[] { typeof(SQLCRLib.ServerSessions.Version0.ServerSession) });
        }

        /// <summary>
        /// Convert passed object (config of older type) to new type.
        /// </summary>
        /// <param name="config">Config to convert.</param>
        /// <returns>Converted config.</returns>
        public object ConvertFrom(object config)
        {
            // Anything that is not an older-format session gives null rather than an exception.
            if (!(config is SQLCRLib.ServerSessions.Version0.ServerSession))
                return null;

            SQLCRLib.ServerSessions.Version0.ServerSession oldSession = (SQLCRLib.ServerSessions.Version0.ServerSession)config;

            ServerSession rez = new ServerSession();
            rez.DMLAuditInfo = oldSession.DMLAuditInfo;
            rez.Edition = oldSession.Edition;
            rez.EndTime = oldSession.EndTime;
            rez.ErrorFile = oldSession.ErrorFile;
            rez.History = oldSession.History;
            // Each entry goes through the implicit conversion operator, so only Type and Property
            // are copied.
            foreach (SQLCRLib.ServerSessions.Version0.NewTypesToFirstOmit last_old in oldSession.NewTypesToFirstOmit)
            {
                NewTypesToFirstOmit last = last_old;
                rez.NewTypesToFirstOmit.Add(last);
            }
            rez.ServerName = oldSession.ServerName;
            // The older trace info is converted here through TraceInfo's implicit operator.
            rez.ServerTrace = oldSession.ServerTrace;
            rez.ServerType = oldSession.ServerType;
            rez.Snapshot = oldSession.Snapshot;
            // StartTime is copied as is, so FileName for the converted session stays the same.
            rez.StartTime = oldSession.StartTime;
            rez.TraceLog = oldSession.TraceLog;
            return rez;
        }

    }

    /// <summary>
    /// Represents information about a session's server trace.
    /// </summary>
    [System.Serializable()]
    public class TraceInfo
    {
        private int m_lcid;
        private bool m_isTraceRemoved;
        private string m_pathToLog = string.Empty;
        /// <summary>
        /// New trace info starts at version 2. Converted info keeps the older value, so a 0 saved
        /// before snapshot versioning is kept.
        /// </summary>
        private int m_version = 2;

        public TraceInfo()
        {
        }

        public string PathToLog
        {
            get { return m_pathToLog; }
            set { m_pathToLog = value; }
        }

        public int Lcid
        {
            get { return m_lcid; }
            set { m_lcid = value; }
        }

        public bool IsTraceRemoved
        {
            get { return m_isTraceRemoved; }
            set { m_isTraceRemoved = value; }
        }

        /// <summary>
        /// Get or set version of the session. If 0 then it was saved before snapshot versioning implemented.
        /// </summary>
        public int Version
        {
            get { return m_version; }
            set { m_version = value; }
        }

        /// <summary>
        /// All four fields are copied unchanged, Version included.
        /// </summary>
        public static implicit operator SQLCRLib.ServerSessions.Version1.TraceInfo(SQLCRLib.ServerSessions.Version0.TraceInfo oldInfo)
        {
            TraceInfo retrace = new TraceInfo();
            retrace.IsTraceRemoved = oldInfo.IsTraceRemoved;
            retrace.Lcid = oldInfo.Lcid;
            retrace.PathToLog = oldInfo.PathToLog;
            retrace.Version = oldInfo.Version;
            return retrace;
        }
    }

}
