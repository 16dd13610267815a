using System;
using ProtoBuf;

namespace VELLABEX.Domain.Protobuf.ProtoModel
{
    /// <summary>
    /// Строка таблицы из файла начальных данных; номера полей - в порядке чтения при записи в БД
    /// </summary>
    [ProtoContract]
    public class TBLPPSREPLYMESSAGE
    {
        [ProtoMember(1)] public int? VELLABEXReplyId { get; set; }
        [ProtoMember(2)] public int? VELLABEXRowId { get; set; }
        [ProtoMember(3)] public string Message { get; set; }
    }
}
