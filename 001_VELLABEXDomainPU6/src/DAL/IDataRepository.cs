/*
 * Declares lookups for a form's previous form, and for payers by id or the payer that came before
 * for a person.
 */
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.DAL {
	public interface IPU6DBBase
	{
		PU6DTO GetPrevPU6(PU6DTO pu6);
	}
	public interface IPayerDBBase
	{
		VELLABEXPayerDTO GetPayer(int payerId);
		VELLABEXPayerDTO GetPreviousPayer(VELLABEXPayerDTO payer, PersonDTO person);
	}
}
