/*
 * Checks two plugin helpers. In the first, a report runner reports its status to a status viewer
 * that subscribes to it. In the second, a DataKeeper maps server names to DataSaver objects, each
 * with its own folder, and a saver's file names are only set once a session starts.
 */
using System;
using System.IO;
using sessioninterfaces;
using Xunit;

namespace SQLCRLib.Tests
{
    public class PluginTests
    {
        [Fact]
        public void StatusViewer_ReceivesTheStatusOfAFailedRun()
        {
            // The runner is given null for its first two arguments and minimum dates, and the test
            // expects this run to end in RR_FAILED.
            report_create runner = new report_create();
            status_viewer viewer = new status_viewer();
            // The viewer subscribes before Run so that it receives the status changes the run
            // produces.
            viewer.Subscribe_to_event(runner);
            runner.Initialize(null, null, "report.html", DateTime.MinValue, DateTime.MinValue,
                new SessionReportRunnerInnerData(ServerSessions.Version1.ReportResultType.HTML, ReportContentType.DDL));

            runner.Run();

            Assert.Equal(SessionReportRunnerStatus.RR_FAILED, runner.Status);
            Assert.Equal(SessionReportRunnerStatus.RR_FAILED, viewer.RunningReportStatus);
            // A failed run is expected to leave error text on the runner.
            Assert.False(string.IsNullOrEmpty(runner.errorText));
            // After a failure the viewer reports -1 as the percent done.
            Assert.Equal(-1, viewer.RunningReportPercentStatus);
        }

        [Fact]
        public void DataKeeper_KeepsOneSaverAServerWithItsSessionFolder()
        {
            using (TempDir dir = new TempDir())
            {
                DataKeeper keeper = new DataKeeper();

                // "A" appears twice in this list, but only one entry is kept for it.
                keeper.AddRange(new System.Collections.Generic.List<string> { "A", @"B\I", "A" }, dir.Path, "MO");
                DataSaver saver = keeper.GetOrCreateDataServerByServer("C", dir.Path, "MO");

                Assert.Equal(3, keeper.Count);
                Assert.Same(saver, keeper.GetOrCreateDataServerByServer("C", dir.Path, "MO"));
                // The backslash in the server name becomes an underscore, giving the folder
                // dir/MO/B_I.
                Assert.Equal(Path.Combine(dir.Path, "MO", "B_I"), keeper[@"B\I"].SaveToDir);
                Assert.True(Directory.Exists(keeper["C"].SaveToDir));
                Assert.True(keeper.ContainsKey("a", StringComparison.OrdinalIgnoreCase));
                // ContainsKey without a comparison argument matches case exactly.
                Assert.False(keeper.ContainsKey("a"));
                // HistoryFullName stays empty until StartSession sets StartTime.
                Assert.Equal(string.Empty, saver.HistoryFullName);
                saver.StartSession();
                Assert.Equal(Path.Combine(saver.SaveToDir, SqlSnapshotFunction.DateUnification(saver.StartTime) + ".xml.gz"), saver.HistoryFullName);
                // The trace log name holds the start time to the second, so parsing it gives back
                // StartTime without its milliseconds.
                Assert.Equal(Funcs.GetTimeWithoutMillisecond(saver.StartTime), SqlSnapshotFunction.ParseDateTime(saver.TraceLogFullName));
                // A saver's finalizer saves its session, whose file name needs a hidden string.
                foreach (DataSaver s in keeper.Values)
                    GC.SuppressFinalize(s);
            }
        }
    }
}
