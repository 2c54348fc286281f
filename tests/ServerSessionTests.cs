/*
 * Checks server sessions. A session is saved and loaded back, an old Version0 file is upgraded and
 * rewritten in the current wrapped format, and a stored type that is not a session is rejected.
 * The list helpers are then tested: cutting sessions by time, finding a session by date,
 * collecting snapshots, getting the latest log path, and building the per-server session folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using SQLCRLib.ConfigVersion;
using SQLCRLib.ServerSessions;
using SQLCRLib.ServerSessions.Version1;
using Xunit;

namespace SQLCRLib.Tests
{
    public class ServerSessionTests
    {
        /// <summary>
        /// Every test session falls on the same fixed day at a whole hour, so results can be
        /// compared by StartTime.Hour alone. By default the snapshot is "s.dmp" and the log path is
        /// empty.
        /// </summary>
        private static ServerSession Session(int hour, string snapshot = "s.dmp", string pathToLog = "")
        {
            ServerSession s = new ServerSession();
            s.StartTime = new DateTime(2026, 1, 1, hour, 0, 0);
            s.Snapshot = snapshot;
            s.ServerTrace.PathToLog = pathToLog;
            return s;
        }

        [Fact]
        public void SaveToFile_LoadFromFile_RoundTrip()
        {
            using (TempDir dir = new TempDir())
            {
                ServerSession ss = Session(10);
                ss.ServerName = "HOST";
                ss.DMLAuditInfo.AuditFileName = "a_dmlaudit.txt.gz";
                ss.NewTypesToFirstOmit.Add(new NewTypesToFirstOmit("Table", "Owner"));

                // The round trip checks nested data as well: the audit file name in DMLAuditInfo
                // and an item in NewTypesToFirstOmit.
                ServerSessionLoader.SaveToFile(ss, dir.File("s.xml"));
                ServerSession loaded = ServerSessionLoader.LoadFromFile(dir.File("s.xml"));

                Assert.Equal("HOST", loaded.ServerName);
                Assert.Equal(ss.StartTime, loaded.StartTime);
                Assert.Equal("s.dmp", loaded.Snapshot);
                Assert.Equal("a_dmlaudit.txt.gz", loaded.DMLAuditInfo.AuditFileName);
                Assert.Equal("Owner", loaded.NewTypesToFirstOmit[0].Property);
            }
        }

        [Fact]
        public void LoadFromFileAndUpdate_Version0File_IsUpgradedAndRewritten()
        {
            using (TempDir dir = new TempDir())
            {
                // The old session is written with a plain XmlSerializer, so the file has none of
                // the wrapper that ConfigHelper writes.
                SQLCRLib.ServerSessions.Version0.ServerSession old = new SQLCRLib.ServerSessions.Version0.ServerSession();
                old.ServerName = "OLD";
                old.StartTime = new DateTime(2020, 5, 6, 7, 8, 9);
                old.ServerTrace.Version = 0;
                old.DMLAuditInfo.TriggersFileName = "t_triggers.xml.gz";
                old.NewTypesToFirstOmit.Add(new SQLCRLib.ServerSessions.Version0.NewTypesToFirstOmit("View", "Schema"));
                using (StreamWriter w = new StreamWriter(dir.File("old.xml")))
                    new XmlSerializer(typeof(SQLCRLib.ServerSessions.Version0.ServerSession)).Serialize(w, old);

                ServerSession upgraded = ServerSessionLoader.LoadFromFileAndUpdate(dir.File("old.xml"));

                Assert.Equal("OLD", upgraded.ServerName);
                Assert.Equal(old.StartTime, upgraded.StartTime);
                // The ServerTrace version of 0 is carried over unchanged by the upgrade.
                Assert.Equal(0, upgraded.ServerTrace.Version);
                Assert.Equal("t_triggers.xml.gz", upgraded.DMLAuditInfo.TriggersFileName);
                Assert.Equal("Schema", upgraded.NewTypesToFirstOmit[0].Property);
                // Loading rewrites the old file in the wrapped "<Config" format. Loading it a
                // second time shows that the rewritten file reads back correctly.
                Assert.Contains("<Config", File.ReadAllText(dir.File("old.xml")));
                Assert.Equal("OLD", ServerSessionLoader.LoadFromFileAndUpdate(dir.File("old.xml")).ServerName);
            }
        }

        [Fact]
        public void LoadFromFile_StoredTypeThatCannotBecomeASession_Throws()
        {
            using (TempDir dir = new TempDir())
            {
                // A CTaskInfo is stored as version 1. Loading it as a session throws, and
                // converting it directly gives null.
                ConfigHelper.SaveToFile(new CTaskInfo(), 1, dir.File("task.xml"));

                Assert.Throws<InvalidOperationException>(() => ServerSessionLoader.LoadFromFile(dir.File("task.xml")));
                Assert.Null(ConfigHelper.Convert<ServerSession>(new CTaskInfo()));
            }
        }

        [Fact]
        public void CutSessionsByTime_KeepsTheSessionsAroundTheInterval()
        {
            // The sessions start at hours 9 to 13.
            List<ServerSession> sessions = new List<ServerSession> { Session(9), Session(10), Session(11), Session(12), Session(13) };

            List<ServerSession> inner = ServerSessionFunctions.CutSessionsByTime(sessions,
                new DateTime(2026, 1, 1, 10, 30, 0), new DateTime(2026, 1, 1, 12, 0, 0, 900));
            List<ServerSession> outer = ServerSessionFunctions.CutSessionsByTime(sessions,
                new DateTime(2026, 1, 1, 10, 0, 0), new DateTime(2026, 1, 1, 11, 30, 0));

            Assert.Equal(new[] { 10, 11, 12 }, inner.ConvertAll(s => s.StartTime.Hour));
            // Both calls are expected to return hours 10 to 12. For 10:30 to 12:00:00.900, hour 10
            // covers the start and hour 12 closes the range, and the 900 ms does not pull in hour
            // 13. For 10:00 to 11:30, hour 10 starts exactly at the start and hour 12 is the first
            // session after the end.
            Assert.Equal(new[] { 10, 11, 12 }, outer.ConvertAll(s => s.StartTime.Hour));
        }

        [Fact]
        public void SessionLookups_FindByDateSnapshotsAndLatestLog()
        {
            // The hour-10 session has no snapshot, and the hour-11 session has no log path.
            List<ServerSession> sessions = new List<ServerSession> { Session(9, "a", "log9"), Session(10, "", "log10"), Session(11, "c", "") };

            Assert.Same(sessions[1], ServerSessionFunctions.SearchSessionByDate(sessions, new DateTime(2026, 1, 1, 10, 0, 0)));
            // A session is found only by its exact start time, so being one second later finds
            // nothing.
            Assert.Null(ServerSessionFunctions.SearchSessionByDate(sessions, new DateTime(2026, 1, 1, 10, 0, 1)));
            // Sessions with an empty snapshot are left out.
            Assert.Equal(new[] { "a", "c" }, ServerSessionFunctions.GetSnapshotsBySessions(sessions));
            Assert.Equal(new[] { "c" }, ServerSessionFunctions.GetSnapshotsBySessions(sessions[1], sessions[2]));
            // The latest session has no log path, so the result comes from hour 10 instead.
            Assert.Equal("log10", ServerSessionFunctions.GetRecentPathToLog(sessions));
            // If no session has a log path, the result is an empty string.
            Assert.Equal(string.Empty, ServerSessionFunctions.GetRecentPathToLog(new List<ServerSession> { Session(9) }));
        }

        [Fact]
        public void GetAndCreateServerSessionDir_MakesAFolderSafeServerFolderUnderTheManagedObject()
        {
            using (TempDir dir = new TempDir())
            {
                // The backslash in the server name becomes an underscore, and the folder is
                // created under dir/MO.
                string sessionDir = ServerSessionFunctions.GetAndCreateServerSessionDir(dir.Path, "MO", @"HOST\SQL1", EditionType.FreeEdition);

                Assert.Equal(Path.Combine(dir.Path, "MO", "HOST_SQL1"), sessionDir);
                Assert.True(Directory.Exists(sessionDir));
                // Passing the already converted name gives the same path.
                Assert.Equal(sessionDir, ServerSessionFunctions.GetServerSessionDir(dir.Path, "MO", "HOST_SQL1", EditionType.FreeEdition));
            }
        }
    }
}
