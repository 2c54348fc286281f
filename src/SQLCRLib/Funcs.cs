/*
 * Static helpers for finding install folders in the HKLM registry hive, building file-system
 * paths, pulling names out of job strings and dump paths, creating directories and drawing a small
 * bitmap. get_path and GetReposPath supply base folders. Combine and GetChangesMOPath build paths
 * under those folders with a single separator at each join. GetChangesName reads the edition flag
 * in Globals, so the resulting folder layout depends on the edition.
 */
using System;
using System.IO;
using System.Diagnostics;
using sessioninterfaces;
using NetWrixLib.TaskScheduler;

namespace SQLCRLib
{
    public static class Funcs
    {
		/// <summary>
		/// The new value has DateTimeKind.Unspecified whatever the input's Kind; for example
		/// 10:15:30.750 becomes 10:15:30.000.
		/// </summary>
		public static DateTime GetTimeWithoutMillisecond(DateTime dt)
		{
			return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
		}

        /// <summary>
        /// Tries the first subkey prefix plus productcode, and tries the second prefix only when
        /// that key does not exist; the same value name is read in both. It returns an empty string
        /// when neither key exists.
        /// </summary>
        public static string get_path(string productcode)
        {
            string path = string.Empty;
			// An existing key whose value is missing gives an empty path.
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ResourceStrings.GetResourceString046() + productcode);
			if (key != null) 
			{
				if ( key != null ) 
				   path = key.GetValue(ResourceStrings.GetResourceString029(), string.Empty ).ToString(); 
				key.Close();
				// An existing first key ends the lookup here even if its value is empty, so the
				// second location is not consulted.
				return path;
			} 
			else 
				key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ResourceStrings.GetResourceString045() + productcode);

			if ( key != null ) 
			{
				path = key.GetValue(ResourceStrings.GetResourceString029(), string.Empty ).ToString(); 
				key.Close();
			}
			return path;
		}

        public static string getSQLCRProductCode()
        {
            return ResourceStrings.GetResourceString042(); 
        }

        public static string GetChangesName()
        {
            // The flag is read on every call, so changing Globals.m_bFullVersion changes later
            // results.
            return GetChangesName(Globals.m_bFullVersion ? EditionType.FullEdition : EditionType.FreeEdition);
        }

        public static string GetChangesName(EditionType edition)
        {
            switch (edition)
            {
                case EditionType.FullEdition:
                    return ResourceStrings.GetResourceString050(); 
                // Every edition other than FullEdition gives an empty name. GetChangesMOPath then
                // yields reposPath, a separator and MOName, with no changes folder between them.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Null or empty parts count as empty, and the junction keeps exactly one separator.
        /// Combine(@"C:\a\", @"\b") gives C:\a\b, Combine(null, "b") gives \b, and Combine("a",
        /// null) gives a\.
        /// </summary>
        public static string Combine(string s1, string s2)
        {
            string ret = string.Empty;

            string s2temp = string.Empty;
            if (!string.IsNullOrEmpty(s1))
                ret = s1;
            if (!string.IsNullOrEmpty(s2))
                s2temp = s2;
            char[] trms = new char[] { Path.DirectorySeparatorChar };
            return ret.TrimEnd(trms) + trms[0] + s2temp.TrimStart(trms);
        }

        /// <summary>
        /// Folds left through ss; with no extra parts it returns s1 unchanged, even when s1 is
        /// null.
        /// </summary>
        public static string Combine(string s1, params string[] ss)
        {
            string ret = s1;
            foreach (var s in ss)
            {
                ret = Combine(ret, s);
            }
            return ret;
        }

        public static string GetReposPath(string MOName)
        {
            // Sets the scheduler's job name from a resolved prefix and MOName, then parses that
            // scheduler's command-line parameters into a new CTaskInfo and returns its
            // LocalSavePath.
            CScheduledTaskMaster.SetJobName(StringResolver.ResolveString(-815878917)+ MOName);
            SQLCRLib.ServerSessions.Version1.CTaskInfo tInfo = new SQLCRLib.ServerSessions.Version1.CTaskInfo();
            CmdLineParser.ParseParams(CScheduledTaskMaster.GetCmdLineParameters(), ref tInfo);
            return tInfo.LocalSavePath;
        }

        public static string GetChangesMOPath(string reposPath, string MOName)
        {
            var p = Combine(reposPath, Funcs.GetChangesName());
            return Combine(p, MOName);
        }

        #region Functions for parsing long job names ========================================
        public static string GetOneMOName(string job)
        {
            string[] delimiter = new string[] { StringResolver.ResolveString(-815878984) }; 
            // StringSplitOptions.None keeps empty segments, so adjacent delimiters still count as
            // parts. Any count other than three throws ArgumentException, and the third part is
            // the result.
            string[] splitString = job.Split(delimiter, StringSplitOptions.None);
            if (splitString.Length != 3)
                throw new ArgumentException(ResourceStrings2.GetText09());
             
            return splitString[2];
        }

        public static string GetMONameByDump(string dump)
        {
            // The dump must sit two folders below the managed-object folder: for R\M\D\f the
            // result is M. A shallower path leaves parent or grandParent null, and the member
            // access then throws.
            var parent = Directory.GetParent(dump);
            var grandParent = parent.Parent;

            return grandParent.Name;    
        }
        #endregion

        public static FileVersionInfo GetVersion()
        {
            // This is the version of the host process's main executable, not of this library.
            return Process.GetCurrentProcess().MainModule.FileVersionInfo;
        }

        /// <summary>
        /// Missing ancestors are created first by recursion, and an existing path returns at once.
        /// </summary>
        public static void CreateDirectory(string path)
        {
            if (Directory.Exists(path))
                return;

            string parentDir = Directory.GetParent(path).FullName;
            if (!Directory.Exists(parentDir))
                Funcs.CreateDirectory(parentDir);

            Directory.CreateDirectory(path);
        }

        public static System.Drawing.Bitmap GetTriangleBitmap()
        {
            // A 12x4 bitmap with a black triangle through (0,0), (6,0) and (3,3) pointing down,
            // drawn without antialiasing. The Graphics is disposed before returning, and the
            // caller owns the bitmap.
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(12, 4);
            System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap);
            graphics.PageUnit = System.Drawing.GraphicsUnit.Pixel;
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
            System.Drawing.Point[] pts = { new System.Drawing.Point(0, 0), new System.Drawing.Point(6, 0), new System.Drawing.Point(3, 3) };
            graphics.FillPolygon(System.Drawing.Brushes.Black, pts);
            graphics.Dispose();
            return bitmap;
        }
    }
}
