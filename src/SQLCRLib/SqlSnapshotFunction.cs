using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace SQLCRLib
{
    /// <summary>
    /// File, folder and date helpers for snapshot, session and trace files. Every file of a
    /// session begins with the same date text, built from the session's UTC start time.
    /// </summary>
    public static class SqlSnapshotFunction
    {
        /// <summary>
        /// Culture-independent and of fixed length, so the date can be cut from the front of a name.
        /// </summary>
        private const string FILE_DATE_FORMAT = "yyyy-MM-dd_HH-mm-ss";

        /// <summary>
        /// Characters that a folder name cannot hold on any system; a named instance such as
        /// "HOST\SQL1" becomes "HOST_SQL1".
        /// </summary>
        private static readonly char[] FolderNameInvalidChars = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

        /// <summary>
        /// The date prefix shared by all files of a session.
        /// </summary>
        public static string DateUnification(DateTime dt)
        {
            return dt.ToString(FILE_DATE_FORMAT, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The name of a session's snapshot (dump) file.
        /// </summary>
        public static string ConstructFileName(DateTime startTimeUtc)
        {
            return DateUnification(startTimeUtc) + Globals.DumpFileExt();
        }

        /// <summary>
        /// The name of a session file, before the session extension.
        /// </summary>
        public static string GetSnapshotFileNameWoExt(DateTime startTime)
        {
            return DateUnification(startTime);
        }

        /// <summary>
        /// The UTC start time from the front of a file name, whatever follows it; text that does
        /// not begin with a date throws FormatException.
        /// </summary>
        public static DateTime ParseDateTime(string dumpPath)
        {
            string name = Path.GetFileName(dumpPath);
            if (name.Length > FILE_DATE_FORMAT.Length)
                name = name.Substring(0, FILE_DATE_FORMAT.Length);
            return DateTime.ParseExact(name, FILE_DATE_FORMAT, CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }

        /// <summary>
        /// The same for a file that must end with "." and the given extension.
        /// </summary>
        public static DateTime ParseDateTime(string fileName, string extensionWithoutDot)
        {
            if (!fileName.EndsWith("." + extensionWithoutDot, StringComparison.OrdinalIgnoreCase))
                throw new FormatException(fileName);
            return ParseDateTime(fileName);
        }

        /// <summary>
        /// The folder that a dump lies in is named after its server.
        /// </summary>
        public static string GetServerNameByPathDamp(string dumpPath)
        {
            return Directory.GetParent(dumpPath).Name;
        }

        /// <summary>
        /// A missing file, or a path that names a folder, is left alone.
        /// </summary>
        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
                File.Delete(path);
        }

        /// <summary>
        /// The managed object's folder under the edition's changes folder; the server folders sit
        /// below it.
        /// </summary>
        public static string GetManagedObjectDataDir(string reposPath, string managedObjectName, EditionType edition)
        {
            return Funcs.Combine(reposPath, Funcs.GetChangesName(edition), managedObjectName);
        }

        public static string ServerNameToFolderName(string serverName)
        {
            foreach (char c in FolderNameInvalidChars)
                serverName = serverName.Replace(c, '_');
            return serverName;
        }

        /// <summary>
        /// The name when the file exists in the directory, else an empty string.
        /// </summary>
        public static string GetFileName(string directory, string fileName)
        {
            return File.Exists(Funcs.Combine(directory, fileName)) ? fileName : string.Empty;
        }

        /// <summary>
        /// The server folders of the managed object that hold at least one snapshot.
        /// </summary>
        public static string[] GetAvailableSnapshotServer(string localSavePath, string moName)
        {
            List<string> servers = new List<string>();
            string moDir = GetManagedObjectDataDir(localSavePath, moName, Globals.Edition);
            if (!Directory.Exists(moDir))
                return servers.ToArray();
            foreach (string serverDir in Directory.GetDirectories(moDir))
            {
                if (Directory.GetFiles(serverDir, "*" + Globals.DumpFileExt(Globals.Edition), SearchOption.TopDirectoryOnly).Length > 0)
                    servers.Add(Path.GetFileName(serverDir));
            }
            return servers.ToArray();
        }

        /// <summary>
        /// The date of the latest trace log before this one in the same folder; MinValue when there
        /// is none.
        /// </summary>
        public static DateTime GetPreviousTraceDate(string traceFileName)
        {
            DateTime current = ParseDateTime(traceFileName);
            string suffix = Path.GetFileName(traceFileName).Substring(FILE_DATE_FORMAT.Length);
            DateTime previous = DateTime.MinValue;
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(Path.GetFullPath(traceFileName)), "*" + suffix))
            {
                DateTime date;
                try
                {
                    date = ParseDateTime(file);
                }
                catch (FormatException)
                {
                    continue;
                }
                if (date < current && date > previous)
                    previous = date;
            }
            return previous;
        }
    }
}
