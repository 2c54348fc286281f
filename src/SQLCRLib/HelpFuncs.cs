/*
 * Two generic helpers: a deep copy made by a binary-serialization round trip, and trimming of four
 * whitespace characters.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace SQLCRLib
{
    public static class HelpFuncs
    {
        /// <summary>
        /// Null gives default(T). The object graph must be serializable, or Serialize throws.
        /// Position is reset so Deserialize reads from the start.
        /// </summary>
        public static T DeepCopy<T>(T obj)
        {
            if (Object.ReferenceEquals(obj, null))
                return default(T);
             
            using (MemoryStream memStream = new MemoryStream())
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(memStream, obj);
                memStream.Position = 0;

                return (T)binaryFormatter.Deserialize(memStream);
            }
        }

        public static string TrimEmptyChars(string str)
        {
            if (str == null)
                return null;

            // Only space, CR, LF and tab are trimmed; other whitespace is kept.
            return str.Trim(' ', '\r', '\n', '\t');
        }
    }
}
