/*
 * Sets up DML auditing on a SQL Server for one snapshot task and reads the audit results back.
 * During a snapshot, column details go to GenerateTriggerByColumnInfo and index details go to
 * UpdateTriggersByIndexesInfo, and both build the shared dmlTriggersInfo.
 * ManageDMLAuditingOnServer then creates the server objects, per-database objects and triggers
 * from it, and drops what the previous snapshot session had that this one lacks.
 * SaveServerTriggersInfo writes dmlTriggersInfo to the triggers file. CollectAuditInfo writes
 * audited rows to a compressed file with one entry per line, and CollectErrorInfo reads error rows
 * per database. Later, static LoadCollectedInfo turns those files and the trace log into change
 * elements, and RemoveFromNoneAuditedServers removes auditing from servers missing from
 * Globals.DataKeeper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.Globalization;
using System.IO;

using SQLCRLib.DatabaseManagment;
using SQLCRLib.ServerSessions;
using SQLCRLib.ServerSessions.Version1;
using SQLCRLib.SQLSnapshot;
using SQLCRLib.SQLTrace;

using EllaVanLib;
using EllaVanLib.DataBase;
using EllaVanLib.DataBase.SQLCR;

using sessioninterfaces;
using sessioninterfaces.ChangesManager;

namespace SQLCRLib.DMLAudit
{
	public class DMLAuditManager
	{
		private DataSaver dataSaver;
		private CTaskInfo taskInfo;
		/// <summary>
		/// Shared state of one run: GenerateTriggerByColumnInfo fills it,
		/// UpdateTriggersByIndexesInfo adds keys to it, and the server-side, save and error methods
		/// all read it, so columns must be fed in before those methods are called.
		/// </summary>
		public ServerSessions.Version1.DMLTriggersInfo dmlTriggersInfo = new ServerSessions.Version1.DMLTriggersInfo();

		/// <summary>
		/// System types whose columns GenerateTriggerByColumnInfo never audits; it compares against
		/// the lowercased column type.
		/// </summary>
		private static List<string> exceptedTypes;
		/// <summary>
		/// Maps a lowercased column system type to the type given to its DMLAuditColumn, e.g.
		/// "nchar" becomes "nvarchar" and "binary" becomes "varbinary"; types not listed here, such
		/// as "int", get a column built without a type.
		/// </summary>
		private static Dictionary<string, string> types;

		static DMLAuditManager()
		{
			exceptedTypes = new List<string>();
			types = new Dictionary<string, string>();

			exceptedTypes.Add("ntext");
			exceptedTypes.Add("text");
			exceptedTypes.Add("image");
			exceptedTypes.Add("xml");
			exceptedTypes.Add("sql_variant");
			exceptedTypes.Add("geometry");
			exceptedTypes.Add("geography");

			types.Add("binary", "varbinary");
			types.Add("varbinary", "varbinary");
			types.Add("char", "nvarchar");
			types.Add("nchar", "nvarchar");
			types.Add("varchar", "nvarchar");
			types.Add("nvarchar", "nvarchar");
		}

		public DMLAuditManager(DataSaver dataSaver, CTaskInfo taskInfo)
		{
			this.dataSaver = dataSaver;
			this.taskInfo = taskInfo;
		}

		#region Main Information Collection Methods

		/// <summary>
		/// Combines the entries from the audit file with the trace-log statements, in that order;
		/// either source adds nothing when its file name is empty or its file is missing.
		/// </summary>
		public static List<SQLChangeElem> LoadCollectedInfo(ServerSession session, string sessionDir)
		{
			List<SQLChangeElem> changes = new List<SQLChangeElem>();

			changes.AddRange(LoadDMLAudit(session, sessionDir));
			changes.AddRange(LoadStmts(session, sessionDir));

			return changes;
		}

		/// <summary>
		/// The audit file is stored compressed; BeginUsing yields a readable temporary path, and
		/// StopUsing in the finally block runs whether reading succeeds or throws.
		/// </summary>
		private static List<SQLChangeElem> LoadDMLAudit(ServerSession session, string sessionDir)
		{
			List<DMLAuditEntry> entries = new List<DMLAuditEntry>();

			if (String.IsNullOrEmpty(session.DMLAuditInfo.AuditFileName))
			{
				return new List<SQLChangeElem>();
			}

			string file = Path.Combine(sessionDir, session.DMLAuditInfo.AuditFileName);

			if (!File.Exists(file))
			{
				return new List<SQLChangeElem>();
			}
			
			CompressedFile compFile = new CompressedFile(file);
			
			try
			{
				string tmpFile = compFile.BeginUsing();

				using (StreamReader reader = new StreamReader(tmpFile))
				{
					string line;
					// Each line is one entry that CollectAuditInfoFromServer wrote with
					// DMLAuditEntry.ToString, so the explicit string conversion here must accept
					// that same text.
					while ((line = reader.ReadLine()) != null)
					{
						entries.Add((DMLAuditEntry)line);
					}
				}
			}
			catch (Exception e)
			{
				Trace.TraceError("Error while loading DML audit file {0}: {1}", file, e.ToString());
				throw;
			}
			finally
			{
				compFile.StopUsing();
			}

			return MergeEntries(entries);
		}

		/// <summary>
		/// Groups entries that share a ModificationID and a case-insensitive object path into one
		/// change by appending the later entries' details. A merged entry is removed from the list
		/// and j is decremented, so the next entry is not skipped and the outer loop never visits
		/// it again. Example: with A(id 1, T1), B(id 1, T1) and C(id 2, T1), A absorbs B's details
		/// and the result has two changes, A+B and C. The caller's list is shortened in place.
		/// </summary>
		private static List<SQLChangeElem> MergeEntries(List<DMLAuditEntry> entries)
		{
			List<SQLChangeElem> changes = new List<SQLChangeElem>();

			for (int i = 0; i < entries.Count; i++)
			{
				SQLChangeElem change = entries[i].ToSQLChangeElem();

				for (int j = i + 1; j < entries.Count; j++)
				{
					SQLChangeElem tempChange = entries[j].ToSQLChangeElem();

					if (entries[i].ModificationID.Equals(entries[j].ModificationID) &&
						change.strObjectPath.Equals(tempChange.strObjectPath, StringComparison.OrdinalIgnoreCase))
					{
						change.arrDetails.AddRange(tempChange.arrDetails);
						entries.RemoveAt(j);
						j--;
					}
				}

				changes.Add(change);
			}
			return changes;
		}

		/// <summary>
		/// Turns statement events from the session trace log into table changes, using the triggers
		/// file of the same session to decide which events concern audited tables.
		/// </summary>
		private static List<SQLChangeElem> LoadStmts(ServerSession session, string sessionDir)
		{
			List<SQLChangeElem> changes = new List<SQLChangeElem>();

			if (string.IsNullOrEmpty(session.TraceLog))
			{
				return changes;
			}

			string traceFile = Path.Combine(sessionDir, session.TraceLog);

			if (!File.Exists(traceFile))
			{
				return changes;
			}

			ServerSessions.Version1.DMLTriggersInfo dmlTriggersInfo = ReadDMLAuditInfoFromFile(Path.Combine(sessionDir, session.DMLAuditInfo.TriggersFileName));

			TraceCollector traceCollector = new TraceCollector();
			traceCollector.TraceFileName = traceFile;

			List<SQLTraceEvent> collectedEvents = traceCollector.LoadStmtEvents();

			for (int i = 0; i < collectedEvents.Count; i++)
			{
				SQLTraceEvent traceEvent = collectedEvents[i];
				SQLChangeElem change;
				SQLChangeDetails changeDetails;

				foreach(DMLAuditTrigger trigger in dmlTriggersInfo.DMLAuditTriggers)
				{
					// An event matches when its object GUID starts with the bracketed database
					// name, e.g. "[Sales]" for database Sales, and its details text contains the
					// table name, compared case-insensitively. One change is produced per matching
					// trigger, so details that mention several audited tables yield several
					// changes.
					if (traceEvent.strObjectGuid.StartsWith("[" + trigger.DatabaseName + "]", StringComparison.OrdinalIgnoreCase) &&
						traceEvent.details.ToLower().Contains(trigger.TableName.ToLower()))
					{
						change = new SQLChangeElem();
						change.ctChangeType = traceEvent.ctChangeType;
						change.strObjectGuid = traceEvent.strObjectGuid;
						change.strObjectPath = String.Format("SQL://{0}/{1}/{2}.{3}", session.ServerName, trigger.DatabaseName, trigger.TableSchemaName, trigger.TableName);
						change.strObjectType = "Table";
						change.when = Repository_Utils.ParseDateTime(traceEvent.when);
						
						// A DateTime.MinValue result counts as unparsed, and the text is parsed
						// again with Convert.ToDateTime.
						if (change.when == DateTime.MinValue)
						{
							change.when = Convert.ToDateTime(traceEvent.when);
						}

						change.who = traceEvent.who;
						change.Workstation = traceEvent.workstation;

						// Each statement change carries a single detail that records the event's
						// object type as the new value of "Object Type".
						changeDetails = new SQLChangeDetails();
						changeDetails.bMulti = false;
						changeDetails.ReportChangeType = ReportChangeType.Modified;
						changeDetails.strPropName = "Object Type";
						changeDetails.strOldVal = string.Empty;
						changeDetails.strNewVal = traceEvent.strObjectType;
						changeDetails.when = change.when;
						changeDetails.who = change.who;

						change.arrDetails.Add(changeDetails);

						changes.Add(change);
					}
				}
			}

			return changes;
		}

		#endregion

		#region Collected Info Error Methods

		/// <summary>
		/// Returns an empty list when DML auditing is disabled or the server is SQL Server 2000;
		/// failures on the server are logged and rethrown to the caller.
		/// </summary>
		public List<DMLAuditError> CollectErrorInfo()
		{
			List<DMLAuditError> errors = new List<DMLAuditError>();

			if (!taskInfo.DMLConfig.Enabled || dataSaver.ServerType == ServerType.MSSQL2000)
			{
				return errors;
			}

			try
			{
				errors = CollectErrorInfoFromServer(dataSaver.ServerName, dmlTriggersInfo.Databases, dataSaver.ServerType, dataSaver.StartTime);
			}
			catch (Exception e)
			{
				Trace.TraceError("There was an error while collecting saved DML Error info from \"{0}\": {1}", dataSaver.ServerName, e.ToString());
				throw;
			}

			return errors;
		}

		#endregion

		#region Main Snapshot Methods

		#region Collect Snapshot Methods public

		/// <summary>
		/// Skips the whole run for a disabled configuration or a SQL Server 2000 server. A failure
		/// while collecting is rethrown, so the delete step below never runs after a failed
		/// collection.
		/// </summary>
		public void CollectAuditInfo()
		{
			if (!taskInfo.DMLConfig.Enabled || dataSaver.ServerType == ServerType.MSSQL2000)
			{
				return;
			}

			try
			{
				CollectAuditInfoFromServer();
			}
			catch (Exception e)
			{
				Trace.TraceError("There was an error collecting DML Audit info from \"{0}\": {1}", dataSaver.ServerName, e.ToString());
				throw;
			}

			// Old audit rows are deleted only once they were collected and saved. A failed delete
			// is only logged.
			try
			{
				DeleteOldDMLAuditInfo();
			}
			catch (Exception e)
			{
				Trace.TraceError("There was an error while deleting old DML Error info on \"{0}\": {1}", dataSaver.ServerName, e.ToString());
			}
		}

		#endregion

		#region Collect Snapshot Methods private

		private void DeleteOldDMLAuditInfo()
		{
			using (SqlConnection connection = new SqlConnection(ScriptsDB.GetConnectionString(dataSaver.ServerName, ResourceStrings.GetResourceString008())))
			{
				connection.Open();

				SqlCommand command = new SqlCommand();
				command.Connection = connection;
				command.CommandTimeout = 1800;
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = ResourceStrings.GetResourceString048();

				SqlParameter sqlParameter = new SqlParameter();
				sqlParameter.ParameterName = "@StartTime";
				sqlParameter.DbType = DbType.DateTime;
				sqlParameter.Direction = ParameterDirection.Input;
				sqlParameter.Value = dataSaver.StartTime;

				command.Parameters.Add(sqlParameter);
				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// The lower bound is the start time of the previous session that has a snapshot. Without
		/// such a session it is SqlDateTime.MinValue, because DateTime.MinValue is below the range
		/// of SQL datetime. The upper bound is this run's start time.
		/// </summary>
		private void CollectAuditInfoFromServer()
		{
			ServerSession lastFullServerSession = ServerSessionFunctions.GetPreviousSessionWithSnapshot(dataSaver.SaveToDir, dataSaver.Session);

			using (SqlConnection connection = new SqlConnection(ScriptsDB.GetConnectionString(dataSaver.ServerName, ResourceStrings.GetResourceString008())))
			{
				connection.Open();

				SqlCommand command = new SqlCommand();
				command.Connection = connection;
				command.CommandTimeout = 1800;
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = ResourceStrings.GetResourceString047();
				
				SqlParameter startTimeParameter = new SqlParameter();
				startTimeParameter.ParameterName = "@LastFullSessionStartTime";
				startTimeParameter.DbType = DbType.DateTime;
				startTimeParameter.Direction = ParameterDirection.Input;
				startTimeParameter.Value = lastFullServerSession != null ? lastFullServerSession.StartTime : SqlDateTime.MinValue;
				command.Parameters.Add(startTimeParameter);

				SqlParameter endTimeParameter = new SqlParameter();
				endTimeParameter.ParameterName = "@EndTime";
				endTimeParameter.DbType = DbType.DateTime;
				endTimeParameter.Direction = ParameterDirection.Input;
				endTimeParameter.Value = dataSaver.StartTime;
				command.Parameters.Add(endTimeParameter);

				using (SqlDataReader reader = command.ExecuteReader())
				{
					// The audit file is written, overwriting any existing one, and compressed only
					// when rows were returned. With no rows no file is produced, and LoadDMLAudit
					// then treats the session as having no entries.
					if (reader.HasRows)
					{
						using (StreamWriter writer = new StreamWriter(dataSaver.DMLAuditFullName, false))
						{
							while (reader.Read())
							{
								// NULL columns arrive as DBNull.Value and become empty strings
								// through ToString. Each entry is written as one line in the
								// format LoadDMLAudit reads back.
								writer.WriteLine(
									new DMLAuditEntry(Convert.ToDateTime(reader[ScriptsSnapshot.columnModifyTime]),
													  (ChangeType)Convert.ToInt32(reader[ScriptsSnapshot.columnTypeChange]),
													  new Guid(reader[ScriptsSnapshot.columnGuid].ToString()),
													  reader[ScriptsSnapshot.columnLoginName].ToString(),
													  reader[ScriptsSnapshot.columnUserName].ToString(),
													  reader[ScriptsSnapshot.columnServerName].ToString(),
													  reader[ScriptsSnapshot.columnDBName].ToString(),
													  reader[ScriptsSnapshot.columnSchemaName].ToString(),
													  reader[ScriptsSnapshot.columnTableName].ToString(),
													  reader[ScriptsSnapshot.columnSysColumnName] != null ? reader[ScriptsSnapshot.columnSysColumnName].ToString() : String.Empty,
													  reader[ScriptsSnapshot.columnSysColumnValue] != null ? reader[ScriptsSnapshot.columnSysColumnValue].ToString() : String.Empty,
													  reader[ScriptsSnapshot.columnColumnValue] != null ? reader[ScriptsSnapshot.columnColumnValue].ToString() : String.Empty,
													  Convert.ToInt32(reader[ScriptsSnapshot.columnIsBulk])).ToString());
							}
						}

						Zipper.CompressFile(dataSaver.DMLAuditFullName);
					}
				}		
			}
		}

		/// <summary>
		/// Checks every audited database and also the resource-008 database. The list is copied, so
		/// adding that database does not change the caller's dmlTriggersInfo.Databases, and
		/// Contains is an exact, case-sensitive match.
		/// </summary>
		private List<DMLAuditError> CollectErrorInfoFromServer(string serverName, List<string> databases, ServerType serverType, DateTime startTime)
		{
			List<DMLAuditError> errors = new List<DMLAuditError>();
			// A fixed en-US culture formats the start time inside the query text, so the date text
			// does not depend on the machine's culture.
			CultureInfo sSysCulture = new CultureInfo("en-US");
			
			using (SqlConnection connection = new SqlConnection(ScriptsDB.GetConnectionString(serverName)))
			{
				connection.Open();

				SqlCommand command = new SqlCommand();
				command.Connection = connection;
				command.CommandTimeout = 1800;
				command.CommandType = CommandType.Text;

				List<string> checkDatabases = new List<string>();
				checkDatabases.AddRange(databases);

				if(!checkDatabases.Contains(ResourceStrings.GetResourceString008()))
					checkDatabases.Add(ResourceStrings.GetResourceString008());
					
				foreach(string db in checkDatabases)
				{
					// For each database, resource 023 is formatted with the database name and
					// start time and its rows are read. The reader is disposed before resource 026
					// runs with the same arguments, because one connection cannot run a command
					// while a reader is open on it.
					command.CommandText = String.Format(ResourceStrings.GetResourceString023(), db, startTime.ToString(sSysCulture));
							
					using (SqlDataReader reader = command.ExecuteReader())
					{
							if (reader.HasRows)
							{
								while (reader.Read())
								{
									errors.Add(
										new DMLAuditError(
											serverName,
											Convert.ToDateTime(reader[ScriptsDMLAudit.columnModifyTime]),
											reader[ScriptsSnapshot.columnUserName].ToString(),
											reader[ScriptsSnapshot.columnServerName].ToString(),
											reader[ScriptsSnapshot.columnDBName].ToString(),
											reader[ScriptsSnapshot.columnSchemaName].ToString(),
											Convert.ToInt32(reader[ScriptsDMLAudit.columnNumber]),
											reader[ScriptsDMLAudit.columnDescription].ToString()));
								}
							}
					}
					
					command.CommandText = String.Format(ResourceStrings.GetResourceString026(), db, startTime.ToString(sSysCulture));
					command.ExecuteNonQuery();
				}
			}

			return errors;
		}		
		
		#endregion

		#region ServerSide Save Trigger Info Methods

		/// <summary>
		/// Persists dmlTriggersInfo to the triggers file. Later runs read that file through
		/// ReadDMLAuditInfoFromFile, both to find obsolete triggers and to tear auditing down.
		/// </summary>
		public void SaveServerTriggersInfo()
		{
			try
			{
				SaveSnapshot(dataSaver.TriggersFullName);
				Trace.TraceInformation("Total of {0} DML Auditing Triggers collected.", dataSaver.TriggersFullName);
			}
			catch (Exception e)
			{
				Trace.TraceError("There was a problem while saving DML Triggers info to file \"{0}\": {1}", dataSaver.TriggersFullName, e.ToString());
				throw;
			}
		}

		private void SaveSnapshot(string fileFullName)
		{
			// The ChangesManager is rooted at the file's parent directory, and the dmlSnapshot
			// provider is used both here and when reading back.
			ChangesManager cdman = new ChangesManager(Directory.GetParent(fileFullName).FullName, eSessionProvider.dmlSnapshot, string.Empty);
			cdman.SaveChanges<ServerSessions.Version1.DMLTriggersInfo>(dmlTriggersInfo, fileFullName);
			GC.Collect();

			Trace.TraceInformation("DML trigger info saved to " + fileFullName);
		}

		#endregion

		#region Load Server Side Reports Info

		/// <summary>
		/// A null result from ReadChanges is replaced with an empty DMLTriggersInfo, so callers can
		/// loop over its triggers and databases without null checks.
		/// </summary>
		private static ServerSessions.Version1.DMLTriggersInfo ReadDMLAuditInfoFromFile(string fileName)
		{
			ServerSessions.Version1.DMLTriggersInfo info = null;
			ChangesManager cdman = new ChangesManager(Directory.GetParent(fileName).FullName, eSessionProvider.dmlSnapshot, string.Empty);
			info = cdman.ReadChanges<ServerSessions.Version1.DMLTriggersInfo>(fileName);
			GC.Collect();

			Trace.TraceInformation("Trigger info loaded from " + fileName);

			if (info == null)
			{
				info = new ServerSessions.Version1.DMLTriggersInfo();
			}
			
			return info;
		}

		#endregion

		#region ServerSide Manage DMLAuditing Methods

		/// <summary>
		/// SQL Server 2000 servers are left untouched. When enabled, the server setup, the
		/// resource-008 database, the per-database objects and then the triggers are created in
		/// that order. Any exception logs and rethrows, which also skips the obsolete cleanup. The
		/// cleanup runs even when auditing is disabled; then no columns were added, so every
		/// trigger from the previous snapshot session is dropped.
		/// </summary>
		public void ManageDMLAuditingOnServer()
		{
			if (dataSaver.ServerType == ServerType.MSSQL2000)
			{
				return;
			}

			if (taskInfo.DMLConfig.Enabled)
			{
				try
				{
					CreateDMLAuditingServer(dataSaver.ServerName, dataSaver.ServerType);
					CreateDatabaseSql(dataSaver.ServerName, dataSaver.ServerType);
					Trace.TraceInformation("Server \"{0}\": SQL Server database has been created successfully!", dataSaver.ServerName);
					CreateDMLAuditingDatabases(dataSaver.ServerName, dataSaver.ServerType, dmlTriggersInfo.Databases);
					Trace.TraceInformation("Server \"{0}\": Table-s, function-s and datatype-s for auditing have been created successfully!", dataSaver.ServerName);
					CreateDMLAuditingTriggers(dataSaver.ServerName, dataSaver.ServerType, dmlTriggersInfo.DMLAuditTriggers, taskInfo.DMLConfig.MaxRows);
					Trace.TraceInformation("Server \"{0}\": Triggers for auditing have been created successfully!", dataSaver.ServerName);
				}
				catch (Exception e)
				{
					Trace.TraceError("Server \"{0}\": There was an error while trying to manage DML Auditing: {1}", dataSaver.ServerName, e.ToString());
					throw;
				}
			}

			try
			{
				RemoveObsoleteDMLAuditInfo();
				Trace.TraceInformation("Server \"{0}\": Deleted absolete auditing triggers, functions and tables..", dataSaver.ServerName);
			}
			catch (Exception e)
			{
				Trace.TraceError("Server \"{0}\": There was an error while removing absolete DML Auditing info: {1}", dataSaver.ServerName, e.ToString());
				throw;
			}
		}																				   		
		
		/// <summary>
		/// Runs resource 020 on the server's default connection, with a 180-second timeout like the
		/// other setup commands.
		/// </summary>
		private void CreateDMLAuditingServer(string serverName, ServerType serverType)
		{
			using (SqlConnection connection = new SqlConnection(ScriptsDB.GetConnectionString(serverName)))
			{
				connection.Open();

				SqlCommand command = new SqlCommand();
				command.Connection = connection;
				command.CommandTimeout = 180;
				command.CommandType = CommandType.Text;
				command.CommandText = ResourceStrings.GetResourceString020();
				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Each database gets its own connection. The three reader steps only log returned rows,
		/// and an error while reading is logged and swallowed. An error from executing a command,
		/// however, propagates and stops the setup for all remaining databases.
		/// </summary>
		private void CreateDMLAuditingDatabases(string serverName, ServerType serverType, List<string> databases)
		{
			foreach (string db in databases)
			{
				using (SqlConnection connection = new SqlConnection(ScriptsDB.GetConnectionString(serverName, db)))
				{
					connection.Open();

					//allow trustworthy on database
					SqlCommand command = new SqlCommand();
					command.Connection = connection;
					command.CommandTimeout = 180;
					command.CommandType = CommandType.Text;
					command.CommandText = ScriptsDB.OnTRUSTWORTHY(serverType, db);

					using (SqlDataReader reader = command.ExecuteReader())
					{
						if (reader.HasRows)
						{
							try
							{
								while (reader.Read())
								{
									Trace.TraceInformation("Server \"{0}\": Database({1}) - On TRUSTWORTHY. Name: {2}, Owner: {3}, IsOwnerSysAdmin: {4}, Compatibility_Level: {5}",
														   serverName, db, GetSafeString(reader[ScriptsSnapshotDBMain.columnName]),
														   GetSafeString(reader[ScriptsSnapshotDBMain.columnOwner]), GetSafeString(reader[ScriptsSnapshotDBMain.columnOwnerIsSysAdmin]),
														   GetSafeString(reader[ScriptsSnapshotDBMain.columnCompatibilityLevel]));
								}
							}
							catch (Exception e)
							{
								Trace.TraceError("Server \"{0}\": An error occured while allowing Database({1}) to be trustworthy: {2}", serverName, db, e.ToString());
							}
						}
					}

					// Resource 028 is formatted with the resource-008 database name, not the
					// current database, and it runs on the current database's connection.
					command.CommandText = String.Format(ResourceStrings.GetResourceString028(), ResourceStrings.GetResourceString008());

					using (SqlDataReader reader = command.ExecuteReader())
					{
						if (reader.HasRows)
						{
							try
							{
								while (reader.Read())
								{
									Trace.TraceInformation("Server \"{0}\": Database({1}) - Audit database altered. Name: {2}, IsTrustworthyOn: {3}",
														   serverName, db, GetSafeString(reader["name"]), GetSafeString(reader["is_trustworthy_on"]));
								}
							}
							catch (Exception e)
							{
								Trace.TraceError("Server \"{0}\": An error occured while altering the audit database for Database({1}): {2}", serverName, db, e.ToString());
							}
						}
					}

					command.CommandText = String.Format(ResourceStrings.GetResourceString021(), db);

					using (SqlDataReader reader = command.ExecuteReader())
					{
						if (reader.HasRows)
						{
							try
							{
								while (reader.Read())
								{
									Trace.TraceInformation("Server \"{0}\": Trigger %Database({1}) - On TRUSTWORTHY. Name: {2}, Owner: {3}, IsOwnerSysAdmin: {4}, Compatibility_Level: {5}",
														   serverName, db, GetSafeString(reader[ScriptsSnapshotDBMain.columnName]),
														   GetSafeString(reader[ScriptsSnapshotDBMain.columnOwner]), GetSafeString(reader[ScriptsSnapshotDBMain.columnOwnerIsSysAdmin]),
														   GetSafeString(reader[ScriptsSnapshotDBMain.columnCompatibilityLevel]));
								}
							}
							catch (Exception e)
							{
								Trace.TraceError("Server \"{0}\": An error occured while allowing %Database({1}) to be trustworthy: {2}", serverName, db, e.ToString());
							}
						}
					}

					// Resources 019 and 018 run last, after the three reader steps have closed
					// their readers on this connection.
					command.CommandText = ResourceStrings.GetResourceString019();
					command.ExecuteNonQuery();

					command.CommandText = ResourceStrings.GetResourceString018();
					command.ExecuteNonQuery();							
				}
			}
		}

		/// <summary>
		/// Creates the resource-008 database only when the lookup returns no rows. The setup script
		/// then runs in both cases, so the script itself must cope with objects that already exist.
		/// </summary>
		private void CreateDatabaseSql(string serverName, ServerType serverType)
		{
			using (SqlConnection connection = new SqlConnection(ScriptsDB.GetConnectionString(serverName)))
			{
				connection.Open();

				SqlCommand command = new SqlCommand();
				command.Connection = connection;
				command.CommandTimeout = 180;
				command.CommandType = CommandType.Text;
				command.CommandText = ScriptsDB.GetDBInfoByName(serverType, ResourceStrings.GetResourceString008());

				using (SqlDataReader reader = command.ExecuteReader())
				{
					// The reader is closed before ExecuteNonQuery because the same connection
					// cannot run a second command while it is open.
					bool flag = reader.HasRows;
					reader.Close();

					if (!flag)
					{
						command.CommandText = ScriptsDB.CreateDB(serverType, ResourceStrings.GetResourceString008());
						command.ExecuteNonQuery();
					}
				}
			}
			
			CreateDatabaseSqlScript(serverName, ResourceStrings.GetResourceString008());
		}
		
		private void CreateDatabaseSqlScript(string serverName, string dbName)
		{
			using (SqlConnection connection = new SqlConnection(ScriptsDB.GetConnectionString(serverName, dbName)))
			{
				connection.Open();

				SqlCommand command = new SqlCommand();
				command.Connection = connection;
				command.CommandTimeout = 180;
				command.CommandType = CommandType.Text;
				
				string executablePath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
				// Strips everything from the last backslash, so a path like C:\App\run.exe gives
				// C:\App. The resource-049 text is then appended with no separator added, and the
				// whole file runs as a single command batch.
				string executableFolderPath = executablePath.Remove(executablePath.LastIndexOf(@"\"));
				string scriptCreateDB = executableFolderPath + ResourceStrings.GetResourceString049();

				command.CommandText = File.ReadAllText(scriptCreateDB);
				command.ExecuteNonQuery();
			}				
		}

		/// <summary>
		/// Each trigger's create script runs in that trigger's own database, and the script is
		/// built with the configured maximum row count. Rows it returns are only logged, and an
		/// error while reading them is swallowed.
		/// </summary>
		private void CreateDMLAuditingTriggers(string serverName, ServerType serverType, List<DMLAuditTrigger> triggers, DMLAuditMaximumRows maximumRows)
		{
			foreach (DMLAuditTrigger trigger in triggers)
			{
				try
				{
					using (SqlConnection connection = new SqlConnection(ScriptsDB.GetConnectionString(serverName, trigger.DatabaseName)))
					{
						connection.Open();

						SqlCommand command = new SqlCommand();
						command.Connection = connection;
						command.CommandTimeout = 180;
						command.CommandType = CommandType.Text;
						command.CommandText = trigger.GetCreateScript(maximumRows);

						using (SqlDataReader reader = command.ExecuteReader())
						{
							if (reader.HasRows)
							{
								try
								{
									while (reader.Read())
									{
										Trace.TraceInformation("Server \"{0}\": Triggers - table({1}) on database({2}) Name: {3}, Owner: {4}, IsOwnerSysAdmin: {5}, Compatibility_Level: {6}",
																serverName, trigger.Name, trigger.DatabaseName,
                                                                GetSafeString(reader[ScriptsSnapshotDBMain.columnName]), GetSafeString(reader[ScriptsSnapshotDBMain.columnOwner]), 
																GetSafeString(reader[ScriptsSnapshotDBMain.columnOwnerIsSysAdmin]), GetSafeString(reader[ScriptsSnapshotDBMain.columnCompatibilityLevel]));
									}
								}
								catch (Exception e)
								{
									Trace.TraceError("There was an error while creating trigger on Server \"{0}\": Database \"{1}\", Table \"{2}\": {3}", serverName, trigger.Name, trigger.DatabaseName, e.ToString());
								}
							}
						}
					}
				}
				catch (Exception e)
				{
					Trace.TraceError("There was an error while creating trigger for database \"{0}\", Table \"{1}\": {2}", trigger.DatabaseName, trigger.Name, e.ToString());
					// The first failing trigger stops creation of the remaining triggers.
					throw;
				}
			}
		}

		/// <summary>
		/// Returns without doing anything when no earlier snapshot session exists. Otherwise the
		/// previous triggers file is loaded and every trigger still wanted now is removed from that
		/// in-memory copy, leaving only the triggers to drop.
		/// </summary>
		private void RemoveObsoleteDMLAuditInfo()
		{
			ServerSession lastServerSession = ServerSessionFunctions.GetPreviousSessionWithSnapshot(dataSaver.SaveToDir, dataSaver.Session);

			if (lastServerSession == null)
			{
				return;
			}

			ServerSessions.Version1.DMLTriggersInfo previousInfo = ReadDMLAuditInfoFromFile(Path.Combine(dataSaver.SaveToDir, lastServerSession.DMLAuditInfo.TriggersFileName));

			foreach (DMLAuditTrigger trigger in dmlTriggersInfo.DMLAuditTriggers)
			{
				DMLAuditTrigger found = null;

				foreach (DMLAuditTrigger temp in previousInfo.DMLAuditTriggers)
				{
					// Triggers are the same when database, table and schema names match
					// case-insensitively; the trigger name is not compared.
					if (trigger.DatabaseName.Equals(temp.DatabaseName, StringComparison.OrdinalIgnoreCase) &&
						trigger.TableName.Equals(temp.TableName, StringComparison.OrdinalIgnoreCase) &&
						trigger.TableSchemaName.Equals(temp.TableSchemaName, StringComparison.OrdinalIgnoreCase))
					{
						found = temp;
						break;
					}
				}

				if (found != null)
				{
					previousInfo.DMLAuditTriggers.Remove(found);
				}
			}

			foreach (DMLAuditTrigger trigger in previousInfo.DMLAuditTriggers)
			{
				try
				{
					// A failed drop is logged and the loop continues with the next trigger.
					DropTriggerDB(trigger, dataSaver.ServerName, dataSaver.ServerType);
				}
				catch (Exception e)
				{
					Trace.TraceError("There was an error dropping trigger \"{0}\" on server \"{1}\": {2}", trigger.Name, dataSaver.ServerName, e.ToString());
				}
			}

			// For each database present in the previous session but absent now, the type, function
			// and table are dropped in that order. The first failure stops the rest for that
			// database only. Both lists hold names lowercased by GenerateTriggerByColumnInfo, so
			// Contains compares like with like.
			foreach (string database in previousInfo.Databases)
			{
				if (!dmlTriggersInfo.Databases.Contains(database))
				{
					try
					{
						DropType(database, dataSaver.ServerName, dataSaver.ServerType);
						DropFunction(database, dataSaver.ServerName, dataSaver.ServerType);
						DropTable(database, dataSaver.ServerName, dataSaver.ServerType);
					}
					catch (Exception e)
					{
						Trace.TraceError("Server \"{1}\": There was an error removing absolete DML Auditing info for database \"{0}\": {2}", database, dataSaver.ServerName, e.ToString());
					}
				}
			}
		}

		private static void DropTable(string database, string serverName, ServerType serverType)
		{
			using (SqlConnection connection = new SqlConnection(ScriptsDB.GetConnectionString(serverName, database)))
			{
				connection.Open();

				SqlCommand command = new SqlCommand();
				command.Connection = connection;
				command.CommandTimeout = 180;
				command.CommandType = CommandType.Text;
				// The table name is SqlEmp.DMLAuditTableName formatted with resource 022.
				command.CommandText = ScriptsDB.DropTable(serverType, database, String.Format(SqlEmp.DMLAuditTableName, ResourceStrings.GetResourceString022()));
				command.ExecuteNonQuery();
			}
		}

		private static void DropFunction(string database, string serverName, ServerType serverType)
		{
			using (SqlConnection connection = new SqlConnection(ScriptsDB.GetConnectionString(serverName, database)))
			{
				connection.Open();

				SqlCommand command = new SqlCommand();
				command.Connection = connection;
				command.CommandTimeout = 180;
				command.CommandType = CommandType.Text;
				command.CommandText = ScriptsDB.DropSP(serverType, database, ResourceStrings.GetResourceString027());
				command.ExecuteNonQuery();
			}						
		}

		private static void DropType(string database, string serverName, ServerType serverType)
		{
			using (SqlConnection connection = new SqlConnection(ScriptsDB.GetConnectionString(serverName, database)))
			{
				connection.Open();

				SqlCommand command = new SqlCommand();
				command.Connection = connection;
				command.CommandTimeout = 180;
				command.CommandType = CommandType.Text;
				// Removes the object named by resource 024 in the given database through
				// ScriptsDB.DropDBTrigger.
				command.CommandText = ScriptsDB.DropDBTrigger(serverType, ResourceStrings.GetResourceString024());
				command.ExecuteNonQuery();
			}	
		}

		/// <summary>
		/// Drops a trigger by its stored Name inside the trigger's own database.
		/// </summary>
		private static void DropTriggerDB(DMLAuditTrigger trigger, string serverName, ServerType serverType)
		{
			using (SqlConnection connection = new SqlConnection(ScriptsDB.GetConnectionString(serverName, trigger.DatabaseName)))
			{
				connection.Open();

				SqlCommand command = new SqlCommand();
				command.Connection = connection;
				command.CommandTimeout = 180;
				command.CommandType = CommandType.Text;
				command.CommandText = ScriptsDB.DropTrigger(serverType, trigger.DatabaseName, trigger.Name);
				command.ExecuteNonQuery();
			}
		}
	
		private static void DropDatabase(string serverName, ServerType serverType)
		{
			using (SqlConnection connection = new SqlConnection(ScriptsDB.GetConnectionString(serverName)))
			{
				connection.Open();

				SqlCommand command = new SqlCommand();
				command.Connection = connection;
				command.CommandTimeout = 180;
				command.CommandType = CommandType.Text;
				command.CommandText = ScriptsDB.DropDatabase(serverType, ResourceStrings.GetResourceString008());
				command.ExecuteNonQuery();
			}	
		}

		/// <summary>
		/// Drops the server-level object named by resource 025, connecting to the server's default
		/// database.
		/// </summary>
		private static void DropServerTriggerDB(string serverName, ServerType serverType)
		{
			using (SqlConnection connection = new SqlConnection(ScriptsDB.GetConnectionString(serverName)))
			{
				connection.Open();

				SqlCommand command = new SqlCommand();
				command.Connection = connection;
				command.CommandTimeout = 180;
				command.CommandType = CommandType.Text;
				command.CommandText = ScriptsDB.DropServerTrigger(serverType, ResourceStrings.GetResourceString025());
				command.ExecuteNonQuery();
			}	
		}

		#endregion

		#region Index

		/// <summary>
		/// Fills keys only for triggers that got no primary-key columns from
		/// GenerateTriggerByColumnInfo. Every enabled unique-constraint index on the same table,
		/// matched case-insensitively, adds its key columns, so a table with two unique constraints
		/// gets both sets. Call it after all columns are fed in, because triggers created later get
		/// nothing from this.
		/// </summary>
		public void UpdateTriggersByIndexesInfo(List<SQLCRLib.SQLSnapshot.Info.DBTableIndexes.Details> lstDBTableIndexes)
		{
			if (!taskInfo.DMLConfig.Enabled || dataSaver.ServerType == ServerType.MSSQL2000)
			{
				return;
			}
			foreach (DMLAuditTrigger trigger in dmlTriggersInfo.DMLAuditTriggers)
			{
				if (trigger.PKeys.Count == 0)
				{
					foreach (SQLCRLib.SQLSnapshot.Info.DBTableIndexes.Details index in lstDBTableIndexes)
					{
						if (index.is_disabled == false && index.is_unique_constraint == true && trigger.DatabaseName.Equals(index.db, StringComparison.OrdinalIgnoreCase) &&
							trigger.TableSchemaName.Equals(index.schema_name, StringComparison.OrdinalIgnoreCase) &&
							trigger.TableName.Equals(index.table_name, StringComparison.OrdinalIgnoreCase))
						{
							trigger.PKeys.AddRange(index.indexKeyColumns);
						}
					}
				}
			}
		}


		#endregion

		#region Columns

		public void GenerateTriggerByColumnInfo(SQLCRLib.SQLSnapshot.Info.DBColumns.Details DBColumn)
		{
			if (!taskInfo.DMLConfig.Enabled || dataSaver.ServerType == ServerType.MSSQL2000)
			{
				return;
			}

			// Skips columns of excepted types, computed columns, columns in the resource-008
			// database and tables named by resource 022, before any rules are evaluated.
			if (exceptedTypes.Contains(DBColumn.system_type.ToLower()) ||
				DBColumn.is_computed ||
				DBColumn.db.Equals(ResourceStrings.GetResourceString008(), StringComparison.OrdinalIgnoreCase) ||
				DBColumn.table_name.Equals(ResourceStrings.GetResourceString022(), StringComparison.OrdinalIgnoreCase))
			{
				return;
			}

			if (CheckColumnToAuditRules(taskInfo, DBColumn, dataSaver.ServerName))
			{
				DMLAuditTrigger trigger = null;

				// Finds the table's existing trigger by case-insensitive database, schema and
				// table name, and creates one on the first audited column of a table, so each
				// table gets a single trigger collecting all its columns.
				foreach (DMLAuditTrigger temp in dmlTriggersInfo.DMLAuditTriggers)
				{
					if (temp.DatabaseName.Equals(DBColumn.db, StringComparison.OrdinalIgnoreCase) &&
						temp.TableSchemaName.Equals(DBColumn.schema_name, StringComparison.OrdinalIgnoreCase) &&
						temp.TableName.Equals(DBColumn.table_name, StringComparison.OrdinalIgnoreCase))
					{
						trigger = temp;
						break;
					}
				}

				if (trigger == null)
				{
					trigger = new DMLAuditTrigger(DBColumn.db, DBColumn.schema_name, DBColumn.table_name);
					dmlTriggersInfo.DMLAuditTriggers.Add(trigger);
				}

				// Example: an "nchar" column is added as DMLAuditColumn(name, "nvarchar"), while
				// an "int" column, which is not in the types map, uses the single-argument
				// constructor.
				trigger.AuditColumns.Add(types.ContainsKey(DBColumn.system_type.ToLower()) ?
																	new DMLAuditColumn(DBColumn.name, types[DBColumn.system_type.ToLower()]) :
																	new DMLAuditColumn(DBColumn.name));

				if (DBColumn.primary_key)
				{
					trigger.PKeys.Add(DBColumn.name);
				}

				// Databases are recorded lowercased and once each; RemoveObsoleteDMLAuditInfo and
				// CollectErrorInfoFromServer depend on this list.
				if (!dmlTriggersInfo.Databases.Contains(trigger.DatabaseName.ToLower()))
				{
					dmlTriggersInfo.Databases.Add(trigger.DatabaseName.ToLower());
				}
			}
		}

		/// <summary>
		/// A column is audited only when it matches at least one Include rule and no Exclude
		/// rule. Exclude always wins, and with no Include rules nothing is audited.
		/// </summary>
		private bool CheckColumnToAuditRules(CTaskInfo taskInfo, SQLCRLib.SQLSnapshot.Info.DBColumns.Details DBColumn, string serverName)
		{
			bool result = false;
			// The column is rendered as text through format resource 007 from server, database,
			// "schema.table" and column. Each rule is rendered with the same format, so a rule's
			// table field is matched against schema and table together.
			string item = String.Format(ResourceStrings.GetResourceString007(), serverName, DBColumn.db, DBColumn.schema_name + "." + DBColumn.table_name, DBColumn.name);

			foreach (DMLRule dmlRule in taskInfo.DMLConfig.Rules)
			{
				if (dmlRule.Type == DMLRuleType.Include)
				{
					String itemToCheck = String.Format(ResourceStrings.GetResourceString007(), dmlRule.ServerName, dmlRule.DatabaseName, dmlRule.TableName, dmlRule.ColumnName);

					if (AD_Utils.IsInWildcards(item, itemToCheck))
					{
						result = true;
						break;
					}
				}
			}

			if (result)
			{
				foreach (DMLRule dmlRule in taskInfo.DMLConfig.Rules)
				{
					if (dmlRule.Type == DMLRuleType.Exclude)
					{
						String itemToCheck = String.Format(ResourceStrings.GetResourceString007(), dmlRule.ServerName, dmlRule.DatabaseName, dmlRule.TableName, dmlRule.ColumnName);

						if (AD_Utils.IsInWildcards(item, itemToCheck))
						{
							result = false;
							break;
						}
					}
				}
			}

			return result;
		}

		#endregion

		#region Check prerequisities for some scripts methods

		/// <summary>
		/// Turns a null reader value into the text "null" for log messages; any other value,
		/// including DBNull, goes through ToString.
		/// </summary>
		private static string GetSafeString(object input)
		{
			if (input == null)
			{
				return "null";
			}

			return input.ToString();
		}

		#endregion

		#endregion

		#region Remove From NoneAuditedServers

		/// <summary>
		/// Removes auditing objects from each snapshot server that is missing from
		/// Globals.DataKeeper. Servers are skipped when they have no sessions, when their last
		/// listed session is already marked removed, or when it is SQL Server 2000. Drops run
		/// against the server name stored in that session.
		/// </summary>
		public static void RemoveFromNoneAuditedServers(string LocalSavePath, string MOName)
		{
			try
			{
				string[] servers = SqlSnapshotFunction.GetAvailableSnapshotServer(LocalSavePath, MOName);

				foreach (string server in servers)
				{
					try
					{
						if (Globals.DataKeeper.ContainsKey(server, StringComparison.OrdinalIgnoreCase))
							continue;
						List<ServerSession> sessions = ServerSessionFunctions.GetExistingServerSessions(LocalSavePath, MOName, server, Globals.Edition);

						if (sessions.Count == 0 || 
							sessions[sessions.Count - 1].DMLAuditInfo.IsAuditRemoved ||
							sessions[sessions.Count - 1].ServerType == ServerType.MSSQL2000)
						{
							continue;
						}

						ServerSession lastSession = sessions[sessions.Count - 1];

						string preFullSnapshot = ServerSessionFunctions.
							GetAndCreateServerSessionDir(LocalSavePath, MOName, server, Globals.Edition);

						// The triggers file is read from the directory returned by
						// GetAndCreateServerSessionDir, which lists the triggers and databases
						// that were set up last time.
						ServerSessions.Version1.DMLTriggersInfo dmlTriggersInfo = ReadDMLAuditInfoFromFile(Path.Combine(preFullSnapshot, lastSession.DMLAuditInfo.TriggersFileName));

						foreach (DMLAuditTrigger trigger in dmlTriggersInfo.DMLAuditTriggers)
						{
							// Any failed drop jumps to the per-server catch, so the session is not
							// marked removed and the next call retries the whole removal for that
							// server.
							DropTriggerDB(trigger, lastSession.ServerName, lastSession.ServerType);
						}

						Trace.TraceInformation("Server \"{0}\": Dropped auditing triggers.", server);

						foreach (string database in dmlTriggersInfo.Databases)
						{
							DropType(database, lastSession.ServerName, lastSession.ServerType);
						}

						Trace.TraceInformation("Server \"{0}\": Dropped auditing datatypes.", server);

						foreach (string database in dmlTriggersInfo.Databases)
						{
							DropFunction(database, lastSession.ServerName, lastSession.ServerType);
						}

						Trace.TraceInformation("Server \"{0}\": Dropped auditing datatypes.", server);

						foreach (string database in dmlTriggersInfo.Databases)
						{
							DropTable(database, lastSession.ServerName, lastSession.ServerType);
						}

						Trace.TraceInformation("Server \"{0}\": Dropped auditing tables.", server);

						DropServerTriggerDB(lastSession.ServerName, lastSession.ServerType);
					
						Trace.TraceInformation("Server \"{0}\": Dropped SavaSnapshot triggers.", server);

						// Setting IsAuditRemoved and saving the session file makes later calls
						// skip this server.
						lastSession.DMLAuditInfo.IsAuditRemoved = true;

						ServerSessionLoader.SaveToFile(lastSession, Funcs.Combine(ServerSessionFunctions.GetServerSessionDir(LocalSavePath, MOName, server, Globals.Edition), lastSession.FileName));
					}
					catch (Exception e)
					{
						Trace.TraceWarning("Server \"{0}\": Could not remove info: {1}", server, e.ToString());
					}
				}
			}
			catch (Exception e)
			{
				// Covers failures that happen while listing servers; each individual server's
				// failure is caught inside the loop.
				Trace.TraceWarning("Could not remove server info: {0}", e.ToString());
			}
		}
		#endregion
	}
}
