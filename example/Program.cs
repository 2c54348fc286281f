/*
 * Drives sessions, reporting and task naming from the command line, with the two arguments naming
 * a repository folder and a managed object. The coll_sess provider created in Main is shared
 * between steps: the report step reads the sessions the first step loaded. The exit code reflects
 * only the argument check.
 */
using System;
using System.IO;
using sessioninterfaces;
using SQLCRLib;
using SQLCRLib.ServerSessions.Version1;

namespace Example
{
    /// <summary>
    /// Plays the host console: loads the sessions of a managed object, runs a report between the
    /// first two, and asks for the scheduled-task names. A step that throws is reported, as a host
    /// reports a failing plug-in, and the next step runs.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Returns 2 when the argument count is wrong and 0 otherwise, even when every step fails,
        /// because Step catches each step's exception.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("usage: Example.exe <repository folder> <managed object>");
                return 2;
            }

            coll_sess provider = new coll_sess();
            Step("coll_sess.Initialize", () =>
            {
                // Sessions are always loaded through the SQL provider. The provider status and
                // each session's status and error text are printed, so a partial load is visible.
                provider.Initialize(args[0], args[1], eSessionProvider.SQL);
                Console.WriteLine("  status: " + provider.Status);
                foreach (IChangeReporterSession session in provider.Sessions)
                    Console.WriteLine("  session: " + session.Name + ", " + session.Status + ", " + session.ErrorText);
            });

            Step("report_create.Run", () =>
            {
                // The report needs two sessions. With fewer, the step prints a note and returns
                // instead of indexing past the end of the list.
                if (provider.Sessions.Count < 2)
                {
                    Console.WriteLine("  skipped: fewer than two sessions");
                    return;
                }
                report_create runner = new report_create();
                status_viewer viewer = new status_viewer();
                // The viewer subscribes before Initialize and Run, so it is attached for the whole
                // run. Its RunningReportStatus is printed next to the runner's own status.
                viewer.Subscribe_to_event(runner);
                runner.Initialize(provider.Sessions[0], provider.Sessions[1], Path.Combine(args[0], "report.html"),
                    DateTime.MinValue, DateTime.MinValue, new SessionReportRunnerInnerData(ReportResultType.HTML, ReportContentType.DDL));
                runner.Run();
                Console.WriteLine("  status: " + runner.Status + ", viewer: " + viewer.RunningReportStatus + ", error: " + runner.errorText);
            });

            Step("ScheduleTaskNames", () =>
            {
                IScheduleTasksNames names = new ScheduleTaskNames();
                Console.WriteLine("  old task name: " + names.OldTaskName);
                Console.WriteLine("  long task name suffix: " + names.LongTaskNameSuffix);
                Console.WriteLine("  middle part: " + names.MiddlePart);
                Console.WriteLine("  provider: " + names.providerEnum + ", parameter style: " + names.providerParameterStyle);
            });
            return 0;
        }

        /// <summary>
        /// Prints the step name and then runs the step. Any exception is caught and printed as its
        /// type name and message, so one failing step never stops the steps after it.
        /// </summary>
        private static void Step(string name, Action step)
        {
            Console.WriteLine(name + ":");
            try
            {
                step();
            }
            catch (Exception e)
            {
                Console.WriteLine("  failed: " + e.GetType().Name + ": " + e.Message);
            }
        }
    }
}
