/*
 * Converts objects to and from XML text and files with XmlSerializer. Loading reads the file
 * through XmlUtility and hands the text to XmlStr2Obj. XmlStr2Obj takes a serializer from a cache
 * keyed by the target type and any extra types. Saving builds a serializer for the object's
 * runtime type and writes the text through XmlUtility. Read failures are logged as warnings rather
 * than thrown, so callers get a default value back. XmlSerialize and XmlDeserialize leave the work
 * entirely to XmlUtility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Globalization;
using System.Diagnostics;
using EllaVanLib;

namespace SQLCRLib
{
    public static class XMLFuncs
    {
        /// <summary>
        /// Keyed by the assembly-qualified names of the target type and its extra types. Every
        /// access locks the dictionary itself.
        /// </summary>
        private static readonly Dictionary<string, XmlSerializer> serializers = new Dictionary<string, XmlSerializer>();

        /// <summary>
        /// One serializer per type and extra types: each new XmlSerializer(type, extraTypes)
        /// builds an assembly that is never unloaded.
        /// </summary>
        private static XmlSerializer GetSerializer(Type dataType, Type[] extraTypes)
        {
            extraTypes = extraTypes ?? new Type[0];
            // Null extra types count as none, which gives a key of the form "<name of T>;". With
            // extra types A and B the key ends in ";A;B", so the same types in another order build
            // a second serializer.
            string key = dataType.AssemblyQualifiedName + ";" + string.Join(";", extraTypes.Select(t => t.AssemblyQualifiedName));
            lock (serializers)
            {
                XmlSerializer serializer;
                if (!serializers.TryGetValue(key, out serializer))
                {
                    serializer = new XmlSerializer(dataType, extraTypes);
                    serializers.Add(key, serializer);
                }
                return serializer;
            }
        }

        /// <summary>
        /// Load the object from XML File.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static T LoadFromXml<T>(string fileName)
        {
            string xml = XmlUtility.ReadFromFile(fileName);
            return XmlStr2Obj<T>(xml, new Type[0]);
        }

        /// <summary>
        /// Returns null for empty text or a failed read, unlike the generic overloads.
        /// </summary>
        public static Object LoadFromXml(string fileName, Type dataType, params Type[] extraTypes)
        {
            string xml = XmlUtility.ReadFromFile(fileName);
            return XmlStr2Obj(xml, dataType, extraTypes);
        }

        public static T LoadFromXml<T>(string fileName, params Type[] types)
        {
            string xml = XmlUtility.ReadFromFile(fileName);
            return XmlStr2Obj<T>(xml, types);
        }

        /// <summary>
        /// Save the object to XML file.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="fileName"></param>
        public static void SaveToXml(object obj, string fileName)
        {
            string xml = Obj2XmlStr(obj);
            XmlUtility.WriteToFile(xml, fileName);
        }
        /// <summary>
        /// Builds a serializer for the object's runtime type, so a derived object is written with
        /// its own root and members. The StringWriter uses the invariant culture.
        /// </summary>
        private static string Obj2XmlStr(object obj)
        {
            XmlSerializer serializer = new XmlSerializer(obj.GetType());
            StringBuilder builder = new StringBuilder();
            StringWriter writer = new StringWriter(builder, CultureInfo.InvariantCulture);
            serializer.Serialize(writer, obj);
            return builder.ToString();
        }

        /// <summary>
        /// Empty text yields a new T from its parameterless constructor, outside the try, so a T
        /// without one throws. Null text, or XML the serializer rejects, is logged as a warning and
        /// yields default(T), which is null for a class.
        /// </summary>
        private static T XmlStr2Obj<T>(string xml, Type[] extraTypes)
        {
            StringReader reader = null;
            XmlSerializer serializer = null;
            T result;
            result = default(T);
            if (xml == string.Empty)
            {
                result = (T)Activator.CreateInstance(typeof(T));
            }
            else
            {
                try
                {
                    reader = new StringReader(xml);
                    serializer = GetSerializer(typeof(T), extraTypes);
                    result = (T)serializer.Deserialize(reader);
                }
                catch (Exception exception)
                {
                    Trace.TraceWarning(exception.ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// Same flow as the generic version, except that empty text and every failure both give
        /// null.
        /// </summary>
        public static Object XmlStr2Obj(string xml, Type dataType, params Type[] extraTypes)
        {
            StringReader reader = null;
            Object result = null;
            if (xml == string.Empty)
            {
                result = null;
            }
            else
            {
                try
                {
                    reader = new StringReader(xml);
                    XmlSerializer serializer = GetSerializer(dataType, extraTypes);
                    result = serializer.Deserialize(reader);
                }
                catch (Exception exception)
                {
                    Trace.TraceWarning(exception.ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// Serializes into XMl string the payload of the results of the involved request.
        ///  If data can't be serialized exclution will thrown
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string XmlSerialize(object obj)
        {
            // Goes through XmlUtility, not through the serializer cache in this class.
            return XmlUtility.Obj2XmlStr(obj);
        }

        /// <summary>
        /// Looks for a custom data in Payload object
        ///  If data can't be deserialized exclution will thrown
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static T XmlDeserialize<T>(string data)
        {
            // Goes through XmlUtility, not through the serializer cache in this class.
            return XmlUtility.XmlStr2Obj<T>(data);
        }

    }
}
