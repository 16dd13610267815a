/*
 * Sums two monthly contribution lists month by month. It also decides whether a candidate person
 * matches the name and insurance number on a PU6 form. A third check tells whether a form has no
 * contributions and only unfilled activity dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.Helpers
{
    public static class PU6Helper
    {
        public static List<ContributionDTO> CombineContributions(List<ContributionDTO> contributions1, List<ContributionDTO> contributions2)
        {
            var result = new List<ContributionDTO>();
            // Only months 1 to 12 are scanned, and only the first entry per month in each list is
            // used; a null list counts as empty. Example: list 1 has March 100, list 2 has March
            // 50 and April 20; the result is March 150, with list 1's year, payer and tariff, then
            // April 20.
            for (int i = 1; i <= 12; i++)
            {
                var monthNum = i;
                var cont1 = contributions1 == null ? null : contributions1.FirstOrDefault(c => c.Month == monthNum);
                var cont2 = contributions2 == null ? null : contributions2.FirstOrDefault(c => c.Month == monthNum);
                if (cont1 == null && cont2 == null)
                    continue;
                ContributionDTO notNullCont = cont1 ?? cont2;
                var combinedCont = new ContributionDTO()
                {
                    Year = notNullCont.Year,
                    Month = notNullCont.Month,
                    PUPId = notNullCont.PUPId,
                    PayerId = notNullCont.PayerId,
                    Tariff = notNullCont.Tariff,
                    ContributionSum = (cont1 == null ? decimal.Zero : cont1.ContributionSum) + (cont2 == null ? decimal.Zero : cont2.ContributionSum),
                };
                result.Add(combinedCont);
            }

            return result;
        }

        public static bool IsPersonValid(this PU6DTO pu6, PersonDTO person)
        {
            //если нет человека, то он значит не валидный
            if (person == null) return false;

            // Last names must match exactly, case included, after capital Ё is folded to Е; first
            // names are compared only by initial.
            bool valid = person.LastName.Replace("Ё", "Е") == pu6.LName.Replace("Ё", "Е");
            if (person.FirstName.Substring(0, 1).Replace("Ё", "Е") != pu6.FName.Substring(0, 1).Replace("Ё", "Е")) valid = false;
            // Passes if both middle names are empty; fails if only one is empty or the initials
            // differ.
            if (!(string.IsNullOrEmpty(person.MiddleName) && string.IsNullOrEmpty(pu6.MName)))
                if (string.IsNullOrEmpty(person.MiddleName) || string.IsNullOrEmpty(pu6.MName)
                  || person.MiddleName.Substring(0, 1).Replace("Ё", "Е") != pu6.MName.Substring(0, 1).Replace("Ё", "Е")) valid = false;

            if (person.EnsuranceNumber != pu6.EnsuranceNum) valid = false;
            return valid;
        }

        public static PersonDTO ChoosePerson(this PU6DTO pu6, List<PersonDTO> personList)
        {
            if (personList == null) return null;
            // Returns the first person that passes IsPersonValid, or null.
            return personList.FirstOrDefault(personDTO => IsPersonValid(pu6, personDTO));
        }

        public static bool IsPU6FormWithEmptyPeriod(this PU6DTO pu6)
        {
            //для всех кроме учтенности
            if(pu6.PU6Type == PU6Type.Rejection) return false;
            //есть взносы
            if(pu6.ContributionCount != 0) return false;
            // Both the stored count and the list must show no contributions; a null list counts as
            // none.
            if (pu6.Contributions != null && pu6.Contributions.Count != 0) return false;
            //нет взносов и период заполнен - нормально
            if (pu6.ActivityPeriods == null) return false;
            // True only for one or two periods whose four dates are all null markers; zero
            // periods, or three or more, give false.
            if (pu6.ActivityPeriods.Count == 1)
                return BaseDTO.IsNullValue(pu6.ActivityPeriods[0].DateFrom) && BaseDTO.IsNullValue(pu6.ActivityPeriods[0].DateTo);
            if (pu6.ActivityPeriods.Count == 2)
                return BaseDTO.IsNullValue(pu6.ActivityPeriods[0].DateFrom) && BaseDTO.IsNullValue(pu6.ActivityPeriods[0].DateTo) &&
                       BaseDTO.IsNullValue(pu6.ActivityPeriods[1].DateFrom) && BaseDTO.IsNullValue(pu6.ActivityPeriods[1].DateTo);
            return false;
        }
    }
}
