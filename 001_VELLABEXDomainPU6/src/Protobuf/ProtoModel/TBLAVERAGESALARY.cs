using System;
using ProtoBuf;

namespace VELLABEX.Domain.Protobuf.ProtoModel
{
    /// <summary>
    /// Строка таблицы из файла начальных данных; номера полей - в порядке чтения при записи в БД
    /// </summary>
    [ProtoContract]
    public class TBLAVERAGESALARY
    {
        [ProtoMember(1)] public int? Year { get; set; }
        [ProtoMember(2)] public int? Month { get; set; }
        [ProtoMember(3)] public decimal? Value { get; set; }
    }
}
