// Stand-in for the host console's contract assembly (sessioninterfaces), which cannot be had here.
// It holds only the enums and interfaces that the plug-in classes of SQLCRLib use or implement.
using System;
using System.Collections.Generic;

namespace sessioninterfaces
{
    /// <summary>
    /// State of a report run, as the host shows it.
    /// </summary>
    public enum SessionReportRunnerStatus
    {
        RR_RUNNING,
        RR_SUCCEEDED,
        RR_FAILED,
        RR_ABORTED
    }

    /// <summary>
    /// The product that provides a session; its number goes to the report generator's command line.
    /// </summary>
    public enum eSessionProvider
    {
        SQL,
        dmlSnapshot
    }

    /// <summary>
    /// How a session hands its provider data to the host.
    /// </summary>
    public enum ProviderParameterStyle
    {
        INNER_OBJECT_INSTANCE
    }

    /// <summary>
    /// Health of a session or of one server in it; Unknown is the default until a status is set.
    /// </summary>
    public enum SessionStatus
    {
        Unknown,
        Healthy,
        Fixable,
        Error,
        Trace,
        OfflineTrace,
        ErrorOpening,
        ErrorConnecting
    }

    /// <summary>
    /// Outcome of IChangeReporterSessionProvider.Initialize; Ok is the default when sessions were found.
    /// </summary>
    public enum ProviderInitStatus
    {
        Ok,
        No_Data
    }

    /// <summary>
    /// A snapshot session offered to the host.
    /// </summary>
    public interface IChangeReporterSession
    {
        string Name { get; set; }
        string Description { get; set; }
        SessionStatus Status { get; set; }
        string ErrorText { get; set; }
        string ManagedObjectType { get; }
        eSessionProvider Provider { get; }
        DateTime DateTimeGenerated { get; }
        ProviderParameterStyle ParameterStyle { get; set; }
        object ProviderInnerObject { get; }
    }

    /// <summary>
    /// One server of a session.
    /// </summary>
    public interface IComputer
    {
        string Name { get; set; }
        string Description { get; set; }
        string ErrorText { get; set; }
        string PathDump { get; set; }
        SessionStatus Status { get; set; }
    }

    /// <summary>
    /// The servers of a session and the server and dump chosen for a report.
    /// </summary>
    public interface IComputerList
    {
        List<IComputer> ComputerList { get; set; }
        string SelectServer { get; }
        string SelectDump { get; }
        string PathManagedObject { get; }
    }

    /// <summary>
    /// Lists and deletes the sessions of a managed object.
    /// </summary>
    public interface IChangeReporterSessionProvider
    {
        ProviderInitStatus Status { get; set; }
        void Initialize(string ReposPath, string strManagedObject, eSessionProvider pt);
        List<IChangeReporterSession> Sessions { get; }
        void DeleteSession(string repositoryPath, string managedObject, IChangeReporterSession session);
        void DeleteOldSessions(string managedObject, DateTime date);
    }

    /// <summary>
    /// Runs a report between two sessions.
    /// </summary>
    public interface IChangeReporterSessionReportRunner
    {
        void Initialize(IChangeReporterSession firstSession, IChangeReporterSession secondSession, string strReportFilePath, DateTime fromInterval, DateTime toInterval, object providerInnerData);
        string errorText { get; set; }
        void Run();
        void Stop();
        SessionReportRunnerStatus Status { get; }
    }

    /// <summary>
    /// Receives the progress of a report run.
    /// </summary>
    public interface IChangeReporterSessionReportRunnerProgressStatus
    {
        SessionReportRunnerStatus RunningReportStatus { get; set; }
        int RunningReportPercentStatus { get; }
    }

    /// <summary>
    /// Scheduled-task naming of a product.
    /// </summary>
    public interface IScheduleTasksNames
    {
        string OldTaskName { get; }
        string LongTaskNameSuffix { get; }
        ProviderParameterStyle providerParameterStyle { get; }
        eSessionProvider providerEnum { get; }
        string MiddlePart { get; }
    }

    /// <summary>
    /// Hooks the host installer calls when a product is upgraded.
    /// </summary>
    public interface INCMProductUpgrageActions
    {
        void Init(string MOName, string oldAppPath);
        string OldRepositaryPath { get; }
        bool NeedToAskUserAboutDumpCopying { get; }
        void PerformCopyDumpsAndExtensions(string from_, string to_);
        void StoreNewRepositoryPathAndMoveProfile(string newRepos);
        void PerformInstallAction();
    }
}
