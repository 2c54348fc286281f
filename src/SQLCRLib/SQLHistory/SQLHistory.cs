/*
 * Turns one kind of SQL Server history into change records over a single connection. A subclass
 * calls Connect, then ExecuteReader to run its query, walks SqlDataReader, and calls Close, with
 * Close placed in a finally block in the shown subclasses. The connection, command and reader are
 * instance fields shared by these methods, so an instance runs one query at a time. Rows can be
 * skipped by object path through the omit list, and CreateDetails builds the property/value
 * entries attached to each change.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using EllaVanLib.DataBase.SQLCR;
using SQLCRLib.SQLSnapshot;
using System.Data;
using EllaVanLib;
using SQLCRLib.DatabaseManagment;
using sessioninterfaces.ChangesManager;
using sessioninterfaces;

namespace SQLCRLib.SQLHistory
{
    public abstract class SQLHistory
    {
        private string connectionString;

        private SqlConnection SqlConnection;//Sql connection
        private SqlCommand SqlCommand;//Sql command
        private SqlDataReader sqlDataReader;//SQl data reader
        /// <summary>
        /// Given by the constructor and consulted by IsOmitStoreByPath, so it must be non-null
        /// before any row is checked.
        /// </summary>
        private OmitStoreList OmitStore;//Array of omitted objects

        #region Constructor
        public SQLHistory(string server, ServerType type, OmitStoreList omitStore)
        {
            this.server = server;
            this.serverType = type;
            OmitStore = omitStore;
        }
        #endregion

        /// <summary>
        /// dateFrom is a preformatted date string that subclasses pass to the ScriptsDB query
        /// builder unchanged.
        /// </summary>
        public abstract List<SQLChangeElem> GetHistoryChanges(string dateFrom);

        #region Properties

        /// <summary>
        /// Field initializers run before the constructor body, so the values assigned in the
        /// constructor replace these defaults.
        /// </summary>
        private readonly string server = string.Empty;
        private readonly ServerType serverType = ServerType.MSSQL2005;
        
        public ServerType ServerType
        {
            get
            {
                return serverType;
            }
        }
                        
        public string Server
        {
            get
            {
                return server;
            }
        }
        #endregion

        #region Connection for reading Standart Lists
        protected void Connect()
        {
            // The connection string is a constant prefix, the server name and a timeout suffix.
            // Resetting the command and reader keeps Close from closing a reader left by an
            // earlier query.
            connectionString = Constants.Trusted_Connection + Server + Constants.Connection_Timeout_120;
            try
            {
                SqlConnection = new SqlConnection(connectionString);

                SqlConnection.Open();
                SqlCommand = null;
                SqlDataReader = null;
            }
            catch (Exception ex)
            {
                // Any exception while creating or opening the connection is rethrown as
                // CollectInfoException, with the original kept as the inner exception.
                throw new CollectInfoException(ex.Message, ex);
            }
        }

        /// <summary>
        /// The reader is closed before the connection. SqlConnection is used without a null check,
        /// so Close assumes Connect has assigned it.
        /// </summary>
        protected void Close()
        {
            if (SqlDataReader != null)
            {
                SqlDataReader.Close();
                SqlDataReader.Dispose();
            }
            SqlConnection.Close();
            SqlConnection.Dispose();
        }

        #endregion

        #region Reader properties
        protected SqlDataReader SqlDataReader
        {
            get { return sqlDataReader; }
            set { sqlDataReader = value; }
        }

        protected void ExecuteReader(string query, CommandBehavior CommandBehavior)
        {
            // A SqlConnection allows one open reader at a time unless MARS is enabled, so the
            // previous reader is closed before a new command runs.
            if (sqlDataReader != null)
                sqlDataReader.Close();

            SqlCommand = new SqlCommand(query, SqlConnection);
            // 600 seconds is the command timeout, which is separate from the connection timeout
            // set in Connect.
            SqlCommand.CommandTimeout = 600;
            sqlDataReader = SqlCommand.ExecuteReader(CommandBehavior);
        }

        #endregion

        protected bool IsOmitStoreByPath(string path)
        {
            return OmitStore.PathOmit(path);
        }

        /// <summary>
        /// Only the property name and new value are filled. The old values, who and when are
        /// blanked, and the type is always ActionListItemAdd, so each detail reads as an added
        /// item.
        /// </summary>
        protected SQLChangeDetails CreateDetails(string prop, string val)
        {
            SQLChangeDetails details = new SQLChangeDetails();

            details.strNewVal = val;
            details.strPropName = prop;
            details.when = DateTime.MinValue;
            details.WhenChanged = string.Empty;
            details.who = string.Empty;
            details.strOldVal = string.Empty;
            details.strOldVal_Full = string.Empty;
            details.ReportChangeType = ReportChangeType.ActionListItemAdd;

            return details;
        }
    }
}
