using System;
using ProtoBuf;

namespace VELLABEX.Domain.Protobuf.ProtoModel
{
    /// <summary>
    /// Строка таблицы из файла начальных данных; номера полей - в порядке чтения при записи в БД
    /// </summary>
    [ProtoContract]
    public class TBLPU6PERSON
    {
        [ProtoMember(1)] public long? PersonId { get; set; }
        [ProtoMember(2)] public string EnsuranceNum { get; set; }
        [ProtoMember(3)] public string LName { get; set; }
        [ProtoMember(4)] public string FName { get; set; }
        [ProtoMember(5)] public string MName { get; set; }
    }
}
