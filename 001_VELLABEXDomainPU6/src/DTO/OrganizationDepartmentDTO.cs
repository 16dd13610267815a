/*
 * Pairs a department id with its name; ToString returns the name, and the constructor sets both to
 * the base class's null markers.
 */
using VELLABEX.Domain.Base;

namespace VELLABEX.Domain.PU6.DTO
{
    public class OrganizationDepartmentDTO : BaseDTO
    {
        public int DepartmentId { get; set; }
        public string DepartmentName { get; set; }

        public override string ToString()
        {
            return DepartmentName;
        }

        public OrganizationDepartmentDTO()
        {
            DepartmentId = Int_NullValue;
            DepartmentName = String_NullValue;
        }
    }
}
