/*
 * Reads the server's restore history as change records, using the same connect, read and close
 * pattern as the backup reader. The query comes from ScriptsDB.GetRestoreHistory for the server
 * type and start date. Each row that is not omitted becomes an ADDED element, keyed by the
 * database path plus its Name column and timed by RestoreDate. It carries one detail entry, the
 * destination database name.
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
    public sealed class SQLRestoreBackup : SQLHistory
    {
        private string queryString = string.Empty;

        #region Constructor
        public SQLRestoreBackup(string server, ServerType type, OmitStoreList omitStore)
            : base(server, type, omitStore)
        { }
        #endregion

        /// <summary>
        /// Close runs in finally, and exceptions from Connect or GetList then reach the caller.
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

            string strDbPath = string.Format(Constants.DbPath, Server);
            queryString = ScriptsDB.GetRestoreHistory(ServerType, dateFrom);

            ExecuteReader(queryString, CommandBehavior.Default);

            while (SqlDataReader.Read())
            {
                // The path built from Name serves as guid, path and omit key, so two rows with the
                // same Name share one identity.
                string dbObject_guid = strDbPath + SqlDataReader["Name"].ToString();
                if (!IsOmitStoreByPath(dbObject_guid))
                {
                    SQLChangeElem sql_change = new SQLChangeElem();
                    sql_change.arrDetails = new ArrayList();
                    sql_change.ctChangeType = ChangeType.ADDED;
                    sql_change.strObjectGuid = dbObject_guid;
                    sql_change.strObjectPath = dbObject_guid;
                    sql_change.strObjectType = Constants.SQL_RESTORE;
                    sql_change.ObjectId = string.Empty;
                    // A DBNull or unparsable RestoreDate makes DateTime.Parse throw, which ends
                    // the whole list.
                    sql_change.when = DateTime.Parse(SqlDataReader["RestoreDate"].ToString());
                    sql_change.WhenChanged = sql_change.when.DateTimeToString();
                    // Unlike the backup reader, the restoring login is stored directly in who
                    // rather than in a detail.
                    sql_change.who = SqlDataReader["RestoredByLogin"].ToString();
                    sql_change.SecurityDescriptor = string.Empty;

                    // The only detail is the destination database name, which can differ from the
                    // Name column used in the path.
                    sql_change.arrDetails.Add(CreateDetails("Name", SqlDataReader["DestinationDatabaseName"].ToString()));
                    list.Add(sql_change);
                }
            }
            return list;
        }
    }
}
