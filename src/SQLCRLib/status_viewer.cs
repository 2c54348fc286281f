/*
 * Receives report runner status changes from a report_create event, keeps the latest status and
 * writes it to the trace log.
 */
using System.Diagnostics;

using sessioninterfaces;

namespace SQLCRLib
{
    public class status_viewer : IChangeReporterSessionReportRunnerProgressStatus
    {
        SessionReportRunnerStatus m_RunningReportStatus;
        public SessionReportRunnerStatus RunningReportStatus
        {
            get { return m_RunningReportStatus; }
            set { m_RunningReportStatus = value; }
        }
        public int RunningReportPercentStatus
        {
            // Always -1; no percentage is tracked here.
            get { return -1; }
        }

        public void get_status(SessionReportRunnerStatus __st)
        {
            RunningReportStatus = __st;
            Trace.TraceInformation(RunningReportStatus.ToString());
        }

        public void Subscribe_to_event(report_create subscriber)
        {
            // Each status change then calls get_status. The event holds a reference to this object
            // for as long as the subscriber keeps the handler.
            subscriber.On_change_status += new report_create.ReportRunnerProgressStatusEvent(get_status);
        }

    }
}
