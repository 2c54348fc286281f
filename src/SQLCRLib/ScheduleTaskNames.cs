/*
 * Supplies scheduler task-name pieces and provider identifiers through IScheduleTasksNames, all
 * taken from resource strings. LongTaskNameSuffix joins the software name, the same delimiter that
 * Funcs.GetOneMOName splits on, the middle part and a version prefix.
 */
using sessioninterfaces;
using Microsoft.Win32;
using NetWrixLib.TaskScheduler;

namespace SQLCRLib
{
    public class ScheduleTaskNames : IScheduleTasksNames 
    {
        private string m_SoftwareName = ResourceStrings.GetResourceString031();
        private string m_FinalVersionPrefix = ResourceStrings.GetResourceString051();

        public ScheduleTaskNames()
        {
        }

        #region IScheduleTasksNames Members

        public string OldTaskName
        {
            get { return ResourceStrings.GetResourceString039(); }
        }

        public string LongTaskNameSuffix
        {
            get { return m_SoftwareName + StringResolver.ResolveString(-815878984) + ResourceStrings.GetResourceString030() + m_FinalVersionPrefix; }
        }

        public ProviderParameterStyle providerParameterStyle
        {
            // The resource text must parse as an integer, or int.Parse throws FormatException. The
            // number is cast to the enum without a range check.
            get { return (ProviderParameterStyle)int.Parse(ResourceStrings.GetResourceString043()); }
        }

        public eSessionProvider providerEnum
        {
            // Parses the same text that Funcs.getSQLCRProductCode returns, so both describe the
            // same provider.
            get { return (eSessionProvider)int.Parse(ResourceStrings.GetResourceString042()); }
        }

        public string MiddlePart
        {
            get { return ResourceStrings.GetResourceString030(); }
        }

        #endregion
    }
}
