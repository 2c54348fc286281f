/*
 * Holds one managed object's settings. These are the SMTP mail values exposed through the
 * ISMTPSettings properties, the admin address lists, the history and archiving flags, a server
 * list, a local save path, and nested DML and advanced configuration objects. The constructor sets
 * the defaults. DefaultLoad then derives the SMTP server and sender from the machine's DNS domain
 * and points the save path at a Dump folder beside the executable. The server list helpers compare
 * names ordinally and ignore case. XmlElement attributes fix the XML element names of several
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Collections;
using EllaVanLib;
using System.Diagnostics;

namespace SQLCRLib.ServerSessions.Version0
{
    /// <summary>
    /// CTaskInfo содержит конфигурацию для настроек ManagedObject
    /// </summary>
    public class CTaskInfo : ISMTPSettings
    {
        /// <summary>
        /// This field is static, so a single value is shared by every instance.
        /// </summary>
        public static string strError = String.Empty;

        public bool bTaskScheduled;
        private string strSmtpServer = String.Empty;
        private string strSmtpUser = String.Empty;
        private string strSmtpUserName = String.Empty;

        public string strDomainName;
        public bool useAdminShares;

        /// <summary>
        /// These are untyped lists. DefaultLoad adds the sender address string to both.
        /// </summary>
        public System.Collections.ArrayList lstAdminAddrs;
        public System.Collections.ArrayList lstPolicyAdminAddrs;

        /// <summary>
        /// Пароль пользователя
        /// </summary>
        private string strSmtpPass = String.Empty;
        /// <summary>
        /// Имя ManagedObject
        /// </summary>
        public string strManagmentObjectName = String.Empty;

        private int nSmtpPort;
        private bool smtpAuth;
        private bool smtpUseSSL;
        private bool useSSLImplicit;
        public bool bSaveHistory;
        public int iMonthsToSave;
        public bool bTopmost;

        /// <summary>
        /// Список серверов
        /// </summary>
       public List<string> ServerList = new List<string>();

        /// <summary>
        /// Архивировать в базу данных ArchiveDatabaseName (В ManagedObjectName)
        /// </summary>
        public bool bSaveToDB;

        private string localSavePath = String.Empty;

        public string LocalSavePath
        {
            get { return localSavePath; }
            set { localSavePath = value; }
        }

        public DMLConfig DMLConfig = new DMLConfig();

        public AdvancedConfig AdvancedConfig = new AdvancedConfig();

        private static string _dumpDirCommon;
        /// <summary>
        /// The getter recomputes the path on every read from the running process's executable. It
        /// cuts everything from the last backslash and appends "\Dump\". For example,
        /// C:\App\tool.exe gives C:\App\Dump\.
        /// </summary>
        private static string DumpDirCommon
        {
            get
            {
                _dumpDirCommon = Process.GetCurrentProcess().MainModule.FileName;
                _dumpDirCommon = _dumpDirCommon.Remove(_dumpDirCommon.LastIndexOf(@"\"));
                _dumpDirCommon += "\\Dump\\";

                return _dumpDirCommon;
            }
            set { _dumpDirCommon = value; }
        }

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public CTaskInfo()
        {
            this.lstAdminAddrs = new System.Collections.ArrayList();
            this.lstPolicyAdminAddrs = new System.Collections.ArrayList();

            // Defaults: archiving to the database and scheduling are on, the SMTP port is 25, and
            // history saving is off with 24 months to keep.
            this.bSaveToDB = true;
            this.bTaskScheduled = true;
            this.nSmtpPort = 25;

            this.bSaveHistory = false;
            this.iMonthsToSave = 24;

        }

        /// <summary>
        /// Загружает MO с настройками по умолчанию для устранения траблов
        /// </summary>
        public void DefaultLoad()
        {
            // USERDNSDOMAIN is unset on machines outside a domain. In that case strDomainName
            // stays null and is not lowercased.
            strDomainName = System.Environment.GetEnvironmentVariable("USERDNSDOMAIN");
            if (!String.IsNullOrEmpty(strDomainName))
                this.strDomainName = this.strDomainName.ToLower();

            // The SMTP server is taken to be the domain itself, so it may be null here.
            strSmtpServer = strDomainName;
            if (!String.IsNullOrEmpty(strDomainName))
            {
                // Inside a domain, the sender becomes user@domain. Otherwise a fixed fallback
                // address is used.
                strSmtpUser = System.Environment.UserName + "@" + strDomainName;
            }
            else
                strSmtpUser = "support@mailhost.example";

            this.LocalSavePath = DumpDirCommon;

            // The same sender goes into both admin lists. Calling DefaultLoad twice adds it twice.
            this.lstAdminAddrs.Add(strSmtpUser);
            this.lstPolicyAdminAddrs.Add(strSmtpUser);            
        }

        /// <summary>
        /// Get server list for given MO
        /// </summary>
        /// <returns>Server list</returns>
        public List<string> GetServerList()
        {
            // The dictionary acts as a case-insensitive set. Assigning through the indexer to an
            // existing key keeps the spelling seen first. For example, "SrvA", "srva", "SrvB"
            // gives "SrvA", "SrvB". Key order is not part of Dictionary's contract.
            Dictionary<string, int> uniqueServers = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

            foreach(string server in this.ServerList)
                uniqueServers[server] = 0;

            return new List<string>(uniqueServers.Keys);
        }

        /// <summary>
        /// remove servers from mo config, that are contained in the given server list
        /// </summary>
        /// <param name="servers"></param>
        public void RemoveOddServers(List<string> servers)
        {
            // A server is kept only if no entry of the given list equals it when case is ignored.
            // For example, ServerList {A, B} with servers {b} leaves {A}. The field is replaced
            // with a new list rather than edited in place.
            List<string> reducedServerList = new List<string> ();

            foreach(string server in this.ServerList)
            {
                bool isServerForRemove = false;
                foreach (string toSave in servers)
                {
                    if (server.Equals(toSave, StringComparison.OrdinalIgnoreCase)) {
                        isServerForRemove = true;
                        break;
                    }
                }

                if (!isServerForRemove)
                    reducedServerList.Add(server);
            }

            this.ServerList = reducedServerList;
        }

        #region EllaVan Settings

        /// <summary>
        /// SmtpAuth, SmtpUseSSL and UseSSLImplicit keep their property names in XML. SmtpPort,
        /// SmtpUserFrom and SmtpServer are written as nSmtpPort, strSmtpUser and strSmtpServer.
        /// SmtpPass and SmtpUserName have no attribute and use their property names.
        /// </summary>
        [XmlElement(ElementName="SmtpAuth")]
        public bool SmtpAuth
        {
            get { return this.smtpAuth; }
            set { this.smtpAuth = value; }
        }

        public string SmtpPass
        {
            get { return this.strSmtpPass; }
            set { this.strSmtpPass = value; }
        }

        [XmlElement(ElementName = "nSmtpPort")]
        public int SmtpPort
        {
            get { return this.nSmtpPort; }
            set { this.nSmtpPort = value; }
        }

        [XmlElement(ElementName = "SmtpUseSSL")]
        public bool SmtpUseSSL
        {
            get { return this.smtpUseSSL; }
            set { this.smtpUseSSL = value; }
        }

        [XmlElement(ElementName="strSmtpUser")]
        public string SmtpUserFrom
        {
            get { return this.strSmtpUser; }
            set { this.strSmtpUser = value; }
        }

        public string SmtpUserName
        {
            get { return this.strSmtpUserName; }
            set { this.strSmtpUserName = value; }
        }

        [XmlElement(ElementName="UseSSLImplicit")] 
        public bool UseSSLImplicit
        {
            get { return this.useSSLImplicit; }
            set { this.useSSLImplicit = value; }
        }

        [XmlElement(ElementName="strSmtpServer")]
        public string SmtpServer
        {
            get { return this.strSmtpServer; }
            set { this.strSmtpServer = value; }
        }

        #endregion EllaVan Settings
    }
}
