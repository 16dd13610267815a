using System.Collections.Generic;
using System.IO;
using ProtoBuf;

namespace VELLABEX.Domain.Protobuf
{
    /// <summary>
    /// Читает таблицы файла начальных данных, распакованные в папку temp: основной файл
    /// "ИмяТипа.bin" и, при наличии, чанк рабочих данных "ИмяТипа_work.bin"
    /// </summary>
    public static class ProtobufHelper
    {
        public static string DataFolder = "temp";

        public static List<T> ReadDataFromFile<T>(bool workDataPart)
        {
            string path = Path.Combine(DataFolder, typeof(T).Name + (workDataPart ? "_work" : "") + ".bin");
            if (workDataPart && !File.Exists(path))
                return new List<T>();

            using (var stream = File.OpenRead(path))
            {
                return Serializer.Deserialize<List<T>>(stream);
            }
        }
    }
}
