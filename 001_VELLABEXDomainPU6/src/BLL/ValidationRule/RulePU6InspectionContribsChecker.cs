/*
 * Compares the monthly payment sums on a PU6 form with those on an inspection's form, limited to
 * the months the inspection covers. The constructor filters the form's contributions by the
 * inspection period. Compare then matches months in both directions and adds messages to a list
 * the caller owns.
 */
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    public class RulePU6InspectionContribsChecker
    {
        private readonly List<RuleMessage> _messages;
        private Inspection _inspection;
        private PU6DTO _pu6;
        private List<ContributionDTO> _filteredPU6Contribs;
        private PU6DTO _inspPU6;
        
        public RulePU6InspectionContribsChecker(PU6DTO pu6, Inspection inspection, PU6DTO inspPU6, List<RuleMessage> messages)
        {
            _pu6 = pu6;
            _inspection = inspection;
            _inspPU6 = inspPU6;
            _messages = messages;
            _filteredPU6Contribs = FilterByInspPeriod(_pu6.Contributions, _inspection);
        }

        public void Compare()
        {
            // Running both ways catches months missing on either side; a month on both sides with
            // different payments is reported twice, once with each side's sum.
            CompareContribs(_filteredPU6Contribs, _inspPU6.Contributions);
            CompareContribs(_inspPU6.Contributions, _filteredPU6Contribs);
        }

        private void CompareContribs(List<ContributionDTO> contribs1, List<ContributionDTO> contribs2)
        {
            foreach (var contrib in contribs1)
            {
                var sameContrib = contribs2.FirstOrDefault(c => c.Month == contrib.Month);
                // Months match by month number only, and the first match is used.
                if (sameContrib == null || contrib.PaymentSum != sameContrib.PaymentSum)
                {
                    _messages.Add(new RuleMessage(RuleMessageType.Other,
                        string.Format(ValidationMessages.Inspection_123002.Text, contrib.PaymentSum, _pu6.Year, 
                        _pu6.Quarter, contrib.Month, _inspection.ActDate.ToShortDateString(), 
                        _inspection.ActNumber), ValidationMessages.Inspection_123002.Code, 
                        _pu6.Payer, _pu6));
                }
            }
            
        }

        public static List<ContributionDTO> FilterByInspPeriod(List<ContributionDTO> contribs, 
            Inspection inspection)
        {
            // Year and month become one month count so the bounds compare across years; e.g. an
            // inspection from month 11 of year Y to month 2 of year Y+1 keeps rows counting 12Y+11
            // to 12Y+14. Days are ignored.
            return contribs.Where(c => inspection.PeriodFrom.Year * 12 + inspection.PeriodFrom.Month <= c.Year * 12 + c.Month && 
                c.Year * 12 + c.Month <= inspection.PeriodTo.Year * 12 + inspection.PeriodTo.Month).ToList();
        }
    }
}
