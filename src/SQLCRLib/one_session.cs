/*
 * Plain data holder for one change-reporter session behind IChangeReporterSession. Every property
 * except ManagedObjectType is a direct get and set over its own field, with no validation.
 * ProviderInnerObject carries provider-specific data, and report_create casts it to IComputerList.
 */
using System;
using sessioninterfaces;

namespace SQLCRLib
{
    public class one_session : IChangeReporterSession
    {
        private string m_Description = null; 
		private string m_Name = null; 
        private eSessionProvider m_prov;
        private string m_ErrorText = null;
        /// <summary>
        /// Holds DateTime.MinValue until a caller assigns a generation time.
        /// </summary>
        private DateTime _dateTimeGenerated = DateTime.MinValue;
        private SessionStatus m_Status;
        /// <summary>
        /// Defaults to INNER_OBJECT_INSTANCE until set.
        /// </summary>
        private ProviderParameterStyle m_ProviderParamsStyle = ProviderParameterStyle.INNER_OBJECT_INSTANCE;
        /// <summary>
        /// Starts as a plain object rather than null. If it is never replaced, report_create.Run's
        /// cast to IComputerList throws InvalidCastException, and Run reports that as RR_FAILED.
        /// </summary>
        private object m_oProviderInner = new object();

        #region IChangeReporterSession Members

        public one_session()
        {}

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public eSessionProvider Provider
        {
            get { return m_prov; }
            set { m_prov = value; }
        }

        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }

        public SessionStatus Status
        {
            get { return m_Status; }
            set { m_Status = value;  }
        }

        public string ErrorText
        {
            get { return m_ErrorText; }
            set { m_ErrorText = value; }
        }

        public string ManagedObjectType
        {
            // Read-only and resolved from resources on each read, so it is the same for every
            // instance.
            get { return ResourceStrings2.GetText08(); }
        }

        public DateTime DateTimeGenerated
        {
            get { return _dateTimeGenerated; }
            set { _dateTimeGenerated = value; }
        }

        public ProviderParameterStyle ParameterStyle
        {
            get { return m_ProviderParamsStyle; }
            set { m_ProviderParamsStyle = value; }
        }

        public object ProviderInnerObject
        {
            get { return m_oProviderInner; }
            set { m_oProviderInner = value; }
        }

        #endregion
    }
}
