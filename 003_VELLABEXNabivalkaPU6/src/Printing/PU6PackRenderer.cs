/*
 * Renders a whole pack as one HTML document: a title block followed by every PU6 form. The title's
 * page count comes from the form renderer's result.
 */
using VELLABEX.Domain.PU6.DTO;
using Templater20;

namespace VELLABEX.Nabivalka.PU6.Printing
{
    public class PU6PackRenderer
    {
        public string Render(PackDTO pack)
        {
            int pageCount = 0;
            var pu6Rederer = new PU6FormRenderer();
            // The forms are rendered without the HTML wrapper, so the title and forms share a
            // single document.
            PU6FormRendererResult pu6FormRendererResult = pu6Rederer.Render(pack.PU6Forms,false);
            // Only form pages are counted, and the title block is not included in pageCount.
            pageCount += pu6FormRendererResult.PagesCount;
            string renderedText = 
                RenderPU6PackTitle(pack, pageCount) + "\n" +
                pu6FormRendererResult.RenderedText;
            return PrintingHelpers.WrapToHtmlDocument(renderedText);
        }

        private string RenderPU6PackTitle(PackDTO pack, int pageCount)
        {
            ViewBag bag = new ViewBag {
                {"unp", pack.UNN },
                {"payerid", pack.PayerId},
                {"payername", pack.Payer.ShortName},
                {"packnum", pack.PackNum},
                {"pagecount", pageCount},
                {"pu6type", (int) pack.PU6Type},
                {"paymentsum", pack.PaymentSum},
                {"contributionsum", pack.ContributionSum},
                {"contribution", pack.Contribution}
            };
            return new Engine().Render(Templates.PU6PackTitle, bag);
        }
    }
}
