/*
 * Looks up a department by its code or by a payer id.
 */
using VELLABEX.Domain.PU6.BLL;

namespace VELLABEX.Domain.PU6.DAL {
	public interface IDDepartmentDb
	{
		DDepartment GetDDepartment(int ddCode);
		DDepartment GetDDepartmentByPayerId(int payerId);
	}
}
