/*
 * Reads an on/off setting from the registry on first access and caches it for the life of the
 * instance.
 */
using System;
using Microsoft.Win32;
using System.Diagnostics;

namespace SQLCRLib
{
    public class RegistryConfiguration
    {
        /// <summary>
        /// Null until LSSEnabled is first read.
        /// </summary>
        private bool? m_LSSEnabled;
        public bool LSSEnabled
        {
            get 
            {
                if (!m_LSSEnabled.HasValue)
                {
                    try
                    {
                        // Set to false before any registry access, so a missing key or a thrown
                        // exception still leaves a cached false. Value below therefore never
                        // throws, and a failed read is traced but not retried.
                        m_LSSEnabled = false;
                        RegistryKey regkey = Registry.LocalMachine.OpenSubKey(ResourceStrings.GetResourceString045() + ResourceStrings.GetFullVersionCheckText());
                        try
                        {
                            if (regkey != null)
                                m_LSSEnabled = regkey.GetValue(StringResolver.ResolveString(-815919396), StringResolver.ResolveString(-815913155)).ToString() == StringResolver.ResolveString(-815914217);
                        }
                        finally
                        {
                            if (regkey != null)
                                regkey.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError(String.Format(StringResolver.ResolveString(-815919406), ex.ToString()));
                    }
                }
                return m_LSSEnabled.Value; 
            }
        }
    }
}
