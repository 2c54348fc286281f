/*
 * Unit tests for change records. They cover the two change comparers, user matching against trace
 * events, the tab-separated text form of DML audit entries and their conversion to change
 * elements, audit error texts, loading a compressed audit file and reading a stored history file.
 * Change and Entry build fixtures with fixed values, so records differ only in the fields a test
 * passes in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EllaVanLib.DataBase.SQLCR;
using sessioninterfaces;
using sessioninterfaces.ChangesManager;
using SQLCRLib.DMLAudit;
using SQLCRLib.ServerSessions.Version1;
using SQLCRLib.SQLHistory;
using SQLCRLib.SQLSnapshot;
using Xunit;

namespace SQLCRLib.Tests
{
    public class ChangeTests
    {
        /// <summary>
        /// The time is hour o'clock on one fixed day, so the hour alone tells elements apart after
        /// sorting.
        /// </summary>
        private static SQLChangeElem Change(ChangeType type, string guid, int hour)
        {
            SQLChangeElem e = new SQLChangeElem();
            e.ctChangeType = type;
            e.strObjectGuid = guid;
            e.when = new DateTime(2026, 1, 1, hour, 0, 0);
            return e;
        }

        /// <summary>
        /// The last constructor argument, 1, comes back as the row count in the rows-count case
        /// below.
        /// </summary>
        private static DMLAuditEntry Entry(Guid id, string key, string column, string before, string after, ChangeType type = ChangeType.Modified)
        {
            return new DMLAuditEntry(new DateTime(2026, 3, 4, 5, 6, 7), type, id, "dom\\user", "ws", "app",
                "Db", "dbo.Orders", column, key, before, after, 1);
        }

        [Fact]
        public void SQLChangeCompare_SortsByTypeNameThenGuidThenTime()
        {
            List<SQLChangeElem> changes = new List<SQLChangeElem>
            {
                Change(ChangeType.Modified, "a", 1), Change(ChangeType.Created, "b", 3),
                Change(ChangeType.Created, "b", 2), Change(ChangeType.Created, "a", 4)
            };

            // Created sorts before Modified, then guid a before b, then time. Created a at 4,
            // Created b at 2 and at 3, and Modified a at 1 give hours 4, 2, 3, 1.
            changes.Sort(new SQLChangeCompare());
            Assert.Equal(new[] { 4, 2, 3, 1 }, changes.ConvertAll(c => c.when.Hour));

            // The report comparer is expected to give hour order 1, 2, 3, 4 for the same elements.
            changes.Sort(new SQLChangeCompareToReport());
            Assert.Equal(new[] { 1, 2, 3, 4 }, changes.ConvertAll(c => c.when.Hour));
        }

        [Fact]
        public void CompareEvent_WithNoMatchingTraceEvent_KeepsTheUser()
        {
            SQLChangeElem change = Change(ChangeType.Other, "g", 1);
            // With the time set to DateTime.MinValue, no trace event is expected to match, so who
            // must stay as set.
            change.when = DateTime.MinValue;
            change.who = "dom\\alice";
            change.strObjectPath = "srv\\db";
            List<SQLChangeElem> changes = new List<SQLChangeElem> { change };

            new SQLCRLib.SQLTrace.TraceCollector("srv", SQLCRLib.ServerType.MSSQL2005).CompareEvent(ref changes);

            Assert.Equal("dom\\alice", changes[0].who);
        }

        [Fact]
        public void DMLAuditEntry_TextRoundTrip_KeepsTabsAndLineBreaksInValues()
        {
            Guid id = Guid.NewGuid();
            DMLAuditEntry entry = Entry(id, "Id=1", "Note", "old\tvalue", "new\r\nvalue");

            string line = (string)entry;
            DMLAuditEntry back = (DMLAuditEntry)line;

            // Thirteen fields give twelve tab separators. The tab inside the before value and the
            // line break in the after value must therefore be written in another form and restored
            // when parsed.
            Assert.Equal(12, line.Split('\t').Length - 1);
            Assert.DoesNotContain("\n", line);
            Assert.Equal(id, back.ModificationID);
            Assert.Equal(ChangeType.Modified, back.ChangeType);
            Assert.Equal("old\tvalue", back.BeforeValue);
            Assert.Equal("new\r\nvalue", back.AfterValue);
            Assert.Equal(entry.ChangeTime, back.ChangeTime);
            // A line with only three fields is rejected with an Exception.
            Assert.Throws<Exception>(() => (DMLAuditEntry)"a\tb\tc");
        }

        [Fact]
        public void DMLAuditEntry_ToSQLChangeElem_ReportsWriteAccessOnlyWithBothValues()
        {
            SQLChangeElem full = Entry(Guid.NewGuid(), "Id=1", "Note", "a", "b").ToSQLChangeElem();
            SQLChangeDetails partial = Entry(Guid.NewGuid(), "Id=1", "Note", "", "b").ToSQLChangeDetails();
            SQLChangeDetails deleted = Entry(Guid.NewGuid(), "Id=1", "Note", "a", "", ChangeType.Delete).ToSQLChangeDetails();
            SQLChangeDetails rows = Entry(Guid.NewGuid(), "", "", "", "").ToSQLChangeDetails();

            // The object path joins the database and table with a dot and adds the row key after a
            // colon.
            Assert.Equal("Db.dbo.Orders:Id=1", full.strObjectPath);
            Assert.Equal(ReportChangeType.WriteAccess, ((SQLChangeDetails)full.arrDetails[0]).ReportChangeType);
            // WriteAccess comes only with both a before and an after value, or with a Delete that
            // has a before value; a missing before value gives MaybeWriteAccess.
            Assert.Equal(ReportChangeType.MaybeWriteAccess, partial.ReportChangeType);
            Assert.Equal(ReportChangeType.WriteAccess, deleted.ReportChangeType);
            Assert.Equal(ReportChangeType.MaybeWriteAccess, rows.ReportChangeType);
            // With no key and no column, the entry becomes a row-count detail whose new value is
            // the entry's count, here 1.
            Assert.Equal("RowsCount", rows.strPropName);
            Assert.Equal("1", rows.strNewVal);
        }

        [Fact]
        public void DMLAuditError_Texts()
        {
            DMLAuditError error = new DMLAuditError("SRV", new DateTime(2026, 1, 2), null, "app", "Db", "T", 515, "denied");

            Assert.EndsWith("SRV.Db  Message:  denied;", error.ToString());
            // The null workstation prints as empty text after the Workstation label.
            Assert.EndsWith("SRV.Db.T Event:  515;  Message:  denied;  Workstation:  ; Application:  app", error.ToTrace());
        }

        [Fact]
        public void LoadCollectedInfo_MergesTheRowsOfOneStatementAndObject()
        {
            using (TempDir dir = new TempDir())
            {
                Guid statement = Guid.NewGuid();
                File.WriteAllLines(dir.File("a_dmlaudit.txt.gz"), new[]
                {
                    Entry(statement, "Id=1", "Note", "a", "b").ToString(),
                    Entry(Guid.NewGuid(), "Id=1", "Note", "c", "d").ToString(),
                    Entry(statement, "ID=1", "Qty", "1", "2").ToString()
                });
                // The file is written as plain text and then compressed in place under the same
                // .gz name.
                Zipper.CompressFile(dir.File("a_dmlaudit.txt.gz"));
                ServerSession session = new ServerSession();
                session.DMLAuditInfo.AuditFileName = "a_dmlaudit.txt.gz";

                List<SQLChangeElem> changes = DMLAuditManager.LoadCollectedInfo(session, dir.Path);

                // The first and third rows share a statement id and differ in key only by case, so
                // they merge into one change with two details. The second row has its own id and
                // stays separate.
                Assert.Equal(2, changes.Count);
                Assert.Equal(2, changes[0].arrDetails.Count);
                Assert.Equal("Data in the [Qty] column", ((SQLChangeDetails)changes[0].arrDetails[1]).strPropName);
                Assert.Single(changes[1].arrDetails);
                // A session with no audit file name yields an empty list.
                Assert.Empty(DMLAuditManager.LoadCollectedInfo(new ServerSession(), dir.Path));
            }
        }

        [Fact]
        public void GetHistoryChanges_ReadsAStoredHistoryFile()
        {
            using (TempDir dir = new TempDir())
            {
                SQLObjects stored = new SQLObjects();
                stored.sql_changes.Add(Change(ChangeType.ADDED, @"SRV\DATABASES\Db", 5));
                new ChangesManager(dir.Path, eSessionProvider.SQL, string.Empty).SaveChanges(stored, dir.File("h.xml.gz"));

                SQLObjects read = SQLHistoryChanges.GetHistoryChanges(dir.File("h.xml.gz"));

                Assert.Equal(@"SRV\DATABASES\Db", read.sql_changes[0].strObjectGuid);
                Assert.Equal(ChangeType.ADDED, read.sql_changes[0].ctChangeType);
            }
        }
    }
}
