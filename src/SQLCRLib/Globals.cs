/*
 * Process-wide constants and shared state. It holds delimiters and file extensions for dump and
 * trace files, display names for SQL Server object kinds and change actions, Unicode encodings for
 * dump output, and the full-version flag that picks edition-specific extensions. It also keeps one
 * shared DataKeeper and one shared RegistryConfiguration, and reads the install path from the
 * registry.
 */
using System;
using System.Text;
using Microsoft.Win32;

namespace SQLCRLib
{
    public static class Globals
    {
        public const string ARG_PROFILE = "/profile";

        public const char DUMP_DELIM_FIELD = '#';
        public const char DUMP_DELIM_FIELDNAME = '~';
        public const char DUMP_DELIM_PROPS = ';';
        public const string TRACE_FILE_EXT = ".sqlcrtrc";
        public const string SQL_TRACE_FILE_EXT = ".trc";
        public const string DUMP_FILE_EXT_NOSORT = ".nsrt";
        public const string DUMP_FILE_EXT_TMPSORT = ".srt";
        public const string DUMP_FILE_EXT_ERR = "_errors.txt";
        public const string DUMP_FILE_EXT_HISTORY = ".sqlhc";
        public const string DUMP_FILE_EXT_TRIGGERS = ".sqltrgs";
		public const string DUMP_FILE_EXT_DML = ".sqldml";

        public const string RESOURCE_NAME_SERVER_INSTANCE = "Server Instance";
        public const string RESOURCE_NAME_LOGIN = "Login";
        public const string RESOURCE_NAME_SERVER_ROLE = "Server Role";
        public const string RESOURCE_NAME_CREDENTIAL = "Credential";
		public const string RESOURCE_NAME_DB = "Database";
		public const string RESOURCE_NAME_DB_APP_ROLE = "Application Role";
		public const string RESOURCE_NAME_DB_DB_ROLE = "Database Role";
		public const string RESOURCE_NAME_DB_SCHEMA = "Schema";
		public const string RESOURCE_NAME_DB_TABLE = "Table";
		public const string RESOURCE_NAME_DB_VIEW = "View";
		public const string RESOURCE_NAME_DB_COLUMN = "Column";
		public const string RESOURCE_NAME_DB_VIEW_COLUMN = "View Column";
		public const string RESOURCE_NAME_DB_VIEW_INDEX = "View Index";
		public const string RESOURCE_NAME_DB_VIEW_INDEX_COLUMN = "View Index Column";
		public const string RESOURCE_NAME_DB_STOREDPROCEDURE = "Stored Procedure";
		public const string RESOURCE_NAME_DB_USER = "User";
		public const string RESOURCE_NAME_DB_SECURITY = "Security";
		public const string RESOURCE_NAME_DB_TABLE_INDEXES = "Indexes";
		public const string RESOURCE_NAME_DB_TABLE_CONSTRAINTS = "Constraints";
		public const string RESOURCE_NAME_DB_TABLE_KEYS = "Keys";
		public const string RESOURCE_NAME_DB_TABLE_TRIGGERS = "Triggers";
		public const string RESOURCE_NAME_DB_FUNCTIONS = "Functions";
		public const string RESOURCE_NAME_DB_BACKUP = "Backup";
		public const string RESOURCE_NAME_DB_RESTORE = "Restore";
		public const string RESOURCE_NAME_SQLAGENT_JOBS = "Jobs";
		public const string RESOURCE_NAME_SQLAGENT_JOB_STEPS = "Job Steps";
		public const string RESOURCE_NAME_SQLAGENT_JOBS_SCHEDULES = "Jobs Schedules";
		public const string RESOURCE_NAME_TRUNCATE_TABLE = "TRUNCATE TABLE";
        public const string RESOURCE_NAME_BULK_INSERT = "BULK INSERT";
        public const string RESOURCE_ACTION_ADDED = "Added";
        public const string RESOURCE_ACTION_REMOVED = "Removed";
        public const string RESOURCE_ACTION_MODIFIED = "Modified";
        public const string RESOURCE_ACTION_RENAME = "Rename";
        public const string ARG_SNAPIN_REPORT_RUN = "/quiet";

        /// <summary>
        /// These are mutable static fields, so any code can swap the encoding for every later dump
        /// read or write.
        /// </summary>
        public static Encoding EncodingDumpFile = Encoding.Unicode;
        public static Encoding EncodingDumpFileNosrt = Encoding.Unicode;
        public static Encoding EncodingDumpErrorFile = Encoding.Unicode;

        /// <summary>
        /// False until a caller sets it. DumpFileExt(), Edition and Funcs.GetChangesName() read it
        /// on each call, so it should be set before those are used.
        /// </summary>
        public static bool m_bFullVersion = false;
        public static string DumpFileExt()
        {
            // Gives the same result as DumpFileExt(Edition) for the current flag.
            return m_bFullVersion ? StringResolver.ResolveString(-815892718) : StringResolver.ResolveString(-815892704);
        }

        /// <summary>
        /// Any edition other than FullEdition falls to the free extension, unlike
        /// Funcs.GetChangesName, which returns an empty string for those editions.
        /// </summary>
        public static string DumpFileExt(EditionType edition)
        {
            switch (edition)
            {
                case EditionType.FullEdition:
                    return StringResolver.ResolveString(-815892718); 
                default:
                    return StringResolver.ResolveString(-815892704); 
            }
        }

		/// <summary>
		/// Follows the same lookup order and fallbacks as Funcs.get_path, so it returns the same
		/// result as get_path(ResourceStrings.GetFullVersionCheckText()).
		/// </summary>
		public static string GetRegInstallPath()
		{
			string path = string.Empty;
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey( ResourceStrings.GetResourceString046() + ResourceStrings.GetFullVersionCheckText() ); 
			if ( key == null ) 
				key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey( ResourceStrings.GetResourceString045() + ResourceStrings.GetFullVersionCheckText() ); 
			if ( key != null ) 
			{
				path = key.GetValue(ResourceStrings.GetResourceString029(), string.Empty ).ToString(); 
				key.Close();
			}
			return path;
		}

        /// <summary>
        /// Both instances are created when this type is first initialized and shared by all
        /// callers. The fields are not readonly, so a caller can replace them.
        /// </summary>
        public static DataKeeper DataKeeper = new DataKeeper();
        public static RegistryConfiguration RegistryConfiguration = new RegistryConfiguration();
        public static string SessionFileExtension
        {
            // Resolved again on every read rather than cached.
            get { return StringResolver.ResolveString(-815892729); }
        }

        public static EditionType Edition
        {
            // Derived from m_bFullVersion on each read, so it follows later changes to the flag.
            get { return m_bFullVersion ? EditionType.FullEdition : EditionType.FreeEdition; }
        }

    }
}
