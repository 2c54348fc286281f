/*
 * Builds a comparison report between two snapshot sessions by running an external program.
 * Initialize stores the sessions, the target file path, optional interval bounds and provider
 * data. Run then derives both snapshot times, deletes any old report, starts the program, waits
 * for it and decides success by whether the report file exists. Each status change is kept in
 * status_ and pushed through On_change_status, with any failure message in errorText. Stop reports
 * an aborted status and deletes the report file.
 */
namespace SQLCRLib
{
    using NetWrixLib;
    using sessioninterfaces;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.CompilerServices;

    public class report_create : IChangeReporterSessionReportRunner
    {
        private string errorText_ = string.Empty;
        private IChangeReporterSession firstSession;
        private DateTime fromInterval;
        private IChangeReporterSession secondSession;
        private SessionReportRunnerInnerData sessionReportRunnerProviderData;
        /// <summary>
        /// Starts as RR_FAILED, so Status reads failed until Run has finished successfully.
        /// </summary>
        private SessionReportRunnerStatus status_ = SessionReportRunnerStatus.RR_FAILED;
        private string strReportFilePath;
        private DateTime toInterval;

        public event ReportRunnerProgressStatusEvent On_change_status;

        /// <summary>
        /// Must be called before Run. providerInnerData must be a SessionReportRunnerInnerData, or
        /// the cast throws InvalidCastException here, outside Run's catch.
        /// </summary>
        public void Initialize(IChangeReporterSession firstSession, IChangeReporterSession secondSession, string strReportFilePath, DateTime _fromInterval, DateTime _toInterval, object providerInnerData)
        {
            this.firstSession = firstSession;
            this.secondSession = secondSession;
            fromInterval = _fromInterval;
            toInterval = _toInterval;
            this.strReportFilePath = strReportFilePath;
            sessionReportRunnerProviderData = (SessionReportRunnerInnerData) providerInnerData;
        }

        public string errorText
        {
            get
            {
                return this.errorText_;
            }
            set
            {
                this.errorText_ = value;
            }
        }

        public void Run()
        {
            IComputerList firstList;
            IComputerList secondList;
            string low;
            string high;
            try
            {
                // Throwing inside the try makes missing sessions end as RR_FAILED, with the
                // message stored in errorText.
                if ((this.firstSession == null) || (this.secondSession == null))
                {
                    throw new Exception(Resources2.GetMessage28());
                }
                // Both ProviderInnerObject values must be IComputerList; a failed cast lands in
                // the catch below.
                firstList = (IComputerList) this.firstSession.ProviderInnerObject;
                secondList = (IComputerList) this.secondSession.ProviderInnerObject;
                // low comes from the first session's dump and high from the second. Each is
                // formatted with the current culture and then gets the same text replacement that
                // is applied to the intervals and paths.
                DateTime dateTime = SqlSnapshotFunction.ParseDateTime(firstList.SelectDump);
                low = dateTime.ToString();
                low = low.Replace(StringResolver.ResolveString(-815908878), StringResolver.ResolveString(-815908708));
                dateTime = SqlSnapshotFunction.ParseDateTime(secondList.SelectDump);
                high = dateTime.ToString(); 
                high = high.Replace(StringResolver.ResolveString(-815908878), StringResolver.ResolveString(-815908708));
                string newInterval = string.Empty;
                string oldInterval = string.Empty;
                // DateTime.MinValue means no bound, and the argument then stays an empty string.
                // fromInterval fills newInterval and toInterval fills oldInterval.
                if (this.fromInterval != DateTime.MinValue)
                {
                    newInterval = this.fromInterval.ToString().Replace(StringResolver.ResolveString(-815908878), StringResolver.ResolveString(-815908708));
                }
                if (this.toInterval != DateTime.MinValue)
                {
                    oldInterval = this.toInterval.ToString().Replace(StringResolver.ResolveString(-815908878), StringResolver.ResolveString(-815908708));
                }
                // Removing any earlier report first is what makes the existence check after the
                // run a real test of this run's output.
                if (File.Exists(strReportFilePath))
                {
                    File.Delete(strReportFilePath);
                }
                // RR_RUNNING is raised only after the inputs have been read and any old report
                // deleted. Failures before this point go straight to RR_FAILED.
                status_ = SessionReportRunnerStatus.RR_RUNNING;
                if (this.On_change_status != null)
                {
                    this.On_change_status(this.Status);
                }
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.WorkingDirectory = Funcs.get_path(ResourceStrings.GetFullVersionCheckText());
                string param_strReportFilePath = strReportFilePath.Replace(StringResolver.ResolveString(-815908878), StringResolver.ResolveString(-815908708));
                string param_pathManagedObject = secondList.PathManagedObject.Replace(StringResolver.ResolveString(-815908878), StringResolver.ResolveString(-815908708));
                startInfo.FileName = StringResolver.ResolveString(-815878994);

                // The two parts are joined without a separator, so the check finds the program
                // only when the registry path already ends with one.
                if (!File.Exists(startInfo.WorkingDirectory + startInfo.FileName))
                {
                    throw new Exception(Resources2.GetMessage25());
                }
                // Eleven values fill the template in this order: resolved text, low, high, report
                // path, first session's provider, second list's server, managed-object path,
                // content type and result type as integers, newInterval, oldInterval.
                startInfo.Arguments = string.Format(StringResolver.ResolveString(-815879010), 
                    StringResolver.ResolveString(-815879059), low, high, param_strReportFilePath, this.firstSession.Provider, 
                    secondList.SelectServer, param_pathManagedObject, ((int)sessionReportRunnerProviderData.ContentType).ToString(), 
                    ((int)sessionReportRunnerProviderData.ResultType).ToString(), newInterval, oldInterval);
                startInfo.CreateNoWindow = true;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                Process process = Process.Start(startInfo);
                // Blocks the calling thread until the program exits; the exit code is not
                // examined.
                process.WaitForExit();
                process.Dispose();
                // Success is judged only by whether the report file now exists.
                if (File.Exists(this.strReportFilePath))
                {
                    status_ = SessionReportRunnerStatus.RR_SUCCEEDED;
                    if (this.On_change_status != null)
                    {
                        this.On_change_status(this.Status);
                    }
                }
                else
                {
                    status_ = SessionReportRunnerStatus.RR_FAILED;
                    // The failure message is formatted with the install path read from the
                    // registry.
                    errorText_ = string.Format(Resources2.GetMessage29(), Funcs.get_path(ResourceStrings.GetFullVersionCheckText()));
                    if (this.On_change_status != null)
                    {
                        this.On_change_status(this.Status);
                    }
                }
            }
            catch(Exception e)
            {
                // Any exception, including one from Process.Start or the file calls, ends the run
                // as RR_FAILED with its message stored in errorText.
                status_ = SessionReportRunnerStatus.RR_FAILED;
                errorText_ = e.Message;
                if (this.On_change_status != null)
                {
                    this.On_change_status(this.Status);
                }
            }
        }

        /// <summary>
        /// Raises RR_ABORTED directly but leaves status_ unchanged, so Status keeps its earlier
        /// value. It does not touch a running external process.
        /// </summary>
        public void Stop()
        {
            this.errorText = ResourceStrings2.GetText06();
            if (this.On_change_status != null)
            {
                this.On_change_status(SessionReportRunnerStatus.RR_ABORTED);
            }
            if (File.Exists(this.strReportFilePath))
            {
                File.Delete(this.strReportFilePath);
            }
        }

        public SessionReportRunnerStatus Status
        {
            get
            {
                return this.status_;
            }
        }

        /// <summary>
        /// Run passes the new value of Status, and Stop passes RR_ABORTED.
        /// </summary>
        public delegate void ReportRunnerProgressStatusEvent(SessionReportRunnerStatus status);
    }
}
