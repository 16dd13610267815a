/*
 * Declares inspection lookups by payer, pupid and year or by id, plus ASUR inspection checks per
 * payer, as a validation context item.
 */
using System.Collections.Generic;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.PU6.DTO.PU3Form;
using VELLABEX.Domain.PU6.DAL;

namespace VELLABEX.Domain.PU6.DAL
{
    public interface IInspectionDB : IValidationContextItem
    {
        List<Inspection> GetInspections(int payerId, long pupid, int year);

        Inspection GetInspection(int inspectionId);

        IEnumerable<ASURInspectionCheck> GetASURInspectionsCheck(int payerId);
    }
}
