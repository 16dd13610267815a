/*
 * Holds one record and converts its decimal inputs to integer fields when it is built.
 */
using System;

namespace VELLABEX.Domain.PU6.DTO {
	public class PU2DTO {
		public int PayerId;
		public Int64 Npu04001;
		public DateTime DFrom;
		public DateTime DTo;
		public int NNDok;
		public string CkForm;
		public string Okrb2017Full;
		/// <summary>
		/// Returns the first eight characters; it throws if Okrb2017Full is null or shorter than
		/// eight characters.
		/// </summary>
		public string Okrb2017 => Okrb2017Full.Substring(0,8);

		public PU2DTO(int payerId, decimal npu04001, DateTime dFrom,DateTime dTo, decimal nnDok, string ckForm, string okrb2017Full){
			PayerId = payerId;
			// Convert rounds a fractional decimal to the nearest integer, with ties going to the
			// even value, and throws OverflowException when the value is out of range.
			Npu04001 = Convert.ToInt64(npu04001);
			DFrom = dFrom;
			DTo = dTo;
			NNDok = Convert.ToInt32(nnDok);
			CkForm = ckForm;
			Okrb2017Full = okrb2017Full;
		}
	}
}
