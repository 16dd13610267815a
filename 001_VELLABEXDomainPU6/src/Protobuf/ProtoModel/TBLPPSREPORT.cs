/*
 * Protobuf contract for one report row of the initial data file, read as a list by ProtobufHelper
 * from a file named after this class, so renaming the class changes the file looked up. Every
 * member is nullable or a string, so a field absent from the data reads as null. The ProtoMember
 * numbers are the wire tags, and changing one stops existing files from mapping onto that
 * property.
 */
using System;
using ProtoBuf;

namespace VELLABEX.Domain.Protobuf.ProtoModel
{
    /// <summary>
    /// Строка таблицы из файла начальных данных; номера полей - в порядке чтения при записи в БД
    /// </summary>
    [ProtoContract]
    public class TBLPPSREPORT
    {
        [ProtoMember(1)] public int? VELLABEXReportId { get; set; }
        [ProtoMember(2)] public int? PayerId { get; set; }
        [ProtoMember(3)] public DateTime? VELLABEXReportFormDate { get; set; }
        [ProtoMember(4)] public string FileNum { get; set; }
        [ProtoMember(5)] public int? VELLABEXPayerReportFileId { get; set; }
        [ProtoMember(6)] public string ReportType { get; set; }
        [ProtoMember(7)] public string XmlVersion { get; set; }
        [ProtoMember(8)] public string PayerDocNum { get; set; }
        [ProtoMember(9)] public DateTime? StartDate { get; set; }
        [ProtoMember(10)] public int? VELLABEXReportNum { get; set; }
        [ProtoMember(11)] public byte? IsClosed { get; set; }
        [ProtoMember(12)] public int? PayerDocTypeId { get; set; }
        [ProtoMember(13)] public DateTime? PayerDocDate { get; set; }
        [ProtoMember(14)] public DateTime? VELLABEXReportUnloadDate { get; set; }
    }
}
