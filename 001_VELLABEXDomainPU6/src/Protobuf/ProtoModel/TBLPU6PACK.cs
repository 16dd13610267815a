/*
 * Protobuf contract for one pack record of the initial data file, read by ProtobufHelper from
 * temp/TBLPU6PACK.bin or, when work data is asked for, from TBLPU6PACK_work.bin if present. Each
 * ProtoMember number is the key of the field in the stored data, so it must stay fixed.
 */
using System;
using ProtoBuf;

namespace VELLABEX.Domain.Protobuf.ProtoModel
{
    /// <summary>
    /// Строка таблицы из файла начальных данных; номера полей - в порядке чтения при записи в БД
    /// </summary>
    [ProtoContract]
    public class TBLPU6PACK
    {
        [ProtoMember(1)] public long? PU6PackId { get; set; }
        [ProtoMember(2)] public int? PackNum { get; set; }
        [ProtoMember(3)] public int? PayerId { get; set; }
        [ProtoMember(4)] public int? UNN { get; set; }
        [ProtoMember(5)] public string PayerName { get; set; }
        [ProtoMember(6)] public string PU6Type { get; set; }
        [ProtoMember(7)] public int? Year { get; set; }
        [ProtoMember(8)] public byte? Quarter { get; set; }
        /// <summary>
        /// Amounts here are decimal? and absent ones are null; PU6PackConverter writes the PackDTO
        /// sums of the same names with two decimals and leaves an empty field for the sentinel.
        /// </summary>
        [ProtoMember(9)] public decimal? PaymentSum { get; set; }
        [ProtoMember(10)] public decimal? ContributionSum { get; set; }
        [ProtoMember(11)] public decimal? Contribution { get; set; }
        [ProtoMember(12)] public int? PU6Count { get; set; }
        [ProtoMember(13)] public int? IsECP { get; set; }
        [ProtoMember(14)] public int? PortalQueryId { get; set; }
        [ProtoMember(15)] public DateTime? ImpDate { get; set; }
        [ProtoMember(16)] public DateTime? CreationTime { get; set; }
        [ProtoMember(17)] public decimal? PayedYear { get; set; }
        [ProtoMember(18)] public decimal? ASURPaidMonth1 { get; set; }
        [ProtoMember(19)] public decimal? ASURPaidMonth2 { get; set; }
        [ProtoMember(20)] public decimal? ASURPaidMonth3 { get; set; }
    }
}
