using System;
using ProtoBuf;

namespace VELLABEX.Domain.Protobuf.ProtoModel
{
    /// <summary>
    /// Строка таблицы из файла начальных данных; номера полей - в порядке чтения при записи в БД
    /// </summary>
    [ProtoContract]
    public class TblVELLABEXReply
    {
        [ProtoMember(1)] public int? VELLABEXReplyId { get; set; }
        [ProtoMember(2)] public int? VELLABEXReportId { get; set; }
        [ProtoMember(3)] public int? VELLABEXStatus { get; set; }
        [ProtoMember(4)] public int? PayerId { get; set; }
        [ProtoMember(5)] public DateTime? FormDate { get; set; }
    }
}
