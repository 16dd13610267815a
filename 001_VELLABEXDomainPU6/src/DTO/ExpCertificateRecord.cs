/*
 * Mutable record pairing a pupid with a from/to date range.
 */
using System;

namespace VELLABEX.Domain.PU6.DTO {
	public class ExpCertificateRecord
	{
		public Int64 Pupid { get; set; }
		public DateTime DateFrom  { get; set; }
		public DateTime DateTo { get; set; }

		public ExpCertificateRecord()
		{
		}
	}
}
