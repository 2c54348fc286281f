using System;
using System.Collections.Generic;
using System.Text;

namespace SQLCRLib.ConfigVersion
{
    /// <summary>
    /// Helps configuration classes.
    /// </summary>
	public class ConfigHelper
	{
        #region Public Methods
        /// <summary>
        /// Converts from obj to resulting Type
        /// </summary>
        /// <param name="obj">the original obj</param>
        /// <param name="resultingType">the new type</param>
        /// <returns>a new obj of resultingType</returns>
        public object Convert(object obj, System.Type resultingType)
        {
            if (obj == null) return null;

            // resultingType needs a public parameterless constructor; if it is not an IConverter,
            // obj cannot become it and null is returned, so a chain goes on to its next type.
            object newObj = Activator.CreateInstance(resultingType);

            if (newObj is IConverter)
            {
                IConverter converter = (IConverter)newObj;
                if (converter.CanConvertFrom().Contains(obj.GetType()))
                {
                    newObj = converter.ConvertFrom(obj);
                }
                else
                {
                    foreach (Type tp in (converter.CanConvertFrom()))
                    {
                        // No cycle guard here, so converter chains that lead back to a type
                        // already tried recurse without end.
                        newObj = Convert(obj, tp);
                        if (newObj != null)
                        {
                            newObj = converter.ConvertFrom(newObj);
                            break;
                        }
                    }
                }
            }
            else
            {
                newObj = null;
            }

            return newObj;
        }

        /// <summary>
        /// Loads from a filepath in XML, converting as necessary
        /// </summary>
        /// <typeparam name="T">Type of data</typeparam>
        /// <param name="path">filepath</param>
        /// <param name="legacyType">a type that is similar to the ones used before</param>
        /// <param name="legacyExtraTypes">extra types that are needed by the fields of the legacy types</param>
        /// <returns>the object that is loaded</returns>
        public static T LoadFromFile<T>(string path, 
            System.Type legacyType, params System.Type[] legacyExtraTypes)
        {
            bool isConverted = false;
            return LoadFromFile<T>(path, ref isConverted, legacyType, legacyExtraTypes);
        }

        /// <summary>
        /// Loads from a filepath in XML, converting as necessary
        /// </summary>
        /// <typeparam name="T">Type of data</typeparam>
        /// <param name="path">filepath</param>
        /// <param name="isConverted">whether any conversions had to be made</param>
        /// <param name="legacyType">a type that is similar to the ones used before</param>
        /// <param name="legacyExtraTypes">extra types that are needed by the fields of the legacy types</param>
        /// <returns>the object that is loaded</returns>
        public static T LoadFromFile<T>(string path, ref bool isConverted,
            System.Type legacyType, params System.Type[] legacyExtraTypes)
        {
            Config config = XMLFuncs.LoadFromXml<Config>(path);
            
            object data = null;
            if (config != null)
            {
                // Throws if the stored type name is not found in this assembly.
                Type storedType = typeof(ConfigHelper).Assembly.GetType(config.DataType, true);
                // Checks the whole conversion chain before deserializing, so an unreachable type
                // fails early with a clear message.
                if (!CanLoadAs(storedType, typeof(T), new List<Type>()))
                    throw new InvalidOperationException("Data type " + config.DataType + " cannot be loaded as " + typeof(T).ToString());
                data = config.ReadData(storedType);
            }
            else
            {
                data = XMLFuncs.LoadFromXml(path, legacyType, legacyExtraTypes);
            }

            // isConverted becomes true when the loaded object was not already a T, which tells the
            // caller the file is in an older format.
            return Convert<T>(data, ref isConverted);
        }

        /// <summary>
        /// True when dataType is a target or can reach it through IConverter chains; visited stops
        /// cycles, and abstract or interface targets are skipped because they cannot be
        /// instantiated.
        /// </summary>
        private static bool CanLoadAs(Type dataType, Type target, List<Type> visited)
        {
            if (target.IsAssignableFrom(dataType)) return true;
            if (visited.Contains(target) || target.IsAbstract || target.IsInterface) return false;
            visited.Add(target);

            IConverter converter = Activator.CreateInstance(target) as IConverter;
            if (converter == null) return false;
            foreach (Type tp in converter.CanConvertFrom())
            {
                if (CanLoadAs(dataType, tp, visited)) return true;
            }
            return false;
        }

        /// <summary>
        /// Converts an object to a type
        /// </summary>
        /// <typeparam name="T">the type wanted</typeparam>
        /// <param name="data">the object</param>
        /// <returns>an object of type T</returns>
        public static T Convert<T>(object data)
        {
            bool isConverted = false;
            return Convert<T>(data, ref isConverted);
        }

        /// <summary>
        /// Converts an object to a type
        /// </summary>
        /// <typeparam name="T">the type wanted</typeparam>
        /// <param name="data">the object</param>
        /// <param name="isConverted">whether it needed to be converted</param>
        /// <returns>an ojbect of type T</returns>
        public static T Convert<T>(object data, ref bool isConverted)
        {
            T dataObj = default(T);

            ConfigHelper cfgHelp = new ConfigHelper();

            if (data is T)
                dataObj = (T)data;
            else
            {
                isConverted = true;
                // A null data also takes this path, sets isConverted and yields null.
                dataObj = (T)cfgHelp.Convert(data, typeof(T));
            }
            return dataObj;
        }

        /// <summary>
        /// Saves the object to the filepath.
        /// </summary>
        /// <typeparam name="T">the type of the object to save</typeparam>
        /// <param name="obj">the object to save</param>
        /// <param name="version">the version of the object</param>
        /// <param name="fullFileName">where to save</param>
        /// <returns>success</returns>
        public static bool SaveToFile<T>(T obj, uint version, string fullFileName)
        {
            ConfigHelper ch = new ConfigHelper();
            Config cfg = new Config();

            cfg.Data = XMLFuncs.XmlSerialize(obj);
            // The runtime type is stored, not T, so a subclass is read back as itself.
            cfg.DataType = obj.GetType().ToString();
            cfg.Version = version;

            // Only the write is guarded; a serialization failure above throws instead of returning
            // false.
            try
            {
                XMLFuncs.SaveToXml(cfg, fullFileName);
                return true;
            }
            catch
            {
                return false;
            }            
        }
        #endregion
        
	}
}
