/*
 * Deep-copies an object graph by writing it with BinaryFormatter to a memory stream, rewinding,
 * and reading it back. Every type in the graph must be serializable, as BaseDTO and Tuple are.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace VELLABEX.Domain.Base
{
    /// <summary>
    /// Глубокое копирование сериализуемых объектов
    /// </summary>
    public static class CloneObject
    {
        public static T Clone<T>(T source)
        {
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, source);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
