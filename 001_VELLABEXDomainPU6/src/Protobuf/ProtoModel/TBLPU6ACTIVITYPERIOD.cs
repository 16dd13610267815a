/*
 * Protobuf contract for one activity-period record of the initial data file, read by
 * ProtobufHelper from temp/TBLPU6ACTIVITYPERIOD.bin or its _work.bin chunk. Tags, not member
 * names, identify fields in the data, so a tag must not change once files exist. Every member is
 * nullable, so missing fields read as null.
 */
using System;
using ProtoBuf;

namespace VELLABEX.Domain.Protobuf.ProtoModel
{
    /// <summary>
    /// Строка таблицы из файла начальных данных; номера полей - в порядке чтения при записи в БД
    /// </summary>
    [ProtoContract]
    public class TBLPU6ACTIVITYPERIOD
    {
        [ProtoMember(1)] public long? PU6AId { get; set; }
        [ProtoMember(2)] public long? PU6Id { get; set; }
        [ProtoMember(3)] public long? Pupid { get; set; }
        [ProtoMember(4)] public int? PayerId { get; set; }
        /// <summary>
        /// Here an absent date is null, whereas BaseDTO-derived types mark an absent date with the
        /// 01.01.1900 sentinel instead.
        /// </summary>
        [ProtoMember(5)] public DateTime? DateFrom { get; set; }
        [ProtoMember(6)] public DateTime? DateTo { get; set; }
        [ProtoMember(7)] public string ActivityTypeCode { get; set; }
        [ProtoMember(8)] public string ProfessionCodeText { get; set; }
        [ProtoMember(9)] public int? ProfessionCode { get; set; }
        [ProtoMember(10)] public int? ProfessionSubCode { get; set; }
        [ProtoMember(11)] public short? ProfessionDetailCode { get; set; }
        [ProtoMember(12)] public int? ComplexDoctorCode { get; set; }
        [ProtoMember(13)] public byte? IsOKRB { get; set; }
        [ProtoMember(14)] public string SpecialMark1 { get; set; }
        [ProtoMember(15)] public string SpecialMark2 { get; set; }
        [ProtoMember(16)] public string Extra1 { get; set; }
        [ProtoMember(17)] public string Extra2 { get; set; }
        [ProtoMember(18)] public int? VELLABEXProfessionId { get; set; }
        [ProtoMember(19)] public int? ProfessionId { get; set; }
        [ProtoMember(20)] public int? ProfessionDetailId { get; set; }
        [ProtoMember(21)] public short? IsCancel { get; set; }
    }
}
