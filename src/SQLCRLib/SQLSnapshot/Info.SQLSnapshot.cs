/*
 * Reads catalog metadata for one database over the shared connections of an Info object. It turns
 * each schema, stored procedure, table or function row into a Details record holding a
 * slash-separated path, dates, settings and permission strings. Each collector's GetDetails picks
 * a reader from serverInfo.ServerType, runs a main query on MainConnection through MainReader, and
 * for rows it keeps may run follow-up lookups on VersionConnection through VersionReader. Rows
 * whose path serverInfo.omitStore.PathOmit accepts are skipped before any lookup. All collectors
 * reuse the same reader and command fields on serverInfo, so each closes both readers before it
 * starts and again when it ends. An exception ends the scan, logs the failing query text into
 * invalid and returns the rows gathered so far.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data.SqlClient;
using System.Web;
using SQLCRLib;
using SQLCRLib.DatabaseManagment;

namespace SQLCRLib.SQLSnapshot {
	public partial class Info {
		/// <summary>
		/// Escapes a name that is placed between square brackets in a query.
		/// </summary>
		static string EscapeBracketedName(string name) {
			// Doubling each closing bracket keeps it inside a T-SQL [..] identifier: a database
			// named a]b becomes a]]b, so [a]]b] still names a]b. A null name is returned as null.
			return name == null ? null : name.Replace("]", "]]");
		}

		/// <summary>
		/// Collects the schemas of one database. isInvalid and invalid report failed scans on this
		/// instance, with invalid gaining one logged message per failure, separated by newlines.
		/// </summary>
		public class DBSchema {
			public bool isInvalid = false;
			public string invalid = string.Empty;
			string databaseName = string.Empty;
			Info serverInfo = null;

			public DBSchema(Info Info, string dbname) {
				this.serverInfo = Info;
				this.databaseName = dbname;
				isInvalid = false;
				invalid = string.Empty;
			}

			/// <summary>
			/// Returns all the schemas for the db specified
			/// </summary>
			/// <returns></returns>
			public List<Details> GetDetails() {
				// Only ServerType.MSSQL2005 gets schema rows; any other server type yields an
				// empty list without touching the connections.
				if(serverInfo.ServerType != ServerType.MSSQL2005)
					return GetEmptyDetails();
				else
					return GetSchemaDetails();
			}

			List<Details> GetEmptyDetails() {
				return new List<Details>();
			}

			/// <summary>
			/// Runs the schema query, then for each kept schema looks up the database id, the
			/// schema permissions and the extended-property rows. Those lookups run on
			/// VersionConnection while MainReader stays open on MainConnection.
			/// </summary>
			List<Details> GetSchemaDetails() {
				List<Details> DBSchemaDetailsListClone = new List<Details>();
				string str = string.Empty;
				Details details = null;
				// dbpath ends in a slash so that names can be appended; server S1 and database
				// Sales give S1/Sales/Database Server Schemas/.
				string dbpath = serverInfo.Server + @"/" + databaseName + @"/Database Server Schemas/";
				// The same path without its trailing slash stands for the whole schema category;
				// if it is omitted, no query runs and an empty list is returned.
				string _path = dbpath.Remove(dbpath.Length - 1);

				if(serverInfo.omitStore.PathOmit(_path))
					return DBSchemaDetailsListClone;

				try {
					// Readers left open by an earlier collector are closed first, so the new
					// ExecuteReader calls do not meet a reader still open on the same connections.
					if(serverInfo.MainReader != null)
						serverInfo.MainReader.Close();
					if(serverInfo.VersionReader != null)
						serverInfo.VersionReader.Close();
					// str holds the text of the query in progress, so the catch logs the statement
					// that was running when the failure happened.
					str = ScriptsDB.GetSchemas(serverInfo.ServerType, databaseName);

					serverInfo.cmd = new SqlCommand(str, serverInfo.MainConnection);
					// CommandTimeout is in seconds, so each query may run for up to ten minutes.
					serverInfo.cmd.CommandTimeout = 600;
					serverInfo.MainReader = serverInfo.cmd.ExecuteReader();

					// temp keeps the main query text; each row restores it into str, so an error
					// while reading that row's columns is logged with the main query.
					string temp = str;

					while(serverInfo.MainReader.Read()) {
						str = temp;
						details = new Details();

						details.server = serverInfo.Server;

						details.db = databaseName;

						details.name = serverInfo.MainReader["SchemaName"].ToString();
						// Each schema is checked against the omit list under its own path, such as
						// S1/Sales/Database Server Schemas/dbo; an omitted schema is skipped
						// before any lookup runs.
						_path = dbpath + details.name;
						if(serverInfo.omitStore.PathOmit(_path))
							continue;
						details.path = _path;

						// The schema id comes from the CoverColumn1 column of the schema query and
						// keys the permission and extended-property lookups below.
						details.schema_id = serverInfo.MainReader["CoverColumn1"].ToString();
						details.owner = serverInfo.MainReader["PrincipalName"].ToString();
						details.modify_date = FormatDateValue(serverInfo.MainReader["modify_date"]);
						details.create_date = FormatDateValue(serverInfo.MainReader["create_date"]);

						//Get Database ID
						str = @"SELECT database_id FROM Sys.databases WHERE Name=@name";
						serverInfo.VersionCommand = new SqlCommand(str, serverInfo.VersionConnection);
						// The database name is bound as @name, so EscapeBracketedName is not
						// needed for this query. The id is queried again for every schema row.
						serverInfo.VersionCommand.Parameters.AddWithValue("@name", databaseName);
						serverInfo.VersionCommand.CommandTimeout = 600;
						details.database_id = serverInfo.VersionCommand.ExecuteScalar().ToString();
						serverInfo.VersionCommand = null;

						//Get Permissions
						str = ScriptsDB.GetSelectPermissions(serverInfo.ServerType, databaseName, 3, details.schema_id);
						serverInfo.VersionCommand = new SqlCommand(str, serverInfo.VersionConnection);
						serverInfo.VersionCommand.CommandTimeout = 600;
						// Each permission row becomes one string through BuildDetailsText, in the
						// order the reader returns the rows.
						serverInfo.VersionReader = serverInfo.VersionCommand.ExecuteReader();
						while(serverInfo.VersionReader.Read()) {
							details.permissions.Add(BuildDetailsText(serverInfo.VersionReader));
						}
						serverInfo.VersionCommand = null;
						// This reader must be closed before the next ExecuteReader on
						// VersionConnection.
						serverInfo.VersionReader.Close();

						// BuildVersionSpecificText receives the same 3 and schema id as the
						// permission query. Each row it returns is joined into one string by
						// JoinTwoColumns and added to ext_properties.
						str = BuildVersionSpecificText(databaseName, 3, details.schema_id, serverInfo.ServerType);
						serverInfo.VersionCommand = new SqlCommand(str, serverInfo.VersionConnection);
						serverInfo.VersionCommand.CommandTimeout = 600;
						serverInfo.VersionReader = serverInfo.VersionCommand.ExecuteReader();
						while(serverInfo.VersionReader.Read()) {
							details.ext_properties.Add(JoinTwoColumns(serverInfo.VersionReader));
						}
						serverInfo.VersionCommand = null;
						serverInfo.VersionReader.Close();

						// Once a row is complete, str is empty, so an error raised by the next
						// MainReader.Read is logged without query text.
						str = string.Empty;
						DBSchemaDetailsListClone.Add(details);
					}
				}
				catch(Exception ex) {
					// Any exception ends the whole scan. isInvalid is set, and the logged message
					// is appended to invalid, on a new line if invalid already has text. The most
					// recently created Details is then added with its own error stamp, after the
					// rows completed before the failure.
					isInvalid = true;
					invalid += (invalid.Length == 0 ? string.Empty : Environment.NewLine) + LogAndFormatError(ex, str, "DBSchema", serverInfo.Server, databaseName);
					if(details != null) {
						details.isInvalid = true;
						details.invalid = FormatErrorStamp(ex);
						DBSchemaDetailsListClone.Add(details);
					}
				}

				// These closes run after success and after failure alike, freeing both connections
				// for the next collector. Closing a SqlDataReader that is already closed has no
				// effect.
				if(serverInfo.MainReader != null)
					serverInfo.MainReader.Close();

				if(serverInfo.VersionReader != null)
					serverInfo.VersionReader.Close();

				return DBSchemaDetailsListClone;
			}

			/// <summary>
			/// Saves the details.
			/// </summary>
			public class Details {
				public bool isInvalid = false;
				public string def = string.Empty;
				/// <summary>
				/// detailsType tags the record as a schema, so lists of mixed records can tell the
				/// kinds apart.
				/// </summary>
				public DetailsType detailsType = DetailsType.DB_Schema;
				/// <summary>
				/// path is the omit-checked path the record was collected under, built from server,
				/// database and schema name.
				/// </summary>
				public string path = string.Empty;
				/// <summary>
				/// invalid holds the FormatErrorStamp text when a failed scan sets isInvalid on
				/// this record.
				/// </summary>
				public string invalid = string.Empty;

				// Server
				public string server = string.Empty;

				// DB
				public string db = string.Empty;

				// Database Id
				public string database_id = string.Empty;

				public string name = string.Empty;

				public string schema_id = string.Empty;

				public string create_date = string.Empty;

				public string modify_date = string.Empty;

				public string owner = string.Empty;

				/// <summary>
				/// ext_properties gets one joined string per extended-property row, and permissions
				/// gets one BuildDetailsText string per permission row.
				/// </summary>
				public List<string> ext_properties = new List<string>();

				public List<string> permissions = new List<string>();
			}
		}

		/// <summary>
		/// Collects one database's stored procedures. A legacy reader serves server types other
		/// than MSSQL2005; the other reader also resolves principal_id to a name and reads
		/// permissions.
		/// </summary>
		public class DBStoredProcedure {
			public bool isInvalid = false;
			public string invalid = string.Empty;
			string databaseName = string.Empty;
			Info serverInfo = null;

			public DBStoredProcedure(Info Info, string dbname) {
				this.serverInfo = Info;
				this.databaseName = dbname;
				isInvalid = false;
				invalid = string.Empty;
			}

			/// <summary>
			/// Returns all the Database Information for the db specified
			/// </summary>
			/// <returns></returns>
			public List<Details> GetDetails() {
				// Unlike schemas, server types other than MSSQL2005 still get rows, read from the
				// legacy query's columns.
				if(serverInfo.ServerType != ServerType.MSSQL2005)
					return GetLegacyProcedureDetails();
				else
					return GetProcedureDetails();
			}

			/// <summary>
			/// Reads only the main query. Settings that this query does not return are set to empty
			/// strings, and no principal or permission lookups run, so VersionConnection is not
			/// used here.
			/// </summary>
			List<Details> GetLegacyProcedureDetails() {
				List<Details> DBStoredProcedureListClone = new List<Details>();
				string str = string.Empty;
				Details details = null;

				string dbpath = serverInfo.Server + @"/" + databaseName + @"/Database Server Schemas/";
				string _path = dbpath;
				try {
					if(serverInfo.MainReader != null)
						serverInfo.MainReader.Close();
					if(serverInfo.VersionReader != null)
						serverInfo.VersionReader.Close();

					str = ScriptsDB.GetStoredProcedures(serverInfo.ServerType, databaseName);
					serverInfo.cmd = new SqlCommand(str, serverInfo.MainConnection);
					serverInfo.cmd.CommandTimeout = 600;
					serverInfo.MainReader = serverInfo.cmd.ExecuteReader();
					string temp = str;
					while(serverInfo.MainReader.Read()) {
						str = temp;
						details = new Details();

						details.server = serverInfo.Server;

						details.db = databaseName;

						details.name = serverInfo.MainReader["name"].ToString();
						details.object_id = serverInfo.MainReader["object_id"].ToString();
						details.schema_name = serverInfo.MainReader["OwnerName"].ToString();

						// Procedures are filed under their owner, so owner dbo and procedure
						// usp_Load give S1/Sales/Database Server Schemas/dbo/usp_Load.
						_path = dbpath + details.schema_name + @"/" + details.name;
						if(serverInfo.omitStore.PathOmit(_path))
							continue;
						details.path = _path;

						details.modify_date = FormatDateValue(serverInfo.MainReader["modify_date"]);
						details.create_date = FormatDateValue(serverInfo.MainReader["create_date"]);
						// The legacy row fills is_execution_replicated from its is_ms_shipped
						// column.
						details.is_execution_replicated = serverInfo.MainReader["is_ms_shipped"].ToString();
						details.uses_ansi_nulls = string.Empty;
						details.uses_quoted_identifier = string.Empty;
						details.is_recompiled = string.Empty;
						details.encrypted = string.Empty;

						str = string.Empty;
						DBStoredProcedureListClone.Add(details);
					}
				}
				catch(Exception ex) {
					isInvalid = true;
					// Errors from either procedure reader are logged under the same
					// DBStoredProcedure label.
					invalid += (invalid.Length == 0 ? string.Empty : Environment.NewLine) + LogAndFormatError(ex, str, "DBStoredProcedure", serverInfo.Server, databaseName);
					if(details != null) {
						details.isInvalid = true;
						details.invalid = FormatErrorStamp(ex);
						DBStoredProcedureListClone.Add(details);
					}
				}

				if(serverInfo.MainReader != null)
					serverInfo.MainReader.Close();

				if(serverInfo.VersionReader != null)
					serverInfo.VersionReader.Close();

				return DBStoredProcedureListClone;
			}

			/// <summary>
			/// Runs the same main scan as the legacy reader but reads SchemaName and the procedure
			/// setting columns. It adds a principal lookup and a permission query for each kept
			/// row.
			/// </summary>
			List<Details> GetProcedureDetails() {
				List<Details> DBStoredProcedureListClone = new List<Details>();
				string str = string.Empty;
				Details details = null;
				string dbpath = serverInfo.Server + @"/" + databaseName + @"/Database Server Schemas/";
				string _path = dbpath;
				try {
					if(serverInfo.MainReader != null)
						serverInfo.MainReader.Close();
					if(serverInfo.VersionReader != null)
						serverInfo.VersionReader.Close();

					str = ScriptsDB.GetStoredProcedures(serverInfo.ServerType, databaseName);

					serverInfo.cmd = new SqlCommand(str, serverInfo.MainConnection);
					serverInfo.cmd.CommandTimeout = 600;
					serverInfo.MainReader = serverInfo.cmd.ExecuteReader();

					string temp = str;
					while(serverInfo.MainReader.Read()) {
						str = temp;
						details = new Details();

						details.server = serverInfo.Server;

						details.db = databaseName;

						details.name = serverInfo.MainReader["name"].ToString();
						details.object_id = serverInfo.MainReader["object_id"].ToString();
						details.schema_name = serverInfo.MainReader["SchemaName"].ToString();

						_path = dbpath + details.schema_name + @"/" + details.name;
						if(serverInfo.omitStore.PathOmit(_path))
							continue;
						details.path = _path;

						details.modify_date = FormatDateValue(serverInfo.MainReader["modify_date"]);
						details.create_date = FormatDateValue(serverInfo.MainReader["create_date"]);
						details.is_execution_replicated = serverInfo.MainReader["is_execution_replicated"].ToString();
						details.uses_ansi_nulls = serverInfo.MainReader["uses_ansi_nulls"].ToString();
						details.uses_quoted_identifier = serverInfo.MainReader["uses_quoted_identifier"].ToString();
						details.is_recompiled = serverInfo.MainReader["is_recompiled"].ToString();
						details.encrypted = serverInfo.MainReader["is_encrypted"].ToString();
						// principal_id decides the owner text. An empty value becomes Schema
						// Owner; DBNull.ToString also returns an empty string, so a null column
						// takes this branch. A value of 0 becomes No Specific User, and any other
						// id is looked up by name in the database's sys.database_principals.
						string principal_id = serverInfo.MainReader["principal_id"].ToString();
						if(principal_id.Equals(string.Empty))
							details.principal_id = "Schema Owner";
						else if(principal_id.Equals("0"))
							details.principal_id = "No Specific User";
						else {
							// The database name sits inside brackets and so is escaped, while the
							// principal id is bound as a parameter.
							str = @"select [name] from [" + EscapeBracketedName(databaseName) + @"].[sys].[Database_principals] where [principal_id]=@principal_id";
							serverInfo.VersionCommand = new SqlCommand(str, serverInfo.VersionConnection);
							serverInfo.VersionCommand.Parameters.AddWithValue("@principal_id", principal_id);
							serverInfo.VersionCommand.CommandTimeout = 600;
							details.principal_id = serverInfo.VersionCommand.ExecuteScalar().ToString();
							serverInfo.VersionCommand = null;
						}

						// Permission Queries
						// Get Stored Procedure Permissions
						str = ScriptsDB.GetSelectPermissions(serverInfo.ServerType, databaseName, 1, details.object_id);
						
						// Permissions are queried with argument 1 and the procedure's object id,
						// and each row is turned into one string by BuildDetailsText.
						serverInfo.VersionCommand = new SqlCommand(str, serverInfo.VersionConnection);
						serverInfo.VersionCommand.CommandTimeout = 600;
						serverInfo.VersionReader = serverInfo.VersionCommand.ExecuteReader();
						while(serverInfo.VersionReader.Read()) {
							details.permissions.Add(BuildDetailsText(serverInfo.VersionReader));
						}
						serverInfo.VersionCommand = null;
						serverInfo.VersionReader.Close();

						str = string.Empty;
						// Only procedures whose full set of lookups completed are added here; a
						// failed one is added only by the catch, flagged invalid.
						DBStoredProcedureListClone.Add(details);
					}
				}
				catch(Exception ex) {
					isInvalid = true;
					invalid += (invalid.Length == 0 ? string.Empty : Environment.NewLine) + LogAndFormatError(ex, str, "DBStoredProcedure", serverInfo.Server, databaseName);
					if(details != null) {
						details.isInvalid = true;
						details.invalid = FormatErrorStamp(ex);
						DBStoredProcedureListClone.Add(details);
					}
				}

				if(serverInfo.MainReader != null)
					serverInfo.MainReader.Close();

				if(serverInfo.VersionReader != null)
					serverInfo.VersionReader.Close();

				return DBStoredProcedureListClone;
			}

			/// <summary>
			/// Saves the details.
			/// </summary>
			public class Details {
				public bool isInvalid = false;
				public DetailsType detailsType = DetailsType.DB_StoredProcedure;
				public string path = string.Empty;
				public string invalid = string.Empty;

				// Server
				public string server = string.Empty;

				// DB
				public string db = string.Empty;

				// Database Id
				public string database_id = string.Empty;

				// Name
				public string name = string.Empty;

				public string object_id = string.Empty;

				public string schema_name = string.Empty;

				public string create_date = string.Empty;

				public string modify_date = string.Empty;

				public string is_execution_replicated = string.Empty;

				/// <summary>
				/// principal_id holds a display name or one of the two fixed texts, not the numeric
				/// id.
				/// </summary>
				public string principal_id = string.Empty;

				public string uses_ansi_nulls = string.Empty;

				public string uses_quoted_identifier = string.Empty;

				public string is_recompiled = string.Empty;

				public string encrypted = string.Empty;

				public List<string> permissions = new List<string>();
			}
		}

		/// <summary>
		/// Collects one database's tables. The legacy reader takes the file group from
		/// dbo.sysindexes; the other reader resolves the file group, the text file group or
		/// partition scheme, and the permissions.
		/// </summary>
		public class DBTable {
			public bool isInvalid = false;
			public string invalid = string.Empty;
			string databaseName = string.Empty;
			Info serverInfo = null;

			public DBTable(Info Info, string dbname) {
				this.serverInfo = Info;
				this.databaseName = dbname;
				isInvalid = false;
			}

			/// <summary>
			/// Returns all the Tables for the db specified
			/// </summary>
			/// <returns></returns>
			public List<Details> GetDetails() {
				// As with procedures, server types other than MSSQL2005 use the legacy query
				// instead of returning nothing.
				if(serverInfo.ServerType != ServerType.MSSQL2005)
					return GetLegacyTableDetails();
				else
					return GetTableDetails();
			}

			List<Details> GetLegacyTableDetails() {
				List<Details> DBTableDetailsListClone = new List<Details>();
				string str = string.Empty;
				Details details = null;
				string dbpath = serverInfo.Server + @"/" + databaseName + @"/Database Server Schemas/";
				string _path = dbpath;
				try {
					if(serverInfo.MainReader != null)
						serverInfo.MainReader.Close();
					if(serverInfo.VersionReader != null)
						serverInfo.VersionReader.Close();

					str = ScriptsDB.GetTables(serverInfo.ServerType, databaseName);

					serverInfo.cmd = new SqlCommand(str, serverInfo.MainConnection);
					serverInfo.cmd.CommandTimeout = 600;
					serverInfo.MainReader = serverInfo.cmd.ExecuteReader();
					string temp = str;


					while(serverInfo.MainReader.Read()) {
						str = temp;
						details = new Details();

						details.server = serverInfo.Server;

						details.db = databaseName;

						details.name = serverInfo.MainReader["name"].ToString();
						// Legacy tables are filed under their owner name, which forms the schema
						// segment of the path.
						details.schema_name = serverInfo.MainReader["OwnerName"].ToString();
						_path = dbpath + details.schema_name + @"/" + details.name;
						if(serverInfo.omitStore.PathOmit(_path))
							continue;

						details.path = _path;

						// In the legacy query, CoverColumn1 and CoverColumn2 carry the table and
						// schema ids, and SM0 and SM1 carry the modify and create dates.
						details.table_id = serverInfo.MainReader["CoverColumn1"].ToString();
						details.schema_id = serverInfo.MainReader["CoverColumn2"].ToString();
						details.modify_date = FormatDateValue(serverInfo.MainReader["SM0"]);
						details.create_date = FormatDateValue(serverInfo.MainReader["SM1"]);
						details.uses_ansi_nulls = string.Empty;
						details.is_replicated = serverInfo.MainReader["IsMSShipped"].ToString();
						details.group_name = string.Empty;
						// The sysindexes row with indid 0 or 1 is the heap or clustered-index
						// entry. Its filegroup value is stored in text_filegroup, while group_name
						// stays empty.
						str = @"select filegroup from [" + EscapeBracketedName(databaseName) + "].dbo.sysindexes where indid<=1 and id=@id";
						serverInfo.VersionCommand = new SqlCommand(str, serverInfo.VersionConnection);
						serverInfo.VersionCommand.Parameters.AddWithValue("@id", details.table_id);
						serverInfo.VersionCommand.CommandTimeout = 600;
						details.text_filegroup = serverInfo.VersionCommand.ExecuteScalar().ToString();
						serverInfo.VersionCommand = null;
						// Any leftover reader is closed here, because the scalar query above opens
						// none.
						if(serverInfo.VersionReader != null)
							serverInfo.VersionReader.Close();

						str = string.Empty;
						DBTableDetailsListClone.Add(details);
					}
				}
				catch(Exception ex) {
					isInvalid = true;
					invalid += (invalid.Length == 0 ? string.Empty : Environment.NewLine) + LogAndFormatError(ex, str, "DBTable", serverInfo.Server, databaseName);
					if(details != null) {
						details.isInvalid = true;
						details.invalid = FormatErrorStamp(ex);
						DBTableDetailsListClone.Add(details);
					}
				}

				if(serverInfo.MainReader != null)
					serverInfo.MainReader.Close();

				if(serverInfo.VersionReader != null)
					serverInfo.VersionReader.Close();

				return DBTableDetailsListClone;
			}

			/// <summary>
			/// For each kept table, runs up to three lookups on VersionConnection: the file group,
			/// the text file group or partition scheme, and the permissions.
			/// </summary>
			List<Details> GetTableDetails() {
				List<Details> DBTableDetailsListClone = new List<Details>();
				string str = string.Empty;
				Details details = null;
				string dbpath = serverInfo.Server + @"/" + databaseName + @"/Database Server Schemas/";
				string _path = dbpath;
				try {
					if(serverInfo.MainReader != null)
						serverInfo.MainReader.Close();
					if(serverInfo.VersionReader != null)
						serverInfo.VersionReader.Close();

					str = ScriptsDB.GetTables(serverInfo.ServerType, databaseName);

					serverInfo.cmd = new SqlCommand(str, serverInfo.MainConnection);
					serverInfo.cmd.CommandTimeout = 600;
					serverInfo.MainReader = serverInfo.cmd.ExecuteReader();
					string temp = str;


					while(serverInfo.MainReader.Read()) {
						str = temp;
						details = new Details();

						details.server = serverInfo.Server;

						details.db = databaseName;

						details.name = serverInfo.MainReader["name"].ToString();
						details.schema_name = serverInfo.MainReader["SchemaName"].ToString();
						_path = dbpath + details.schema_name + @"/" + details.name;
						if(serverInfo.omitStore.PathOmit(_path))
							continue;

						details.path = _path;

						details.table_id = serverInfo.MainReader["object_id"].ToString();
						details.schema_id = serverInfo.MainReader["schema_id"].ToString();
						details.modify_date = FormatDateValue(serverInfo.MainReader["modify_date"]);
						details.create_date = FormatDateValue(serverInfo.MainReader["create_date"]);
						details.uses_ansi_nulls = serverInfo.MainReader["uses_ansi_nulls"].ToString();
						details.is_replicated = serverInfo.MainReader["is_replicated"].ToString();
						//Get Group Name
						str = "SELECT name from [" + EscapeBracketedName(databaseName) + @"].[sys].[filegroups] where data_space_id=(Select data_space_id from [" + EscapeBracketedName(databaseName) + @"].[sys].[indexes] where object_id=@object_id and index_id<=1)";
						// index_id 0 is the heap and 1 the clustered index, so the subquery yields
						// the data space that holds the table rows. group_name stays empty when no
						// file group matches that data space.
						serverInfo.VersionCommand = new SqlCommand(str, serverInfo.VersionConnection);
						serverInfo.VersionCommand.Parameters.AddWithValue("@object_id", details.table_id);
						serverInfo.VersionCommand.CommandTimeout = 600;
						serverInfo.VersionReader = serverInfo.VersionCommand.ExecuteReader();
						if(serverInfo.VersionReader.Read())
							details.group_name = serverInfo.VersionReader[0].ToString();
						serverInfo.VersionCommand = null;
						serverInfo.VersionReader.Close();

						//Get Text Type File Group, Partition Scheme
						if(!serverInfo.MainReader["text_filegroup"].ToString().Equals(string.Empty)) {
							str = @"SELECT type_desc as TypeDesc, name as Name FROM [" + EscapeBracketedName(databaseName) + @"].[sys].[data_spaces] Where data_space_id=@data_space_id";
							serverInfo.VersionCommand = new SqlCommand(str, serverInfo.VersionConnection);
							serverInfo.VersionCommand.Parameters.AddWithValue("@data_space_id", serverInfo.MainReader["text_filegroup"].ToString());
							serverInfo.VersionCommand.CommandTimeout = 600;
							serverInfo.VersionReader = serverInfo.VersionCommand.ExecuteReader();
							if(serverInfo.VersionReader.Read()) {
								// A ROWS_FILEGROUP data space gives the text file group name. Any
								// other type marks the table as partitioned and records the
								// space's name: TypeDesc PARTITION_SCHEME with name ps1 sets
								// table_is_partitioned to YES and partition_scheme to ps1. Looking
								// up "name" finds the Name alias because the reader's name lookup
								// falls back to a case-insensitive match.
								if(serverInfo.VersionReader["TypeDesc"].ToString().Equals("ROWS_FILEGROUP"))
									details.text_filegroup = serverInfo.VersionReader["name"].ToString(); else {
									details.table_is_partitioned = "YES";
									details.partition_scheme = serverInfo.VersionReader["name"].ToString();
								}
							}
							serverInfo.VersionCommand = null;
							serverInfo.VersionReader.Close();
						}

						// Table permissions use argument 1 with the table's object id, the same
						// form as procedures.
						str = ScriptsDB.GetSelectPermissions(serverInfo.ServerType, databaseName, 1, details.table_id);
						serverInfo.VersionCommand = new SqlCommand(str, serverInfo.VersionConnection);
						serverInfo.VersionCommand.CommandTimeout = 600;
						serverInfo.VersionReader = serverInfo.VersionCommand.ExecuteReader();
						while(serverInfo.VersionReader.Read())
							details.permissions.Add(BuildDetailsText(serverInfo.VersionReader));
						serverInfo.VersionCommand = null;
						serverInfo.VersionReader.Close();

						str = string.Empty;
						DBTableDetailsListClone.Add(details);
					}
				}
				catch(Exception ex) {
					isInvalid = true;
					invalid += (invalid.Length == 0 ? string.Empty : Environment.NewLine) + LogAndFormatError(ex, str, "DBTable", serverInfo.Server, databaseName);
					if(details != null) {
						details.isInvalid = true;
						details.invalid = FormatErrorStamp(ex);
						DBTableDetailsListClone.Add(details);
					}
				}

				if(serverInfo.MainReader != null)
					serverInfo.MainReader.Close();

				if(serverInfo.VersionReader != null)
					serverInfo.VersionReader.Close();

				return DBTableDetailsListClone;
			}

			/// <summary>
			/// Saves the details.
			/// </summary>
			public class Details {
				public bool isInvalid = false;
				public DetailsType detailsType = DetailsType.DB_Table;
				public string path = string.Empty;
				public string invalid = string.Empty;

				// Server
				public string server = string.Empty;

				// DB
				public string db = string.Empty;

				// Database Id
				public string database_id = string.Empty;

				// Name
				public string name = string.Empty;

				public string table_id = string.Empty;

				public string schema_id = string.Empty;

				public string create_date = string.Empty;

				public string modify_date = string.Empty;

				public string uses_ansi_nulls = string.Empty;

				public string is_replicated = string.Empty;

				public string schema_name = string.Empty;

				public string group_name = string.Empty;

				/// <summary>
				/// The full reader stores a file group name here, while the legacy reader stores
				/// the sysindexes filegroup value.
				/// </summary>
				public string text_filegroup = string.Empty;

				public string partition_scheme = string.Empty;

				/// <summary>
				/// Defaults to lowercase no; only the partition branch above sets YES.
				/// </summary>
				public string table_is_partitioned = "no";

				public List<string> permissions = new List<string>();
			}
		}

		public partial class DBTableConstraints {
			public bool isInvalid = false;
			public string invalid = string.Empty;
			string databaseName = string.Empty;
			Info serverInfo = null;

			public DBTableConstraints(Info Info, string dbname) {
				this.serverInfo = Info;
				this.databaseName = dbname;
				isInvalid = false;
				invalid = string.Empty;
			}

			/// <summary>
			/// Returns all the Table Constraints for the db specified
			/// </summary>
			/// <returns></returns>
			public List<Details> GetDetails() {
				// Constraints are collected only for MSSQL2005, by CollectConstraints; any other
				// server type gets an empty list.
				if(serverInfo.ServerType != ServerType.MSSQL2005)
					return GetEmptyConstraintDetails();
				else
					return CollectConstraints();
			}

			List<Details> GetEmptyConstraintDetails() {
				return new List<Details>();
			}
		}

		public partial class DBFuctions {
				/// <summary>
				/// Returns all the Database Functions for the db specified
				/// </summary>
				/// <returns></returns>
				List<Details> GetFunctionDetails() {
					// Follows the same main scan and per-row permission lookup as the other
					// collectors, using the same serverInfo readers and closing them at both ends.
					List<Details> DBFunctionsListClone = new List<Details>();
					string str = string.Empty;
					Details details = null;
					string dbpath = serverInfo.Server + @"/" + this.databaseName + @"/Database Server Schemas/";
					string _path = dbpath;
					try {
						if(serverInfo.MainReader != null)
							serverInfo.MainReader.Close();
						if(serverInfo.VersionReader != null)
							serverInfo.VersionReader.Close();

						str = ScriptsDB.GetFunctions(serverInfo.ServerType, databaseName);

						serverInfo.cmd = new SqlCommand(str, serverInfo.MainConnection);
						serverInfo.cmd.CommandTimeout = 600;
						serverInfo.MainReader = serverInfo.cmd.ExecuteReader();
						string temp = str;
						while(serverInfo.MainReader.Read()) {
							str = temp;
							details = new Details();

							details.server = serverInfo.Server;

							details.db = databaseName;

							details.name = serverInfo.MainReader["name"].ToString();
							details.object_id = serverInfo.MainReader["object_id"].ToString();
							details.type = serverInfo.MainReader["type"].ToString();

							// Functions are filed under their type code rather than a schema, so
							// type FN and function fnTotal give S1/Sales/Database Server
							// Schemas/FN/fnTotal.
							_path = dbpath + details.type + @"/" + details.name;
							if(serverInfo.omitStore.PathOmit(_path))
								continue;
							details.path = _path;

							details.modify_date = FormatDateValue(serverInfo.MainReader["modify_date"]);
							details.create_date = FormatDateValue(serverInfo.MainReader["create_date"]);

							// Permission Queries
							// Get Function Permissions
							str = ScriptsDB.GetSelectPermissions(serverInfo.ServerType, databaseName, 1, details.object_id);

							serverInfo.VersionCommand = new SqlCommand(str, serverInfo.VersionConnection);
							serverInfo.VersionCommand.CommandTimeout = 600;
							serverInfo.VersionReader = serverInfo.VersionCommand.ExecuteReader();
							while(serverInfo.VersionReader.Read()) {
								details.permissions.Add(BuildDetailsText(serverInfo.VersionReader));
							}
							serverInfo.VersionCommand = null;
							serverInfo.VersionReader.Close();

							str = string.Empty;
							DBFunctionsListClone.Add(details);
						}
					}
					catch(Exception ex) {
						isInvalid = true;
						// Function errors are logged under the DB_Functions label, and the most
						// recently created Details is added flagged invalid, as in the other
						// collectors.
						invalid += (invalid.Length == 0 ? string.Empty : Environment.NewLine) + LogAndFormatError(ex, str, "DB_Functions", serverInfo.Server, databaseName);
						if(details != null) {
							details.isInvalid = true;
							details.invalid = FormatErrorStamp(ex);
							DBFunctionsListClone.Add(details);
						}
					}

					if(serverInfo.MainReader != null)
						serverInfo.MainReader.Close();

					if(serverInfo.VersionReader != null)
						serverInfo.VersionReader.Close();

					return DBFunctionsListClone;
				}

				/// <summary>
				/// Saves the details.
				/// </summary>
				public class Details {
					public bool isInvalid = false;
					public DetailsType detailsType = DetailsType.DB_Functions;
					public string path = string.Empty;
					public string invalid = string.Empty;

					// Server
					public string server = string.Empty;

					// DB
					public string db = string.Empty;

					public string name = string.Empty;

					public string object_id = string.Empty;

					public string create_date = string.Empty;

					public string modify_date = string.Empty;

					/// <summary>
					/// type holds the type column exactly as read, and it also serves as the path
					/// segment in place of a schema name.
					/// </summary>
					public string type = string.Empty;

					public List<string> permissions = new List<string>();
				}
			}

	}
}
