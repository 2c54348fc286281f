/*
 * Builds SQL Server connection strings and T-SQL command text as plain strings; nothing here opens
 * a connection or runs a statement. Almost every builder starts from an empty string, escapes its
 * inputs with the three helpers at the end, picks a statement by switching on ServerType and
 * returns it. A type without a case, and many MSSQL2000 branches, therefore yield an empty string
 * that the caller must check before executing. In the T-SQL text, most names are doubled on ']'
 * and bracketed, and values are doubled on quote marks and quoted. Many statements begin with USE,
 * which changes the connection's current database. Every member is static and no state is kept.
 */
namespace SQLCRLib.DatabaseManagment
{
    /// <summary>
    /// Class for returning T-SQL strings
    /// </summary>
    public class ScriptsDB
    {
        /// <summary>
        /// Returns the connection string for a SQL Server 2000, 2005, or 2008 database based on the supplied server name
        /// </summary>
        /// <param name="server"></param>
        /// <returns></returns>        
        public static string GetConnectionString(string server)
        {
            // Initial Catalog takes the bare name, so master is passed without brackets. Any db given
            // to the overload below is placed there unescaped.
            return GetConnectionString(server, "master");
        }

        /// <summary>
        /// Returns the connection string for a SQL Server 2000, 2005, or 2008 database based on the supplied server and database names        
        /// </summary>
        /// <param name="server"></param>
        /// <param name="db"></param>
        /// <returns></returns>        
        public static string GetConnectionString(string server, string db)
        {
            // Integrated Security=True makes the connection log in with the Windows identity of
            // the running process, so no user name or password appears, and Connect Timeout=60
            // gives opening the connection up to 60 seconds before it fails. Both values are
            // inserted exactly as passed: server SRV1 and db Sales give Data Source=SRV1;Initial
            // Catalog=Sales;Integrated Security=True;Connect Timeout=60.
            return string.Format(@"Data Source={0};Initial Catalog={1};Integrated Security=True;Connect Timeout=60",
                                 server, db);
        }

        /// <summary>
        /// Returns T-SQL String for pulling the database id by database name
        /// </summary>
        /// <param name="type"></param>
        /// <param name="dbname"></param>
        /// <returns></returns>
        public static string GetDBInfoByName(ServerType type, string dbname)
        {
            // Starting from an empty string means a ServerType with no case below falls straight
            // through the switch and the method returns empty text; the same pattern repeats in
            // the other switch-based builders.
            string TSQL_STRING = string.Empty;

            switch (type)
            {
                case ServerType.MSSQL2000:
                    // No statement is produced for MSSQL2000, so the caller receives an empty
                    // string and has to tell it apart from a query that simply returned no rows.
                    TSQL_STRING = string.Empty;
                    break;
                case ServerType.MSSQL2005:
                    // A null name becomes an empty string before escaping, because
                    // ConverToTSQLString calls Replace on its argument. Quote marks are doubled,
                    // so it's becomes 'it''s' inside the literal. Database names are unique on an
                    // instance, so the equality test returns at most one row. The suser_name()
                    // LIKE '%' term keeps a row whenever suser_name() returns a non-null name.
                    TSQL_STRING = string.Format("SELECT database_id, name FROM sys.databases WHERE name = '{0}' and suser_name() like '%' ORDER BY name", ConverToTSQLString(dbname ?? string.Empty));
                    break;
            }

            return TSQL_STRING;
        }

        /// <summary>
        /// Returns T-SQL String for getting servers
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetServers(ServerType type)
        {
            string TSQL_STRING = string.Empty;

            switch (type)
            {
                case ServerType.MSSQL2000:
                    // Both branches return the same text. The table Databases has no database or
                    // schema prefix, so it resolves in whatever database the connection is using,
                    // normally the Initial Catalog set by GetConnectionString. GetDatabases
                    // returns this exact string as well.
                    TSQL_STRING = "SELECT DISTINCT Description, Name, Location FROM Databases";
                    break;
                case ServerType.MSSQL2005:
                    TSQL_STRING = "SELECT DISTINCT Description, Name, Location FROM Databases";
                    break;
            }

            return TSQL_STRING;
        }

        /// <summary>
        /// Returns T-SQL String for getting the servers settings from the database
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetServersConfguration(ServerType type)
        {
            string TSQL_STRING = string.Empty;

            switch (type)
            {
                case ServerType.MSSQL2000:
                    // The two copies of dbo.Databases are listed with no join condition, so every
                    // row is paired with every row, itself included: three rows give nine pairs
                    // before DISTINCT removes repeats. The Description2, Name2 and Location2
                    // aliases keep the second copy's columns apart from the first in the result
                    // set.
                    TSQL_STRING = "SELECT DISTINCT t1.Description, t1.Name, t1.Location, t2.Description as Description2, t2.Name as Name2, t2.Location as Location2 FROM  dbo.Databases as t1, dbo.Databases as t2";
                    break;
                case ServerType.MSSQL2005:
                    // The 2005 branch reads a different table with a different column list, so
                    // code that consumes this result has to know which ServerType produced it
                    // before reading columns by name.
                    TSQL_STRING = "SELECT Description, master_server, task_server, [F3_secret], [F4_secret]  FROM dbo.Server_Properties";
                    break;
            }

            return TSQL_STRING;
        }

        /// <summary>
        /// Returns T-SQL String for geting the databases
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetDatabases(ServerType type)
        {
            string TSQL_STRING = string.Empty;

            switch (type)
            {
                case ServerType.MSSQL2000:
                    // Identical to the text from GetServers for both versions; like it, the
                    // unprefixed Databases table depends on the connection's current database.
                    TSQL_STRING = "SELECT DISTINCT Description, Name, Location FROM Databases";
                    break;
                case ServerType.MSSQL2005:
                    TSQL_STRING = "SELECT DISTINCT Description, Name, Location FROM Databases";
                    break;
            }

            return TSQL_STRING;
        }

        /// <summary>
        /// Returns T-SQL String for getting all roles in database
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetRoles(ServerType type)
        {
            string TSQL_STRING = string.Empty;

            switch (type)
            {
                case ServerType.MSSQL2000:
                    // This branch reads server logins from master..syslogins rather than
                    // principals of one database. A row is kept only if hasaccess is 1 and all
                    // eight server role flags are 0, so any login holding one of those fixed
                    // server roles is left out. DISTINCT and ORDER BY return each name once, in
                    // order.
                    TSQL_STRING = @"SELECT DISTINCT Name FROM master..syslogins
                                    WHERE hasaccess = 1 AND sysadmin = 0 AND securityadmin = 0
                                    AND serveradmin = 0 AND setupadmin = 0 AND processadmin = 0
                                    AND diskadmin = 0 AND dbcreator = 0 AND bulkadmin = 0
                                    ORDER BY Name";
                    break;
                case ServerType.MSSQL2005:
                    // Unlike the 2000 branch, this lists every principal of the connection's
                    // current database, of any type, as two columns: name and principal_id renamed
                    // ID. Readers should not expect the same shape from both versions.
                    TSQL_STRING = "SELECT name, principal_id AS ID FROM sys.database_principals ORDER BY name";
                    break;
            }
            return TSQL_STRING;
        }

        /// <summary>
        /// Returns T-SQL String for getting all role for databases
        /// </summary>
        /// <param name="type"></param>
        /// <param name="dbname"></param>
        /// <returns></returns>
        public static string GetDBRoles(ServerType type, string dbname)
        {
            string TSQL_STRING = string.Empty;
            // The name is escaped once here and then used only between brackets. For example My]Db
            // becomes My]]Db and the text reads USE [My]]Db], which SQL Server reads back as
            // My]Db. A null name is turned into an empty string before doubling.
            dbname = QuoteTSQLIdentifier(dbname);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    // USE comes first in the same batch so that the unprefixed sysusers resolves
                    // in the requested database. The filter keeps rows with islogin 1 and database
                    // access, excludes SQL and Windows roles, and then keeps public, or a user
                    // whose gid is non-zero or whose status has bit 2 set, provided its suid is
                    // not 1.
                    TSQL_STRING = "USE [" + dbname + "] " +
                                  @"SELECT DISTINCT Name FROM sysusers
                                    WHERE	islogin = 1 AND HasDBAccess = 1 
                                            AND	(issqlrole = 0	AND	isntrole = 0) 
                                            AND	(name = 'public' OR ((gid <> 0 OR status & 2 <> 0) 
                                            AND	suid <> 1)) 
                                    ORDER BY Name";
                    break;
                case ServerType.MSSQL2005:
                    // Same query as the 2005 branch of GetRoles, but the USE makes it list the
                    // principals of the named database instead of the connection's current one.
                    // The switch of database stays in effect on that connection for batches sent
                    // afterwards.
                    TSQL_STRING = "USE [" + dbname + "] "+ "SELECT name, principal_id AS ID FROM [sys].[database_principals] ORDER BY name";
                    break;
            }
            return TSQL_STRING;
        }

        /// <summary>
        /// Returns T-SQL String for getting the database ids
        /// </summary>
        /// <param name="type"></param>
        /// <param name="dbname"></param>
        /// <returns></returns>
        public static string GetDBID(ServerType type, string dbname)
        {
            string TSQL_STRING = string.Empty;

            switch (type)
            {
                case ServerType.MSSQL2000:
                    // Matching uses LIKE, and only quote marks are escaped, so %, _ and [ ] sets
                    // in the name still act as wildcards: Sales% matches both Sales and
                    // SalesArchive. The id column is named dbid here but database_id in the 2005
                    // branch, so readers must pick the name by version.
                    TSQL_STRING = @"SELECT name, dbid FROM master..sysdatabases WHERE name like '" + ConverToTSQLString(dbname ?? string.Empty) + @"' ORDER BY name";
                    break;
                case ServerType.MSSQL2005:
                    TSQL_STRING = @"SELECT name, database_id FROM [sys].[databases] WHERE name like '" + ConverToTSQLString(dbname ?? string.Empty) + @"' ORDER BY name";
                    break;
            }

            return TSQL_STRING;
        }

        /// <summary>
        /// Returns T-SQL String for getting application roles
        /// </summary>
        /// <param name="type"></param>
        /// <param name="dbname"></param>
        /// <returns></returns>
        public static string GetAPPRoles(ServerType type, string dbname)
        {
            string TSQL_STRING = string.Empty;
            dbname = QuoteTSQLIdentifier(dbname);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    // The first conditions match the MSSQL2000 branch of GetDBRoles, but the last
                    // part is inverted: public is excluded, and so is any user with a non-zero gid
                    // or status bit 2 set whose suid is not 1. As a result no row can appear in
                    // both methods' results.
                    TSQL_STRING = "USE [" + dbname + "] " + @"SELECT DISTINCT Name FROM sysusers WHERE	islogin = 1 AND HasDBAccess = 1 
                                AND	(issqlrole = 0	AND	isntrole = 0) 
                                AND	(name != 'public' AND NOT ((gid <> 0 OR status & 2 <> 0) 
                                AND	suid <> 1))	ORDER BY Name";
                    break;
                case ServerType.MSSQL2005:
                    // Only principals of type 'A', the application roles, are kept here.
                    TSQL_STRING = "USE [" + dbname + "] " + " SELECT name, principal_id AS ID FROM [sys].[database_principals] WHERE [type] = 'A'  ORDER BY [name]";
                    break;
            }
            return TSQL_STRING;
        }

        /// <summary>
        /// Returns T-SQL String for getting tables
        /// </summary>
        /// <param name="type"></param>
        /// <param name="dbname"></param>
        /// <returns></returns>
        public static string GetTables(ServerType type, string dbname)
        {
            string TSQL_STRING = string.Empty;
            dbname = QuoteTSQLIdentifier(dbname);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    // sysobjects type 'U' marks user tables. id is renamed object_id so this
                    // column has the same name as in the 2005 branch, though the 2000 result has
                    // no schema name or dates. The database name appears twice, once in USE and
                    // once as a three-part prefix.
                    TSQL_STRING = "USE [" + dbname + "] " +
                                  "SELECT id AS object_id, name " +
                                  "FROM [" + dbname + "].dbo.sysobjects " +
                                  "WHERE " +
                                  "Type = 'U' " +
                                  "ORDER BY name";
                    break;
                case ServerType.MSSQL2005:
                    // The result has two columns called name: ordinal 1 is the schema name from
                    // sys.schemas and ordinal 2 the table name, so read them by position.
                    // sys.schemas has no database prefix here; it resolves through the USE that
                    // opens the batch.
                    TSQL_STRING = @"USE [" + dbname + @"]
                                    SELECT t.object_id, s.name, t.name, t.[create_date], t.[modify_date], t.[is_published],
                                            t.[is_schema_published], t.[is_ms_shipped] 
                                    FROM [" + dbname + @"].[sys].[tables] t INNER JOIN [sys].[schemas] s  on t.[schema_id] = s.[schema_id]
                                    ORDER BY t.[name]";
                    break;
            }

            return TSQL_STRING;
        }

        /// <summary>
        /// Returns T-SQL String for getting views
        /// </summary>
        /// <param name="type"></param>
        /// <param name="dbname"></param>
        /// <returns></returns>
        public static string GetView(ServerType type, string dbname)
        {
            string TSQL_STRING = string.Empty;
            dbname = QuoteTSQLIdentifier(dbname);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    // Same shape as the 2000 branch of GetTables, with type 'V' selecting views
                    // instead of tables.
                    TSQL_STRING = "USE [" + dbname + "] " +
                                  "SELECT id AS object_id, name " +
                                  "FROM [" + dbname + "].dbo.sysobjects " +
                                  "WHERE " +
                                  "Type = 'V' " +
                                  "ORDER BY name";
                    break;
                case ServerType.MSSQL2005:
                    // As in GetTables, ordinal 1 holds the schema name and ordinal 2 the view
                    // name. Every catalog view carries the database prefix, and the LEFT OUTER
                    // JOIN to sys.sql_modules keeps a view even when it has no module row.
                    TSQL_STRING = @"USE [" + dbname + @"]
                                                SELECT v.object_id, s.name, v.name, v.[create_date], v.[modify_date], v.[is_published], 
						                                v.[is_schema_published], v.[is_ms_shipped]
                                        FROM [" + dbname + @"].[sys].[views] v INNER JOIN [" + dbname + @"].[sys].[schemas] s  on v.[schema_id] = s.[schema_id]
                                        LEFT OUTER JOIN [" + dbname + @"].[sys].[sql_modules] m on v.[object_id] = m.[object_id]
                                        ORDER BY v.[name]";
                    break;
            }

            return TSQL_STRING;
        }

        /// <summary>
        /// Returns T-SQL String for getting schemas
        /// </summary>
        /// <param name="type"></param>
        /// <param name="dbname"></param>
        /// <returns></returns>
        public static string GetSchemas(ServerType type, string dbname)
        {
            string TSQL_STRING = string.Empty;
            dbname = QuoteTSQLIdentifier(dbname);

            switch (type)
            {
                // Only MSSQL2005 has a case, so MSSQL2000 and any other type get an empty string.
                // p.* returns every column of sys.database_principals, followed by three counts
                // per principal: schemas it owns, tables in those schemas, and views in those
                // schemas.
                case ServerType.MSSQL2005:
                    // A principal is kept if its type is S, G or U, its name is not sys or
                    // information_schema, its principal_id is not 0 or 1 and is below 16384, and a
                    // schema with exactly its name exists. For example a user with principal_id 5
                    // and a matching schema is listed, while the same user without such a schema
                    // is dropped by the EXISTS test.
                    TSQL_STRING = "USE [" + dbname + "] " +
                                  "SELECT p.*, " +
                                  "(SELECT COUNT(*) FROM [" + dbname + "].sys.schemas s WHERE s.principal_id = p.principal_id) AS schema_count, " +
                                  "(SELECT COUNT(*) FROM [" + dbname + "].sys.tables t INNER JOIN [" + dbname + "].sys.schemas s ON t.schema_id = s.schema_id WHERE s.principal_id = p.principal_id) AS table_count, " +
                                  "(SELECT COUNT(*) FROM [" + dbname + "].sys.views v INNER JOIN [" + dbname + "].sys.schemas s ON v.schema_id = s.schema_id WHERE s.principal_id = p.principal_id) AS view_count " +
                                  "FROM [" + dbname + "].sys.database_principals p " +
                                  "WHERE " +
                                  "NOT (p.[name] like 'sys') and " +
                                  "NOT (p.[name] like 'information_schema') and " +
                                  "(p.type = 'S' or p.type = 'G' or p.type = 'U') and " +
                                  "(p.type != 'R' and p.principal_id != 0 and p.principal_id != 1 and p.principal_id < 16384) and " +
                                  "EXISTS (SELECT 1 FROM [" + dbname + "].sys.schemas s2 WHERE s2.name = p.name) " +
                                  "ORDER BY p.name";
                    break;
            }

            return TSQL_STRING;
        }

        /// <summary>
        /// Returns T-SQL String for getting database columns
        /// </summary>
        /// <param name="type"></param>
        /// <param name="dbname"></param>
        /// <returns></returns>
        public static string GetColumns(ServerType type, string dbname)
        {
            string TSQL_STRING = string.Empty;
            dbname = QuoteTSQLIdentifier(dbname);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    // Lists columns of user tables only (type 'U'), restricted to xtype values
                    // present in systypes. Rows are sorted by column name alone, so columns of
                    // different tables interleave; callers group them by object_id, and colid
                    // identifies the column within its table.
                    TSQL_STRING = "USE [" + dbname + "] " +
                                  "SELECT id AS object_id, " +
                                  "xtype, " +
                                  "isnullable, " +
                                  "colid, " +
                                  "name " +
                                  "FROM [" + dbname + "].dbo.syscolumns " +
                                  "WHERE " +
                                  "id IN (SELECT id FROM [" + dbname + "].dbo.sysobjects WHERE type = 'U') " +
                                  "AND xtype IN (SELECT xtype FROM [" + dbname + "].dbo.systypes) " +
                                  "ORDER BY name";
                    break;
                case ServerType.MSSQL2005:
                    // Reads the compatibility view sys.syscolumns and adds one scalar subquery per
                    // extra field: type name and schema, owning table and its schema, default name
                    // and text, computed definition, identity seed and increment, XML schema
                    // collection and the MS_Description property. A subquery that finds no row
                    // yields NULL, so a column without a default has NULL in default_name and
                    // default_definition.
                    TSQL_STRING = "USE [" + dbname + "] " +
                                  "SELECT c.id AS object_id, " +
                                  "c.xtype, " +
                                  "c.isnullable, " +
                                  "c.colid, " +
                                  "c.name, " +
                                  "(SELECT t.name FROM [" + dbname + "].sys.types t WHERE t.user_type_id = c.xusertype) AS type_name, " +
                                  "(SELECT s.name FROM [" + dbname + "].sys.types t INNER JOIN [" + dbname + "].sys.schemas s ON t.schema_id = s.schema_id WHERE t.user_type_id = c.xusertype) AS type_schema, " +
                                  "(SELECT o.name FROM [" + dbname + "].sys.tables o WHERE o.object_id = c.id) AS parent_name, " +
                                  "(SELECT s.name FROM [" + dbname + "].sys.tables o INNER JOIN [" + dbname + "].sys.schemas s ON o.schema_id = s.schema_id WHERE o.object_id = c.id) AS parent_schema, " +
                                  "(SELECT d.name FROM [" + dbname + "].sys.default_constraints d WHERE d.parent_object_id = c.id AND d.parent_column_id = c.colid) AS default_name, " +
                                  "(SELECT d.definition FROM [" + dbname + "].sys.default_constraints d WHERE d.parent_object_id = c.id AND d.parent_column_id = c.colid) AS default_definition, " +
                                  "(SELECT cc.definition FROM [" + dbname + "].sys.computed_columns cc WHERE cc.object_id = c.id AND cc.column_id = c.colid) AS computed_definition, " +
                                  "(SELECT ic.seed_value FROM [" + dbname + "].sys.identity_columns ic WHERE ic.object_id = c.id AND ic.column_id = c.colid) AS seed_value, " +
                                  "(SELECT ic.increment_value FROM [" + dbname + "].sys.identity_columns ic WHERE ic.object_id = c.id AND ic.column_id = c.colid) AS increment_value, " +
                                  "(SELECT x.name FROM [" + dbname + "].sys.columns col INNER JOIN [" + dbname + "].sys.xml_schema_collections x ON col.xml_collection_id = x.xml_collection_id WHERE col.object_id = c.id AND col.column_id = c.colid) AS xml_collection, " +
                                  "(SELECT ep.value FROM [" + dbname + "].sys.extended_properties ep WHERE ep.major_id = c.id AND ep.minor_id = c.colid AND ep.name = 'MS_Description') AS description " +
                                  "FROM [" + dbname + "].sys.syscolumns c " +
                                  "WHERE " +
                                  "c.id IN (SELECT object_id FROM [" + dbname + "].sys.tables) " +
                                  "ORDER BY c.name";
                    break;
            }

            return TSQL_STRING;
        }

        /// <summary>
        /// Returns T-SQL String for getting database indexes
        /// </summary>
        /// <param name="type"></param>
        /// <param name="dbname"></param>
        /// <returns></returns>
        public static string GetSysIndexes(ServerType type, string dbname, string table_object_id, string column_id)
        {
            string TSQL_STRING = string.Empty;
            dbname = QuoteTSQLIdentifier(dbname);
            // Both ids become quoted string literals, for example 245 becomes '245', so the tests
            // id = '245' and colid = ... rely on SQL Server converting the text to a number. A
            // value that is not numeric makes the statement fail when it runs, not when it is
            // built here.
            table_object_id = ToTSQLLiteral(table_object_id);
            column_id = ToTSQLLiteral(column_id);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    // Both branches emit exactly the same text, read from sys.sysindexes and
                    // filtered by the two quoted ids.
                    TSQL_STRING = "USE [" + dbname + "] " +
                                  "SELECT object_id, name, index_id, data_space_id, ignore_dup_key, is_unique, is_primary_key, is_unique_constraint, fill_factor, is_padded, is_disabled, is_hypothetical, allow_row_locks, allow_page_locks " +
                                  "FROM sys.sysindexes " +
                                  "WHERE " +
                                  "id = " + table_object_id + " AND colid = " + column_id + " " +
                                  "ORDER BY name";
                    break;
                case ServerType.MSSQL2005:
                    TSQL_STRING = "USE [" + dbname + "] " +
                                  "SELECT object_id, name, index_id, data_space_id, ignore_dup_key, is_unique, is_primary_key, is_unique_constraint, fill_factor, is_padded, is_disabled, is_hypothetical, allow_row_locks, allow_page_locks " +
                                  "FROM sys.sysindexes " +
                                  "WHERE " +
                                  "id = " + table_object_id + " AND colid = " + column_id + " " +
                                  "ORDER BY name";
                    break;
            }

            return TSQL_STRING;
        }

        /// <summary>
        /// Returns T-SQL String for getting primary keys by table
        /// </summary>
        /// <param name="type"></param>
        /// <param name="dbname"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        public static string GetPrimaryKeys(ServerType type, string dbname, string table)
        {
            string TSQL_STRING = string.Empty;
            dbname = QuoteTSQLIdentifier(dbname);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    // There is no USE here: syscolumns and sysobjects carry the database prefix,
                    // but dbo.SourceKeys resolves in the connection's current database. The RIGHT
                    // OUTER JOIN keeps every CONTAINSTABLE row, then the WHERE test on so.name and
                    // the NOT sc.name IS NULL test drop rows with no matching column. UNION merges
                    // two such halves and removes duplicate rows. table must not be null, since it
                    // reaches ConverToTSQLString without being coalesced.
                    TSQL_STRING = "SELECT so.id AS table_object_id, so.name AS table_name, sc.colid AS column_id, sc.name AS column_name, sc.isnullable AS nullable FROM [" + dbname + @"].dbo.syscolumns AS sc 
                                    INNER JOIN [" + dbname + @"].dbo.sysobjects AS so ON sc.id = so.id 
                                    RIGHT OUTER JOIN CONTAINSTABLE(dbo.SourceKeys, ([primary]), N'==' + [fieldname] + ' && ' + [filename] + ' && ' + [relationship] + ' && !False', 0, 0, LANGUAGE 'english') AS sk
                                    ON so.name = sk.[key] AND sc.name = sk.[fieldName] 
                                    WHERE so.name = '" + ConverToTSQLString(table) + @"' AND NOT sc.name IS NULL 
                                    UNION SELECT so2.id AS table_object_id, so2.name AS table_name, sc2.colid AS column_id, sc2.name AS column_name, sc2.isnullable AS nullable FROM [" + dbname + @"].dbo.syscolumns AS sc2 
                                    INNER JOIN [" + dbname + @"].dbo.sysobjects AS so2 ON sc2.id = so2.id 
                                    RIGHT OUTER JOIN CONTAINSTABLE(dbo.SourceKeys, ([primary]), N'=====' + [fieldname] + ' && ' + [filename] + ' && ' + [relationship] + ' && !False', 0, 0, LANGUAGE 'english') AS sk2
                                    ON so2.name = sk2.[key] AND sc2.name = sk2.[fieldName]
                                    WHERE so2.name = '" + ConverToTSQLString(table) + @"' AND NOT sc2.name IS NULL 
                                    ORDER BY so2.name";
                    break;
                case ServerType.MSSQL2005:
                    // A single query replaces the 2000 union, and the table name is written as an
                    // N'' Unicode literal. Even without a NOT NULL test, the equality on so.name
                    // removes the null-extended rows that the outer join would add. table must not
                    // be null here either.
                    TSQL_STRING = "SELECT so.object_id AS table_object_id, so.name AS table_name, sc.colid AS column_id, sc.name AS column_name, sc.isnullable AS nullable FROM [" + dbname + @"].sys.syscolumns AS sc 
                                    INNER JOIN [" + dbname + @"].sys.sysobjects AS so ON sc.id = so.id
                                    RIGHT OUTER JOIN CONTAINSTABLE(dbo.SourceKeys, ([primary]), N'' + [fieldname] + ' && ' + [filename] + ' && ' + [relationship] + ' && !False') AS sk
                                    ON so.name = sk.[key] AND sc.name = sk.[fieldName]
                                    WHERE so.name = N'" + ConverToTSQLString(table) + "'";
                    break;
            }

            return TSQL_STRING;
        }

        /// <summary>
        /// Returns T-SQL String for getting Primary Keys
        /// </summary>
        /// <param name="type"></param>
        /// <param name="dbname"></param>
        /// <returns></returns>
        public static string GetAllPrimaryKeys(ServerType type, string dbname)
        {
            string TSQL_STRING = string.Empty;
            dbname = QuoteTSQLIdentifier(dbname);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    // MSSQL2000 gets an empty string from this method.
                    TSQL_STRING = string.Empty;
                    break;
                case ServerType.MSSQL2005:
                    // The same join as the 2005 branch of GetPrimaryKeys but with no WHERE clause,
                    // so CONTAINSTABLE rows with no matching column stay in the result with NULL
                    // table and column fields. Sorting by so.object_id puts those NULL rows first,
                    // because SQL Server orders NULL before any value in ascending order.
                    TSQL_STRING = "SELECT so.object_id AS table_object_id, so.name AS table_name, sc.colid AS column_id, sc.name AS column_name, sc.isnullable AS nullable FROM [" + dbname + @"].sys.syscolumns AS sc 
                        INNER JOIN [" + dbname + @"].sys.sysobjects AS so ON sc.id = so.id
                        RIGHT OUTER JOIN CONTAINSTABLE(dbo.SourceKeys, ([primary]), N'' + [fieldname] + ' && ' + [filename] + ' && ' + [relationship] + ' && !False') AS sk
                        ON so.name = sk.[key] AND sc.name = sk.[fieldName] ORDER BY so.object_id";
                    break;
            }

            return TSQL_STRING;
        }

        /// <summary>
        /// Returns T-SQL String for getting primary key by table id
        /// </summary>
        /// <param name="type"></param>
        /// <param name="dbname"></param>
        /// <param name="table_object_id"></param>
        /// <param name="column_name"></param>
        /// <param name="table_name"></param>
        /// <returns></returns>
        public static string GetPrimaryKey(ServerType type, string dbname, string table_object_id, string column_name, string table_name)
        {
            string TSQL_STRING = string.Empty;
            // Only the table id becomes a quoted literal here; column_name and table_name are
            // escaped inside the statement text and must not be null, since ConverToTSQLString is
            // called on them directly.
            table_object_id = ToTSQLLiteral(table_object_id);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    // The CASE multiplies two OBJECTPROPERTY results and keeps a row only when the
                    // product is 1: 1 times 1 passes, while 1 times 0, or a NULL from either call,
                    // gives 0 and drops it. The five catalog tables are joined with commas, so the
                    // WHERE clause alone decides which combinations survive. This branch compares
                    // f.id with the table id and sorts by keyno.
                    TSQL_STRING = "SELECT c.name, b.keyno FROM sysindexkeys b, syscolumns c, sysconstraints d, sysobjects j, sysobjects f WHERE ((((c.name = N'" +
                                  ConverToTSQLString(column_name) + "') AND j.name = '" + ConverToTSQLString(table_name) +
                                  "' AND (CASE (OBJECTPROPERTY(d.parent_object_id, 'CnstIsNotRepl') * OBJECTPROPERTY(OBJECT_ID(f.name), 'TableIsNotFulltextIndexed')) WHEN 1 THEN 1 ELSE 0 END = 1) AND f.xtype <> 'V'  AND  (f.id = " +
                                   table_object_id + ")))) AND (b.keyno = c.keyno) ORDER BY b.keyno";
                    break;
                case ServerType.MSSQL2005:
                    // Same statement, except the table is matched through OBJECT_ID(f.name) and
                    // there is no ORDER BY, so key columns come back in no guaranteed order.
                    TSQL_STRING = "SELECT c.name, b.keyno FROM sysindexkeys b, syscolumns c, sysconstraints d, sysobjects j, sysobjects f WHERE ((((c.name = N'" +
                                  ConverToTSQLString(column_name) + "') AND j.name = '" + ConverToTSQLString(table_name) +
                                  "' AND (CASE (ObjectProperty(d.parent_object_id,  'CnstIsNotRepl') * ObjectProperty(object_id(f.name),  'TableIsNotFulltextIndexed')) WHEN 1 THEN 1 ELSE 0 END =1) AND f.xtype <> 'V'  AND  (OBJECT_ID(f.name) =" +
                                   table_object_id + ")))) AND (b.keyno = c.keyno) ";
                    break;
            }

            return TSQL_STRING;
        }

        /// <summary>
        /// Returns T-SQL String for dropping temp table
        /// </summary>
        /// <param name="type"></param>
        /// <param name="tempTableName"></param>
        /// <returns></returns>
        public static string GetDropTempTable(ServerType type, string tempTableName)
        {
            string TSQL_STRING = string.Empty;

            switch (type)
            {
                case ServerType.MSSQL2000:
                    TSQL_STRING = string.Empty;
                    break;
                case ServerType.MSSQL2005:
                    // The name is inserted exactly as given, with no brackets or doubling, so the
                    // caller supplies a complete name such as #work, including any brackets or
                    // schema prefix it needs.
                    TSQL_STRING = "DROP TABLE " + tempTableName;
                    break;
            }

            return TSQL_STRING;
        }

        /// <summary>
        /// Returns T-SQL String for getting stored procedures
        /// </summary>
        /// <param name="type"></param>
        /// <param name="dbname"></param>
        /// <returns></returns>
        public static string GetStoredProcedures(ServerType type, string dbname)
        {
            string TSQL_STRING = string.Empty;
            dbname = QuoteTSQLIdentifier(dbname);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    // Types P, RF and PC select SQL stored procedures, replication filter
                    // procedures and CLR procedures.
                    TSQL_STRING = "USE [" + dbname + "] " +
                                  "SELECT id AS object_id, name " +
                                  "FROM [" + dbname + "].dbo.sysobjects " +
                                  "WHERE " +
                                  "Type IN ('P', 'RF', 'PC') " +
                                  "ORDER BY name";
                    break;
                case ServerType.MSSQL2005:
                    // The schema test keeps schema_id 1 and every id above 4, leaving out ids 2, 3
                    // and 4. The LEFT OUTER JOIN to sys.sql_modules keeps CLR procedures, which
                    // have no module row. As in GetTables, ordinal 1 is the schema name and
                    // ordinal 2 the procedure name.
                    TSQL_STRING = "USE [" + dbname + "] " +
                                  "SELECT p.object_id, s.name, p.name, p.create_date, p.modify_date " +
                                  "FROM [" + dbname + "].sys.objects p INNER JOIN [" + dbname + "].sys.schemas s ON p.schema_id = s.schema_id " +
                                  "LEFT OUTER JOIN [" + dbname + "].sys.sql_modules m ON p.object_id = m.object_id " +
                                  "WHERE " +
                                  "(p.Type = 'P' or p.Type = 'RF' or p.Type = 'PC') and (p.schema_id = 1 or p.schema_id > 4) " +
                                  "ORDER BY p.name";
                    break;
            }

            return TSQL_STRING;
        }
        /// <summary>
        /// Returns T-SQL String for getting view columns
        /// </summary>
        /// <param name="type"></param>
        /// <param name="dbname"></param>
        /// <returns></returns>
        public static string GetDBViewColumns(ServerType type, string dbname)
        {
            string TSQL_STRING = string.Empty;
            dbname = QuoteTSQLIdentifier(dbname);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    // Same as the 2000 branch of GetColumns but restricted to objects of type 'V',
                    // so it lists view columns.
                    TSQL_STRING = "USE [" + dbname + "] " +
                                  "SELECT id AS object_id, " +
                                  "xtype, " +
                                  "isnullable, " +
                                  "colid, " +
                                  "name " +
                                  "FROM [" + dbname + "].dbo.syscolumns " +
                                  "WHERE " +
                                  "id IN (SELECT id FROM [" + dbname + "].dbo.sysobjects WHERE type = 'V') " +
                                  "AND xtype IN (SELECT xtype FROM [" + dbname + "].dbo.systypes) " +
                                  "ORDER BY name";
                    break;
                case ServerType.MSSQL2005:
                    // Mirrors the 2005 branch of GetColumns; parent name and schema come from
                    // sys.views instead of sys.tables, and only columns whose id is a view's
                    // object_id are returned.
                    TSQL_STRING = "USE [" + dbname + "] " +
                                  "SELECT c.id AS object_id, " +
                                  "c.xtype, " +
                                  "c.isnullable, " +
                                  "c.colid, " +
                                  "c.name, " +
                                  "(SELECT t.name FROM [" + dbname + "].sys.types t WHERE t.user_type_id = c.xusertype) AS type_name, " +
                                  "(SELECT s.name FROM [" + dbname + "].sys.types t INNER JOIN [" + dbname + "].sys.schemas s ON t.schema_id = s.schema_id WHERE t.user_type_id = c.xusertype) AS type_schema, " +
                                  "(SELECT o.name FROM [" + dbname + "].sys.views o WHERE o.object_id = c.id) AS parent_name, " +
                                  "(SELECT s.name FROM [" + dbname + "].sys.views o INNER JOIN [" + dbname + "].sys.schemas s ON o.schema_id = s.schema_id WHERE o.object_id = c.id) AS parent_schema, " +
                                  "(SELECT d.name FROM [" + dbname + "].sys.default_constraints d WHERE d.parent_object_id = c.id AND d.parent_column_id = c.colid) AS default_name, " +
                                  "(SELECT d.definition FROM [" + dbname + "].sys.default_constraints d WHERE d.parent_object_id = c.id AND d.parent_column_id = c.colid) AS default_definition, " +
                                  "(SELECT cc.definition FROM [" + dbname + "].sys.computed_columns cc WHERE cc.object_id = c.id AND cc.column_id = c.colid) AS computed_definition, " +
                                  "(SELECT ic.seed_value FROM [" + dbname + "].sys.identity_columns ic WHERE ic.object_id = c.id AND ic.column_id = c.colid) AS seed_value, " +
                                  "(SELECT ic.increment_value FROM [" + dbname + "].sys.identity_columns ic WHERE ic.object_id = c.id AND ic.column_id = c.colid) AS increment_value, " +
                                  "(SELECT x.name FROM [" + dbname + "].sys.columns col INNER JOIN [" + dbname + "].sys.xml_schema_collections x ON col.xml_collection_id = x.xml_collection_id WHERE col.object_id = c.id AND col.column_id = c.colid) AS xml_collection, " +
                                  "(SELECT ep.value FROM [" + dbname + "].sys.extended_properties ep WHERE ep.major_id = c.id AND ep.minor_id = c.colid AND ep.name = 'MS_Description') AS description " +
                                  "FROM [" + dbname + "].sys.syscolumns c " +
                                  "WHERE " +
                                  "c.id IN (SELECT object_id FROM [" + dbname + "].sys.views) " +
                                  "ORDER BY c.name";
                    break;
            }

            return TSQL_STRING;
        }

        /// <summary>
        /// Returns T-SQL String for getting database view indexes
        /// </summary>
        /// <param name="type"></param>
        /// <param name="dbname"></param>
        /// <returns></returns>
        public static string GetDBViewIndex(ServerType type, string dbname)
        {
            string TSQL_STRING = string.Empty;
            dbname = QuoteTSQLIdentifier(dbname);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    // Lists every sysindexes row that belongs to a view, with one INDEXPROPERTY or
                    // INDEXKEY_PROPERTY call per flag. Each alias is written as a quoted string,
                    // which T-SQL accepts as a column alias.
                    TSQL_STRING = "USE [" + dbname + "] " +
                                  "SELECT id AS object_id, name, id, indid, FILLFACTOR, INDEXKEY_PROPERTY(id, indid, 1, 'isfulltext') AS 'fulltext', INDEXPROPERTY(id, name, 'IsUnique') AS 'uniqueidx', Status, INDEXPROPERTY(id, name, 'IsPrimaryKey') AS 'primarykey', INDEXPROPERTY(id, name, 'IsUniqueKey') AS 'uniquekey', INDEXPROPERTY(id, name, 'IsClustered') AS 'clustered', INDEXPROPERTY(id, name, 'IsIgnoreDupKey') AS 'ignoredupkey', INDEXPROPERTY(id, name, 'IsRecomputed') AS 'recompute', INDEXPROPERTY(id, name, 'IsStatistics') AS 'statistics', INDEXPROPERTY(id, name, 'IsAutoStatistics') AS 'autostatistics' " +
                                  "FROM [" + dbname + "].dbo.sysindexes " +
                                  "WHERE id IN (SELECT id FROM [" + dbname + "].dbo.sysobjects WHERE type = 'V') " +
                                  "ORDER BY name";
                    break;
                case ServerType.MSSQL2005:
                    // The 2005 branch returns an entirely different set of columns, built from
                    // sysconstraints joined to syslanguages, so consumers must read the two
                    // versions differently. A row needs its object to be a view and also to appear
                    // in sys.indexes.
                    TSQL_STRING = "USE [" + dbname + "] " +
                                  "SELECT cons.constid AS object_id, cons.name, cons.id, cons.languageid, cons.linkerror, cons.hex_constant, cons.[text], cons.encrypted, cons.partly_encrypted, cons.constraint_xtype, cons.constraint_param_count, cons.domain, cons.unique_keycnt, cons.reserved1, cons.conrule, cons.condefault, cons.typefiller, cons.[description], cons.name as value, l.alias " +
                                  "FROM [" + dbname + "].sys.sysconstraints cons INNER JOIN [" + dbname + "].sys.syslanguages l ON cons.languageid = l.langid " +
                                  "WHERE cons.id IN (SELECT id FROM [" + dbname + "].sys.sysobjects WHERE type = 'V') " +
                                  "AND cons.id IN (SELECT object_id FROM [" + dbname + "].sys.indexes) " +
                                  "ORDER BY name";
                    break;
            }

            return TSQL_STRING;
        }

        /// <summary>
        /// class_obj is an int, so it is appended as its digits; major_id is a string and becomes a
        /// quoted literal, for example 42 becomes '42'.
        /// </summary>
        public static string GetSelectPermissions(ServerType type, string dbname, int class_obj, string major_id)
        {
            string TSQL_STRING = string.Empty;
            dbname = QuoteTSQLIdentifier(dbname);
            major_id = ToTSQLLiteral(major_id);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    // Each of the five action codes is mapped to a label, for example 193 to
                    // __SELECT and 26 to __REFERENCES. Because the IN list holds the same five
                    // codes as the CASE, permType always has one of those labels.
                    TSQL_STRING = @"SELECT u.name as name, m.name as originalname, 
                                    CASE p.action WHEN 26 THEN '__REFERENCES' WHEN 193 THEN '__SELECT' WHEN 195 THEN '__INSERT' WHEN 196 THEN '__DELETE' WHEN 197 THEN '__UPDATE' END as permType 
                                    FROM [" + dbname + @"].sys.sysprotects p 
                                    INNER JOIN [" + dbname + @"].sys.database_principals m ON p.grantor = m.principal_id 
                                    INNER JOIN [" + dbname + @"].sys.database_principals u ON p.uid = u.principal_id 
                                    WHERE p.action IN (26, 193, 195, 196, 197) 
                                    ORDER BY u.name";
                    break;
                case ServerType.MSSQL2005:
                    // This returns only EXECUTE grants (type 'EX') on one securable, identified by
                    // class and major_id. Database-level grants are excluded.
                    TSQL_STRING = @"SELECT u.name as name, m.name as originalname, 'EXEC' as permType 
                                    FROM [" + dbname + @"].[sys].[database_permissions] p 
                                    INNER JOIN [" + dbname + @"].[sys].[database_principals] m ON p.grantor_principal_id = m.principal_id 
                                    INNER JOIN [" + dbname + @"].[sys].[database_principals] u ON p.grantee_principal_id = u.principal_id 
                                    WHERE 
                                    p.class_desc <> 'DATABASE' and
                                    p.type = 'EX' AND p.class = " + class_obj + @" AND p.major_id = " + major_id;
                    break;
            }

            return TSQL_STRING;
        }

        /// <summary>
        /// Returns T-SQL String for getting database users
        /// </summary>
        /// <param name="type"></param>
        /// <param name="dbname"></param>
        /// <returns></returns>
        public static string GetDBUsers(ServerType type, string dbname)
        {
            string TSQL_STRING = string.Empty;
            dbname = QuoteTSQLIdentifier(dbname);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    // On 2000, users are sysusers rows that are not Windows groups (isntrole 0)
                    // and that have database access.
                    TSQL_STRING = "USE [" + dbname + "] " + "SELECT name FROM sysusers WHERE " + "isntrole = 0 AND hasdbaccess = 1 ORDER BY name";
                    break;
                case ServerType.MSSQL2005:
                    // The 2005 branch excludes principals of type G, which are Windows groups, and
                    // sorts the remaining names.
                    TSQL_STRING = "USE [" + dbname + "] " + "SELECT name FROM sys.database_principals WHERE " + "type != 'G' AND islogin = 1 ORDER BY name";
                    break;
            }

            return TSQL_STRING;
        }

        public static string GetTableIndexes(ServerType type, string dbname)
        {
            string TSQL_STRING = string.Empty;
            dbname = QuoteTSQLIdentifier(dbname);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    TSQL_STRING = string.Empty;
                    break;
                case ServerType.MSSQL2005:
                    // Lists indexes of user tables only. A heap also has a row in sys.indexes,
                    // with a NULL name, and that row sorts first. Each row's object_id and
                    // index_id are the values GetTableIndexesColumns filters on.
                    TSQL_STRING = "USE [" + dbname + "] " +
                                  "SELECT object_id, name, index_id " +
                                  "FROM [" + dbname + "].sys.indexes " +
                                  "WHERE object_id IN (SELECT object_id FROM [" + dbname + "].sys.tables) " +
                                  "ORDER BY name";
                    break;
            }

            return TSQL_STRING;
        }

        public static string GetTableIndexesColumns(ServerType type, string dbname, string obj_id, string index_id, bool is_included)
        {
            string TSQL_STRING = string.Empty;
            dbname = QuoteTSQLIdentifier(dbname);
            // Both ids become quoted literals and are converted by SQL Server when compared with
            // the integer columns. For example obj_id 123, index_id 2 and is_included false give
            // object_id = '123' and index_id = '2' and is_included_column = 0. Passing true gives
            // 1, so key columns and included columns come from separate calls.
            obj_id = ToTSQLLiteral(obj_id);
            index_id = ToTSQLLiteral(index_id);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    TSQL_STRING = string.Empty;
                    break;
                case ServerType.MSSQL2005:
                    TSQL_STRING = "USE [" + dbname + "] " +
                                  "SELECT object_id, name, index_id, index_column_id, column_id, key_ordinal, " +
                                  "partition_ordinal, is_descending_key, is_included_column " +
                                  "FROM [" + dbname + "].sys.index_columns " +
                                  "WHERE " +
                                  "object_id = " + obj_id + " and index_id = " + index_id + " and is_included_column = " +
                                  (is_included ? "1" : "0");
                    break;
            }

            return TSQL_STRING;
        }
        public static string GetTableConstraints(ServerType type, string dbname)
        {
            string TSQL_STRING = string.Empty;
            dbname = QuoteTSQLIdentifier(dbname);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    TSQL_STRING = string.Empty;
                    break;
                case ServerType.MSSQL2005:
                    // Joins each primary key or unique constraint to the index that enforces it
                    // through unique_index_id. SELECT * returns the columns of both views, several
                    // with the same name, such as name and object_id, so read those by position.
                    TSQL_STRING = "USE [" + dbname + "] " +
                                  "SELECT * " +
                                  "FROM [" + dbname + "].sys.key_constraints cons INNER JOIN [" + dbname + "].sys.indexes ind ON cons.parent_object_id = ind.object_id AND cons.unique_index_id = ind.index_id " +
                                  "ORDER BY cons.name";
                    break;
            }

            return TSQL_STRING;
        }

        public static string GetTableCheckConstraints(ServerType type, string dbname)
        {
            string TSQL_STRING = string.Empty;
            dbname = QuoteTSQLIdentifier(dbname);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    TSQL_STRING = string.Empty;
                    break;
                case ServerType.MSSQL2005:
                    // A check constraint row is returned only when its parent table has an index
                    // whose index_id equals the constraint's parent_column_id. As in
                    // GetTableConstraints, SELECT * brings duplicate column names from both views.
                    TSQL_STRING = "USE [" + dbname + "] " +
                                  "SELECT * " +
                                  "FROM [" + dbname + "].sys.check_constraints cons INNER JOIN [" + dbname + "].sys.indexes ind ON cons.parent_object_id = ind.object_id AND cons.parent_column_id = ind.index_id " +
                                  "ORDER BY cons.name";
                    break;
            }

            return TSQL_STRING;
        }

        public static string GetTableKeys(ServerType type, string dbname)
        {
            string TSQL_STRING = string.Empty;
            dbname = QuoteTSQLIdentifier(dbname);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    TSQL_STRING = string.Empty;
                    break;
                case ServerType.MSSQL2005:
                    // A foreign key row is returned only when its parent table has an index whose
                    // index_id equals the key's referenced_object_id.
                    TSQL_STRING = "USE [" + dbname + "] " +
                                  "SELECT * " +
                                  "FROM [" + dbname + "].sys.foreign_keys cons INNER JOIN [" + dbname + "].sys.indexes ind ON cons.parent_object_id = ind.object_id AND cons.referenced_object_id = ind.index_id " +
                                  "ORDER BY cons.name";
                    break;
            }

            return TSQL_STRING;
        }

        public static string GetTableTriggers(ServerType type, string dbname)
        {
            string TSQL_STRING = string.Empty;
            dbname = QuoteTSQLIdentifier(dbname);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    TSQL_STRING = string.Empty;
                    break;
                case ServerType.MSSQL2005:
                    // Both join conditions use trig.parent_id, so a trigger row appears only when
                    // an index of its parent object has an index_id equal to that same parent_id.
                    TSQL_STRING = "USE [" + dbname + "] " +
                                  "SELECT * " +
                                  "FROM [" + dbname + "].sys.triggers trig INNER JOIN [" + dbname + "].sys.indexes ind ON trig.parent_id = ind.object_id AND trig.parent_id = ind.index_id " +
                                  "ORDER BY trig.name";
                    break;
            }

            return TSQL_STRING;
        }

        /// <summary>
        /// Returns one fixed batch built around the escaped date. The date is placed in an nvarchar
        /// variable and converted with style 120, so it must be written in the form yyyy-mm-dd
        /// hh:mi:ss; text that does not convert fails when the batch runs.
        /// </summary>
        public static string GetBackupHistory(ServerType type, string date)
        {
            // The right outer join keeps every Backup_UI_Backup_Log3 row started on or after
            // @date. Each CASE takes the value from the msdb-based side when bk.media_set_id is
            // present and falls back to the log table's value otherwise. The msdb side unions the
            // log table with backupset left-joined to backupmediafamily on media set and family
            // count.
            return "DECLARE @date nvarchar(50) SET @date = N'" + ConverToTSQLString(date ?? string.Empty) + "' " +
                "SELECT DISTINCT CASE WHEN [bk].[database_name] IS NULL then bushistory.Database ELSE [bk].[database_name]  END as database_name, CASE WHEN  bk.media_set_id is null then bushistory.backup_set_id else bk.backup_set_id end as backup_set_id , CASE WHEN  bk.media_set_id is null then bushistory.type else bk.type end as type, CASE WHEN   bk.media_set_id is null then bushistory.position else bk.position end as position,CASE WHEN   bk.media_set_id is null then bushistory.expiration_date else bk.expiration_date end as expiration_date, CASE WHEN   bk.media_set_id is null then bushistory.compressed else bk.compressed end as compressed, CASE WHEN   bk.media_set_id is null then bushistory.implicit_backup else bk.implicit_backup end as implicit_backup, CASE WHEN   bk.media_set_id is null then bushistory.backup_finish_date else bk.backup_finish_date end as backup_finish_date," +
                "bk.first_lsn as [First LSN]," +
               "bk.last_lsn as [Last LSN]," +
                "bk.checkpoint_lsn as [Checkpoint LSN]," +
                "bk.expiration_date as [Backup Expiration]," +
               "bk.name as [Backup Set Name]," +
               "bk.SERVER_NAME as [Server Name]," +
                "bk.Spid," +
               "bk.is_summary as [Record Type]," +
                "bk.has_bulk_logged_data as [Has Bulk Logged Data]," +
               "bk.is_copy_only as [Is Copy Only]," +
                "bk.bulk_logged_lsn as [First Bulk Logged LSN]," +
               "bk.bulk_logged_lsn as [Last Bulk Logged LSN]," +
                @"bk.container_name AS MEssage, isnull(case bk.type when 'F' THEN 'FILE' WHEN 'D' THEN 'DATABASE' WHEN 'I' THEN 'DIFFERENTIAL DATABASE' END, 'DATABASE') AS Type, bk.database_version as [Database Version], bk.backup_start_date as [Backup Started], bk.file_number as [#]  from (select database_name, file_number,server_name,Spid, checkpoint_LSN,first_LSN,last_LSN,bulk_logged_lsn,is_summary,expiration_date,has_bulk_logged_data,
                                is_copy_only,bulk_logged_lsn,last_lsn, container_name, type, backup_finish_date,database_version,backup_start_date,media_set_id,backup_set_id,position,compressed  ,name,implicit_backup
                                FROM Backup_UI_Backup_Log3 b3 where b3.backup_start_date >= convert(datetime, @date, 120) AND b3.backup_finish_date is not null union (select B2.*,B1.* from (select database_name, media_set_id,backup_set_id ,family_count,position,backup_finish_date,expiration_date,compressed,name,implicit_backup,first_lsn as first_LSN,last_lsn as last_LSN, checkpoint_lsn as checkpoint_LSN,is_summary, database_version, type,first_lsn ,server_name, media_set_id as Spid, 'file 1' as container_name from msdb.dbo.[backupset] where backup_start_date  >= convert(datetime, @date, 120) AND backup_finish_date is not null)B1 left outer join (select * from msdb.dbo.[backupmediafamily])B2 ON (B1.media_set_id = B2.media_set_id and B1.family_count = B2.family_count)) ) AS [bk] right outer join  (select * from Backup_UI_Backup_Log3)AS bushistory on bk.media_set_id = bushistory.media_set_id  where (bushistory.[backup_Start_date] >= convert(datetime, @date, 120))";
        }

        public static string GetRestoreHistory(ServerType type, string date)
        {
            // This uses the same pattern as the backup history query: one escaped date in @date,
            // and restore dates from that date on.
            return "DECLARE @date nvarchar(50) SET @date = N'" + ConverToTSQLString(date ?? string.Empty) + "' " +
                @"SELECT h.*, ms.mirror_count, ms.is_password_protected, mf.physical_device_name, mf.media_category, mf.media_sub_type, bs.restore_date, bs.database_creation_date, bs.start_date as start, bs.finish_date as finish, bs.is_damaged, bs.flags, CASE WHEN bs.first_lsn is null then range.first_lsn else bs.first_lsn end as first_lsn, CASE WHEN bs.last_lsn is null then range.last_lse else bs.last_lsn end as last_lsn, CASE WHEN bs.checkpoint_lsn is null then range.checkpoint_lsn else bs.checkpoint_lsn end as checkpoint_lsn, CASE WHEN bs.differential_base_lsn is null then range.differential_base_lsn else bs.differential_base_lsn end as differential_base_lsn, CASE WHEN mf.media_family_id is null then range.media_family_id else mf.media_family_id end as media_family_id, CASE WHEN mf.family_sequence_number is null then range.family_sequence_number else mf.family_sequence_number end as family_sequence_number, CASE WHEN mf.media_count is null then range.media_count else mf.media_count end as media_count, bmf.internal_device_type, bmf.physical_block_size, bmf.mirror, bmf.physical_block_size as start_lsn, bmf.device_type as device_type, bmf.physical_device_name as file_physical_name, bmf.logical_device_name, CASE WHEN bmg.backup_set_guid is null then range.backup_set_guid else bmg.backup_set_guid end as backup_set_guid, CASE WHEN bmg.server_name is null then range.server_name else bmg.server_name end as server_name, bmg.name, bmg.user_name AS backup_user_name, CASE WHEN bmg.database_name is null then range.database_name else bmg.database_name end as database_name 
from (select Backup_UI_Backup_Log3.backup_set_id AS res_big_id, database_name, type,checkpoint_lsn,recovery_model,first_lsn,spid,big_res.restore_history_id,big_res.destination_database_name, big_res.restore_type, big_res.replace , restore_date, [recovery], big_res.stopmark, stop_at, big_res.restart_point, [device],big_res.username, database_version, backup_start_date AS start_date, backup_finish_date AS finish_date, last_lsn, differential_base_lsn, differential_base_time, backup_id AS media_set_id, container_name AS mirror, message,is_damaged,(is_damaged * 65536+is_readonly * 1024+is_copy_only * (-9999)+is_single_user * 4096+has_bulk_logged_data * 32768+is_snapshot * 0+is_compressed * 128) as flags,
				 	  (CASE database_backup_lsn WHEN null THEN 0 ELSE database_backup_lsn END)  as database_backup_lsn, 
					  (CASE fork_point_lsn WHEN null THEN 0 ELSE fork_point_lsn END)as  fork_point_lsn,
					  (CASE database_creation_date WHEN null THEN backup_start_date ELSE database_creation_date END)  as database_creation_date 
from (select restore_date ,[username], spid, backup_set_id , recovery_model, [purge], [restore_type], [destination_database_name], [replace], [device], [device_type], [recovery], 
	 	    (CASE  WHEN logging_level = 0 THEN 'NONE'  WHEN  logging_level = 1 THEN 'FULL' WHEN logging_level = 2 THEN 'LITE' END)
			as logging_level, is_log_corrupted, stopmark, stop_at, restart_point, restore_history_id from msdb.dbo.[restorehistory] where (restore_date >= convert(datetime, @date, 120)) )big_res right outer join (select * from Backup_UI_Backup_Log3 where (restore_date >= convert(datetime, @date, 120))) AS [Backup_UI_Backup_Log3] on Backup_UI_Backup_Log3.backup_set_id = big_res.backup_set_id ) AS [range] CASE WHEN range.media_set_id is null then range.backup_id else range.media_set_id end  = h.backup_set_id right outer join (select * from msdb.dbo.[restorehistory])AS h on range.res_big_id = h.backup_set_id where h.restore_Date >= convert(datetime, @date, 120)";
        }

        public static string GetFunctions(ServerType type, string dbname)
        {
            string TSQL_STRING = string.Empty;
            dbname = QuoteTSQLIdentifier(dbname);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    // xtype IF, TF and FN select inline table-valued, multi-statement table-valued
                    // and scalar functions. id appears twice, once renamed object_id and once as
                    // ID. The 2005 branch reads the same columns from the sys.sysobjects
                    // compatibility view.
                    TSQL_STRING = "USE [" + dbname + "] " + "SELECT id AS object_id, ID, Name, XType, Createdate, Refdate from dbo.sysobjects WHERE ([xtype]='IF' OR [xtype]='TF' OR [xtype]='FN') ORDER BY Name";
                    break;
                case ServerType.MSSQL2005:
                    TSQL_STRING = "USE [" + dbname + "] " + "SELECT object_id, ID, Name, XType, Createdate, Refdate FROM sys.sysobjects WHERE ([xtype]='IF' OR [xtype]='TF' OR [xtype]='FN') ORDER BY Name";
                    break;
            }

            return TSQL_STRING;
        }

        public static string GetSQLAgentJobs(ServerType type)
        {
            string TSQL_STRING = string.Empty;

            switch (type)
            {
                case ServerType.MSSQL2000:
                    TSQL_STRING = string.Empty;
                    break;
                case ServerType.MSSQL2005:
                    // USE [msdb] switches the connection to msdb, and that stays in effect for
                    // later statements on the same connection. The job name is returned under the
                    // alias entityOBJECT and the creation date as [Date/Time Created].
                    TSQL_STRING = @"USE [msdb] 
                                  SELECT ID, name entityOBJECT, category_id, job_id,description,[enabled],notify_level_eventlog,notify_level_email,
                                  notify_level_netsend,notify_level_page,[delete_level],owner_sid,notify_email_operator_id,owner_srvusr,notify_netsend_operator_id,notify_page_operator_id,
                                  version_number, notify_email_operator_id,date_created AS [Date/Time Created]
                                  FROM sysjobs 
                                  ORDER BY name";
                    break;
            }

            return TSQL_STRING;
        }

        public static string GetSQLAgentJobSteps(ServerType type)
        {
            string TSQL_STRING = string.Empty;

            switch (type)
            {
                case ServerType.MSSQL2000:
                    TSQL_STRING = string.Empty;
                    break;
                case ServerType.MSSQL2005:
                    // The left outer joins keep steps that run without a proxy; for those, the
                    // Login column, which is the proxy's name, is NULL. Sorting by job_id brings
                    // the steps of one job together.
                    TSQL_STRING = @"USE [msdb] 
                                  SELECT sjs.subsystem, sjs.subsystem_dll,sp.name Login, sjs.command, sjs.job_id Job from sysjobsteps sjs 
                                  left outer join sysproxies sp on sjs.proxy_id = sp.proxy_id left outer join syslogins lo on sp.user_sid = lo.sid order by sjs.job_id";
                    break;
            }

            return TSQL_STRING;
        }
        
        public static string GetSQLAgentSchedulesByJob(ServerType type, string job_id)
        {
            string TSQL_STRING = string.Empty;

            switch (type)
            {
                case ServerType.MSSQL2000:
                    TSQL_STRING = string.Empty;
                    break;
                case ServerType.MSSQL2005:
                    // job_id is compared through a quoted literal, so it must be a GUID in text
                    // form; text that does not convert fails when the batch runs. sysjobs appears
                    // twice, as sj and sysjobs_view, both tied to the same job, and each schedule
                    // attached to that job yields one row named from sysschedules.
                    TSQL_STRING = @"USE [msdb]
                                  SELECT s.name, sh.server_id, sh.next_run_date, sh.next_run_time, sh.active_start_date, sh.active_end_date, sh.active_start_time,
                                         sh.active_end_time, sh.date_created, sh.notification_time FROM sysjobschedules sh, sysjobs sj, sysjobs as sysjobs_view, sysschedules s WHERE  sh.job_id = sysjobs_view.job_id AND sj.job_id = sysjobs_view.job_id
                                        AND sysjobs_view.job_id = '" + ConverToTSQLString(job_id ?? string.Empty) + @"' AND sh.schedule_id = s.schedule_id AND sh.job_id = sysjobs_view.job_id ORDER BY  s.name";
                    break;
            }

            return TSQL_STRING;
        }
        

        public static string GetSQLAgentJobsSchedules(ServerType type)
        {
            string TSQL_STRING = string.Empty;

            switch (type)
            {
                case ServerType.MSSQL2000:
                    TSQL_STRING = string.Empty;
                    break;
                case ServerType.MSSQL2005:
                    // Returns every history row of every job, with no job filter, joined to
                    // sysjobs to sort by the job's creation date; rows of jobs created at the same
                    // moment have no further order.
                    TSQL_STRING = @"USE [msdb] 
                                  SELECT sjh.instance_id, sjh.step_id, sjh.step_name, sjh.start_execution_date, sjh.end_execution_date, sjh.run_status, sjh.message, sjh.run_duration, sjh.operator_id_emailed, sjh.operator_id_netsent, sjh.operator_id_paged, sjh.retries_attempted, sjh.server, sj.date_created 
                                  FROM sysjobhistory sjh 
                                  INNER JOIN sysjobs sj on sjh.job_id = sj.job_id ORDER BY sj.date_created";
                    break;
            }

            return TSQL_STRING;
        }

        public static string CreateDB(ServerType type, string dbname)
        {
            string TSQL_STRING = string.Empty;
            dbname = QuoteTSQLIdentifier(dbname);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    TSQL_STRING = string.Empty;
                    break;
                case ServerType.MSSQL2005:
                    // The name is escaped and bracketed; everything else, such as files and sizes,
                    // is left to the server's defaults.
                    TSQL_STRING = string.Format(@"CREATE DATABASE [{0}]", dbname);
                    break;
            }

            return TSQL_STRING;
        }

        public static string DropTrigger(ServerType type, string dbname, string triggerName)
        {
            string TSQL_STRING = string.Empty;
            dbname = QuoteTSQLIdentifier(dbname);
            triggerName = QuoteTSQLIdentifier(triggerName);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    TSQL_STRING = string.Empty;
                    break;
                case ServerType.MSSQL2005:
                    // Both names are escaped separately. USE and DROP TRIGGER go in one batch, so
                    // the trigger name, which has no schema prefix, resolves in the requested
                    // database.
                    TSQL_STRING = string.Format(@"USE [{0}] DROP TRIGGER [{1}]", dbname, triggerName);
                    break;
            }

            return TSQL_STRING;
        }

        public static string DropSP(ServerType type, string dbname, string spName)
        {
            string TSQL_STRING = string.Empty;
            dbname = QuoteTSQLIdentifier(dbname);
            spName = QuoteTSQLIdentifier(spName);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    TSQL_STRING = string.Empty;
                    break;
                case ServerType.MSSQL2005:
                    // Same pattern as DropTrigger: the procedure name is bracketed without a
                    // schema prefix and resolves in the database selected by USE.
                    TSQL_STRING = string.Format(@"USE [{0}] DROP PROCEDURE [{1}]", dbname, spName);
                    break;
            }

            return TSQL_STRING;
        }
        public static string DropTable(ServerType type, string dbname, string tbName)
        {
            string TSQL_STRING = string.Empty;
            dbname = QuoteTSQLIdentifier(dbname);
            tbName = QuoteTSQLIdentifier(tbName);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    TSQL_STRING = string.Empty;
                    break;
                case ServerType.MSSQL2005:
                    // Same pattern again for a table; the USE also stays in effect on the
                    // connection after the drop.
                    TSQL_STRING = string.Format(@"USE [{0}] DROP TABLE [{1}]", dbname, tbName);
                    break;
            }

            return TSQL_STRING;
        }
        public static string DropDatabase(ServerType type, string dbname)
        {
            string TSQL_STRING = string.Empty;
            dbname = QuoteTSQLIdentifier(dbname);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    TSQL_STRING = string.Empty;
                    break;
                case ServerType.MSSQL2005:
                    // There is no USE here, and SQL Server refuses to drop a database that is in
                    // use, so the connection has to be on another database, such as master from
                    // the single-argument GetConnectionString.
                    TSQL_STRING = string.Format(@"DROP DATABASE [{0}]", dbname);
                    break;
            }

            return TSQL_STRING;
        }

        public static string DropServerTrigger(ServerType type, string trgName)
        {
            string TSQL_STRING = string.Empty;
            trgName = QuoteTSQLIdentifier(trgName);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    TSQL_STRING = string.Empty;
                    break;
                case ServerType.MSSQL2005:
                    // ON ALL SERVER targets a server-scoped trigger, so the connection's current
                    // database does not matter for this statement.
                    TSQL_STRING = string.Format(@"DROP TRIGGER [{0}] ON ALL SERVER", trgName);
                    break;
            }

            return TSQL_STRING;
        }

        public static string DropDBTrigger(ServerType type, string trgName)
        {
            string TSQL_STRING = string.Empty;
            trgName = QuoteTSQLIdentifier(trgName);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    TSQL_STRING = string.Empty;
                    break;
                case ServerType.MSSQL2005:
                    // ON DATABASE with no USE acts on the connection's current database, so the
                    // caller must already be on the database that owns the trigger; DropTrigger,
                    // by contrast, takes the database name.
                    TSQL_STRING = string.Format(@"DROP TRIGGER [{0}] ON DATABASE", trgName);
                    break;
            }

            return TSQL_STRING;
        }

        public static string OnTRUSTWORTHY(ServerType type, string dbname)
        {
            string TSQL_STRING = string.Empty;
            dbname = QuoteTSQLIdentifier(dbname);

            switch (type)
            {
                case ServerType.MSSQL2000:
                    TSQL_STRING = string.Empty;
                    break;
                case ServerType.MSSQL2005:
                    // Sets the TRUSTWORTHY option of the named database. No USE is needed because
                    // ALTER DATABASE names its target, and the name is escaped and bracketed like
                    // the others.
                    TSQL_STRING = string.Format(@"ALTER DATABASE [{0}] SET TRUSTWORTHY ON", dbname);
                    break;
            }

            return TSQL_STRING;
        }

        /// <summary>
        /// Replaces single quote in string with two single quotes so they will be valid in a T-SQL string.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string ConverToTSQLString(string str)
        {
            // Only quote marks are doubled: it's becomes it''s, which a T-SQL string literal reads
            // back as it's. The caller adds the surrounding quotes. Brackets, percent signs and
            // underscores pass through unchanged. A null argument throws NullReferenceException;
            // GetDBID, ToTSQLLiteral and several others coalesce null to an empty string before
            // calling.
            return str.Replace("'", "''");
        }

        /// <summary>
        /// Doubles closing brackets so the name can be placed inside [ ] as a T-SQL identifier.
        /// </summary>
        private static string QuoteTSQLIdentifier(string name)
        {
            // Only ] needs doubling, because inside a bracketed T-SQL identifier a single ] ends
            // the name while [ has no special meaning: a]b becomes a]]b and reads back as a]b once
            // wrapped in brackets. Null is treated as an empty string, and callers add the outer
            // brackets themselves.
            return (name ?? string.Empty).Replace("]", "]]");
        }

        /// <summary>
        /// Returns the value as a quoted T-SQL string literal.
        /// </summary>
        private static string ToTSQLLiteral(string value)
        {
            // Wraps the escaped text in quotes, so 42 becomes '42' and x'y becomes 'x''y', and a
            // null is treated as empty. Callers use the result where an integer column is
            // compared, which relies on SQL Server converting the quoted text when the statement
            // runs.
            return "'" + ConverToTSQLString(value ?? string.Empty) + "'";
        }
    }
}
