/*
 * Holds one department's code, name and phone number as public fields.
 */
namespace VELLABEX.Domain.PU6.BLL {
	public class DDepartment {
		public int DDCode;
		public string Name;
		public string PhoneNumber;
	}
}
