/*
 * Coordinates history collection for one server. Callers choose history kinds with Add and Remove,
 * then Collect does four things in order. It resets the results, shifts the start date to the
 * server's clock, asks a SQLHistory subclass for each chosen kind, and saves the merged SQLObjects
 * through ChangesManager. Errors while collecting or saving are not thrown: the message is stored
 * in Warning and traced. The static GetHistoryChanges reads a saved file back into SQLObjects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EllaVanLib.DataBase.SQLCR;
using SQLCRLib.SQLSnapshot;
using SQLCRLib.DatabaseManagment;
using EllaVanLib;
using System.Data.SqlClient;
using System.Data;
using System.Diagnostics;
using System.IO;
using sessioninterfaces.ChangesManager;
using sessioninterfaces;

namespace SQLCRLib.SQLHistory
{
    public class SQLHistoryChanges
    {
        /// <summary>
        /// Accumulates changes from every selected kind during one Collect, and is replaced by
        /// ClearCollection at the start of the next call.
        /// </summary>
        private SQLObjects sql_objects = new SQLObjects();
        private int lcid;

        private readonly string server;
        private readonly ServerType serverType = ServerType.MSSQL2005;
        private string Warn = string.Empty;
        /// <summary>
        /// Created once in the constructor and passed to every SQLHistory instance this class
        /// creates.
        /// </summary>
        private OmitStoreList omitList;
        /// <summary>
        /// Kinds are collected in the order they were added, and Add keeps each kind at most once.
        /// </summary>
        private List<SQLHistoryTypes> CollectList = new List<SQLHistoryTypes>();

        public SQLHistoryChanges(string server, ServerType serverType)
        {
            this.server = server;
            omitList = new OmitStoreList();
            this.serverType = serverType;
        }

        public void Collect(string fileName, DateTime dateFrom)
        {
            // Clearing first means a failed Collect leaves no changes from an earlier call.
            ClearCollection();

            try
            {
                
                CollectInfo(FormatDateToUtc(dateFrom));

                WriteChangesToFile(fileName);
            }
            catch (Exception e)
            {
                // ClearCollection has just set Warning to empty, so the stored warning is only
                // e.Message.
                AddWarning(Warning + e.Message);
                Trace.TraceWarning(Constants.ServerCollect + Server + Constants.ErrorWhileCollecting + e.ToString());

            }
        }

        /// <summary>
        /// Shifts the caller's local time by the whole-hour difference between the server's UTC
        /// offset and this machine's offset, so the query compares against server local time. On
        /// any failure it returns the unshifted local time in the same format.
        /// </summary>
        private string FormatDateToUtc(DateTime date)
        {
            string serverDate = date.ToLocalTime().ToString(Constants.DateTimeFormat);
            int addHour = 0;
            try
            {
                DateTime serverDateTime = DateTime.MinValue;
                DateTime utcServerDateTime = DateTime.MinValue;

                //dateTime now and utcTime now
                DateTime dateNow = DateTime.Now;
                DateTime utcDateNow = dateNow.ToUniversalTime();

                string selectQuery = CommonResources.SelectGETUTCDATEAsDateutsGETDATEAsDate;

                SqlConnection connection = new SqlConnection(Constants.Trusted_Connection + Server + Constants.Connection_Timeout_120);
                connection.Open();

                SqlCommand cmd = new SqlCommand(selectQuery, connection);
                cmd.CommandTimeout = 600;

                SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);
                // Each row overwrites both values, so the last row wins. If no row is read, both
                // stay MinValue and the server offset comes out as 0.
                while (reader.Read())
                {
                    serverDateTime = DateTime.Parse(reader["GETDATE"].ToString());
                    utcServerDateTime = DateTime.Parse(reader["GETUTCDATE"].ToString());
                }
                cmd = null;

                reader.Close();
                reader.Dispose();

                connection.Close();
                connection.Dispose();

                // The difference in hours between the database server's local time and its UTC time
                double mmtLocal = (serverDateTime.Ticks - utcServerDateTime.Ticks) / 36000000000L;
 
                // The difference in hours between this machine's local time and its UTC time
                double mmtRemote = (dateNow.Ticks - utcDateNow.Ticks) / 36000000000L;

                // The bias is mmtLocal-mmtRemote, which gives us the difference in hours between the database server and the database client
                double bias = mmtLocal - mmtRemote;

                // 36000000000 ticks = 1 hour
                addHour = Convert.ToInt32(bias);

                serverDate = date.ToLocalTime().AddHours(addHour).ToString(Constants.DateTimeFormat);
            }
            catch (Exception er)
            {
                // The failure is only traced, and serverDate keeps the unshifted value set at the
                // start.
                Trace.TraceInformation("DateTimeUTC " + er.ToString());
            }

            return serverDate;
        }

        private void CollectInfo(string dateFrom)
        {
            // Each kind gets a new SQLHistory with its own connection, which is opened and closed
            // inside GetHistoryChanges.
            for (int i = 0; i < CollectList.Count; i++)
            {
                sql_objects.sql_changes.AddRange(GetChangesWithType(GetHistoryType(CollectList[i]), dateFrom));
            }
        }

        private SQLHistory GetHistoryType(SQLHistoryTypes type)
        {
            SQLHistory _SQLHistory = null;

            // A kind not matched here yields null, which GetChangesWithType turns into an empty
            // list.
            switch (type)
            {
                case SQLHistoryTypes.Backup:
                    _SQLHistory = new SQLHistoryBackup(Server, ServerType, omitList);
                    break;
                case SQLHistoryTypes.Restore:
                    _SQLHistory = new SQLRestoreBackup(Server, ServerType, omitList);
                    break;
            }

            return _SQLHistory;
        }

        private List<SQLChangeElem> GetChangesWithType(SQLHistory SQLHistory, string DateFrom)
        {
            if (SQLHistory != null)
                return SQLHistory.GetHistoryChanges(DateFrom);
            else
                return new List<SQLChangeElem>();
        }

        public void Add(SQLHistoryTypes HistoryType)
        {
            if (!CollectList.Contains(HistoryType))
                CollectList.Add(HistoryType);
        }

        public void Remove(SQLHistoryTypes HistoryType)
        {
            if (CollectList.Contains(HistoryType))
                CollectList.Remove(HistoryType);
        }

        private void WriteChangesToFile(string fileName)
        {
            // The output folder is the parent directory of fileName, so fileName needs a directory
            // part.
            ChangesManager cm = new ChangesManager(Directory.GetParent(fileName).FullName, eSessionProvider.SQL, String.Empty);
            cm.SaveChanges(sql_objects, fileName);
            GC.Collect();
            Trace.TraceInformation(Constants.SQLWriteChangesInFile + fileName);
        }

        private void ClearCollection()
        {
            // Clears the warning left by the previous Collect.
            AddWarning(string.Empty);
            sql_objects = new SQLObjects();
        }

        public string Warning
        {
            get { return Warn; }
        }

        private void AddWarning(string warning)
        {
            Warn = warning;
        }

        public ServerType ServerType
        {
            get
            {
                return serverType;
            }
        }

        public int Lcid
        {
            get { return lcid; }
            set { lcid = value; }
        }

        public string Server
        {
            get
            {
                return server;
            }
        }

        /// <summary>
        /// Reads a file written by Collect, using a ChangesManager rooted at the file's directory.
        /// </summary>
        public static SQLObjects GetHistoryChanges(string filename)
        {
            SQLObjects sqlsnapshot = new SQLObjects();

            ChangesManager cm = new ChangesManager(Directory.GetParent(filename).FullName, eSessionProvider.SQL, Constants.ChangeLength);
            sqlsnapshot = cm.ReadChanges<SQLObjects>(filename);
            GC.Collect();

            Trace.TraceInformation(Constants.SQLReadChanges + filename);
            return sqlsnapshot;
        }
    }
}
