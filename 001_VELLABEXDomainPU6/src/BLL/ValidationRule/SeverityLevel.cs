/*
 * Severity levels a rule attaches to its messages, for example E1 in the 10-day rule.
 */
namespace VELLABEX.Domain.PU6.BLL.ValidationRule {
	public enum SeverityLevel {
		E1,
		W1,
		W2
	}
}
