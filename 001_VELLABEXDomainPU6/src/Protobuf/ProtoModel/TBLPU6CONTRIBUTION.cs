using System;
using ProtoBuf;

namespace VELLABEX.Domain.Protobuf.ProtoModel
{
    /// <summary>
    /// Строка таблицы из файла начальных данных; номера полей - в порядке чтения при записи в БД
    /// </summary>
    [ProtoContract]
    public class TBLPU6CONTRIBUTION
    {
        [ProtoMember(1)] public long? PU6CId { get; set; }
        [ProtoMember(2)] public long? PU6Id { get; set; }
        [ProtoMember(3)] public long? PUPID { get; set; }
        [ProtoMember(4)] public int? PayerId { get; set; }
        [ProtoMember(5)] public short? Year { get; set; }
        [ProtoMember(6)] public short? Month { get; set; }
        [ProtoMember(7)] public decimal? PaymentSum { get; set; }
        [ProtoMember(8)] public decimal? ContributionSum { get; set; }
        [ProtoMember(9)] public decimal? Tariff { get; set; }
    }
}
