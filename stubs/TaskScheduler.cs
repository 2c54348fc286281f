// Stand-in for the OS task scheduler access of NetWrixLib.TaskScheduler, which cannot be had here.
// There is no task scheduler on this machine, so no job exists and every job has an empty command line.
namespace NetWrixLib.TaskScheduler
{
    /// <summary>
    /// Selects a scheduled job by name and reads its command-line parameters.
    /// </summary>
    public static class CScheduledTaskMaster
    {
        private static string jobName = string.Empty;

        public static void SetJobName(string name)
        {
            jobName = name;
        }

        /// <summary>
        /// The selected job's parameters: none, since no scheduler holds the job.
        /// </summary>
        public static string GetCmdLineParameters()
        {
            return string.Empty;
        }
    }
}
