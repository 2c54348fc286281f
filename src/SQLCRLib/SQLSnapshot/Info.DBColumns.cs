namespace SQLCRLib.SQLSnapshot
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;

    public partial class Info
    {
        public partial class DBColumns
        {
            private void LoadColumns()
            {
                string cmdStr = string.Empty;
                DBColumns.Details detail = null;
                string originalPath = this.owner3.Server + StringResolver.ResolveString(-815909088) + this.databaseName + StringResolver.ResolveString(-815909443);
                string path = originalPath;

                try
                {                   
                    if (this.owner3.MainReader != null)
                        this.owner3.MainReader.Close();

                    if (this.owner3.VersionReader != null)
                        this.owner3.VersionReader.Close();

                    cmdStr = DatabaseManagment.ScriptsDB.GetColumns(this.owner3.ServerType, this.databaseName);                   
                    this.owner3.cmd = new SqlCommand(cmdStr, this.owner3.MainConnection);
                    this.owner3.cmd.CommandTimeout = 600;
                    this.owner3.MainReader = this.owner3.cmd.ExecuteReader(CommandBehavior.Default);

                    while (this.owner3.MainReader.Read())
                    {
                        detail = new Info.DBColumns.Details();
                        detail.server = this.owner3.Server;
                        detail.db = this.databaseName;
                        detail.name = this.owner3.MainReader[StringResolver.ResolveString(-815913013)].ToString();
                        detail.table_object_id = this.owner3.MainReader[StringResolver.ResolveString(-815912896)].ToString();
                        detail.table_name = this.owner3.MainReader[StringResolver.ResolveString(-815917355)].ToString();
                        detail.schema_name = this.owner3.MainReader[StringResolver.ResolveString(-815912728)].ToString();
                        path = originalPath + detail.schema_name + StringResolver.ResolveString(-815909427) + detail.table_name + StringResolver.ResolveString(-815909460) + detail.name;
                        if (this.owner3.omitStore.PathOmit(path) == false)
                        {
                            detail.path = path;
                            detail.column_id = this.owner3.MainReader[StringResolver.ResolveString(-815917599)].ToString();
                            detail.system_type = this.owner3.MainReader[StringResolver.ResolveString(-815917615)].ToString();
                            detail.max_length = this.owner3.MainReader[StringResolver.ResolveString(-815917638)].ToString();
                            detail.precision = this.owner3.MainReader[StringResolver.ResolveString(-815917653)].ToString();
                            detail.scale = this.owner3.MainReader[StringResolver.ResolveString(-815917410)].ToString();
                            detail.collation_name = this.owner3.MainReader[StringResolver.ResolveString(-815917669)].ToString();
                            detail.is_nullable = this.owner3.MainReader[StringResolver.ResolveString(-815917692)].ToString();
                            detail.is_ansi_padded = this.owner3.MainReader[StringResolver.ResolveString(-815917710)].ToString();
                            detail.is_computed = this.owner3.MainReader[StringResolver.ResolveString(-815917729)].ToString().Equals(StringResolver.ResolveString(-815917472), StringComparison.OrdinalIgnoreCase);
                            detail.xml_collection_id = this.owner3.MainReader[StringResolver.ResolveString(-815917747)].ToString();
                            string rule_object_id = this.owner3.MainReader[StringResolver.ResolveString(-815917771)].ToString();
                            string default_object_id = this.owner3.MainReader[StringResolver.ResolveString(-815917794)].ToString();
                            if (detail.is_not_for_replication.Equals(StringResolver.ResolveString(-815917177)) == false)
                                detail.is_not_for_replication = StringResolver.ResolveString(-815912716);

                            detail.is_identity = Info.ToBooleanText(this.owner3.MainReader[StringResolver.ResolveString(-815917481)].ToString());
                            if (detail.is_identity.Equals(StringResolver.ResolveString(-815917177)) || detail.is_identity.Equals(StringResolver.ResolveString(-815914217)))
                            {
                                detail.seed_value = this.owner3.MainReader[StringResolver.ResolveString(-815917499)].ToString();
                                detail.increment_value = this.owner3.MainReader[StringResolver.ResolveString(-815917518)].ToString();
                                detail.last_value = this.owner3.MainReader[StringResolver.ResolveString(-815917540)].ToString();
                            }
                            cmdStr = StringResolver.ResolveString(-815912385) + this.databaseName + StringResolver.ResolveString(-815917818) + detail.system_type + StringResolver.ResolveString(-815908926);
                            this.owner3.VersionCommand = new SqlCommand(cmdStr, this.owner3.VersionConnection);
                            this.owner3.VersionCommand.CommandTimeout = 600;
                            detail.system_type = this.owner3.VersionCommand.ExecuteScalar().ToString();
                            this.owner3.VersionCommand = null;
                            detail.primary_key = RemovePrimaryKey(detail.table_name , detail.name);
                            cmdStr = StringResolver.ResolveString(-815917859) + this.databaseName + StringResolver.ResolveString(-815917892) + detail.table_object_id + StringResolver.ResolveString(-815917939) + detail.column_id + StringResolver.ResolveString(-815908926);
                            this.owner3.VersionCommand = new SqlCommand(cmdStr, this.owner3.VersionConnection);
                            this.owner3.VersionCommand.CommandTimeout = 600;
                            object oComputedText = this.owner3.VersionCommand.ExecuteScalar();

                            if (oComputedText != null)
                                detail.computed_text = oComputedText.ToString();

                            this.owner3.VersionCommand = null;
                            cmdStr = StringResolver.ResolveString(-815912043) + this.databaseName + StringResolver.ResolveString(-815917965) + detail.table_object_id + StringResolver.ResolveString(-815917939) + detail.column_id + StringResolver.ResolveString(-815908926);
                            this.owner3.VersionCommand = new SqlCommand(cmdStr, this.owner3.VersionConnection);
                            this.owner3.VersionCommand.CommandTimeout = 600;
                            object oFullText = this.owner3.VersionCommand.ExecuteScalar();
                            if (oFullText != null)
                                detail.full_text = StringResolver.ResolveString(-815917177);

                            this.owner3.VersionCommand = null;
                            cmdStr = StringResolver.ResolveString(-815918022) + this.databaseName + StringResolver.ResolveString(-815918076) + this.databaseName + StringResolver.ResolveString(-815918117) + detail.xml_collection_id + StringResolver.ResolveString(-815918173);
                            this.owner3.VersionCommand = new SqlCommand(cmdStr, this.owner3.VersionConnection);
                            this.owner3.VersionCommand.CommandTimeout = 600;
                            this.owner3.VersionReader = this.owner3.VersionCommand.ExecuteReader(CommandBehavior.Default);
                            if (this.owner3.VersionReader.Read())
                            {
                                detail.xml_namespace = this.owner3.VersionReader[StringResolver.ResolveString(-815913013)].ToString();
                                detail.xml_namespace_schema = this.owner3.VersionReader[StringResolver.ResolveString(-815912728)].ToString();
                            }

                            this.owner3.VersionCommand = null;
                            this.owner3.VersionReader.Close();
                            if (default_object_id.Equals(StringResolver.ResolveString(-815913155)) == false)
                            {
                                cmdStr = StringResolver.ResolveString(-815918218) + this.databaseName + StringResolver.ResolveString(-815918259) + default_object_id + StringResolver.ResolveString(-815908926);
                                this.owner3.VersionCommand = new SqlCommand(cmdStr, this.owner3.VersionConnection);
                                this.owner3.VersionCommand.CommandTimeout = 600;
                                this.owner3.VersionReader = this.owner3.VersionCommand.ExecuteReader(CommandBehavior.Default);
                                while (this.owner3.VersionReader.Read())
                                {
                                    detail.default_constraint = this.owner3.VersionReader[StringResolver.ResolveString(-815918317)].ToString();
                                }

                                this.owner3.VersionCommand = null;
                                this.owner3.VersionReader.Close();
                            }

                            cmdStr = StringResolver.ResolveString(-815918336) + this.databaseName + StringResolver.ResolveString(-815918388) + this.databaseName + StringResolver.ResolveString(-815918414) + rule_object_id + StringResolver.ResolveString(-815918460);
                            this.owner3.VersionCommand = new SqlCommand(cmdStr, this.owner3.VersionConnection);
                            this.owner3.VersionCommand.CommandTimeout = 600;
                            this.owner3.VersionReader = this.owner3.VersionCommand.ExecuteReader(CommandBehavior.Default);
                            if (this.owner3.VersionReader.Read())
                            {
                                detail.rule = this.owner3.VersionReader[StringResolver.ResolveString(-815913013)].ToString();
                                detail.rule_schema = this.owner3.VersionReader[StringResolver.ResolveString(-815912728)].ToString();
                            }

                            this.owner3.VersionCommand = null;
                            this.owner3.VersionReader.Close();
                            cmdStr = StringResolver.ResolveString(-815913163);

                            this.auditManager.GenerateTriggerByColumnInfo(detail);
                            this.dumper.SaveDump(detail);
                        }
                    }
                }
                catch (System.Exception exInfo)
                {
                    this.isInvalid = true;
                    this.invalid = this.invalid + (this.invalid.Length == 0 ? string.Empty : System.Environment.NewLine) + Info.LogAndFormatError(exInfo, cmdStr, StringResolver.ResolveString(-815917571), this.owner3.Server, this.databaseName);

                    if (detail != null)
                    {
                        detail.isInvalid = true;
                        detail.invalid = Info.FormatErrorStamp(exInfo);
                    }
                }

                if (this.owner3.MainReader != null)
                    this.owner3.MainReader.Close();

                if (this.owner3.VersionReader != null)
                    this.owner3.VersionReader.Close();
            }           

            private bool RemovePrimaryKey(string tableName,string columnName)
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    if (columns[i].ColumnName().Equals(columnName, StringComparison.OrdinalIgnoreCase)
                        && columns[i].TableName().Equals(tableName, StringComparison.OrdinalIgnoreCase))
                    {
                        columns.RemoveAt(i);
                        return true;
                    }
                }

                return false;
            }

            private void LoadPrimaryKeys(List<DBTable.Details> tables, ServerType version)
            {
                if(this.owner3.MainReader != null)
                  this.owner3.MainReader.Close();

                if (version == SQLCRLib.ServerType.MSSQL2005)
                {
                    try
                    {
                        string cmdStr = DatabaseManagment.ScriptsDB.GetAllPrimaryKeys(version, this.databaseName);
                        this.owner3.cmd = new SqlCommand(cmdStr, this.owner3.MainConnection);
                        this.owner3.cmd.CommandTimeout = 6000;
                        this.owner3.MainReader = this.owner3.cmd.ExecuteReader(CommandBehavior.Default);
                        while (owner3.MainReader.Read())
                        {
                            columns.Add(new ColumnRecord(owner3.MainReader[StringResolver.ResolveString(-815918499)].ToString(), owner3.MainReader[StringResolver.ResolveString(-815918518)].ToString()));
                        }
                    }
                    catch (System.Exception exSql)
                    {
                        System.Diagnostics.Trace.TraceWarning(this.databaseName + StringResolver.ResolveString(-815912989) + exSql.ToString());
                    }
                    finally
                    {
                        if (this.owner3.MainReader != null)
                        this.owner3.MainReader.Close();
                    }
                }
                else
                {
                    for (int i = 0; i < tables.Count; i++)
                    {
                        try
                        {
                            string cmdStr = DatabaseManagment.ScriptsDB.GetPrimaryKeys(version, this.databaseName, tables[i].name);
                            this.owner3.cmd = new SqlCommand(cmdStr, this.owner3.MainConnection);
                            this.owner3.cmd.CommandTimeout = 600;
                            this.owner3.MainReader = this.owner3.cmd.ExecuteReader(CommandBehavior.Default);
                            while (owner3.MainReader.Read())
                            {
                                columns.Add(new ColumnRecord(tables[i].name, owner3.MainReader[StringResolver.ResolveString(-815918518)].ToString()));
                            }
                        }
                        catch (System.Exception exSql)
                        {
                            System.Diagnostics.Trace.TraceWarning(this.databaseName + StringResolver.ResolveString(-815912989) + exSql.ToString());
                        }
                        finally
                        {
                            if (this.owner3.MainReader != null)
                                this.owner3.MainReader.Close();
                        }
                    }
                }
            }

            internal sealed class ColumnRecord
            {
                private readonly string tableName;

                private readonly string columnName;

                public ColumnRecord(string tableName, string columnName)
                {
                    this.tableName = tableName;
                    this.columnName = columnName;
                }

                public string ColumnName()
                {
                    return this.columnName;
                }

                public string TableName()
                {
                    return this.tableName;
                }
            }

            public class Details
            {
                public bool isInvalid;
                public bool is_computed;
                public bool primary_key;
                public DetailsType detailsType = DetailsType.DB_Column;
                public string path = string.Empty;
                public string invalid = string.Empty;

                public string server = string.Empty;
                public string db = string.Empty;
                public string database_id = string.Empty;
                public string name = string.Empty;
                public string table_object_id = string.Empty;
                public string table_name = string.Empty;
                public string schema_name = string.Empty;
                public string column_id = string.Empty;
                public string system_type = string.Empty;
                public string max_length = string.Empty;
                public string precision = string.Empty;
                public string scale = string.Empty;
                public string collation_name = string.Empty;
                public string is_nullable = string.Empty;
                public string is_ansi_padded = string.Empty;
                public string computed_text = string.Empty;
                public string full_text = StringResolver.ResolveString(-815912716);
                public string xml_namespace = string.Empty;
                public string xml_namespace_schema = string.Empty;
                public string xml_collection_id = string.Empty;
                public string rule = string.Empty;
                public string rule_schema = string.Empty;
                public string default_constraint = string.Empty;
                public string modify_date = string.Empty;
                public string create_date = string.Empty;
                public string is_identity = string.Empty;
                public string seed_value = string.Empty;
                public string increment_value = string.Empty;
                public string last_value = string.Empty;
                public string is_not_for_replication = StringResolver.ResolveString(-815917177);
            }
        }
    }
}
