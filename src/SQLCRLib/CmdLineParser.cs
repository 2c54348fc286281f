/*
 * Converts a CTaskInfo to a command-line string and back. GenerateCmdLine either writes every
 * option through GetParamsLine or, when the task has a managed-object name, saves the task as XML
 * under the install path and returns a short "-mgo=" reference. ParseParams reads a string
 * starting with "@" as a profile reference and loads that XML. Any other string is split into
 * "-name=value" items, which SetParam applies in order, stopping at the first bad one. Three
 * options take effect only when Globals.m_bFullVersion is set.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;
using System.Diagnostics;
using SQLCRLib.ServerSessions.Version1;
using EllaVanLib;

namespace SQLCRLib
{
    /// <summary>
    /// Parses two types of command params: one param and many.
    /// </summary>
    public class CmdLineParser
    {
        /// <summary>
        /// GetParamsLine joins list values with this separator, and SetParam splits them on ';'
        /// again.
        /// </summary>
        public static string SEPARATOR = ";";

        /// <summary>
        /// Option names keep the leading '-' and are matched exactly and case-sensitively against
        /// the text before '=' in each item.
        /// </summary>
        protected static string OPTION_SEVERLIST = "-SRVL";
        protected static string OPTION_USE_ADMINSHARES = "-UseAdm";
        protected static string OPTION_SMTP_SRV = "-SMTP_SRV";
        protected static string OPTION_SMTP_SRV_PORT = "-SMTP_SRV_Port";
        protected static string OPTION_SMTP_SRV_USER = "-SMTP_User";
        protected static string OPTION_SMTP_SRV_PASS = "-SMTP_Pass";
        protected static string OPTION_SMTP_NOTIFY_ADMIND = "-notifyOnAdmAccess";
        protected static string OPTION_ADMINS = "-adminsList";
        protected static string OPTION_POLICY_ADMINS = "-policyadminsList";
        protected static string OPTION_SAVE_PATH = "-savePath";
        protected static string OPTION_STORE_ON = "-storeOn";
        protected static string OPTION_AGENTS = "-Agents";
        protected static string OPTION_STORE_MONTHS = "-storeMonths";
        protected static string OPTION_SAVE_TODB = "-SaveToDB";

        public static string GenerateCmdLine(CTaskInfo ti)
        {
            string result = string.Empty;
            if (string.IsNullOrEmpty(ti.strManagmentObjectName))
            {
                result = GetParamsLine(ti);
            }
            else
            {
                result = GetParamsLineProfile(ti);
            }
            return result;
        }

        public static bool ParseParams(string strParams, ref CTaskInfo ti)
        {
            // Trimming first means a profile reference with leading spaces still passes the '@'
            // test. A null strParams throws here.
            strParams = strParams.Trim();
            if (strParams.StartsWith("@"))
            {
                return ParseParamsProfile(strParams, ref ti);
            }

            // Items are split only where ";" starts a new "-" item, so list values joined with ";"
            // stay whole.
            string[] arrParams = System.Text.RegularExpressions.Regex.Split(strParams, ";(?=-)");
            // Returns false at the first malformed or unknown item. Items before it have already
            // been written into ti.
            return ParseParams(arrParams, ti);
        }

        public static bool ParseParamsProfile(string profile, ref CTaskInfo ti)
        {
            string fpath = string.Empty;
            try
            {
                // Keeps the text between the first and second '=', so "@x=Daily" gives "Daily".
                // Input with no '=' throws IndexOutOfRangeException, and the catch turns that into
                // false.
                profile = profile.Split('=')[1];
                fpath = Globals.GetRegInstallPath() + profile + ".xml";
                string strXml = XmlUtility.ReadFromFile(fpath);
                CTaskInfo tiTemp = XmlUtility.XmlStr2Obj<CTaskInfo>(strXml);
                // A null deserialization result leaves ti unchanged, and true is still returned.
                if (tiTemp != null)
                {
                    ti = tiTemp;
                    ti.strManagmentObjectName = profile;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Logs the exception and any inner exception through Trace before reporting
                // failure.
                Trace.TraceError(string.Format("{0}{1}{2}", ex.ToString(), Environment.NewLine, (ex.InnerException != null ? ex.InnerException.ToString() : string.Empty)));                
                return false;
            }
        }

        public static bool ParseParams(string[] arrParams, CTaskInfo ti)
        {
            bool bOk = true;
            foreach (string sCommand in arrParams)
            {
                int index;

                // Rejects an item that does not start with '-', has no '=', or has '=' at position
                // 0. An empty item fails too, because IndexOf returns -1.
                if ((sCommand.Length > 0 && sCommand[0] != '-') ||
                    (index = sCommand.IndexOf('=')) == -1 ||
                    index == 0)
                {
                    bOk = false;
                    break;
                }

                // Keeps the leading "-", as the OPTION_* names do.
                string sParamName = sCommand.Substring(0, index);
                string sParamValue = String.Empty;
                // For example, "-SMTP_SRV_Port=25" has 17 characters and gives index 14, name
                // "-SMTP_SRV_Port", size 2 and value "25". "-SaveToDB=" gives an empty value.
                int size = sCommand.Length - index - 1;
                if (size > 0)
                    sParamValue = sCommand.Substring(index + 1, sCommand.Length - index - 1);
                // The loop result becomes SetParam's result, so an unknown option name ends
                // parsing.
                bOk = SetParam(sParamName, sParamValue, ti);

                if (!bOk)
                    break;
            }
            return bOk;
        }

        protected static bool SetParam(string strParamName, string strParamValue, CTaskInfo ti)
        {
            bool ret = true;

            // Convert.ToBoolean, Convert.ToInt32 and Int32.Parse throw on text they cannot read.
            // Nothing here catches those exceptions, so they leave ParseParams.
            if (OPTION_SEVERLIST == strParamName)
            {
                // The existing server list is replaced, not extended. Empty pieces from doubled or
                // trailing ';' are dropped.
                List<string> srvList = new List<string>(strParamValue.Split(';'));
                ti.ServerList.Clear();
                for (int index = 0; index < srvList.Count; index++)
                {
                    if (!string.IsNullOrEmpty(srvList[index]))
                    {
                        ti.ServerList.Add(srvList[index]);
                    }
                }
            }
            else if (OPTION_USE_ADMINSHARES == strParamName)
                ti.useAdminShares = Convert.ToBoolean(strParamValue);
            else if (OPTION_SMTP_SRV == strParamName)
                ti.SmtpServer = strParamValue;
            else if (OPTION_SMTP_SRV_PORT == strParamName)
                ti.SmtpPort = Int32.Parse(strParamValue);
            else if (OPTION_SMTP_SRV_USER == strParamName)
                ti.SmtpUserFrom = strParamValue;
            else if (OPTION_SMTP_SRV_PASS == strParamName)
                ti.SmtpPass = strParamValue;
            else if (OPTION_ADMINS == strParamName)
                ti.lstAdminAddrs = new ArrayList(strParamValue.Split(';'));
            else if (OPTION_POLICY_ADMINS == strParamName)
                ti.lstPolicyAdminAddrs = new ArrayList(strParamValue.Split(';'));
            else if (OPTION_SAVE_PATH == strParamName)
                ti.LocalSavePath = System.Web.HttpUtility.UrlDecode(strParamValue);
            else if (OPTION_STORE_ON == strParamName)
            {
                // Without the full-version flag this option is accepted (SetParam returns true)
                // but ignored. The same holds for -storeMonths and -SaveToDB.
                if (Globals.m_bFullVersion)
                {
                    ti.bSaveHistory = Convert.ToBoolean(strParamValue);
                }
            }
            else if (OPTION_STORE_MONTHS == strParamName)
            {
                if (Globals.m_bFullVersion)
                {
                    ti.iMonthsToSave = Convert.ToInt32(strParamValue);
                }
            }
            else if (OPTION_SAVE_TODB == strParamName)
            {
                if (Globals.m_bFullVersion)
                {
                    ti.bSaveToDB = Convert.ToBoolean(strParamValue);
                }
            }
            else
                ret = false;

            return ret;
        }

        protected static string GetParamsLine(CTaskInfo ti)
        {
            // Fills a resolved format string with name and value pairs in a fixed order. The save
            // path is URL-encoded to match the UrlDecode in SetParam, and the lists are joined
            // with SEPARATOR.
            return String.Format(StringResolver.ResolveString(-815879473)
                        , OPTION_SEVERLIST
                        , string.Join(SEPARATOR, ti.ServerList.ToArray())
                        , OPTION_USE_ADMINSHARES
                        , ti.useAdminShares
                        , OPTION_SMTP_SRV
                        , ti.SmtpServer
                        , OPTION_SMTP_SRV_PORT
                        , ti.SmtpPort
                        , OPTION_SMTP_SRV_USER
                        , ti.SmtpUserFrom
                        , OPTION_SMTP_SRV_PASS
                        , ti.SmtpPass
                        , OPTION_ADMINS
                        , string.Join(SEPARATOR, (string[])ti.lstAdminAddrs.ToArray(typeof(string)))
                        , OPTION_POLICY_ADMINS
                        , string.Join(SEPARATOR, (string[])ti.lstPolicyAdminAddrs.ToArray(typeof(string)))
                        , OPTION_SAVE_PATH
                        , System.Web.HttpUtility.UrlEncode(ti.LocalSavePath)
                        , OPTION_STORE_ON
                        , ti.bSaveHistory
                        , OPTION_STORE_MONTHS
                        , ti.iMonthsToSave
                        , OPTION_SAVE_TODB
                        , ti.bSaveToDB
                         );
        }

        public static string GetParamsLineProfile(CTaskInfo ti)
        {
            string fpath, strxml;
            string result = string.Empty;
            try
            {
                // This is the same registry install path plus name plus ".xml" that
                // ParseParamsProfile reads.
                fpath = Globals.GetRegInstallPath() + ti.strManagmentObjectName + ".xml";
                strxml = XmlUtility.Obj2XmlStr<CTaskInfo>(ti);
                XmlUtility.WriteToFile(strxml, fpath);
                result = "-mgo=" + ti.strManagmentObjectName;
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
            }
            // On any failure the error is traced and an empty string is returned instead of the
            // reference.
            return result;
        }
    }
}
