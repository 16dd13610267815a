/*
 * Holds up to two special mark DTOs and renders them two ways: as a short code label and as a
 * multi-line tooltip. The tooltip looks each code up through the static SpecialMarkDB, which the
 * static constructor fills and any caller can replace. It then spells out the section path of each
 * code.
 */
using System.Collections.Generic;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.DAL.Client;

namespace VELLABEX.Nabivalka.PU6.Model
{
    public class PU6SpecialMarkModel
    {
        public SpecialMarkDTO SpecialMark1 { get; set; }
        public SpecialMarkDTO SpecialMark2 { get; set; }

        public static ISpecialMarkDB SpecialMarkDB { get; set; }

        static PU6SpecialMarkModel()
        {
            SpecialMarkDB = new SpecialMarkDB();
        }

        /// <summary>
        /// No marks gives a fixed text, one mark gives its code, and two marks give the first code
        /// with the second in parentheses.
        /// </summary>
        public override string ToString()
        {
            if (SpecialMark1 == null && SpecialMark2 == null) {
                return "Без особого показателя";
            } if (SpecialMark2 == null) {
                return string.Format("{0}", SpecialMark1.SpecialMarkCode);
            } if (SpecialMark1 == null) {
                return string.Format("{0}", SpecialMark2.SpecialMarkCode);
            }
            return string.Format("{0} ({1})", SpecialMark1.SpecialMarkCode, SpecialMark2.SpecialMarkCode);
        }

        public string GetToolTipText()
        {
            return ParseSpecialMarkCode();
        }

        private string ParseSpecialMarkCode()
        {
            string resultString = "";
            List<string> specialMarksList = new List<string>();

            if (SpecialMark1 != null)
            {
                specialMarksList.Add(SpecialMark1.SpecialMarkCode);
            }
            if (SpecialMark2 != null)
            {
                specialMarksList.Add(SpecialMark2.SpecialMarkCode);
            }

            foreach (string specialMark in specialMarksList)
            {
                if (!string.IsNullOrEmpty(specialMark))
                {
                    List<string> markParts = new List<string>() { "", "Раздел", "Подраздел", "Пункт", "Подпункт", "Подподпункт" };
                    // The lookup result is used without a null check, so every non-empty code must
                    // resolve to a record.
                    SpecialMarkDTO specialMarkdto = SpecialMarkDB.GetSpecialMark(specialMark);
                    string[] codeParts = specialMark.Split('/');
                    string nextPart = "";

                    // The leading label reads Перечень 2.9 for DocNum 2.9. It stays empty for
                    // DocNum 2.1 with ParagraphNum 2, and otherwise takes the Resolution text.
                    if (specialMarkdto.DocNum == "2.9")
                    {
                        markParts[0] += " Перечень 2.9";
                    }
                    else if (specialMarkdto.DocNum != "2.1" || specialMarkdto.ParagraphNum != "2")
                    {
                        markParts[0] += specialMarkdto.Resolution;
                    }
                    // Segments from index 2 onward fill the five level labels in order, so a code
                    // needs at least seven slash-separated segments. A dash removes that label and
                    // steps i back so the next label takes its slot; any other segment extends the
                    // dotted path. For example, segments 3, -, 2, -, - keep only Раздел 3 and
                    // Пункт 3.2.
                    for (int i = 1, k = 2; i < markParts.Count; i++, k++)
                    {
                        if (codeParts[k] == "-")
                        {
                            markParts.Remove(markParts[i--]);
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(nextPart))
                                nextPart += ".";
                            nextPart += codeParts[k];
                            markParts[i] += " " + nextPart;
                        }
                    }
                    // Each mark gets its own line, separated by a newline.
                    if (!string.IsNullOrEmpty(resultString))
                        resultString += "\n";
                    resultString += string.Join(" ", markParts.ToArray());
                }
            }
            return resultString;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != typeof(PU6SpecialMarkModel)) return false;
            return Equals((PU6SpecialMarkModel)obj);
        }

        public override int GetHashCode()
        {
            unchecked {
                return ((SpecialMark1 != null ? SpecialMark1.GetHashCode() : 0) * 397) ^ (SpecialMark2 != null ? SpecialMark2.GetHashCode() : 0);
            }
        }

        /// <summary>
        /// The two slots are compared position by position, so swapping the marks makes two models
        /// unequal.
        /// </summary>
        public bool Equals(PU6SpecialMarkModel other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(other.SpecialMark1, SpecialMark1) && Equals(other.SpecialMark2, SpecialMark2);
        }
    }
}
