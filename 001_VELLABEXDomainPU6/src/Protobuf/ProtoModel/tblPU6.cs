/*
 * Protobuf contract for one form record of the initial data file. ProtobufHelper reads it as a
 * list from temp/tblPU6.bin, or from tblPU6_work.bin for the work chunk, which yields an empty
 * list when that file is missing. Its class name, lower-case prefix included, is therefore the
 * file name, and every member is nullable so absent fields read as null.
 */
using System;
using ProtoBuf;

namespace VELLABEX.Domain.Protobuf.ProtoModel
{
    /// <summary>
    /// Строка таблицы из файла начальных данных; номера полей - в порядке чтения при записи в БД
    /// </summary>
    [ProtoContract]
    public class tblPU6
    {
        [ProtoMember(1)] public long? PU6Id { get; set; }
        [ProtoMember(2)] public long? PU6PackId { get; set; }
        [ProtoMember(3)] public long? Pupid { get; set; }
        [ProtoMember(4)] public string PU6Type { get; set; }
        [ProtoMember(5)] public int? PayerId { get; set; }
        [ProtoMember(6)] public string EnsuranceNum { get; set; }
        [ProtoMember(7)] public string LName { get; set; }
        [ProtoMember(8)] public string FName { get; set; }
        [ProtoMember(9)] public string MName { get; set; }
        /// <summary>
        /// Year and Quarter are short? here while TBLPU6PACK uses int? and byte?; each tag is read
        /// as the type declared in its own class.
        /// </summary>
        [ProtoMember(10)] public short? Year { get; set; }
        [ProtoMember(11)] public short? Quarter { get; set; }
        [ProtoMember(12)] public decimal? Tariff { get; set; }
        [ProtoMember(13)] public decimal? PaymentSum { get; set; }
        [ProtoMember(14)] public decimal? ContributionSum { get; set; }
        [ProtoMember(15)] public decimal? Contribution { get; set; }
        /// <summary>
        /// Stored counts of the form's periods and contribution rows; those rows are separate
        /// records in TBLPU6ACTIVITYPERIOD and TBLPU6CONTRIBUTION, each with a PU6Id member of its
        /// own.
        /// </summary>
        [ProtoMember(16)] public short? ActivityPeriodCount { get; set; }
        [ProtoMember(17)] public short? ContributionCount { get; set; }
        [ProtoMember(18)] public DateTime? FillDate { get; set; }
        [ProtoMember(19)] public string Phone { get; set; }
        [ProtoMember(20)] public string ActivityTypeCode { get; set; }
        [ProtoMember(21)] public int? VELLABEXProfessionId { get; set; }
        [ProtoMember(22)] public int? ProfessionId { get; set; }
        [ProtoMember(23)] public int? ProfessionDetailId { get; set; }
        [ProtoMember(24)] public int? ComplexDoctorCode { get; set; }
        [ProtoMember(25)] public DateTime? ImpDate { get; set; }
        [ProtoMember(26)] public short? IsCancel { get; set; }
        [ProtoMember(27)] public DateTime? DOP { get; set; }
        [ProtoMember(28)] public string SpecialMark1 { get; set; }
        [ProtoMember(29)] public string SpecialMark2 { get; set; }
        [ProtoMember(30)] public int? ProfessionCode { get; set; }
        [ProtoMember(31)] public int? ProfessionSubCode { get; set; }
        [ProtoMember(32)] public short? IsOKRB { get; set; }
        /// <summary>
        /// Tags run in order from 1 to 33; a new member takes 34 or higher, and no existing number
        /// may be reused.
        /// </summary>
        [ProtoMember(33)] public short? ByConclusion { get; set; }
    }
}
