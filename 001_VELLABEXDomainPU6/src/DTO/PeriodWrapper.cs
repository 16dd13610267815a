/*
 * Attaches a cloneable value to a date range. Clone copies the dates and calls the value's own
 * Clone, so how deep the copy goes depends on T.
 */
using System;

namespace VELLABEX.Domain.PU6.DTO {
	public class PeriodWrapper<T>
		where T : ICloneable {
		public DateTime DateFrom;
		public DateTime DateTo;
		public T Value;

		public PeriodWrapper(DateTime from, DateTime to, T value) {
			DateFrom = from;
			DateTo = to;
			Value = value;
		}

		public PeriodWrapper<T> Clone() {
			return new PeriodWrapper<T>(DateFrom, DateTo, (T)Value.Clone());
		}
	}
}
