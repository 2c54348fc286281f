/*
 * Checks the SQL text built by ScriptsDB. Identifiers go in brackets with any "]" doubled, and
 * values go in single quotes with any "'" doubled. Each ServerType gets scripts written against
 * its own catalog, and a server type that lacks a feature gets an empty string instead of a
 * script.
 */
using SQLCRLib.DatabaseManagment;
using Xunit;

namespace SQLCRLib.Tests
{
    public class ScriptsDBTests
    {
        [Fact]
        public void Scripts_QuoteNamesAndValues()
        {
            // "a]b" is written as [a]]b] and "O'Brien" as 'O''Brien'. "1 OR 1=1" stays inside a
            // single quoted literal.
            string indexes = ScriptsDB.GetSysIndexes(ServerType.MSSQL2005, "a]b", "1 OR 1=1", "O'Brien");

            Assert.StartsWith("USE [a]]b] ", indexes);
            Assert.Contains("id = '1 OR 1=1' AND colid = 'O''Brien' ", indexes);
            // The quote inside the date text is doubled inside the N'' literal.
            Assert.Contains("SET @date = N'2026''01' ", ScriptsDB.GetBackupHistory(ServerType.MSSQL2005, "2026'01"));
            Assert.Equal("USE [db] DROP TABLE [t]]x]", ScriptsDB.DropTable(ServerType.MSSQL2005, "db", "t]x"));
            // The connection string always targets master, uses integrated security and has a
            // 60-second timeout.
            Assert.Equal("Data Source=srv;Initial Catalog=master;Integrated Security=True;Connect Timeout=60", ScriptsDB.GetConnectionString("srv"));
            // Column names go into an N'' literal, while the table name goes into a plain literal
            // with its quote doubled.
            Assert.Contains("c.name = N'c') AND j.name = 't''x' AND", ScriptsDB.GetPrimaryKey(ServerType.MSSQL2005, "db", "1", "c", "t'x"));
        }

        [Fact]
        public void Scripts_UseTheCatalogOfTheirServerVersion()
        {
            string backups = ScriptsDB.GetBackupHistory(ServerType.MSSQL2005, "2026-01-02 03:04:05");

            Assert.DoesNotContain("`", backups);
            Assert.DoesNotContain("like cast(", backups);
            // MSSQL2000 scripts read dbo.sysobjects and alias id as object_id, instead of using
            // the sys catalog.
            Assert.DoesNotContain(".sys.", ScriptsDB.GetTables(ServerType.MSSQL2000, "db"));
            Assert.StartsWith("USE [db] SELECT id AS object_id, name FROM [db].dbo.sysobjects", ScriptsDB.GetStoredProcedures(ServerType.MSSQL2000, "db"));
            Assert.Contains("INNER JOIN", ScriptsDB.GetView(ServerType.MSSQL2005, "db"));
            Assert.Contains("(p.schema_id = 1 or", ScriptsDB.GetStoredProcedures(ServerType.MSSQL2005, "db"));
            Assert.Contains("p.type = 'EX' ", ScriptsDB.GetSelectPermissions(ServerType.MSSQL2005, "db", 1, "7"));
            // Application roles are found by type 'A' on MSSQL2005 and by excluding 'public' on
            // MSSQL2000.
            Assert.Contains("[type] = 'A'", ScriptsDB.GetAPPRoles(ServerType.MSSQL2005, "db"));
            Assert.Contains("name != 'public'", ScriptsDB.GetAPPRoles(ServerType.MSSQL2000, "db"));
        }

        [Fact]
        public void Scripts_ServerTypeWithoutTheFeature_GivesEmptyText()
        {
            // MSSQL2000 has neither DropTable nor agent job steps, and ServerType.Other has no
            // view index script, so each of these returns an empty string.
            Assert.Equal(string.Empty, ScriptsDB.DropTable(ServerType.MSSQL2000, "db", "t"));
            Assert.Equal(string.Empty, ScriptsDB.GetSQLAgentJobSteps(ServerType.MSSQL2000));
            Assert.Equal(string.Empty, ScriptsDB.GetDBViewIndex(ServerType.Other, "db"));
        }
    }
}
