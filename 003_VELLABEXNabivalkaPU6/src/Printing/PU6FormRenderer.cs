/*
 * Turns a list of PU6 forms into HTML text through Templater20 templates and counts the printed
 * pages. The public Render resets the instance field _pagesCount and raises it once per form
 * before calling the private Render, which prints that value as the form's page number.
 * CreatePeriodTableText raises the same counter for each continuation page, so both the printed
 * page numbers and the returned PagesCount include those pages. The field therefore holds state
 * for one call, and each call to the public Render starts it again from zero.
 */
using VELLABEX.Domain.PU6.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using Templater20;

namespace VELLABEX.Nabivalka.PU6.Printing
{

    public class PU6FormRendererResult
    {
        public string RenderedText { get; private set; }
        public int PagesCount { get; private set; }

        public PU6FormRendererResult(string renderedText, int pagesCount)
        {
            RenderedText = renderedText;
            PagesCount = pagesCount;
        }
    }

    public class PU6FormRenderer
    {
        private int _pagesCount;

        public PU6FormRendererResult Render(List<PU6DTO> pu6Forms, bool wrapToHtml = true)
        {
            string renderedText = "";
            _pagesCount = 0;
            // Enumerable.Last throws on an empty list, so at least one form is required.
            var lastPu6Form = pu6Forms.Last();
            foreach (var pu6 in pu6Forms)
            {
                _pagesCount++;
                renderedText += Render(pu6);
                renderedText += "\n";
                // A page break goes between forms, and none goes after the last one.
                if (pu6 != lastPu6Form)
                    renderedText += Templates.PageBreak + "\n";            
            }
            
            // PU6PackRenderer passes false here so that it can put its own title in front before
            // wrapping everything once.
            if(wrapToHtml)
                renderedText = PrintingHelpers.WrapToHtmlDocument(renderedText);
            return new PU6FormRendererResult(renderedText, _pagesCount);
        }

        private string Render(PU6DTO pu6)
        {
            // "pu6number" is the current page counter, which is the number of this form's first
            // page.
            ViewBag firstPartsModel = new ViewBag {
                {"pu6number", _pagesCount},
                {"ensurancenum", pu6.EnsuranceNum},
                {"lname", pu6.LName},
                {"fname", pu6.FName},
                {"mname", pu6.MName},
                {"quarter", pu6.Quarter},
                {"items", pu6.Year.ToString()},
                {"pu6type", (int)pu6.PU6Type},
                {"payerid", pu6.PayerId},
                {"payername", pu6.Payer.ShortName},
                {"tariff", pu6.Tariff},
                {"paymentSumTotal", pu6.PaymentSum},
                {"ContributionSumTotal", pu6.ContributionSum},
                {"ContributionTotal", pu6.Contribution},
                {"byConclusion", pu6.ByConclusion?1:0}
            };

            // The sort works on a copy from ToList, so filling in months below leaves
            // pu6.Contributions unchanged.
            var sums = pu6.Contributions.OrderBy(o => o.Month).ToList();
            AddMissingContributionsMonths(sums);
            // Sorting again is needed because missing months are appended at the end: months 3 and
            // 5 become 3,5,1,2,4,6…12, and this reorders them to 1…12.
            firstPartsModel.Add("sums", sums.OrderBy(o => o.Month));
            string result = new Engine().Render(Templates.PU6FormPart1,firstPartsModel);
            // Two or fewer periods fit in a single table, and three or more go through the paging
            // logic.
            if (pu6.ActivityPeriods.Count <= 2)
                result += CreateSimplePeriodTableText(pu6.ActivityPeriods);
            else
               result += CreatePeriodTableText(pu6.ActivityPeriods);
            
            result += new Engine().Render(Templates.PU6FormFooter,
                new ViewBag
                {
                    {"FillDate", pu6.FillDate},
                    {"phone",pu6.Phone},
                });
            return result;
        }

        private string CreateSimplePeriodTableText(List<ActivityPeriodDTO> periods)
        {
            
            string templateString = Templates.PU6PeriodsHeader + Templates.PU6PeriodsTable;
            ViewBag periodsModel = new ViewBag {
                {"periods", periods }
            };
            var result = new Engine().Render(templateString, periodsModel);
            return result;
        }

        private string CreatePeriodTableText(List<ActivityPeriodDTO> periods)
        {
            ViewBag periodsModel = new ViewBag
            {
                {"periods", periods.Take(periods.Count>2 && periods.Count <= 7 ? (periods.Count - 1) : (periods.Count <= 6 ? periods.Count : 7))},
            };
            var result = new Engine().Render(Templates.PU6PeriodsTable, periodsModel);
            // The start index must equal the number taken for the first table above, so the two
            // expressions have to change together.
            int i = periods.Count > 2 && periods.Count <= 7 ? periods.Count - 1 : (periods.Count <= 6 ? periods.Count : 7);
            while (i < periods.Count)
            {
                int count;
                // When more than 48 periods remain, a page takes 47; 1 to 42 remaining take all;
                // 43 to 48 take 42. For 100 periods: 7, then 47, 42 and 4.
                if (periods.Count - i > 48)
                    count = 47;
                else if (periods.Count - i <=42 && periods.Count - i >0){
                    count = periods.Count - i;
                }
                else
                    count = 42;
                
                // Each continuation page raises the shared counter, which feeds the header number
                // and the PagesCount returned by the public Render.
                _pagesCount++;
                ViewBag bag = new ViewBag{
                    { "periods", periods.Skip(i).Take(count) },
                    { "pu6number", _pagesCount}
                };
                result += "<div class='pagebreak'>&nbsp</div>";
                result += new Engine().Render("<div  class='pu6formheader'>Стр. {{pu6number}}</div>" + Templates.PU6PeriodsTable, bag);
                i = i + count;
                
            }

            // The periods header is printed once, above the first chunk only.
            return Templates.PU6PeriodsHeader + result;
        }

        /// <summary>
        /// Adds an empty contribution for each month from 1 to 12 that has no entry, so the
        /// template always sees twelve months. Existing entries are kept, including any outside
        /// that range.
        /// </summary>
        private static void AddMissingContributionsMonths(List<ContributionDTO> contributions)
        {
            foreach (var month in Enumerable.Range(1, 12))
            {
                if (contributions.Any(c => c.Month == month))
                    continue;
                contributions.Add(new ContributionDTO {Month = month});
            }
        }
    }
}
