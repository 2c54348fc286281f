/*
 * Loads the stored sessions for one managed object and exposes them as report sessions. Initialize
 * must run first. It creates the list, stores the repository path, sets the global full-version
 * flag, fetches dated sessions from SQLCRSessions, and trims them to the last two when the profile
 * does not keep history. For each dated session it loads the computer list and derives an overall
 * status. Sessions and get_session_by_name read that list, and the delete methods pass through to
 * SQLCRSessions with the stored path.
 */
using System;
using System.Xml.Serialization;
using EllaVanLib;

namespace SQLCRLib
{
    public class coll_sess : sessioninterfaces.IChangeReporterSessionProvider
    {
        /// <summary>
        /// Null until Initialize runs, so Sessions and get_session_by_name throw if called earlier.
        /// </summary>
        private System.Collections.Generic.List<one_session> m_sess;
        private string strRepositoryPath;

        private sessioninterfaces.ProviderInitStatus m_Status;
        public sessioninterfaces.ProviderInitStatus Status
        {
            set
            {
                m_Status = value;
            }
            get
            {
                return m_Status;
            }
        }

        /// <summary>
        /// Returns the first session whose Name matches exactly and case-sensitively, or null.
        /// </summary>
        public one_session get_session_by_name(string session_name)
        {
            foreach (one_session lsession in m_sess)
            {
                if (lsession.Name == session_name)
                    return lsession;
            }
            return null;
        }

        public void Initialize(string ReposPath, string strManagedObject, sessioninterfaces.eSessionProvider pt)
        {
            m_sess = new System.Collections.Generic.List<one_session>();
            strRepositoryPath = ReposPath;

            // This is the same shared flag that CmdLineParser.SetParam reads and
            // MelmeTro_Class.Init sets.
            Globals.m_bFullVersion = AD_Utils.IsFullVersion(ResourceStrings.GetFullVersionCheckText());

            // Each date_session receives this path to load its computer list.
            string profpath = ReposPath + ResourceStrings.GetResourceString050() + strManagedObject;
            System.Collections.Generic.List<date_session> sessions = new System.Collections.Generic.List<date_session>();
            sessions = SQLCRSessions.GetSessions(ReposPath, strManagedObject);

            // With no stored sessions, the status becomes No_Data and the list stays empty.
            // Otherwise this method does not set m_Status.
            if (sessions.Count == 0)
            {
                m_Status = sessioninterfaces.ProviderInitStatus.No_Data;
                return;
            }

            try
            {
                var m_tinfo = new SQLCRLib.ServerSessions.Version1.CTaskInfo();
                // The boolean result is not checked. If loading fails, m_tinfo keeps the values of
                // a new CTaskInfo.
                CmdLineParser.ParseParamsProfile("@" + strManagedObject, ref m_tinfo);
                if (!m_tinfo.bSaveHistory)
                {
                    // Keeps only the last two sessions; with 5 sessions, indexes 0 to 2 are
                    // removed. With exactly one session the count is -1, so RemoveRange throws
                    // ArgumentOutOfRangeException. The catch below absorbs it, and that single
                    // session is kept.
                    sessions.RemoveRange(0, sessions.Count - 2);
                }
            }
            catch
            {
                //do nothing because reports will be generated for all dates 

            }

            foreach (date_session ses in sessions)
            {
                DateTime _ldt = ses.Date;
                one_session new_session = new one_session();
                new_session.DateTimeGenerated = _ldt;
                new_session.Provider = pt;
                // GetCompList is called twice. One result is stored as ProviderInnerObject, and
                // the other is used for counting below.
                new_session.ProviderInnerObject = ses.GetCompList(profpath);
                CompList temp = ses.GetCompList(profpath);
                if (temp.ComputerList.Count > 0)
                {
                    int iHealthy = 0;
                    int iFixable = 0;
                    int iError = 0;

                    foreach (sessioninterfaces.IComputer comp in temp.ComputerList)
                    {
                        switch (comp.Status)
                        {
                            case sessioninterfaces.SessionStatus.Error:
                                iError++;
                                break;
                            case sessioninterfaces.SessionStatus.Fixable:
                                iFixable++;
                                break;
                            case sessioninterfaces.SessionStatus.Healthy:
                                iHealthy++;
                                break;
                            case sessioninterfaces.SessionStatus.Unknown:
                                iError++;
                                break;
                        }
                    }
                    // Unknown counts as an error. With 3 computers, 2 Healthy and 1 Error give
                    // Fixable, and all Healthy gives Healthy. Only when every computer is Error or
                    // Unknown is the session Error. A status outside these four cases is not
                    // counted, which still yields Fixable unless all the rest are Healthy.
                    if (iHealthy == temp.ComputerList.Count)
                        new_session.Status = sessioninterfaces.SessionStatus.Healthy;
                    else if (iError != temp.ComputerList.Count)
                        new_session.Status = sessioninterfaces.SessionStatus.Fixable;
                    else
                        new_session.Status = sessioninterfaces.SessionStatus.Error;
                    // Every non-healthy result gets the same error text.
                    if (new_session.Status != sessioninterfaces.SessionStatus.Healthy)
                        new_session.ErrorText = ResourceStrings2.GetText05();
                }
                else
                {
                    // A session with no computers is an error and has its own text.
                    new_session.Status = sessioninterfaces.SessionStatus.Error;
                    new_session.ErrorText = ResourceStrings2.GetText03();
                }
                new_session.Description = Resources2.GetMessage02();
                // The name is built from the long date and time strings, so it depends on the
                // current culture, and get_session_by_name must match it exactly.
                new_session.Name = string.Format(ResourceStrings2.GetText07(), 
                    new_session.DateTimeGenerated.ToLongDateString(), 
                    new_session.DateTimeGenerated.ToLongTimeString());
                m_sess.Add(new_session);
            }
        }

        public System.Collections.Generic.List<sessioninterfaces.IChangeReporterSession> Sessions
        {
            get
            {
                // Each call builds a new list, but it holds the same session instances as m_sess.
                System.Collections.Generic.List<sessioninterfaces.IChangeReporterSession> lst = new System.Collections.Generic.List<sessioninterfaces.IChangeReporterSession>();
                foreach (one_session ls in m_sess)
                {
                    lst.Add(ls);
                }
                return lst;
            }
        }


        public void DeleteSession(string repositoryPath, string managedObject, sessioninterfaces.IChangeReporterSession session)
        {
            // Uses the repository path stored by Initialize.
            SQLCRSessions.DeleteSession(strRepositoryPath, managedObject, session);
        }

        public void DeleteOldSessions(string managedObject, DateTime date)
        {
            // The stored path is null unless Initialize has run.
            SQLCRSessions.DeleteOldSessions(strRepositoryPath, managedObject, date);
        }
    }
}
