using System;
using ProtoBuf;

namespace VELLABEX.Domain.Protobuf.ProtoModel
{
    /// <summary>
    /// Строка таблицы из файла начальных данных; номера полей - в порядке чтения при записи в БД
    /// </summary>
    [ProtoContract]
    public class TBLPAYER
    {
        [ProtoMember(1)] public int? PayerId { get; set; }
        [ProtoMember(2)] public int? UNP { get; set; }
        [ProtoMember(3)] public string cShortName { get; set; }
        [ProtoMember(4)] public DateTime? FSZNRegDate { get; set; }
        [ProtoMember(5)] public DateTime? cRegDate { get; set; }
        [ProtoMember(6)] public byte? DoNotCheckRegAndLiqDates { get; set; }
        [ProtoMember(7)] public DateTime? LiqSolutionDate { get; set; }
        [ProtoMember(8)] public byte? cPayerStateCode { get; set; }
        [ProtoMember(9)] public int? IsConclusion { get; set; }
    }
}
