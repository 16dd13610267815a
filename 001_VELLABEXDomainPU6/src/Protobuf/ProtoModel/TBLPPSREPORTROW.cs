/*
 * Protobuf contract for one report-row record of the initial data file, read as a list by
 * ProtobufHelper.ReadDataFromFile. Example: ReadDataFromFile<TBLPPSREPORTROW>(false) opens
 * temp/TBLPPSREPORTROW.bin. With true it opens temp/TBLPPSREPORTROW_work.bin, or returns an empty
 * list if that file is absent. The class name is thus part of the file name.
 */
using System;
using ProtoBuf;

namespace VELLABEX.Domain.Protobuf.ProtoModel
{
    /// <summary>
    /// Строка таблицы из файла начальных данных; номера полей - в порядке чтения при записи в БД
    /// </summary>
    [ProtoContract]
    public class TBLPPSREPORTROW
    {
        /// <summary>
        /// All members are nullable or strings, so any field missing from a stored row deserializes
        /// as null, not zero.
        /// </summary>
        [ProtoMember(1)] public int? VELLABEXReportRowId { get; set; }
        [ProtoMember(2)] public int? OrderNum { get; set; }
        [ProtoMember(3)] public string Reason { get; set; }
        [ProtoMember(4)] public int? OKRBCode { get; set; }
        [ProtoMember(5)] public string PayerSubDivision { get; set; }
        [ProtoMember(6)] public string SpecialMark { get; set; }
        [ProtoMember(7)] public string ActivityTypeCode { get; set; }
        [ProtoMember(8)] public decimal? Tariff { get; set; }
        [ProtoMember(9)] public int? VELLABEXProfessionId { get; set; }
        [ProtoMember(10)] public int? ProfessionId { get; set; }
        [ProtoMember(11)] public int? ProfessionDetailId { get; set; }
        [ProtoMember(12)] public int? VELLABEXReportId { get; set; }
        [ProtoMember(13)] public string VELLABEXProfessionName { get; set; }
        [ProtoMember(14)] public string VELLABEXReportNum { get; set; }
        [ProtoMember(15)] public string VELLABEXReportRowNum { get; set; }
        [ProtoMember(16)] public int? PayerId { get; set; }
        [ProtoMember(17)] public int? ReasonId { get; set; }
        [ProtoMember(18)] public string SubDivisionCode { get; set; }
        [ProtoMember(19)] public int? SubCode { get; set; }
        [ProtoMember(20)] public string SpecialMark2 { get; set; }
        [ProtoMember(21)] public int? WorkPlacesAmount { get; set; }
        [ProtoMember(22)] public DateTime? BeginDate { get; set; }
        [ProtoMember(23)] public DateTime? EndDate { get; set; }
        [ProtoMember(24)] public string RowType { get; set; }
        [ProtoMember(25)] public DateTime? CancelDate { get; set; }
        [ProtoMember(26)] public int? ParentId { get; set; }
        [ProtoMember(27)] public int? DeletedByRow { get; set; }
        [ProtoMember(28)] public string ComplexDoctorCode { get; set; }
        [ProtoMember(29)] public byte? IsProfessionByUse { get; set; }
        [ProtoMember(30)] public int? DeletedByReportNum { get; set; }
        [ProtoMember(31)] public int? PayerSubDivisionId { get; set; }
        /// <summary>
        /// This flag is bool? while tag 29 is byte?; the reader fills each tag as the type declared
        /// here, so a type can't change without the data matching it.
        /// </summary>
        [ProtoMember(32)] public bool? IsOKRBProfession { get; set; }
        [ProtoMember(33)] public DateTime? CertificationOrderDate { get; set; }
        /// <summary>
        /// Tags run from 1 to 34 with no gaps; a new member needs an unused number such as 35, and
        /// an existing number must never be reused or moved.
        /// </summary>
        [ProtoMember(34)] public string CertificationOrderNum { get; set; }
    }
}
