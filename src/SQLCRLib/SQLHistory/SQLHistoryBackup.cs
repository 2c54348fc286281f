/*
 * Reads the server's backup history as change records. GetHistoryChanges opens the base
 * connection, GetList runs the backup history query that ScriptsDB builds for the server type and
 * start date, and Close runs in finally even if reading throws. Each row that is not omitted
 * becomes an ADDED element. Its guid and path are the database path plus the row's name column,
 * its time comes from BackupStarted, and it carries five detail entries.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using EllaVanLib.DataBase.SQLCR;
using EllaVanLib;
using SQLCRLib.SQLSnapshot;
using SQLCRLib.DatabaseManagment;
using System.Data;
using System.Collections;

namespace SQLCRLib.SQLHistory
{
    public sealed class SQLHistoryBackup : SQLHistory
    {
        /// <summary>
        /// Holds the last query text and is overwritten on every GetList call.
        /// </summary>
        private string queryString = string.Empty;
        #region Constructor
        public SQLHistoryBackup(string server, ServerType type, OmitStoreList omitStore)
            : base(server, type, omitStore)
        { }
        #endregion

        /// <summary>
        /// Exceptions from Connect or GetList reach the caller after the finally block has run
        /// Close.
        /// </summary>
        public override sealed List<SQLChangeElem> GetHistoryChanges(string dateFrom)
        {
            List<SQLChangeElem> list = new List<SQLChangeElem>();
            try
            {
                Connect();

                list = GetList(dateFrom);
            }
            finally { Close(); }

            return list;
        }

        private List<SQLChangeElem> GetList(string dateFrom)
        {
            List<SQLChangeElem> list = new List<SQLChangeElem>();

            // Constants.DbPath is formatted with the server name. Appending each row's name gives
            // the path used both for the omit check and as the object identity.
            string strDbPath = string.Format(Constants.DbPath, Server);
            queryString = ScriptsDB.GetBackupHistory(ServerType, dateFrom);

            ExecuteReader(queryString, CommandBehavior.Default);

            while (SqlDataReader.Read())
            {
                string dbObject_guid = strDbPath + SqlDataReader[Constants.Name].ToString();
                // The omit check runs before the element is built, so omitted backups cost no
                // further work.
                if (!IsOmitStoreByPath(dbObject_guid))
                {
                    SQLChangeElem sql_change = new SQLChangeElem();
                    sql_change.arrDetails = new ArrayList();
                    sql_change.ctChangeType = ChangeType.ADDED;
                    sql_change.strObjectGuid = dbObject_guid;
                    sql_change.strObjectPath = dbObject_guid;
                    sql_change.strObjectType = Constants.SQL_BACKUP;
                    sql_change.ObjectId = string.Empty;
                    // The column's string form is parsed with the current culture. A DBNull value
                    // gives an empty string, which makes DateTime.Parse throw and ends the whole
                    // GetList call.
                    sql_change.when = DateTime.Parse(SqlDataReader["BackupStarted"].ToString());
                    sql_change.WhenChanged = sql_change.when.DateTimeToString();
                    // who stays empty here, and the executing user is recorded as the "User"
                    // detail instead.
                    sql_change.who = string.Empty;
                    sql_change.SecurityDescriptor = string.Empty;

                    sql_change.arrDetails.Add(CreateDetails("Name", SqlDataReader["BackupPerformed"].ToString()));
                    sql_change.arrDetails.Add(CreateDetails("Status", SqlDataReader["BackupStatus"].ToString()));
                    // ExecutedByUser is preferred, and ExecutedByLogin is used when it is null or
                    // empty (DBNull also gives ""). For example, user "" and login "sa" yield
                    // "sa".
                    sql_change.arrDetails.Add(CreateDetails("User", string.IsNullOrEmpty(SqlDataReader["ExecutedByUser"].ToString()) ? 
                        SqlDataReader["ExecutedByLogin"].ToString() : SqlDataReader["ExecutedByUser"].ToString()));
                    sql_change.arrDetails.Add(CreateDetails("File Location", SqlDataReader["DeviceName"].ToString()));
                    sql_change.arrDetails.Add(CreateDetails("DBO_login", SqlDataReader["DbOLogin"].ToString()));
                    
                    list.Add(sql_change);
                }
            }
            return list;
        }
    }
}
