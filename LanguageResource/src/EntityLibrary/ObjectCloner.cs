/*
 * Deep-copies an object graph by binary-serializing it into memory and deserializing it back.
 * Every type in the graph must be marked serializable.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace LanguageResource.EntityLibrary
{
    internal static class ObjectCloner
    {
        public static object Clone(object obj)
        {
            using (MemoryStream memStream = new MemoryStream())
            {
                BinaryFormatter binFormatter = new BinaryFormatter();
                binFormatter.Serialize(memStream, obj);
                memStream.Position = 0;
                return binFormatter.Deserialize(memStream);
            }
        }
    }
}
