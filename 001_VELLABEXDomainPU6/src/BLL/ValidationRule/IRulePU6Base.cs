/*
 * Contract for a rule checked against one form; a false result marks the form as failed.
 */
namespace VELLABEX.Domain.PU6.BLL.ValidationRule {
	public interface IRulePU6Base : IRule
	{
		bool Check(IPU6ValidationContextBase validationContext, DTO.PU6DTO pu6);
	}
}
