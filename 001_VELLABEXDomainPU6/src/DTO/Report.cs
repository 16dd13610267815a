/*
 * Id and three dates with no defaults; an unset date stays DateTime.MinValue, which
 * BaseDTO.IsNullValue also treats as empty.
 */
using System;

namespace VELLABEX.Domain.PU6.DTO
{
    /// <summary>
    /// Принятый перечень
    /// </summary>
    public class Report
    {
        public int ReportId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime ReplyFormDate { get; set; }
        public DateTime ImportDate { get; set; }
    }
}
