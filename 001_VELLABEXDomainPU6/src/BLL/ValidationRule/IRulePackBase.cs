/*
 * Contract for a rule checked against a whole pack; a false result marks the pack as failed.
 */
namespace VELLABEX.Domain.PU6.BLL.ValidationRule {
	public interface IRulePackBase : IRule
	{
		bool Check(IPU6ValidationContextBase validationContext, DTO.PackDTO pack);
	}
}
