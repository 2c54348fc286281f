// Stand-in for the maker's utility library (EllaVanLib), which cannot be had here.
// Only the members SQLCRLib calls: text escaping, wildcards, the licence check, dates and XML files.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace EllaVanLib
{
    /// <summary>
    /// Text helpers for dump and trace records, and the licence check.
    /// </summary>
    public static class AD_Utils
    {
        /// <summary>
        /// The characters that would split a record, each with the code that stands for it; '%'
        /// itself comes first so that a code is never read as text.
        /// </summary>
        private static readonly string[,] escapes =
        {
            { "%", "%25" }, { "\t", "%09" }, { "\r", "%0D" }, { "\n", "%0A" }, { "#", "%23" }, { "~", "%7E" }
        };

        /// <summary>
        /// The licence check: no key or setting is honoured here, so this is always the free edition.
        /// </summary>
        public static bool IsFullVersion(string productCode)
        {
            return false;
        }

        /// <summary>
        /// Escapes tabs and line breaks, so the value stays inside one field of a tab-separated line.
        /// </summary>
        public static string EscapeString(string value)
        {
            return EscapeString(value, false);
        }

        /// <summary>
        /// With delimiters set, the '#' and '~' of dump records are escaped too. Null stays null.
        /// </summary>
        public static string EscapeString(string value, bool delimiters)
        {
            if (value == null)
                return null;
            int count = delimiters ? escapes.GetLength(0) : escapes.GetLength(0) - 2;
            StringBuilder sb = new StringBuilder(value);
            for (int i = 0; i < count; i++)
                sb.Replace(escapes[i, 0], escapes[i, 1]);
            return sb.ToString();
        }

        /// <summary>
        /// The inverse of EscapeString, whichever delimiters were escaped.
        /// </summary>
        public static string UnescapeString(string value)
        {
            if (value == null)
                return null;
            StringBuilder sb = new StringBuilder(value);
            for (int i = escapes.GetLength(0) - 1; i >= 0; i--)
                sb.Replace(escapes[i, 1], escapes[i, 0]);
            return sb.ToString();
        }

        /// <summary>
        /// '*' matches any run of characters and '?' one character; the case is ignored.
        /// </summary>
        public static bool IsInWildcards(string value, string wildcardPattern)
        {
            string regex = "^" + Regex.Escape(wildcardPattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
            return Regex.IsMatch(value, regex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        /// <summary>
        /// Reads the byte order mark; a file without one is taken in the system's default encoding.
        /// </summary>
        public static Encoding DetectEncoding(string fileName)
        {
            using (StreamReader reader = new StreamReader(fileName, Encoding.Default, true))
            {
                reader.Peek();
                return reader.CurrentEncoding;
            }
        }
    }

    /// <summary>
    /// The culture-independent date text of repository files.
    /// </summary>
    public static class Repository_Utils
    {
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";

        public static string DateTimeToString(this DateTime dt)
        {
            return dt.ToString(DateFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Text in another form gives DateTime.MinValue.
        /// </summary>
        public static DateTime ParseDateTime(string text)
        {
            DateTime result;
            if (DateTime.TryParseExact(text, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
                return result;
            return DateTime.MinValue;
        }
    }

    /// <summary>
    /// XML files and XmlSerializer text.
    /// </summary>
    public static class XmlUtility
    {
        public static string ReadFromFile(string fileName)
        {
            return File.ReadAllText(fileName);
        }

        public static void WriteToFile(string xml, string fileName)
        {
            File.WriteAllText(fileName, xml);
        }

        /// <summary>
        /// The object's own type is written, so a subclass keeps its members.
        /// </summary>
        public static string Obj2XmlStr<T>(T obj)
        {
            StringWriter writer = new StringWriter(CultureInfo.InvariantCulture);
            new XmlSerializer(obj.GetType()).Serialize(writer, obj);
            return writer.ToString();
        }

        /// <summary>
        /// Text that is not a T throws.
        /// </summary>
        public static T XmlStr2Obj<T>(string xml)
        {
            return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));
        }
    }

    /// <summary>
    /// SMTP settings of a task.
    /// </summary>
    public interface ISMTPSettings
    {
        bool SmtpAuth { get; set; }
        string SmtpPass { get; set; }
        int SmtpPort { get; set; }
        bool SmtpUseSSL { get; set; }
        string SmtpUserFrom { get; set; }
        string SmtpUserName { get; set; }
        bool UseSSLImplicit { get; set; }
        string SmtpServer { get; set; }
    }
}
