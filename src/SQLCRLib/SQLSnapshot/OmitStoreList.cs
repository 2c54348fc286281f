/*
 * Reads wildcard path patterns from OmitStoreList.txt next to the running executable and answers
 * whether an object path matches any of them. The constructor loads the list once, and PathOmit
 * only reads it afterwards. PathOmit unescapes the path and then tests it against each stored
 * pattern, stopping at the first match. If the file is missing or cannot be read, the list stays
 * empty or partly filled, and no path is omitted beyond what was loaded.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Collections;

using EllaVanLib.DataBase.SQLCR;

namespace SQLCRLib.SQLSnapshot
{
    public class OmitStoreList
    {
        private Hashtable htOmitList = new Hashtable();

        public OmitStoreList()
        {
            OmitStoreListLoad();
        }

        void OmitStoreListLoad()
        {
            string fileName = null;
            try
            {
                string processFileName = Process.GetCurrentProcess().MainModule.FileName;
                // Cutting at the last backslash leaves the executable's folder. If the path had no
                // backslash, Remove would throw, and the catch below would leave the list empty.
                fileName = processFileName.Remove(processFileName.LastIndexOf(@"\"));
                fileName = fileName + @"\OmitStoreList.txt";
                if (File.Exists(fileName))
                {
                    StreamReader sr = new StreamReader(fileName, Encoding.Default);
                    // The loop reads a line before it checks EndOfStream. On an empty file
                    // ReadLine returns null, and the next check skips that null.
                    do
                    {
                        string pathArray = sr.ReadLine();
                        // Blank lines and lines beginning with "--" are skipped. Keys are trimmed,
                        // so repeated patterns collapse into a single entry.
                        if (!string.IsNullOrEmpty(pathArray) && !pathArray.StartsWith("--"))
                            htOmitList[pathArray.Trim()] = 1;

                    } while (!sr.EndOfStream);

                    sr.Close();
                }
            }
            catch (Exception e)
            {
                // Loading never throws to the caller. Any patterns read before the failure stay in
                // the list.
                Trace.TraceWarning("Error during HashVersion omitStore loading:" + e.Message + e.StackTrace);
            }
        }

        public bool PathOmit(string objectpath)
        {
            bool res = false;
            objectpath = EllaVanLib.AD_Utils.UnescapeString(objectpath);
            foreach (DictionaryEntry objHash in htOmitList)
            {
                if (EllaVanLib.AD_Utils.IsInWildcards(objectpath, objHash.Key.ToString()))
                {
                    res = true;
                    break;
                }
            }
            return res;
        }
    }
}
