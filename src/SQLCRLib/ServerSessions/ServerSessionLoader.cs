using System.Xml.Serialization;
using System.Drawing.Design;
using SQLCRLib.ConfigVersion;
using SQLCRLib.ServerSessions.Version1;

namespace SQLCRLib.ServerSessions
{
    /// <summary>
    /// Набор статических методов ля работы с сессиями
    /// </summary>
    public class ServerSessionLoader
    {
        /// <summary>
        /// Загружает версию 1 сессии
        /// </summary>
        public static ServerSession LoadFromFile(string path)
        {
            var result = ConfigHelper.LoadFromFile<ServerSession>(
                path, typeof(ServerSession));
            return result;
        }

		/// <summary>
		/// Загружает версию 1 сессии
		/// </summary>
		public static ServerSession LoadFromFileAndUpdate(string path)
        {
            bool updated = false;
            // The file is read through the Version0 type so that older formats can be upgraded; an
            // upgraded session is written back at once in the new format.
            var result = ConfigHelper.LoadFromFile<ServerSession>(
                path, ref updated, typeof(Version0.ServerSession));

            if (updated && result != null)
            {
                SaveToFile(result, path);
            }

            return result;
        }

        /// <summary>
        /// Сохраняет конфигурацию в указанном файле
        /// </summary>
        public static void SaveToFile(ServerSession ss, string path)
        {
            // Always saved as format version 1, the same version that LoadFromFile expects.
            ConfigHelper.SaveToFile(ss, (uint)1, path);
        }
    }
}
