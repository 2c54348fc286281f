using System;
using System.Xml.Serialization;
using EllaVanLib;

namespace SQLCRLib.ConfigVersion
{
	/// <summary>
	/// Configuration for the loading system
	/// </summary>
	[Serializable]
	public class Config
	{
        #region Public Properties
        /// <summary>
        /// Version number of the native source type
        /// </summary>
        public uint Version
        {
            get { return m_version; }
            set { m_version = value; }
        }

        /// <summary>
        /// The Type of the configuration
        /// </summary>
        public string DataType
        {
            get { return m_dataType; }
            set { m_dataType = value; }
        }

        /// <summary>
        /// Config data
        /// </summary>
        public string Data
        {
            get { return m_data; }
            set { m_data = value; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Reads the config from the data
        /// </summary>
        /// <param name="dataType">the type of data</param>
        /// <returns></returns>
        public object ReadData(Type dataType)
        {
            return XMLFuncs.XmlStr2Obj(Data, dataType);
        }

        /// <summary>
        /// Writes the config out
        /// </summary>
        /// <param name="o">a serializable obj</param>
        /// <returns></returns>
        public string WriteData(object o)
        {
            return XmlUtility.Obj2XmlStr(o);
        }

        /// <summary>
        /// Reads in the config from the string
        /// </summary>
        /// <param name="str">the config data</param>
        /// <returns></returns>
        public static Config ReadConfig(string str)
        {
            return XmlUtility.XmlStr2Obj<Config>(str);
        }

        /// <summary>
        /// Writes the config to str
        /// </summary>
        /// <param name="config">the config to write</param>
        /// <returns></returns>
        public static string WriteConfig(Config config)
        {
            return XmlUtility.Obj2XmlStr<Config>(config);
        }

        #endregion

        uint m_version;
        string m_dataType;
        string m_data;
    }
}
