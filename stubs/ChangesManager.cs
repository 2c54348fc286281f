// Stand-in for the host's change-file manager (sessioninterfaces.ChangesManager), which cannot be had here.
// It keeps a serialisable change object in a gzip-compressed binary change file.
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace sessioninterfaces.ChangesManager
{
    /// <summary>
    /// Saves a change object of one provider to a compressed change file and reads it back. The
    /// change types have no parameterless constructors, so they go through the binary formatter.
    /// </summary>
    public class ChangesManager
    {
        private readonly string directory;

        /// <summary>
        /// One binary format serves every provider and change length here, so only the directory is kept.
        /// </summary>
        public ChangesManager(string directory, eSessionProvider provider, string changeLength)
        {
            this.directory = directory;
        }

        /// <summary>
        /// A relative file name is taken under the manager's directory; an existing file is replaced.
        /// </summary>
        public void SaveChanges<T>(T changes, string fileName)
        {
            using (FileStream file = File.Create(Path.Combine(directory, fileName)))
            using (GZipStream zip = new GZipStream(file, CompressionMode.Compress))
            {
                new BinaryFormatter().Serialize(zip, changes);
            }
        }

        /// <summary>
        /// A missing file, or one that holds no readable change object, gives default(T).
        /// </summary>
        public T ReadChanges<T>(string fileName)
        {
            string path = Path.Combine(directory, fileName);
            if (!File.Exists(path))
                return default(T);
            try
            {
                using (FileStream file = File.OpenRead(path))
                using (GZipStream zip = new GZipStream(file, CompressionMode.Decompress))
                {
                    return (T)new BinaryFormatter().Deserialize(zip);
                }
            }
            catch (SerializationException)
            {
                return default(T);
            }
            catch (InvalidDataException)
            {
                return default(T);
            }
        }
    }
}
