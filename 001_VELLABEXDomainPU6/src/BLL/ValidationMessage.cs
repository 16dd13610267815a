/*
 * Plain carrier pairing a validation message text with its numeric code.
 */
namespace VELLABEX.Domain.PU6.BLL
{
	public class ValidationMessage
	{
		public string Text { get; set; }

		public int Code { get; set; }
	}
}
